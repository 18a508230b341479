/*
 * Fills the player HUD: stat labels, fill bars for attack, health, mana and experience, the
 * portrait, the level-up icon and a chest icon. UpdateContainerPlayer re-reads the stats from
 * PlayerLogic and redraws everything, so it must be called again after stats change. In the Board
 * scene the labels show current against maximum values, and a coroutine polls the backpack once a
 * second to show or hide the chest icon. In other scenes both sides of the labels show the
 * maximum. The health bar also drives two danger tweens and the heartbeat sound.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.SceneManagement;

public class ContainerPlayer : MonoBehaviour 
{
	public UILabel TxtAttack;
	public UILabel TxtHealth;
	public UILabel TxtMana;
	public UILabel TxtBread;
	public UILabel TxtMoney;
	public UILabel TxtExp;
	public UILabel TxtLvl;
	public Sprite[] ChestSprArry;

	public UI2DSprite SprAttack;
	public UI2DSprite SprHealth;
	public UI2DSprite SprMana;
	public UI2DSprite SprExp;
	public UI2DSprite SprPlayer;

	private PlayerStats playerStats;
	private PlayerStatsSO playerStatsSO;
	public TweenAlpha healthBarDanger;
	public TweenAlpha dangerFullScreenLoop;

	public UIButton btnLevelUp;
	public GameObject iconLevelUp;
	public GameObject levelUpPopup;

	public GameObject NewChestIcon;
	
	private PlayerProfileSet itemSprSet;

	// Use this for initialization
	void Start () 
	{
		UpdateContainerPlayer();
		UpdateChest(false, null);
		
		if (SceneManager.GetActiveScene().name.Equals("Board"))
			StartUpdatingChests();
	}
	
	public void UpdateContainerPlayer()
    {
        playerStats   = MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats;
        playerStatsSO = MonoBehaviourSingleton<PlayerLogic>.Instance.playerStatsSO;

		updateUIStatsNumber();
		updateUIStatsBarAttack();
		updateUIStatsBarHealth();
		updateUIStatsBarMana();
		updateUIStatsBarExp();
		updatePlayerPortrait();
		updateUILevelUp();
    }

	private void updatePlayerPortrait()
	{
		if (itemSprSet == null)
			itemSprSet = Resources.Load<PlayerProfileSet>("SpriteSets/PlayerProfileSet");
		SprPlayer.sprite2D = itemSprSet.GetSpriteId(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlayerPortraitId, 2);
	}

	public void UpdateChest(bool show, GameItem item)
	{
		Sprite spr = null;
		if (item != null)
		{
			// The four preset ids map to ChestSprArry entries 0 to 3 in order. Any other item
			// leaves the current sprite in place but still shows or hides the icon.
			if (item.preset.id == 70000)
				spr = ChestSprArry[0];
			else if (item.preset.id == 70001)
				spr = ChestSprArry[1];
			else if (item.preset.id == 70002)
				spr = ChestSprArry[2];
			else if (item.preset.id == 70003)
				spr = ChestSprArry[3];
		}
		if (NewChestIcon != null)
		{
			if (spr != null)
				NewChestIcon.GetComponent<UI2DSprite>().sprite2D = spr;
			NewChestIcon.SetActive(show);
			// Scale is reset to half on every call.
			NewChestIcon.transform.localScale = new Vector3(.5f, .5f, 1f);
		}
	}

	public void StartUpdatingChests()
	{
		StopCoroutine("Do_CheckChests");
		StartCoroutine("Do_CheckChests");
	}

	private IEnumerator Do_CheckChests()
	{
		BackpackLogic backpackLogic = MonoBehaviourSingleton<Holder>.Instance.backpackLogic;

		while (true)
		{
			System.Collections.Generic.List<GameItem> chests = backpackLogic.GetChestsGameItems();
			bool isChestCompleted = false;
			for (int i = 0; i < chests.Count; i ++)
			{
				GameItem chest = chests[i];
				if (chest.IsChestCompleted())
				{
					isChestCompleted = true;
					// The icon is set only while the backpack object is inactive and the icon is
					// not already shown; the first completed chest found wins.
					if (!backpackLogic.gameObject.activeSelf && NewChestIcon && !NewChestIcon.activeSelf)
					{
						UpdateChest(true, chest);
					}
					break;				
				}
			}
			// With no completed chest left, a shown icon is hidden again.
			if (!isChestCompleted && NewChestIcon && NewChestIcon.activeSelf)
				UpdateChest(false, null);

			yield return new WaitForSeconds(1f);
		}
	}

	private Sprite getChestSpr(GameItem item)
	{
		return null;
	}
	
	private void updateUIStatsNumber()
	{
		if (SceneManager.GetActiveScene().name == "Board")
		{
			// Health is rounded up, so any fraction left shows as at least 1.
			int statHP = Mathf.CeilToInt(playerStats.StatsHealth);
			TxtHealth.text		= statHP + "/" + ((int)playerStats.MaxHealth);
			TxtAttack.text		= ((int)playerStats.StatsAttack) + "/" + ((int)playerStats.MaxAttack);
			TxtMana.text		= ((int)playerStats.StatsMana) + "/" + ((int)playerStats.MaxMana);
		}
		else
		{
			TxtHealth.text		= ((int)playerStats.MaxHealth) + "/" + ((int)playerStats.MaxHealth);
			TxtAttack.text		= ((int)playerStats.MaxAttack) + "/" + ((int)playerStats.MaxAttack);
			TxtMana.text		= ((int)playerStats.MaxMana) + "/" + ((int)playerStats.MaxMana);
		}

		TxtBread.text		= playerStats.StatsBread.ToString();
		
		if (TxtMoney != null)
		{
			TxtMoney.text		= playerStats.StatsMoney.ToString();
		}
		if (TxtExp != null)
		{
			// Levels[Level] is the experience total for the next level; the level label below is
			// one-based.
			TxtExp.text		= playerStats.StatsExp + " / " + playerStatsSO.Levels[playerStats.Level];
		}
		if (TxtLvl != null)
		{
			TxtLvl.text		= playerStats.Level + 1 + "";
		}
	}
	
	private void updateUIStatsBarAttack()
	{
		SprAttack.fillAmount = playerStats.StatsAttack / playerStats.MaxAttack;
	}

	private void updateUIStatsBarHealth()
	{
		SprHealth.fillAmount = playerStats.StatsHealth / playerStats.MaxHealth;
		if (healthBarDanger)
		{
			if (SprHealth.fillAmount > .5f)
			{
				if (healthBarDanger.gameObject.activeSelf)
				{
					healthBarDanger.gameObject.SetActive(false);
					healthBarDanger.tweenFactor = 0f;
					healthBarDanger.enabled = false;
				}
			}
			else
			{
				// Below half health the tween speeds up as fill drops: fill 0.3 gives Lerp(0.5,
				// 1.25, 0.6) = 0.95 seconds, and fill 0.1 gives 0.65.
				float speed = Mathf.Lerp(.5f, 1.25f, SprHealth.fillAmount / .5f);
				if (!healthBarDanger.gameObject.activeSelf)
				{
					healthBarDanger.gameObject.SetActive(true);
					healthBarDanger.enabled = true;
					healthBarDanger.PlayForward();
				}
				healthBarDanger.duration = speed;
			}

			// At zero health the full-screen loop and heartbeat stop; between zero and a quarter
			// they run.
			if (SprHealth.fillAmount > 0)
			{
				if (dangerFullScreenLoop)
				{
					if (SprHealth.fillAmount > .25f)
					{
						if (dangerFullScreenLoop.enabled)
						{
							dangerFullScreenLoop.tweenFactor = 0f;
							dangerFullScreenLoop.enabled = false;
							dangerFullScreenLoop.gameObject.SetActive(false);
							MonoBehaviourSingleton<SndManager>.Instance.PlayHeartBeat(false);
						}
					}
					else
					{
						if (!dangerFullScreenLoop.enabled)
						{
							dangerFullScreenLoop.gameObject.SetActive(true);
							MonoBehaviourSingleton<SndManager>.Instance.PlayHeartBeat(true);
							dangerFullScreenLoop.PlayForward();
							dangerFullScreenLoop.enabled = true;
						}
						if (dangerFullScreenLoop)
						{
							// Lower health raises the tween's target alpha: fill 0.2 gives Lerp(1,
							// 0.33, 0.4), about 0.73.
							dangerFullScreenLoop.to = Mathf.Lerp(1f, .33f, SprHealth.fillAmount / .5f);
						}
					}
				}
			}
			else
			{
				if (dangerFullScreenLoop && dangerFullScreenLoop.enabled)
				{
					dangerFullScreenLoop.tweenFactor = 0f;
					dangerFullScreenLoop.enabled = false;
					dangerFullScreenLoop.gameObject.SetActive(false);
					MonoBehaviourSingleton<SndManager>.Instance.PlayHeartBeat(false);
				}
			}
		}
	}

	private void updateUIStatsBarMana()
	{
		SprMana.fillAmount = playerStats.StatsMana / playerStats.MaxMana;
	}

	private void updateUIStatsBarExp()
	{
		// Above level 0 the bar measures progress between the previous and current thresholds:
		// with thresholds 100 and 250 and 175 experience, (175-100)/(250-100) = 0.5.
		if (playerStats.Level == 0)
		{
			SprExp.fillAmount = (float)playerStats.StatsExp / (float)playerStatsSO.Levels[playerStats.Level];
		}
		else
		{
			SprExp.fillAmount = (float)(playerStats.StatsExp - playerStatsSO.Levels[playerStats.Level - 1]) / (float)(playerStatsSO.Levels[playerStats.Level] - playerStatsSO.Levels[playerStats.Level - 1]);
		}
	}

	private void updateUILevelUp()
	{
		if (playerStats.PointsToSpend > 0)
		{
			// The level-up tutorial starts only in the Board scene at Level 1, if it exists, is
			// not yet recorded in PersistenceData, tutorials are enabled, and it is neither
			// completed nor running.
			if (SceneManager.GetActiveScene().name.Equals("Board") && playerStats.Level == 1)
			{
				Debug.Log("1st lvl - tutorial");
				TutorialBase levelUpTask = MonoBehaviourSingleton<Holder>.Instance.GetTutororial("Tutorial_Levelup");
				if (levelUpTask != null)
				if (!MonoBehaviourSingleton<PersistenceData>.Instance.GetTutorial(levelUpTask.id))
				if (!ASingleton<GameManager>.Instance.disableTutorials)
				if (!levelUpTask.IsCompleted())
				if (!levelUpTask.IsWorking())
				{
					levelUpTask.StartTutorial();
				}
			}
			if (iconLevelUp)
			{
				iconLevelUp.SetActive(true);
			}
		}
		else if (iconLevelUp)
		{
			iconLevelUp.SetActive(false);
		}
	}
}
