// The Town rooms' inner panels: the blacksmith's storage and upgrade slots, the bestiary, the hero's level-up points, stats
// panel and statistics window, the backpack's quests list, the credits and the rate-us popup (T14, T19, T20, T27, T28, T31,
// T38); called once from BuildTown.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	static void TownRooms(Holder holder, ContainerMapMenuLogic menu)
	{
		// the blacksmith: storage (PlayerBackpack.Blacksmith) and the upgrade slot; its backpack and equipment are the hero screen's
		var smith = menu.containerBlacksmith.GetComponent<BlacksmithContainer>();
		(smith.blacksmithItems, smith.blacksmithUpgrade) = (menu.blacksmithItems, menu.blacksmithUpgrade);
		smith.containerBackpack = smith.containerInventory = menu.containerHero;
		holder.blacksmithLogic = menu.BlacksmithLogic = SmithSlots<BlacksmithLogic>(menu.blacksmithItems, BackpackDragAndDropContainer.CONTAINER_TYPE.BLACKSMITH, 12);
		holder.blacksmithUpgradeLogic = SmithSlots<BlacksmithUpgradeLogic>(menu.blacksmithUpgrade, BackpackDragAndDropContainer.CONTAINER_TYPE.BLACKSMITH_UPGRADE, 1);

		// the tavern's bestiary and the enemy card it fills
		var stats = Child<EnemyStatsContainer>(holder.transform, "EnemyStatsContainer");
		stats.gameObject.AddComponent<AspectPosition>();
		Labels(stats);
		stats.prefabSkillElem = Named(Child<UIWidget>(stats.transform, "SkillElem").gameObject, "Icon", "LabelName", "LabelInfo");
		stats.skillsGrid = Child<UIGrid>(stats.transform, "SkillsGrid");
		stats.scrollView = Child<UIScrollView>(stats.transform, "Scroll");
		stats.gameObject.SetActive(false);
		holder.enemyStatsContainer = stats;
		menu.monstersContainer = Child(menu.containerTawern.transform, "MonstersContainer");
		menu.monstersContainer.SetActive(false);
		var monsters = menu.monstersContainer.AddComponent<MonstersListContainer>();
		(monsters.Grid1, monsters.Grid2, monsters.Grid3, monsters.Grid4, monsters.Grid5) = (MonsterGrid(monsters, 1), MonsterGrid(monsters, 2),
			MonsterGrid(monsters, 3), MonsterGrid(monsters, 4), MonsterGrid(monsters, 5));
		monsters.scrollViewMonsters = ScrollWithBar(monsters.transform, "Scroll");
		var monster = Engine.NewPrefab("MonsterItem");
		var monsterButton = monster.AddComponent<UIButton>();
		monster.AddComponent<UIToggle>();
		monster.AddComponent<BoxCollider>();
		var select = monster.AddComponent<MonsterSelectMenu>();
		select.enemyStatsContainer = stats;
		monsterButton.onClick.Add(new EventDelegate(select.MonstrerClick)); // a tap shows a met monster's card
		monsters.EnemyPrefab = monster;

		// the hero screen's level-up points, opened again by its level-up button once closed
		var levelUp = LevelUp(menu.containerHero.transform);
		Labels(levelUp);
		FlowButton(menu.containerHero.transform, "btnLevelUp", levelUp.OnOpen);
		// its stats panel (ContainerPlayer, the player HUD that chests and the equipment tutorial update) and the statistics window
		var gui = holder.GetComponent<MainGUI>();
		gui.playerHUD = Child(menu.containerHero.transform, "ContainerPlayer");
		PlayerHud(gui, Child(gui.playerHUD.transform, "Portrait"));
		var statistics = StatisticsWindow(holder);
		statistics.gameObject.SetActive(false);
		Child<UIButton>(gui.playerHUD.transform, "BtnGameStatistics").onClick.Add(new EventDelegate(statistics.OnOpen));
		// the backpack's quests button: the current dungeon's quests
		Child<UIButton>(holder.backpackLogic.transform, "btnQuests").onClick.Add(new EventDelegate(QuestList(holder).OnOpen));

		// the credits (one label, its text the Localization row "credits"), scrolling up by themselves, held still by a finger on them
		// (their backdrop takes the press), over the settings until their close button
		var settings = menu.containerSettings.GetComponent<SettingsContainer>();
		var credits = Child<ScrollCreditsAnim>(settings.transform, "PopupCredits");
		OverSettings(credits);
		FlowButton(credits, "btnClose", settings.OnHideCredits);
		credits.scrollView = Child<UIScrollView>(credits.transform, "Scroll");
		var creditsText = Child<UILabel>(credits.scrollView.transform, "LabelCredits").gameObject.AddComponent<UILocalize>();
		creditsText.key = "credits";
		credits.speedVec = new Vector3(0, 40f, 0);
		credits.gameObject.SetActive(false);
		settings.PopupCredits = credits.gameObject;

		// rate us / like us on Facebook
		var rate = Child<RateFacebookPopup>(holder.transform, "RateFacebookPopup");
		rate.MenuRateus = Child(rate.transform, "MenuRateus");
		FlowButton(rate.MenuRateus.transform, "btnYes", rate.ClickYes);
		FlowButton(rate.MenuRateus.transform, "btnLater", rate.ClickLater);
		FlowButton(rate.MenuRateus.transform, "btnNo", rate.ClickNo);
		rate.MenuFacebook = Child(rate.transform, "MenuFacebook");
		FlowButton(rate.MenuFacebook.transform, "btnFacebook", rate.ClickFacebook);
		FlowButton(rate.MenuFacebook.transform, "btnClose", rate.ClickClose);
		rate.TxtFacebookPrize = Child<UILabel>(rate.MenuFacebook.transform, "TxtFacebookPrize");
		rate.MenuRateus.SetActive(false);
		rate.MenuFacebook.SetActive(false);
		rate.gameObject.SetActive(false);
		menu.RateFacebook = rate;
		Show.Views.Add(PrintRooms);
	}

	static T SmithSlots<T>(GameObject panel, BackpackDragAndDropContainer.CONTAINER_TYPE type, int count) where T : BlacksmithSlotsLogic
	{
		var logic = panel.AddComponent<T>();
		logic.slotsContainer = Child<UIGrid>(panel.transform, "Slots").gameObject;
		for (int i = 0; i < count; i++)
			Slot(logic.slotsContainer.transform, type + "Slot" + i, type, i, Item.TYPE.INVALID);
		return logic;
	}

	/// The hero statistics window (the town's and the board's): one row per statistic, its name and the save's count (T28).
	static GameStatisticsContainer StatisticsWindow(Component parent)
	{
		var stats = Child<GameStatisticsContainer>(parent.transform, "GameStatisticsContainer");
		stats.itemPrefab = Engine.NewPrefab("GameStatsItem");
		stats.itemPrefab.AddComponent<GameStatsItem>();
		stats.parentContainer = Child<UIGrid>(stats.transform, "Grid").gameObject;
		stats.scrollView = ScrollWithBar(stats.transform, "ScrollView");
		FlowButton(stats, "btnClose", stats.OnClose);
		foreach (GameStatsType t in System.Enum.GetValues(typeof(GameStatsType)))
			stats.gameStatsInfos.Add(new GameStatsInfo { name = t.ToString(), statsType = t, infoTxt = t.ToString() });
		return stats;
	}

	/// A quest's row (the dungeon window's and the quests list's): its reward button takes a done quest's experience.
	static GameObject QuestItem(Component parent)
	{
		var quest = Child<QuestItemContainer>(parent.transform, "QuestItem");
		FlowButton(quest, "RewardButton", quest.RewardButtonCicked);
		return quest.gameObject;
	}

	/// The quests list that the backpack's quests button opens (the town's and the board's): a row a quest of the current dungeon.
	static QuestListContainer QuestList(Component parent)
	{
		var list = Child<QuestListContainer>(parent.transform, "QuestListContainer");
		list.QuestItemPrefab = QuestItem(list);
		list.QuestsParent = Child<UITable>(list.transform, "Quests").gameObject;
		FlowButton(list, "btnClose", list.OnClose);
		FlowButton(list, "btnBack", list.OnBack); // back to the backpack
		list.gameObject.SetActive(false);
		return list;
	}

	static GameObject MonsterGrid(MonstersListContainer list, int n) => Child<UIGrid>(list.transform, "Grid" + n).gameObject;

	/// The NGUI labels and sprites a panel's fields name (the scene fill leaves stand-in types empty).
	static void Labels(Component owner)
	{
		foreach (var f in owner.GetType().GetFields())
			if (f.GetValue(owner) == null && (f.FieldType == typeof(UILabel) || f.FieldType == typeof(UI2DSprite)))
				f.SetValue(owner, Child(owner.transform, f.Name).AddComponent(f.FieldType));
	}

	/// `show` in Town: the blacksmith's slots, the hero's stat points, the backpack's filter, the trophy room's open panels.
	static void PrintRooms(System.IO.TextWriter o)
	{
		var pack = PersistenceData.Instance.SaveData.PlyPack;
		var s = PersistenceData.Instance.SaveData.PlyStats;
		o.WriteLine("blacksmith: storage " + string.Join(" ", System.Array.FindAll(pack.Blacksmith, id => id > 0)) + "  upgrade " + pack.BlacksmithUpgrade[0]);
		o.WriteLine("hero: points " + s.PointsToSpend + "  attack " + s.MaxAttack + "  health " + s.MaxHealth + "  mana " + s.MaxMana);
		var backpack = Holder.Instance.backpackLogic;
		if (backpack.gameObject.activeInHierarchy)
			o.WriteLine("backpack filter " + backpack.TxtGroupItem.text + ": " + string.Join(" ", backpack.backpackSlotsGrid.GetComponentsInChildren<GameItem>().Where(g => g.ActiveSort).Select(g => g.item.Id)));
		var trophy = ContainerMapMenuLogic.Instance.containerTrophy.GetComponent<TrophyContainer>();
		if (trophy.gameObject.activeInHierarchy)
			o.WriteLine("trophy panels: " + string.Join(", ", new[] { trophy.containerFriends, trophy.containerAchivs, trophy.containerQuests }.Where(p => p.activeSelf).Select(p => p.name)));
	}
}
