/// <summary>
/// Serializable record of a bonus notification: its type, source, id, effect, tick, duration and
/// superstar flag.
/// </summary>
[System.Serializable]
public class CBonusNotificationData {
	public string type;
	public string source;
	public string id;
	public double effect;
	public float tick;
	public float duration;
	public bool isSuperstarEffect;
}
