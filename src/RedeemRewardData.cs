/*
 * Serializable reward entry: a key, an icon sprite and its size, and a localization string ID.
 */
using System;
using UnityEngine;

[Serializable]
public class RedeemRewardData
{
    public string keyName;
    public Sprite spriteIcon;
    public Vector2 spriteSize;
    public int localizationId;
}
