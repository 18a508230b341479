/*
 * Shows the hero statistics panel. The header holds name, level and experience. The top block
 * holds attack and mana costs and the damage of each element for inventory slots 0 and 1, plus the
 * player's resistances. The bottom list shows the counters saved in SaveData.GameStatistics, built
 * once by Initialize from gameStatsInfos; each row is a GameStatsItem that keeps itself current
 * afterwards. OnOpen recomputes the header and top block on every call and registers OnClose as
 * the hardware back handler, which OnClose and OnBack remove.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
/// <summary>
/// One inspector entry for a list row: the statistic to show, its icon, and the localization key of
/// its caption. OnValidate overwrites name with the statistic's type name.
/// </summary>
[Serializable]
public class GameStatsInfo
{
	public string name = "stat";
	public GameStatsType statsType;
	public Sprite iconSP;
	public string infoTxt;
	public GameStatsInfo()
	{
	}
}
public class GameStatisticsContainer : MonoBehaviour
{
	[Header("Header")]
	public UILabel labelHeroName;
	public UILabel labelExpValue;
	public UILabel labelLevelValue;
	[Header("Top")]
	public UILabel labelApClose;
	public UILabel labelMpClose;
	public UILabel labelDmgClose;
	public UILabel labelFireClose;
	public UILabel labelIceClose;
	public UILabel labelPoisClose;
	public UILabel labelLighClose;
	public UILabel labelApRange;
	public UILabel labelMpRange;
	public UILabel labelDmgRange;
	public UILabel labelFireRange;
	public UILabel labelIceRange;
	public UILabel labelPoisRange;
	public UILabel labelLighRange;
	public UILabel labelArmor;
	public UILabel labelFireArmor;
	public UILabel labelIceArmor;
	public UILabel labelPoisArmor;
	public UILabel labelLighArmor;
	[Header("Bottom")]
	public GameObject itemPrefab;
	public GameObject parentContainer;
	public UIScrollView scrollView;
	/// <summary>
	/// Guards Initialize so rows are created once, whether Start or FillList runs first.
	/// </summary>
	private bool wasInit;
	private List<GameStatsItem> itemsAdded = new List<GameStatsItem>();
	private PersistenceData persistanceData;
	public List<GameStatsInfo> gameStatsInfos = new List<GameStatsInfo>();
	public GameObject buffsContainer;
	public GameStatisticsContainer()
	{
	}
	/// <summary>
	/// Makes sure the saved statistics array holds exactly 9 counters before any row reads it. A
	/// missing array is created with zeros. Any other length is resized, which truncates or pads
	/// with zeros; for example, 7 entries become 9 with two trailing zeros.
	/// </summary>
	private void Initialize()
	{
		this.wasInit = true;
		this.persistanceData = MonoBehaviourSingleton<PersistenceData>.Instance;
		if(this.persistanceData.SaveData.GameStatistics == null)
		{
			this.persistanceData.SaveData.GameStatistics = new int[9];
		}
		if(this.persistanceData.SaveData.GameStatistics.Length != 9)
		{
			Array.Resize<int>(ref this.persistanceData.SaveData.GameStatistics, 9);
		}
		// Creates one row per entry in list order. The template is hidden afterwards and the grid
		// is laid out once.
		for(int i = 0; i < this.gameStatsInfos.Count; i++)
		{
			GameStatsInfo gameStatsInfo = this.gameStatsInfos[i];
			GameStatsItem component = NGUITools.AddChild(this.parentContainer, this.itemPrefab).GetComponent<GameStatsItem>();
			component.Init(this.persistanceData, gameStatsInfo.statsType, gameStatsInfo.iconSP, gameStatsInfo.infoTxt);
			component.gameObject.SetActive(true);
			this.itemsAdded.Add(component);
		}
		this.itemPrefab.SetActive(false);
		this.parentContainer.GetComponent<UIGrid>().Reposition();
		// Buff icons are initialized once here and refreshed on every OnOpen.
		if(this.buffsContainer)
		{
			BuffIconElem[] componentsInChildren = this.buffsContainer.GetComponentsInChildren<BuffIconElem>(true);
			for(int j = 0; j < componentsInChildren.Length; j++)
			{
				componentsInChildren[j].Initialize();
			}
		}
	}
	/// <summary>
	/// Blocks full-screen input each time the panel becomes active in the Board scene.
	/// </summary>
	private void OnEnable()
	{
		if(SceneManager.GetActiveScene().name.Equals("Board"))
		{
			Debug.Log("disable input " + base.name);
			MonoBehaviourSingleton<InputController>.Instance.SetBlockFullScreen(true);
		}
	}
	/// <summary>
	/// Builds the list on the first frame unless OnOpen already did it through FillList.
	/// </summary>
	private void Start()
	{
		if(!this.wasInit)
		{
			this.Initialize();
		}
	}
	public void FillList()
	{
		if(!this.wasInit)
		{
			this.Initialize();
		}
	}
	/// <summary>
	/// Hides the panel. In the Board scene it also releases the input block taken in OnEnable, and
	/// it removes the back handler added by OnOpen.
	/// </summary>
	public void OnClose()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		base.gameObject.SetActive(false);
		if(SceneManager.GetActiveScene().name == "Board")
		{
			MonoBehaviourSingleton<InputController>.Instance.SetBlockFullScreen(false);
		}
		HardwareButtonService.RemoveListener(new Action(this.OnClose));
	}
	/// <summary>
	/// In the Board scene, calls ToggleBackpack(false) when the backpack's object is inactive. It
	/// then hides this panel and removes both back handlers.
	/// </summary>
	public void OnBack()
	{
		if(SceneManager.GetActiveScene().name == "Board" && !MonoBehaviourSingleton<Holder>.Instance.backpackLogic.gameObject.activeSelf)
		{
			MonoBehaviourSingleton<Holder>.Instance.backpackLogic.ToggleBackpack(false);
		}
		base.gameObject.SetActive(false);
		HardwareButtonService.RemoveListener(new Action(this.OnClose));
		HardwareButtonService.RemoveListener(new Action(this.OnBack));
	}
	public void OnOpen()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		base.gameObject.SetActive(true);
		HardwareButtonService.AddListener(new Action(this.OnClose));
		BackpackLogic backpackLogic = MonoBehaviourSingleton<Holder>.Instance.backpackLogic;
		PlayerStats playerStats = MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats;
		// The saved portrait id counts from 0 while the name keys count from 1, so id 0 reads
		// "hero_name_1".
		this.labelHeroName.text = Localization.Get("hero_name_" + (MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlayerPortraitId + 1));
		this.labelLevelValue.text = (playerStats.Level + 1).ToString();
		// Shows the current experience against the Levels entry at the current level index. For
		// example, level 2 shows StatsExp / Levels[2].
		this.labelExpValue.text = playerStats.StatsExp + " / " + MonoBehaviourSingleton<PlayerLogic>.Instance.playerStatsSO.Levels[playerStats.Level];
		int num = 0;
		int num2 = 0;
		int value = 0;
		int value2 = 0;
		int value3 = 0;
		int value4 = 0;
		int value5 = 0;
		DamageInfo damageInfo = null;
		// Slot 0 fills the first column. Each damage value is the item's own plus the matching
		// part of its set bonus, when a bonus exists. For example, fire 5 with a bonus of 3 shows
		// 8. An empty slot leaves every value at 0.
		GameItem gameItem = backpackLogic.GetInventoryItem(0);
		if(gameItem != null)
		{
			damageInfo = gameItem.GetItemSetBonusDamage();
		}
		else
		{
			damageInfo = null;
		}
		if(gameItem)
		{
			num = gameItem.GetUseAttackPoints();
			num2 = gameItem.GetUseManaPoints();
			value = gameItem.GetDamage();
			if(damageInfo != null)
			{
				value += damageInfo.damage;
			}
			value2 = gameItem.GetDamageFire();
			if(damageInfo != null)
			{
				value2 += damageInfo.fireDmg;
			}
			value3 = gameItem.GetDamageIce();
			if(damageInfo != null)
			{
				value3 += damageInfo.iceDmg;
			}
			value4 = gameItem.GetDamagePoison();
			if(damageInfo != null)
			{
				value4 += damageInfo.poisonDmg;
			}
			value5 = gameItem.GetDamageLighting();
			if(damageInfo != null)
			{
				value5 += damageInfo.lightingDmg;
			}
		}
		int num3 = 0;
		int num4 = 0;
		int value6 = 0;
		int value7 = 0;
		int value8 = 0;
		int value9 = 0;
		int value10 = 0;
		// Slot 1 fills the second column in the same way, and damageInfo is recomputed for this
		// item.
		gameItem = backpackLogic.GetInventoryItem(1);
		if(gameItem != null)
		{
			damageInfo = gameItem.GetItemSetBonusDamage();
		}
		else
		{
			damageInfo = null;
		}
		if(gameItem)
		{
			num3 = gameItem.GetUseAttackPoints();
			num4 = gameItem.GetUseManaPoints();
			value6 = gameItem.GetDamage();
			if(damageInfo != null)
			{
				value6 += damageInfo.damage;
			}
			value7 = gameItem.GetDamageFire();
			if(damageInfo != null)
			{
				value7 += damageInfo.fireDmg;
			}
			value8 = gameItem.GetDamageIce();
			if(damageInfo != null)
			{
				value8 += damageInfo.iceDmg;
			}
			value9 = gameItem.GetDamagePoison();
			if(damageInfo != null)
			{
				value9 += damageInfo.poisonDmg;
			}
			value10 = gameItem.GetDamageLighting();
			if(damageInfo != null)
			{
				value10 += damageInfo.lightingDmg;
			}
		}
		int num5 = 0;
		int num6 = 0;
		int num7 = 0;
		int num8 = 0;
		int num9 = 0;
		// Picks each resistance by type, with Physical going to the armor label. A type that is
		// absent stays 0, and a repeated type keeps its last value.
		List<DamageTypeInfo> resistances = MonoBehaviourSingleton<PlayerLogic>.Instance.GetResistances();
		for(int i = 0; i < resistances.Count; i++)
		{
			if(resistances[i].type == DamageType.Physical)
			{
				num5 = resistances[i].value;
			}
			else if(resistances[i].type == DamageType.Fire)
			{
				num6 = resistances[i].value;
			}
			else if(resistances[i].type == DamageType.Ice)
			{
				num7 = resistances[i].value;
			}
			else if(resistances[i].type == DamageType.Poison)
			{
				num8 = resistances[i].value;
			}
			else if(resistances[i].type == DamageType.Lighting)
			{
				num9 = resistances[i].value;
			}
		}
		this.labelApClose.text = num.ToString();
		this.labelMpClose.text = num2.ToString();
		this.labelDmgClose.text = value.ToString();
		this.labelFireClose.text = value2.ToString();
		this.labelIceClose.text = value3.ToString();
		this.labelPoisClose.text = value4.ToString();
		this.labelLighClose.text = value5.ToString();
		this.labelApRange.text = num3.ToString();
		this.labelMpRange.text = num4.ToString();
		this.labelDmgRange.text = value6.ToString();
		this.labelFireRange.text = value7.ToString();
		this.labelIceRange.text = value8.ToString();
		this.labelPoisRange.text = value9.ToString();
		this.labelLighRange.text = value10.ToString();
		this.labelArmor.text = num5.ToString();
		this.labelFireArmor.text = num6.ToString();
		this.labelIceArmor.text = num7.ToString();
		this.labelPoisArmor.text = num8.ToString();
		this.labelLighArmor.text = num9.ToString();
		// Builds the list on the first open if Start hasn't run yet.
		this.FillList();
		if(this.buffsContainer)
		{
			BuffIconElem[] componentsInChildren = this.buffsContainer.GetComponentsInChildren<BuffIconElem>(true);
			for(int j = 0; j < componentsInChildren.Length; j++)
			{
				componentsInChildren[j].Refresh();
			}
		}
		// Returns the scroll bar and view to the top on every open.
		this.scrollView.verticalScrollBar.value = 0f;
		this.scrollView.ResetPosition();
	}
	/// <summary>
	/// Runs in the editor and renames each entry after its statistic type, so the list reads by
	/// type.
	/// </summary>
	private void OnValidate()
	{
		for(int i = 0; i < this.gameStatsInfos.Count; i++)
		{
			this.gameStatsInfos[i].name = this.gameStatsInfos[i].statsType.ToString();
		}
	}
}
