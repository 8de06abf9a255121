/// <summary>
/// Two dancer states; IDLE, the first member, is the default value.
/// </summary>
public enum DancerStateEnum
{
	IDLE,
	DANCING
}
