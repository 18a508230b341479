/*
 * Show plays a rewarded video only when the network has one ready and passes a completed view on
 * to the action for that ad type. ShowInterstisial skips subscribers and shows at most one
 * interstitial every SecInterstitial seconds. It stores the time of each shown ad in the saved
 * player stats.
 */
using System;
using UnityEngine;

/// <summary>
///  Rewarded videos and interstitials: raises the OnAdWatched* action of the ad type once an ad was watched to the end
/// </summary>
public class AdsManager : ASingleton<AdsManager>
{
	public enum ADS_TYPE
	{
		AT_LOAFS_BAKER,
		AT_LOAFS_NOMORE,
		AT_CHEST_OPEN,
		AT_CHEST_UPGRADE,
		AT_REFRESH_OFFER
	}

	const string PLACEMENT_REWARDED = "rewardedVideo";
	const string PLACEMENT_INTERSTITIAL = "video";

	/// <summary>
	/// 4 * 60 * 60 = 14400 seconds.
	/// </summary>
	[Tooltip("Cooldown between two chests opened by ad")]
	public double SecChestByAds = 4 * 60 * 60;
	/// <summary>
	/// 3 * 60 = 180 seconds.
	/// </summary>
	[Tooltip("Minimum time between two interstitials")]
	public double SecInterstitial = 3 * 60;

	public Action OnAdWatchedLoafs;
	public Action OnAdWatchedLoafsNoMore;
	public Action OnAdWatchedChestOpen;
	public Action OnAdWatchedChestUpgrade;
	public Action OnAdWatchedRefreshOffer;

	public bool IsReady()
	{
		return AdNetwork.IsReady(PLACEMENT_REWARDED);
	}

	public bool Show(ADS_TYPE adType)
	{
		if (!IsReady())
		{
			return false;
		}
		// Returns whether the ad started; the reward comes later through the callback, and only
		// when watched is true.
		return AdNetwork.Show(PLACEMENT_REWARDED, watched => {
			Debug.Log("--ADS-- " + adType + " watched: " + watched);
			if (watched)
			{
				onAdWatched(adType);
			}
		});
	}

	public void ShowInterstisial()
	{
		PlayerStats stats = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats;
		if (stats.IsSubscribe)
		{
			return;
		}
		// For example, with a gap of 180 seconds and the last interstitial 100 seconds ago,
		// nothing is shown.
		if ((DateTime.Now - stats.LastInterAd).TotalSeconds < SecInterstitial || !AdNetwork.IsReady(PLACEMENT_INTERSTITIAL))
		{
			return;
		}
		if (AdNetwork.Show(PLACEMENT_INTERSTITIAL, null))
		{
			// The time is stored only when the ad actually started, and the save is deferred to
			// the next frame.
			stats.LastInterAd = DateTime.Now;
			PersistenceData.saveOnNextFrame = true;
		}
	}

	void onAdWatched(ADS_TYPE adType)
	{
		Action onWatched = null;
		switch (adType)
		{
			case ADS_TYPE.AT_LOAFS_BAKER:
				onWatched = OnAdWatchedLoafs;
				break;
			case ADS_TYPE.AT_LOAFS_NOMORE:
				onWatched = OnAdWatchedLoafsNoMore;
				break;
			case ADS_TYPE.AT_CHEST_OPEN:
				onWatched = OnAdWatchedChestOpen;
				break;
			case ADS_TYPE.AT_CHEST_UPGRADE:
				onWatched = OnAdWatchedChestUpgrade;
				break;
			case ADS_TYPE.AT_REFRESH_OFFER:
				onWatched = OnAdWatchedRefreshOffer;
				break;
		}
		// A type whose action is unassigned does nothing.
		if (onWatched != null)
		{
			onWatched();
		}
	}
}
