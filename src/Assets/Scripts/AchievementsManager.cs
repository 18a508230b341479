/*
 * Keeps the achievements triggered in this session in a static list and reports each one to Play
 * Games once the player is signed in. The GP_LOGIN pref decides whether Initialize signs in or
 * signs out. Open shows the achievements UI when signed in. Otherwise it sets GP_LOGIN and signs
 * in, and a successful sign-in reports every triggered type.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
///  Google Play Games achievements: unlocked ones are kept here and reported once the player is signed in
/// </summary>
public class AchievementsManager : ASingleton<AchievementsManager>
{
	public static List<AchivementType> Triggered = new List<AchivementType>();
	/// <summary>
	/// Types the service has confirmed, so report skips them; entries are added only from a
	/// successful unlock callback.
	/// </summary>
	static List<AchivementType> reported = new List<AchivementType>();

	public void Initialize()
	{
		if (PlayerPrefs.GetInt("GP_LOGIN", 0) == 1)
		{
			PlayGamesService.SignIn(success => {
				Debug.Log("AchievementsManager: sign in " + success);
				if (success)
				{
					for (int i = 0; i < Triggered.Count; i++)
						report(Triggered[i]);
				}
			});
		}
		else
		{
			PlayGamesService.SignOut();
		}
	}

	public void Open()
	{
		if (PlayGamesService.IsSignedIn)
		{
			PlayGamesService.ShowAchievementsUI();
		}
		else
		{
			PlayerPrefs.SetInt("GP_LOGIN", 1);
			Initialize();
		}
	}

	public void ResetAll()
	{
		Triggered.Clear();
		reported.Clear();
		PlayGamesService.ResetAllAchievements(success => Debug.Log("AchievementsManager: reset " + success));
	}

	public static void TriggerAchievement(AchivementType type)
	{
		if (!Triggered.Contains(type))
		{
			Triggered.Add(type);
			Debug.Log("AchievementsManager: achievement " + type);
		}
		// Reported even if already triggered, because an earlier report may have been skipped
		// while signed out or may have failed.
		report(type);
	}

	static void report(AchivementType type)
	{
		if (!PlayGamesService.IsSignedIn || reported.Contains(type))
			return;
		PlayGamesService.UnlockAchievement(type.ToString(), success => {
			if (success)
				reported.Add(type);
		});
	}
}
