/// <summary>
/// Selects between the ALL and HIGHLIGHT display modes of bonus balloons.
/// </summary>
public enum CUIBonusBaloonShowTypeEnum
{
    ALL,
    HIGHLIGHT
}
