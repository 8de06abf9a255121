/*
 * Serializable pairing of a key name with an icon sprite and its size.
 */
using UnityEngine;

[System.Serializable]
public class SpinRewardData
{
    public string keyName;
    public Sprite spriteIcon;
    public Vector2 spriteSize;
}
