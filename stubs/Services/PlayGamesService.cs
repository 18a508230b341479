// Stands in for the Google Play Games sign-in and achievements service. Nobody is signed in here:
// sign-in fails, so nothing is ever reported to the service.
using System;

public static class PlayGamesService
{
	public static bool IsSignedIn { get { return false; } }

	public static void SignIn(Action<bool> onFinished)
	{
		if (onFinished != null)
			onFinished(false);
	}

	public static void SignOut()
	{
	}

	public static void UnlockAchievement(string achievementId, Action<bool> onFinished)
	{
		if (onFinished != null)
			onFinished(IsSignedIn);
	}

	public static void ShowAchievementsUI()
	{
	}

	public static void ResetAllAchievements(Action<bool> onFinished)
	{
		if (onFinished != null)
			onFinished(IsSignedIn);
	}
}
