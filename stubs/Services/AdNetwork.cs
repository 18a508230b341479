// Stands in for the video ad network's SDK (rewarded videos and interstitials). No ad is ready unless a test's own
// call loads one (AdNetwork.LoadAds); a shown ad then plays at once and reports that it was watched to the end.
using System;

public static class AdNetwork
{
	static int adsReady;

	/// <summary>Test hook: makes that many ads ready to be shown (0 makes none ready).</summary>
	public static void LoadAds(int count)
	{
		adsReady = count;
	}

	public static bool IsReady(string placement)
	{
		return adsReady > 0;
	}

	/// <summary>Shows an ad; returns false when none is ready. onFinished(true) means it was watched to the end.</summary>
	public static bool Show(string placement, Action<bool> onFinished)
	{
		if (adsReady <= 0)
			return false;
		adsReady--;
		if (onFinished != null)
			onFinished(true);
		return true;
	}
}
