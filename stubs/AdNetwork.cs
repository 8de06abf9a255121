// Stand-in for the rewarded-video ad network behind CAdsManager: no video is ever ready here, unless a test's own
// call readies one with ReadyVideoForTest. Showing a ready video plays it to the end.
using System;

public static class AdNetwork
{
	static bool videoReady;

	public static void Initialize() { }

	public static void Fetch() { }

	public static bool IsVideoReady() { return videoReady; }

	/// <summary>Shows the ready video; the callback hears whether it was watched to the end.</summary>
	public static void ShowVideo(Action<bool> onClosed)
	{
		bool watched = videoReady;
		videoReady = false;
		onClosed(watched);
	}

	/// <summary>Tests only: the next video is ready.</summary>
	public static void ReadyVideoForTest() { videoReady = true; }
}
