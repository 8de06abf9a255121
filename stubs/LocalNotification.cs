// Stands in for the Android local-notification plugin (LocalNotification): no device here, so it records
// what the game schedules or cancels.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
	public enum NotificationExecuteMode { Inexact, Exact, ExactAndAllowWhileIdle }

	public class Scheduled
	{
		public int id;
		public long delaySeconds;
		public string title;
		public string message;
	}

	public static List<Scheduled> scheduled = new List<Scheduled>();
	public static List<int> cancelled = new List<int>();

	public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon, NotificationExecuteMode executeMode)
	{
		scheduled.Add(new Scheduled { id = id, delaySeconds = delay, title = title, message = message });
	}

	public static void CancelNotification(int id)
	{
		cancelled.Add(id);
		scheduled.RemoveAll(s => s.id == id);
	}
}
