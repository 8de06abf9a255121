/// <summary>
/// Lists five arrow-circle states: NONE, SHOW, SHOW_TRUE, SHOW_FALSE and HIDDEN.
/// </summary>
public enum ArrowCircleStateEnum
{
	NONE,
	SHOW,
	SHOW_TRUE,
	SHOW_FALSE,
	HIDDEN
}
