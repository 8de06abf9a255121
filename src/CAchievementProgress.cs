/*
 * Serializable achievement progress whose starValue starts at 0 and whose progress comes from the
 * constructor.
 */
using System;

[Serializable]
public class CAchievementProgress
{
	public int starValue;
	public double progress;

	public CAchievementProgress(double progress)
	{
		this.starValue = 0;
		this.progress = progress;
	}
}
