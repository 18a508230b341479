/*
 * Serializable store of player progress, currency totals and ad, subscription and reward state.
 * GetCloudData and SetCloudData carry eleven fields as one comma-separated string in a fixed
 * order, and loading also recomputes Level from the experience table. CanUseChestByAd gates the ad
 * chest by its id, a tutorial and a cooldown.
 */
using System;
using System.Globalization;
using UnityEngine;

[Serializable]
public class PlayerStats {
	/// <summary>
	/// Punkty do wydania
	/// </summary>
	public int PointsToSpend;
	
	public int Magic;
	// current player level
	public int Level;
	
	// Attack Points
	public float StatsAttack;
	// Health Points
	public float StatsHealth;

	public float StatsMana;
	// Bread Points
	public int StatsBread;
	
	// Current level player experience
	public int StatsExp;
	// Money
	public int StatsMoney;
	// Diamonds
	public int StatsDiamonds;
	
	public int DiamondsSpentTotal;
	// Diamonds get
	public int DiamondsGetTotal;
	// Diamonds bought
	public int DiamondsBuyTotal;

	public int InAppBuyTotal;
	// For easier balance
	public float MaxAttack = 30;
	public float MaxHealth = 30;
	public float MaxMana = 30;

	public bool FBPrize;
	
	/// <summary>
	/// state
	/// 0 Hja hja
	/// 1 Full facebook sharing prize is here
	/// 2 Facebook sharing prize is gone
	/// </summary>
	public int RateStatus;
	// tur dla fb like
	public int RateFBCounter;

	public int MultiTutState;

	public int LastDayReward = -1;
	public DateTime SubDate;
	public int PushQuestion;

	public bool IsSubscribe;
	public bool ChestByAdIs;
	/// <summary>
	/// Starts at a fixed early time, so a fresh record measures the ad cooldown from then.
	/// </summary>
	public DateTime LastChestByAd = new DateTime(2017,1,1);

	public int VipPackCounter;

	public bool CanUseChestByAd(int chestId)
	{
		// Only chest id 70000 can be opened by ad.
		if (chestId != 70000)
			return false;
		// While that tutorial exists and is not completed, the ad chest is blocked.
		var gameplayPlayTutorial = MonoBehaviourSingleton<Holder>.Instance.GetTutororial("Tutorial_GameplayPlay");
		if (gameplayPlayTutorial != null && !gameplayPlayTutorial.IsCompleted())
			return false;
		// Allowed once the time since LastChestByAd reaches the ads manager's SecChestByAds
		// seconds.
		var span = DateTime.Now - LastChestByAd;
		return span.TotalSeconds >= ASingleton<AdsManager>.Instance.SecChestByAds;
	}

	public DateTime LastInterAd = new DateTime(2017,1,1);

	
	public string GetCloudData() {
		// Field order here must match the indexes in SetCloudData. Floats use invariant culture,
		// so a comma never appears as a decimal separator.
		string s = StatsExp.ToString() + ',' + StatsMoney.ToString() + ',' + StatsDiamonds.ToString() + ',' + MaxAttack.ToString(CultureInfo.InvariantCulture) + ',' + MaxHealth.ToString(CultureInfo.InvariantCulture) + ',' + MaxMana.ToString(CultureInfo.InvariantCulture)+
			',' + PointsToSpend.ToString() + ',' + DiamondsSpentTotal.ToString() + ',' + DiamondsGetTotal.ToString() + ',' + DiamondsBuyTotal.ToString() + ',' + InAppBuyTotal.ToString();
		return s;
	}
	
	public void SetCloudData(string data) {
		// An empty string leaves every field unchanged; otherwise the string is expected to hold
		// the eleven fields in GetCloudData's order.
		if (data.Length == 0)
			return;
		string[] rows = data.Split(',');
		StatsExp = Convert.ToInt32(rows[0]);
		StatsMoney = Convert.ToInt32(rows[1]);
		StatsDiamonds = Convert.ToInt32(rows[2]);
		MaxAttack = (float)Convert.ToDouble(rows[3], CultureInfo.InvariantCulture);
		MaxHealth = (float)Convert.ToDouble(rows[4], CultureInfo.InvariantCulture);
		MaxMana = (float)Convert.ToDouble(rows[5], CultureInfo.InvariantCulture);

		PointsToSpend = Convert.ToInt32(rows[6]);
		DiamondsSpentTotal = Convert.ToInt32(rows[7]);
		DiamondsGetTotal = Convert.ToInt32(rows[8]);
		DiamondsBuyTotal = Convert.ToInt32(rows[9]);
		InAppBuyTotal = Convert.ToInt32(rows[10]);

		
		PlayerStatsSO Stats = MonoBehaviourSingleton<PlayerLogic>.Instance.playerStatsSO;
		// Level ends as the last index whose threshold the experience reaches, plus one. For
		// example, 1150 exp against {1000, 1100, 1200, …} matches indexes 0 and 1, giving Level 2.
		for (int i = 0; i < Stats.Levels.Length; i++) {
			if (StatsExp >= Stats.Levels[i]) 	{
				Level = i;
			}
		}
		Level++;
	}
}
