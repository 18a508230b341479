// The Board scene's in-level tutorials (B128–B134): the Holder's overlay layer and tutorial prefabs (text frame,
// pointers, overlay), each tutorial's feather line, the HUD/backpack buttons the tutorials point at and lock.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	static void BuildBoardTutorials(Holder holder)
	{
		HolderPrefabs(holder);
		Child(holder.prefabPointerHand3.transform, "pointer"); Child(holder.prefabPointerHand3.transform, "pointer2"); // Victory's hands on the first two chests
		holder.overlayLayer = Child(holder.transform, "OverlayLayer");
		var bp = holder.backpackLogic;
		// the HUD's backpack button and the backpack's own buttons
		var hud = Child(holder.transform, "TutorialButtons");
		hud.transform.localPosition = new Vector3(250, -450, 0); // above the player's HUD
		var gui = MonoBehaviourSingleton<MainGUI>.Instance;
		var btnBackpack = FlowButton(gui.playerHUD.transform, "btnBackpack", () => bp.ToggleBackpack()).gameObject; // the hero's portrait
		PlayerHud(gui, btnBackpack);
		var btnClose = FlowButton(bp, "btnCloseBackpack", bp.OnClose).gameObject;
		var btnQuests = FlowButton(bp, "btnQuests", QuestList(holder).OnOpen).gameObject;
		var btnStatistics = FlowButton(bp, "btnStatistics", null).gameObject;
		var btnLevelUp = FlowButton(hud.transform, "btnLevelUp", null).gameObject;
		var dragArea = Child(bp.transform, "DragItemsArea"); dragArea.AddComponent<BoxCollider>();
		bp.gameObject.AddComponent<BoxCollider>(); // the backpack's backdrop: a drop on a slot switched off falls on it
		// the equipment slots as in the town's backpack: typed, with colliders, the named ones the code asks for
		var inv = bp.InventorySlotsContainer.GetComponentsInChildren<BackpackDragAndDropContainer>(true);
		for (int i = 0; i < inv.Length; i++) { inv[i].gameObject.AddComponent<BoxCollider>(); inv[i].ValidItemType = inventorySlotTypes[i]; }
		(bp.inventoryWeaponCloseSlot, bp.inventoryWeaponRangeSlot) = (inv[0], inv[1]);
		(bp.inventoryMagicSlot_1, bp.inventoryMagicSlot_2, bp.inventoryMagicSlot_3) = (inv[2], inv[3], inv[4]);
		bp.prefabFrameItemSlot.AddComponent<BoxCollider>();
		gui.PopupItem = ItemCard(gui.transform, "PopupItem"); // a backpack item's tap
		EnemyStats(holder);
		bp.chestTimerPrefab = Engine.NewPrefab("ChestTimer"); Child(bp.chestTimerPrefab.transform, "Label").AddComponent<UILabel>(); // a started chest's countdown (B133)
		SceneManager.sceneLoaded -= AfterBoardTutorialsLoaded;
		SceneManager.sceneLoaded += AfterBoardTutorialsLoaded;
		var popup = gui.levelupPopup = Child<LevelUpPopup>(gui, "LevelUpPopup"); // "level up!": level, points, a button Levelup locks
		(popup.labelLevel, popup.labelPoints) = (Child<UILabel>(popup, "Level"), Child<UILabel>(popup, "Points"));
		Child<UIButton>(popup, "Button");
		popup.gameObject.SetActive(false);
		// the win screen and its summary (the town's level window: quests, stars, three star chests) as Victory walks them (B134)
		gui.containerLevelSelect = LevelSelectWindow(gui.transform);
		gui.winGameScreen = Child<WinGameScreen>(gui, "WinGameScreen");
		gui.winGameScreen.levelSelectContainer = gui.containerLevelSelect;
		Buttons(gui.winGameScreen, "btnAdGo", "btnDiamondsGo");
		gui.winGameScreen.btnContinueGo = FlowButton(gui.winGameScreen, "btnContinueGo", gui.winGameScreen.OnContinue).gameObject; // the win screen's way to the summary
		Buttons(gui.containerLevelSelect, "RestartBtn", "SummaryToTownBtn");
		// the settings (under the Holder, where GameManager.SetCheats looks; MainGUI's and InputController's too) with the cheat
		// buttons it shows only when cheats are on (B136)
		var settings = Child<SettingsContainer>(holder, "SettingsContainer");
		gui.settingsContainer = settings;
		FlowButton(settings, "HackAddExp", () => MonoBehaviourSingleton<MainGUI>.Instance.levelupContainer.Hack_Add_100Exp());
		FlowButton(settings, "HackAddChest", bp.Hack_AddChestToSlot);
		SettingsButtons(settings, board: true);
		settings.immortalToggle = Child<UIToggle>(settings.buttonsContainer.transform, "ToggleImmortal");
		settings.immortalToggle.gameObject.AddComponent<BoxCollider>();
		settings.immortalToggle.onChange.Add(new EventDelegate(settings.OnImmortal));
		var chestSlots = bp.ChestSlotsContainer.GetComponentsInChildren<BackpackDragAndDropContainer>(true).Select(s => s.gameObject).ToArray();
		foreach (var t in holder.tutorials)
		{
			var line = Child<LineDrawer>(t, "LineDrawer");
			line.trail = Child<TrailRenderer>(line, "Trail");
			line.trail.sharedMaterial = new Material { name = "trail" };
			line.lineTransf = line.trail.transform;
			line.featherSptite = Child<UI2DSprite>(line, "Feather");
			line.featherTransf = line.featherSptite.transform;
			line.ps = Child<ParticleSystem>(line, "ps");
			line.cam = line.camUI = Camera.main;
			t.lineDrawer = line;
		}
		var start = holder.tutorials.OfType<Tutorial_GameplayStart>().First();
		start.btnBackpack = btnBackpack; start.btnCloseBackpack = btnClose; start.btnQuests = btnQuests;
		start.btnStatistics = btnStatistics; start.btnLevelUp = btnLevelUp; start.chestsSlots = chestSlots;
		start.frameItems = bp.backpackRowsItemsContainer; start.dragItemsArea = dragArea;
		start.itemsScrollView = bp.backpackRowsItemsContainer.GetComponent<UIScrollView>();
		var play = holder.tutorials.OfType<Tutorial_GameplayPlay>().First();
		play.btnBackpack = btnBackpack; play.btnCloseBackpack = btnClose; play.btnQuests = btnQuests;
		play.btnStatistics = btnStatistics; play.btnLevelUp = btnLevelUp;
		var crystals = Engine.NewPrefab("CrystalsWindow"); crystals.AddComponent<UIWidget>(); // "where health comes from", closed by its button
		FlowButton(Child(crystals.transform, "frame").transform, "btnClose", null);
		play.prefabCrustalsWindow = crystals;
		play.inventoryContainer = bp.InventorySlotsContainer; play.packContainer = bp.backpackRowsItemsContainer; play.chestContainer = bp.ChestSlotsContainer;
	}

	/// The player's HUD (ContainerPlayer): stat labels and bars, the portrait (the backpack button), the level-up icon, the chest icon.
	static void PlayerHud(MainGUI gui, GameObject portrait)
	{
		var hud = gui.playerHUD.AddComponent<ContainerPlayer>();
		foreach (var f in typeof(ContainerPlayer).GetFields().Where(f => f.FieldType == typeof(UILabel)))
			f.SetValue(hud, Child<UILabel>(hud, f.Name));
		foreach (var f in typeof(ContainerPlayer).GetFields().Where(f => f.FieldType == typeof(UI2DSprite) && f.Name != "SprPlayer"))
			f.SetValue(hud, Child<UI2DSprite>(hud, f.Name));
		hud.SprPlayer = portrait.AddComponent<UI2DSprite>();
		hud.ChestSprArry = Enumerable.Range(0, 4).Select(i => Sprite.Blank("chest" + i)).ToArray();
		hud.NewChestIcon = Child<UI2DSprite>(hud, "NewChestIcon").gameObject; hud.NewChestIcon.SetActive(false);
		hud.iconLevelUp = Child(gui.playerHUD.transform, "iconLevelUp"); hud.iconLevelUp.SetActive(false);
		foreach (var n in new[] { "healthBarDanger", "dangerFullScreenLoop" })
		{
			var t = Child<TweenAlpha>(hud, n); t.enabled = false; t.gameObject.SetActive(false);
			typeof(ContainerPlayer).GetField(n).SetValue(hud, t);
		}
	}

	/// The chest popup's diamond price that ChestFoundBackpack zeroes (its backdrop and Frame/btnClose, which it locks: ChestWindows).
	static void AfterBoardTutorialsLoaded(Scene s, LoadSceneMode m)
	{
		SceneManager.sceneLoaded -= AfterBoardTutorialsLoaded;
		var popup = MonoBehaviourSingleton<Holder>.Instance.openChestPopup;
		if (!popup.labelDiamonds) popup.labelDiamonds = Child<UILabel>(popup, "LabelDiamonds");
		// the level-up window's labels and bars, its black backdrop (B132)
		var lu = MonoBehaviourSingleton<MainGUI>.Instance.levelupContainer;
		foreach (var f in typeof(LevelUpContainer).GetFields().Where(f => (f.FieldType == typeof(UILabel) || f.FieldType == typeof(UI2DSprite)) && f.Name != nameof(lu.resetLabel)))
			f.SetValue(lu, Child(lu.transform, f.Name).AddComponent(f.FieldType));
		Child(lu.transform, "BLACK").AddComponent<OnClickNGUI>();
	}

	/// The enemy stats window (a long press on an enemy; GameplayPlay's step 10): its labels, icons, skill list and close button.
	static void EnemyStats(Holder holder)
	{
		var stats = holder.enemyStatsContainer = Child<EnemyStatsContainer>(holder, "EnemyStatsContainer");
		stats.gameObject.AddComponent<AspectPosition>();
		foreach (var f in typeof(EnemyStatsContainer).GetFields().Where(f => f.FieldType == typeof(UILabel) || f.FieldType == typeof(UI2DSprite)))
			f.SetValue(stats, Child(stats.transform, f.Name).AddComponent(f.FieldType));
		stats.scrollView = Child<UIScrollView>(stats, "ScrollView");
		stats.enemySlider = Child<UISlider>(stats, "EnemySlider");
		stats.skillsGrid = Child<UIGrid>(stats, "SkillsGrid");
		stats.lineSkills = Child(stats.transform, "LineSkills");
		stats.descGo = Child(stats.transform, "Desc");
		stats.labelEnemyDescInfo.transform.SetParent(stats.descGo.transform, false);
		var skill = Child<UIWidget>(stats, "SkillElem");
		Child<UI2DSprite>(skill, "Icon"); Child<UILabel>(skill, "LabelName"); Child<UILabel>(skill, "LabelInfo");
		stats.prefabSkillElem = skill.gameObject;
		stats.btnClose = FlowButton(stats, "btnClose", stats.Close).gameObject;
	}
}
