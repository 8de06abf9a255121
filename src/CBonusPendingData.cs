/// <summary>
/// Serializable record of a pending bonus: its source, id, type and value.
/// </summary>
[System.Serializable]
public class CBonusPendingData {
	public string source;
	public string id;
	public string type;
	public double value;
}
