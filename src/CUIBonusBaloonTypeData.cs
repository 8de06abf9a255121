/*
 * Serializable setup for one balloon type: its bonus types, position and title localization id.
 */
using UnityEngine;

[System.Serializable]
public class CUIBonusBaloonTypeData
{
    public string _baloonType;
    public string[] _baloonBonusTypes;
    public Vector2 _baloonPosition;
    public int _baloonTitleLocalizationId;
}
