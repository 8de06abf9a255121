/// <summary>
/// Wraps an achievement id; key returns the id, and the array constructor takes data[0].
/// </summary>
public class CAchievementKey
{
	public string id;
	public string key { get { return id; } }

	public CAchievementKey(string[] data)
	{
		this.id = data[0];
	}

	public CAchievementKey(string id)
	{
		this.id = id;
	}
}
