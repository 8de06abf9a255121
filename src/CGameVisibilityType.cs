/// <summary>
/// Integer codes for the hidden and visible states, compared as plain ints.
/// </summary>
public static class CGameVisibilityType
{
	public const int Hidden = 0;
	public const int Visible = 1;
}
