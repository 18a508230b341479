// The Town scene's root objects (the hub, the map, the rooms and the popups), built in code: only what the town jobs
// need; the engine stand-in fills the other serialized fields with blanks.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	static GameObject Child(Transform parent, string name)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent);
		return go;
	}

	static T Child<T>(Transform parent, string name) where T : Component => Child(parent, name).AddComponent<T>();

	/// A panel that code resizes (ResetAndUpdateAnchors on its UIWidget).
	static GameObject Panel(Transform parent, string name) => Child<UIWidget>(parent, name).gameObject;

	static void BuildTown()
	{
		var gm = new GameObject("GameManager").AddComponent<GameManager>();
		gm.cheatsEnabled = Cheats;
		FillFromResources(gm);
		new GameObject("PersistenceData").AddComponent<PersistenceData>();
		Sounds();
		var pun = new GameObject("PUN");
		pun.AddComponent<NetworkManager>().networkGame = pun.AddComponent<NetworkGameLogic>();
		pun.GetComponent<NetworkGameLogic>().pvpDungeon = Resources.Load<DungeonSO>("Dungeons/DungeonPvP");
		new GameObject("HardwareButtonService").AddComponent<HardwareButtonService>();
		var player = new GameObject("PlayerLogic").AddComponent<PlayerLogic>();
		player.prefabDropItemEffect = Engine.NewPrefab("DropItemEffect");
		player.prefabDropItemSmallEffect = Engine.NewPrefab("DropItemSmallEffect");
		var cam = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		cam.orthographic = true;
		cam.transform.position = new Vector3(0, 0, -10);
		// TownCameraControl flies the camera it sits on, kept inside the town's corners
		var camControl = cam.gameObject.AddComponent<TownCameraControl>();
		camControl.pointLeftBottom = Child(null, "PointLeftBottom").transform;
		camControl.pointLeftBottom.position = new Vector3(-4, -3, 0);
		camControl.pointRightTop = Child(null, "PointRightTop").transform;
		camControl.pointRightTop.position = new Vector3(4, 3, 0);

		var root = Child<UIPanel>(null, "UI Root").transform;
		var holder = Child<Holder>(root, "Holder");
		// Holder and MainGUI are one object: code finds "MapMenuContainer/..." paths under both (cheats, tutorials)
		var gui = holder.gameObject.AddComponent<MainGUI>();
		gui.BoxBlocker = gui.gameObject.AddComponent<BoxCollider>();
		var menu = Child<ContainerMapMenuLogic>(holder.transform, "MapMenuContainer");
		// the developer button: GameManager.SetCheats shows it only with cheats on, the menu hides it once the tutorials are off
		menu.btnDisableTut = FlowButton(holder, "HAX_DisableTutorial", menu.Hax_DisableTutorial).gameObject;
		HolderPrefabs(holder);
		holder.tutorials = new TutorialBase[] { Tutorial<Tutorial_EnterMap>(holder, 0), Tutorial<Tutorial_Map>(holder, 1),
			Tutorial<Tutorial_Equipment>(holder, 4), Tutorial<Tutorial_Tavern>(holder, 5), Tutorial<Tutorial_Mage>(holder, 6) };
		var m = menu.transform;
		menu.dungeonManager = gm.dungeonsManager;
		menu.containerTown = Child(m, "TownContainer");
		menu.containerBlacksmith = Child<BlacksmithContainer>(m, "BlacksmithContainer").gameObject;
		var shop = Child<ShopContainer>(m, "ShopContainer");
		menu.containerShop = shop.gameObject;
		shop.ShopItemsTimeSeconds = 4 * 3600;
		menu.containerMage = Child<MageContainer>(m, "MageContainer").gameObject;
		menu.containerMage.AddComponent<BoxCollider>(); // the mage's backdrop (a drop beside the magic slots falls on it)
		var baker = Child<BakerContainer>(m, "BakerContainer");
		menu.containerBaker = baker.gameObject;
		baker.loafContainer = Child<LoafsContainer>(baker.transform, "LoafsContainer");
		baker.fbTxt = Child<UILabel>(FlowButton(baker, "BtnFacebook", baker.OnFBClick), "fbTxt"); // refreshFB hides the like button once liked
		var loafs = baker.loafContainer; // its buttons are off while the loaves are full
		loafs.btnWatchAdGo = FlowButton(loafs, "btnWatchAdGo", loafs.OnWatchAd).gameObject;
		loafs.btnDiamondsGo = FlowButton(loafs, "btnDiamondsGo", loafs.OnUseDiamonds).gameObject;
		var tavern = Child<TavernContainer>(m, "TavernContainer");
		menu.containerTawern = tavern.gameObject;
		tavern.containerCharacters = Child(tavern.transform, "ContainerCharacters"); // the heroes' list (Tutorial_Tavern holds its scroll)
		tavern.characterItemsContainer = Child<UIScrollView>(tavern.containerCharacters.transform, "CharacterItems").gameObject;
		for (int i = 0; i < 4; i++) // the heroes' cards: a tap selects one (its button off while it can't be picked)
		{
			var hero = Child<SelectHeroTavern>(tavern.characterItemsContainer.transform, "Hero" + i);
			hero.heroID = i;
			hero.button = FlowButton(hero, "Card", hero.OnSelectHeroClicked);
		}
		menu.containerHero = Child<HeroContainer>(m, "HeroContainer").gameObject;
		menu.containerHero.AddComponent<BoxCollider>(); // the hero screen's backdrop (a drop beside its slots falls on it)
		menu.containerSettings = Child<SettingsContainer>(m, "SettingsContainer").gameObject;
		menu.containerTrophy = Child<TrophyContainer>(m, "TrophyContainer").gameObject;
		menu.containerTalk = Child<DialogBox>(m, "ContainerTalk").gameObject;
		Panel(menu.containerTalk.transform, "Frame");
		foreach (var room in m.GetComponentsInChildren<TownRoomBaseContainer>(true))
		{
			room.dialogBox = menu.containerTalk.GetComponent<DialogBox>();
			var tween = room.GetType().GetField("tweenPos");
			if (tween == null) continue;
			var t = Child<UIWidget>(room.transform, "Character").gameObject.AddComponent<TweenPosition>();
			t.enabled = false;
			tween.SetValue(room, t);
		}
		menu.menuHudBottom = Child<TweenPosition>(m, "MenuHudBottom").gameObject;
		menu.menuHudBottom.GetComponent<TweenPosition>().enabled = false;
		var handlers = new System.Collections.Generic.Dictionary<string, string> {
			["btnDiamondShop"] = "OnDiamondsShopClick", ["btnChestShop"] = "OnChestsShopClick", ["btnSettings"] = "OnTownSettingsBtnClick",
			["btnTrophy"] = "OnTownTrophyBtnClick", ["btnHero"] = "OnHeroBtnClick", ["btnMap"] = "OnMapBtnClick", ["btnTown"] = "OnTownBtnClick",
			["btnTownBlacksmith"] = "OnTownBlacksmithBtnClick", ["btnTownShop"] = "OnTownShopBtnClick", ["btnTownMage"] = "OnTownMageBtnClick",
			["btnTownBaker"] = "OnTownBakerBtnClick", ["btnTownTawern"] = "OnTownTawernBtnClick", ["btnTownKing"] = "OnTownKingBtnClick" };
		int barPlace = 0; // the bar's buttons side by side along the screen's bottom edge (a tutorial's lock covers only its own)
		foreach (var f in typeof(ContainerMapMenuLogic).GetFields())
			if (f.FieldType == typeof(UIButton))
			{
				var b = Child<UIButton>(menu.menuHudBottom.transform, f.Name);
				b.transform.localPosition = new Vector3(-600 + 100 * barPlace++, -500, 0);
				b.gameObject.AddComponent<UIWidget>(); // its sprite (the tutorials draw their pointers above its depth)
				b.gameObject.AddComponent<UIToggle>();
				b.gameObject.AddComponent<BoxCollider>();
				b.onClick.Add(new EventDelegate(menu, handlers[f.Name]));
				f.SetValue(menu, b);
			}
		// the Google Play sign-in toggle (T32), at the bar's end
		FlowButton(menu.menuHudBottom.transform, "btnGooglePlay", menu.OnGooglePlayClick).transform.localPosition = new Vector3(-600 + 100 * barPlace, -500, 0);
		// the buildings the camera flies to (x, y in the town's world units)
		foreach (var (place, x, y) in new[] { ("map", 0f, 0.8f), ("statue", -2f, 0.3f), ("blacksmith", -2.6f, -0.6f), ("shop", -1.2f, -0.9f),
			("mage", 1f, 0.9f), ("baker", 1.6f, -0.7f), ("tawern", 2.6f, 0.2f), ("king", 0f, 1.1f), ("town", 0f, 0f) })
		{
			var elem = Child(null, "TownElem_" + place).transform;
			elem.position = new Vector3(x, y, 0);
			menu.townElemsPosZooms.Add(new TownElemPosZoom { name = place, transf = elem });
		}
		MageSpells(menu, menu.containerMage.GetComponent<MageContainer>());
		menu.containerShopItems = shop.containerShopItems = Panel(shop.transform, "ShopItems");
		ShopOffers(shop);
		// the rooms' panels, each in its room
		foreach (var (f, room) in new[] { ("containerTavernItems", m), ("blacksmithItems", menu.containerBlacksmith.transform),
			("blacksmithUpgrade", menu.containerBlacksmith.transform), ("containerTrophyFriends", menu.containerTrophy.transform),
			("containerTrophyAchiev", menu.containerTrophy.transform), ("containerTrophyQuests", menu.containerTrophy.transform) })
			typeof(ContainerMapMenuLogic).GetField(f).SetValue(menu, Panel(room, f));
		Map(menu, m);
		var window = LevelSelectWindow(m);
		menu.containerLevelSelect = window.gameObject;
		var tutMap = (Tutorial_Map)holder.tutorials[1];
		tutMap.map = menu.mapSelectorsContainer.scrollView.gameObject;
		tutMap.map.AddComponent<UIDragScrollView>();
		tutMap.mapSelectors = menu.mapSelectorsContainer.gameObject;
		tutMap.levelSelectPosition = menu.viewMap.GetComponentsInChildren<LevelSelectPosition>(true)[0].gameObject;
		tutMap.containerLevelSelect = window.gameObject;
		tutMap.fightButton = window.StartBtn;

		// MainGUI is the Board's HUD: in Town only its input blocker, fade and player HUD (the hero screen's stats panel, TownRooms)
		// are used; its Board panels stay asleep
		var asleep = Child(gui.transform, "BoardPanels");
		asleep.SetActive(false);
		gui.levelupContainer = Child<LevelUpContainer>(asleep.transform, "LevelUpContainer");
		gui.levelupPopup = Child<LevelUpPopup>(asleep.transform, "LevelUpPopup");
		gui.winGameScreen = Child<WinGameScreen>(asleep.transform, "WinGameScreen");
		gui.gameOverScreen = GameOverWindow(asleep.transform);
		gui.settingsContainer = menu.containerSettings.GetComponent<SettingsContainer>();
		gui.containerLevelSelect = menu.containerLevelSelect.GetComponent<LevelSelectContainer>();

		menu.menuHudTop = Child(m, "MenuHudTop");
		Child<UILabel>(menu.menuHudTop.transform, "Gold").gameObject.AddComponent<DisplayGold>();
		Child<UILabel>(menu.menuHudTop.transform, "Diamonds").gameObject.AddComponent<DisplayDiamonds>();
		Child<UILabel>(menu.menuHudTop.transform, "Bread").gameObject.AddComponent<DisplayBread>();
		Child<UILabel>(menu.menuHudTop.transform, "Stars").gameObject.AddComponent<DisplayStars>();
		SettingsButtons(menu.containerSettings.GetComponent<SettingsContainer>(), board: false);

		ChestPopups(holder, menu, m);
		HolderPopups(holder, "noMoneyPopup", "shopDiamondsPopup", "buffPopup", "noLoafsPopup", "vipPackPopup");
		NoLoafsButtons(holder.noLoafsPopup);
		PushQuestion(holder);
		TavernNotes(holder, menu);
		var trophy = menu.containerTrophy.GetComponent<TrophyContainer>();
		trophy.containerMultiplayer = Panel(trophy.transform, "ContainerMultiplayer");
		(trophy.containerFriends, trophy.containerAchivs, trophy.containerQuests) = (menu.containerTrophyFriends, menu.containerTrophyAchiev, menu.containerTrophyQuests);
		var daily = Child<PushChestPopup>(holder.transform, "OpenChestPushPopup");
		daily.ChestAnimator = daily.gameObject.AddComponent<Animator>();
		daily.BtnOpen = FlowButton(daily, "BtnOpen", daily.OnClickOpen).gameObject;
		daily.BtnUpgrade = FlowButton(daily, "BtnUpgrade", daily.OnClickUgrade).gameObject; // an ad upgrades it: shown when one is ready (no VIP)
		daily.gameObject.SetActive(false);
		menu.containerDiamondsShop = Child(m, "DiamondsShopContainer");
		menu.shopDiamondContainer = menu.containerDiamondsShop.AddComponent<ShopDiamondContainer>();
		var packs = new[] { (IAPurchase.IAP_TYPE.IAP_MEDIUMPACK, Declarations.DiamondsType.Diamonds_1),
			(IAPurchase.IAP_TYPE.IAP_BIGPACK, Declarations.DiamondsType.Diamonds_2), (IAPurchase.IAP_TYPE.IAP_XXLPACK, Declarations.DiamondsType.Diamonds_3) };
		menu.shopDiamondContainer.BuyTab = new BuyDiamonds[packs.Length];
		for (int i = 0; i < packs.Length; i++)
		{
			var buy = menu.shopDiamondContainer.BuyTab[i] = Child<BuyDiamonds>(menu.containerDiamondsShop.transform, "BuyDiamonds" + i);
			(buy.ProductType, buy.diamondsType, buy.DiamondContainer) = (packs[i].Item1, packs[i].Item2, menu.shopDiamondContainer);
			FlowButton(buy, "btnBuy", buy.OnClickBuy);
		}

		menu.popupItem = ItemCard(m, "ContainerPopItem");
		holder.popupItemMagic = menu.popupItemMagic = MagicPopup(m);
		gui.PopupItem = menu.popupItem;
		// the backpack and equipment live in the hero screen
		var pack = TownBackpack(menu.containerHero.transform);
		menu.BackpackLogic = holder.backpackLogic = pack;
		holder.containerPopupMsg = MessagePopup(holder);
		new GameObject("WWWLoader").AddComponent<WWWLoader>();
		Show.Views.Clear();
		Show.Views.Add(PrintPurse);
		TownRooms(holder, menu);
		TownButtons(menu);
		TownDialogs(menu);
		Show.Views.Add(o => o.WriteLine("achievements: " + string.Join(", ", AchievementsManager.Triggered) + "   google play login: " + PlayerPrefs.GetInt("GP_LOGIN", 0)));
		Intro(root, menu);
		Ambience();
	}

	/// T43: the intro's scenes (blank placeholders: the art is not in src), played one after another unless held to skip.
	static void Intro(Transform root, ContainerMapMenuLogic menu)
	{
		var intro = Child<IntroScenesManager>(root, "IntroScenesManager");
		menu.tapToPlay = FlowButton(intro, "TapToPlay", intro.TapToPlay).gameObject; // shown once the scenes are over
		menu.tapToPlay.SetActive(false);
		for (int i = 1; i <= 3; i++)
		{
			intro.introScenes.Add(Child(intro.transform, "IntroScene" + i));
			intro.introScenes[i - 1].SetActive(false);
		}
		Show.Views.Add(o => { if (intro.isIntroOpen) o.WriteLine("intro: " + (intro.introScenes.Find(s => s.activeSelf)?.name ?? "tap to play")); });
	}

	/// T08: the parallax layers and the people who walk their paths (one person prefab stands for the 16 kinds).
	static void Ambience()
	{
		var town = new GameObject("TownLogic").AddComponent<TownLogic>();
		var layers = Enumerable.Range(0, 7).Select(i => Child(town.transform, "Layer" + i).transform).ToArray();
		(town.Layer0, town.Layer1, town.Layer2, town.Layer3, town.Layer4, town.Layer5, town.Layer6) = (layers[0], layers[1], layers[2], layers[3], layers[4], layers[5], layers[6]);
		town.PeopleAnchor = Child(town.transform, "People").transform;
		for (int i = 1; i <= 6; i++)
		{
			var layer = Child(town.PeopleAnchor, "Layer" + i).transform;
			if (i == 1 || i == 3) continue;
			var path = Child<PathT>(layer, "Path");
			Child(path.transform, "A").transform.localPosition = new Vector3(-1.5f, -0.2f * i, 0);
			Child(path.transform, "B").transform.localPosition = new Vector3(0, -0.2f * i - 0.1f, 0);
			Child(path.transform, "C").transform.localPosition = new Vector3(1.5f, -0.2f * i, 0);
		}
		var person = Engine.NewPrefab("Person");
		var beh = person.AddComponent<PersonBeh>();
		beh.SprRenderer = person.AddComponent<SpriteRenderer>();
		beh.SprShadow = Child<SpriteRenderer>(person.transform, "Shadow");
		var people = new GameObject("PeopleManager").AddComponent<PeopleManager>();
		foreach (var f in typeof(PeopleManager).GetFields().Where(f => f.FieldType == typeof(GameObject)))
			f.SetValue(people, person);
		Show.Views.Add(o => o.WriteLine("ambience: " + Engine.Components<PersonBeh>().Count(p => p.transform.parent != people.transform) + " people walking"));
	}

	/// `show` in Town: the player's purse and progress from the save.
	static void PrintPurse(System.IO.TextWriter o)
	{
		var save = PersistenceData.Instance.SaveData;
		var s = save.PlyStats;
		o.WriteLine("player: gold " + s.StatsMoney + "  diamonds " + s.StatsDiamonds + "  bread " + save.breadCount + "  stars "
			+ PersistenceData.Instance.GetCompletedQuestsCount() + "  level " + s.Level + "  hero " + save.PlayerPortraitId + (s.IsSubscribe ? "  VIP" : ""));
		o.WriteLine("backpack: " + string.Join(" ", save.PlyPack.itemsData.Select(d => d.itemId + (d.itemCount > 1 ? "x" + d.itemCount : "")))
			+ "  chests: " + string.Join(" ", save.PlyPack.chestsData.Select(c => c.itemId)));
		o.WriteLine("tutorials done: " + string.Join(" ", Enumerable.Range(0, save.tutorials?.Length ?? 0).Where(i => save.tutorials[i])));
	}

	/// A prefab/child that carries labels and icons found by name (transform.Find).
	static GameObject Named(GameObject go, params string[] labels)
	{
		foreach (var n in labels)
			if (n.StartsWith("icon") || n == "Icon" || n == "ItemIcon") Child<UI2DSprite>(go.transform, n);
			else Child<UILabel>(go.transform, n);
		return go;
	}

	/// The chest shop (silver, gold, amethyst), the chest popup and the reward window.
	static void ChestPopups(Holder holder, ContainerMapMenuLogic menu, Transform m)
	{
		menu.containerChestsShop = Child(m, "ChestsShopContainer");
		foreach (var id in new[] { 70002, 70003, 70006 })
		{
			var chest = Child<BuyChest>(menu.containerChestsShop.transform, "BuyChest" + id);
			chest.chestId = id;
			FlowButton(chest, "btnBuy", chest.OnClickChest);
		}
		ChestWindows(holder);
	}

	/// The chest popup (its backdrop and close button, rewards table, buy and open buttons, labels) and the reward window; the
	/// town's and the board's.
	static void ChestWindows(Holder holder)
	{
		var popup = Child<OpenChestPopup>(holder.transform, "OpenChestPopup");
		Backdrop(popup, 1, popup.ClosePopupWithoutMoves); // ChestFoundBackpack switches the backdrop and Frame/btnClose off while it leads
		FlowButton(Child(popup.transform, "Frame").transform, "btnClose", popup.ClosePopupWithoutMoves);
		popup.spriteList = new Sprite[7];
		for (int i = 0; i < popup.spriteList.Length; i++) popup.spriteList[i] = Sprite.Blank("chest" + i);
		popup.rewardsContainer = Child<UITable>(popup.transform, "Rewards").gameObject;
		popup.rewardPrefab = Named(Engine.NewPrefab("ChestRewardRow"), "iconReward", "LabelReward", "LabelRewardValue");
		popup.btnBuyGo = Named(FlowButton(popup, "BtnBuy", popup.OnBuy).gameObject, "Price"); // in the chest shop
		popup.btnOpenGo = Child(popup.transform, "BtnOpen"); // for a chest of the backpack or the board: open now, or by an ad
		popup.BtnOpenNow = FlowButton(popup.btnOpenGo.transform, "BtnOpenNow", popup.OnOpenChest).gameObject;
		popup.BtnOpenNowByAd = FlowButton(popup.btnOpenGo.transform, "BtnOpenNowByAd", popup.OnClickByAd).gameObject;
		popup.gameObject.SetActive(false);
		holder.openChestPopup = popup;

		var window = Child<ChestRewardWindow>(holder.transform, "ChestRewardWindow");
		window.rewardsContainer = Child<UIGrid>(window.transform, "Rewards").gameObject;
		window.btnCloseGo = FlowButton(window, "btnCloseGo", window.CloseWindow).gameObject; // shown once the rewards are out
		var reward = Engine.NewPrefab("FrameRewardItem");
		var item = reward.AddComponent<FrameRewardItem>();
		item.itemMoney = Named(Child(reward.transform, "ItemMoney"), "Icon", "Label");
		item.itemDiamond = Named(Child(reward.transform, "ItemDiamond"), "Icon", "Label");
		item.itemFrame = Named(Child<UI2DSprite>(reward.transform, "ItemFrame").gameObject, "ItemIcon");
		item.slider = Child<UISlider>(reward.transform, "Slider");
		item.slider.gameObject.AddComponent<TweenScale>().enabled = false;
		window.rewardPrefab = reward;
		window.gameObject.SetActive(false);
		holder.chestRewardWindow = window;
	}

	/// GameObject fields that hold buttons: a child carrying a UIButton each.
	static void Buttons(Component owner, params string[] fields)
	{
		foreach (var f in fields)
			owner.GetType().GetField(f).SetValue(owner, Child<UIButton>(owner.transform, f).gameObject);
	}

	/// The tutorial pieces that Holder clones: text frames, pointers, locks, overlays.
	static void HolderPrefabs(Holder holder)
	{
		var frame = Engine.NewPrefab("FrameInfoText");
		frame.AddComponent<UIWidget>();
		frame.AddComponent<FrameInfoText>();
		holder.prefabFrameInfoText = frame;
		var lockElem = Engine.NewPrefab("LockElem");
		lockElem.AddComponent<UIWidget>().depth = 100; // drawn over the button it locks
		lockElem.AddComponent<BoxCollider>();
		lockElem.AddComponent<LockItem>();
		holder.prefabLockElem = lockElem;
		foreach (var name in new[] { "prefabPointerHand", "prefabPointerHand3", "prefabPointerArrow" })
		{
			var pointer = Engine.NewPrefab(name);
			pointer.AddComponent<UIWidget>();
			if (name != "prefabPointerArrow") pointer.AddComponent<Animator>(); // the hands' tap and drag animations
			typeof(Holder).GetField(name).SetValue(holder, pointer);
		}
		var overlay = Child<UI2DSprite>(holder.transform, "BlackOverlay");
		overlay.gameObject.AddComponent<OnClickNGUI>();
		overlay.gameObject.SetActive(false);
		holder.blackOverlay = overlay.gameObject;
	}

	/// The item popup's action buttons, each wired to its handler (the town's popup and the board's).
	static void ItemPopupButtons(PopupItem popup, Transform parent)
	{
		foreach (var (f, handler) in new (string, EventDelegate.Callback)[] { ("btnRank", popup.OnRankUp), ("btnSell", popup.OnSell), ("btnSellConfirm", popup.OnSellConfirm),
			("btnSellCancel", popup.OnSellCancel), ("btnEquip", popup.OnEquip), ("btnUnEquip", popup.OnUnEquip) })
			typeof(PopupItem).GetField(f).SetValue(popup, FlowButton(parent, f, handler).gameObject);
	}

	/// The mage's spell popup: its black backdrop and frame/btnClose (Tutorial_Mage holds them while it leads), the research and
	/// speed-up buttons it points at.
	static PopupItemMagic MagicPopup(Transform m)
	{
		var popup = Child<PopupItemMagic>(m, "PopupItemMagic");
		popup.itemFrame = Child<UIWidget>(popup.transform, "ItemFrame").gameObject;
		Backdrop(popup, 1, popup.Close); // drawn above the town and the mage's list; its backdrop takes taps beside the popup
		FlowButton(Child(popup.transform, "frame").transform, "btnClose", popup.Close);
		popup.ShopButtons = Child(popup.transform, "ShopButtons");
		popup.inventBtn = FlowButton(popup.ShopButtons.transform, "inventBtn", popup.InventClick).gameObject;
		popup.speedupBtn = FlowButton(popup.ShopButtons.transform, "speedupBtn", popup.SpeedUpClick).gameObject;
		return popup;
	}

	/// The mage's spell list: one research slot per magic preset (as the editor's "REBUILD ITEMS" lays them out).
	static void MageSpells(ContainerMapMenuLogic menu, MageContainer mage)
	{
		var items = Child<UIWidget>(mage.transform, "MageItemsContainerNEW");
		menu.containerMageItems = mage.containerMageItems = items.gameObject;
		var logic = items.gameObject.AddComponent<MageLogic>();
		logic.container = Child(items.transform, "Grid");
		items.gameObject.AddComponent<UIScrollView>().verticalScrollBar = Child<UISlider>(items.transform, "Slider");
		// the hero's three magic slots move under these while the list is open
		mage.backpackMageSlots = Child<BackpackMageSlots>(mage.transform, "BackpackMageSlots");
		mage.backpackMageSlots.slotsParents = Enumerable.Range(0, 3).Select(i => Child(mage.backpackMageSlots.transform, "MagicSlot" + i).transform).ToArray();
		var slots = new System.Collections.Generic.List<BackpackDragAndDropContainer>();
		foreach (var preset in Resources.Load<ItemsPresetsManager>("ItemsPresetsManager").magicPresets)
		{
			var spell = Named(Child(logic.container.transform, "Spell" + preset.id), "LabelName", "SpellLabelName");
			Child(spell.transform, "FrameActive");
			var slot = Slot(spell.transform, "DragDropContainer", BackpackDragAndDropContainer.CONTAINER_TYPE.SHOP, -1, Item.TYPE.MAGIC);
			var icon = Child<UIButton>(slot.transform, "BackpackItem_Spell").gameObject;
			icon.AddComponent<UI2DSprite>();
			icon.AddComponent<BoxCollider>();
			icon.AddComponent<BackpackDragAndDropItem>().cloneOnDrag = true;
			icon.AddComponent<GameItem>().ItemID = preset.id;
			ItemButton(icon);
			slots.Add(slot);
		}
		logic.ItemSlots = slots.ToArray();
	}

	static UIScrollView ScrollWithBar(Transform parent, string name)
	{
		var scroll = Child<UIScrollView>(parent, name);
		scroll.verticalScrollBar = Child<UIProgressBar>(scroll.transform, "ScrollBar");
		return scroll;
	}

	/// The tavern's notes: the list (15 notes cloned from a prefab) and the note popup.
	static void TavernNotes(Holder holder, ContainerMapMenuLogic menu)
	{
		var popup = Child<PopupNote>(holder.transform, "PopupNote");
		popup.gameObject.AddComponent<AspectPosition>();
		popup.gameObject.AddComponent<AspectScale>();
		popup.scrollView = ScrollWithBar(popup.transform, "Scroll");
		NoteButtons(popup);
		popup.gameObject.SetActive(false);
		holder.containerPopupNote = popup;
		menu.notesContainer = Child(menu.containerTawern.transform, "NotesContainer");
		menu.notesContainer.SetActive(false);
		var notes = menu.notesContainer.AddComponent<NotesListContainer>();
		notes.gridParrent = Child<UIGrid>(notes.transform, "Grid").gameObject;
		notes.scrollView = ScrollWithBar(notes.transform, "Scroll");
		notes.popupNote = popup;
		var note = Engine.NewPrefab("NoteItem");
		note.AddComponent<UIToggle>();
		note.AddComponent<BoxCollider>();
		var menuItem = note.AddComponent<NotesSelectMenu>();
		menuItem.button = note.AddComponent<UIButton>();
		menuItem.button.onClick.Add(new EventDelegate(menuItem.NoteClick)); // a tap opens a found note
		menuItem.popupNote = popup;
		notes.notePrefab = note;
	}

	/// The world map: 2 pages of 5 dungeon pins (the second page behind a map lock), selectors and the page scroll.
	static void Map(ContainerMapMenuLogic menu, Transform m)
	{
		menu.viewMap = Child(m, "MapContainer");
		var selectors = Child<MapSelectorsContainer>(menu.viewMap.transform, "MapSelectorsContainer");
		var grid = Child<UIGrid>(menu.viewMap.transform, "Scroll View");
		grid.gameObject.AddComponent<UIPanel>();
		selectors.scrollView = grid.gameObject.AddComponent<UIScrollView>();
		grid.gameObject.AddComponent<UICenterOnChild>();
		menu.mapGrid = grid;
		menu.mapSelectorsContainer = selectors;
		selectors.arrow_L = FlowButton(selectors, "Arrow_L", selectors.OnArrow_L).gameObject; // the page arrows (shown where a page lies beyond)
		selectors.arrow_R = FlowButton(selectors, "Arrow_R", selectors.OnArrow_R).gameObject;
		var pin = Engine.NewPrefab("LevelSelectItem");
		var ls = pin.AddComponent<LevelSelect>();
		pin.AddComponent<BoxCollider>(); // NGUI sends OnClick to the pin it touches
		pin.AddComponent<UIDragScrollView>();
		ls.stars = new GameObject[3];
		for (int i = 0; i < 3; i++) ls.stars[i] = Child<UI2DSprite>(pin.transform, "Star" + i).gameObject;
		var names = new System.Collections.Generic.List<string>();
		var sel = new System.Collections.Generic.List<MapSelector>();
		for (int page = 0; page < 2; page++)
		{
			var mapPage = Child<UI2DSprite>(grid.transform, "MapPage" + (page + 1)).gameObject;
			// the page's developer unlock (GameManager.SetCheats shows it only with cheats on): a button per pin
			var unlock = Child(mapPage.transform, page == 0 ? "HAX_Unlock" : "HAX_Unlock (" + page + ")").transform;
			selectors.maps.Add(mapPage);
			names.Add("location_" + page);
			var selector = Child<MapSelector>(selectors.transform, "MapSelector" + page);
			selector.gameObject.AddComponent<UIToggle>();
			selector.centerOn = mapPage.transform;
			selector.scrollView = selectors.scrollView;
			sel.Add(selector);
			if (page > 0)
			{
				var mapLock = Child<MapLock>(mapPage.transform, "MapLock");
				mapLock.starsToUnlock = 3;
				menu.mapLocks.Add(mapLock);
			}
			else menu.mapLocks.Add(null);
			for (int i = 0; i < 5; i++)
			{
				var pos = Child<LevelSelectPosition>(mapPage.transform, "Level" + (page * 5 + i));
				pos.levelSelectItem = pin;
				pos.LevelNumber = page * 5 + i;
				pos.WorldIndex = page;
				pos.IsBoss = i == 4;
				FlowButton(unlock, "Unlock" + pos.LevelNumber, pos.Hax_Unlock);
			}
		}
		selectors.locationNames = names.ToArray();
		selectors.mapSelectors = sel.ToArray();
	}

	/// The dungeon window (the town's, the Board's pause overview and victory summary): quests, stars, the three star chests
	/// (each a button collecting its reward), the start and close buttons.
	static LevelSelectContainer LevelSelectWindow(Transform m)
	{
		var win = Child<LevelSelectContainer>(m, "LevelSelectContainer");
		win.gameObject.AddComponent<AspectScale>();
		var quest = QuestItem(win);
		win.CloseButton = FlowButton(win, "Close", win.CloseWindow).gameObject; // "Close": Tutorial_Map switches its collider off
		Child<BoxCollider>(win.transform, "Background");
		win.StartBtn = Child<UIButton>(win.transform, "StartBtn").gameObject;
		win.StartBtn.GetComponent<UIButton>().onClick.Add(new EventDelegate(win, "OnLevelStartCliked"));
		win.QuestItemPrefab = quest;
		win.chestItems = new GameObject[3];
		win.stars = new GameObject[3];
		win.chestRewardIcons = new GameObject[3];
		win.starsProgress = new UILabel[3];
		win.chestsOpen = new Sprite[3];
		win.chestsGet = new Sprite[3];
		win.chestsClose = new Sprite[3];
		var collect = new EventDelegate.Callback[] { win.OnCollectReward1, win.OnCollectReward2, win.OnCollectReward3 };
		for (int i = 0; i < 3; i++)
		{
			// a frame each (Tutorial_Victory switches the colliders under it)
			win.chestItems[i] = FlowButton(Child(win.transform, "ChestFrame" + i).transform, "Chest" + (i + 1), collect[i]).gameObject;
			win.chestItems[i].AddComponent<UI2DSprite>();
			win.chestItems[i].AddComponent<Animator>();
			win.chestRewardIcons[i] = Child(win.chestItems[i].transform, "RewardIcon");
			win.stars[i] = Child(win.transform, "Star" + i);
			win.starsProgress[i] = Child<UILabel>(win.transform, "StarsProgress" + i);
			win.chestsOpen[i] = Sprite.Blank("chestOpen" + i);
			win.chestsGet[i] = Sprite.Blank("chestGet" + i);
			win.chestsClose[i] = Sprite.Blank("chestClose" + i);
		}
		return win;
	}

	static readonly Item.TYPE[] inventorySlotTypes = { Item.TYPE.WEAPON_CLOSE, Item.TYPE.WEAPON_RANGE, Item.TYPE.MAGIC, Item.TYPE.MAGIC,
		Item.TYPE.MAGIC, Item.TYPE.HELMET, Item.TYPE.RING, Item.TYPE.ARMOR, Item.TYPE.BOOTS };

	static BackpackDragAndDropContainer Slot(Transform parent, string name, BackpackDragAndDropContainer.CONTAINER_TYPE type, int id, Item.TYPE valid)
	{
		var slot = Child<BackpackDragAndDropContainer>(parent, name);
		slot.gameObject.AddComponent<BoxCollider>();
		slot.ContainerType = type;
		slot.slotId = id;
		slot.ValidItemType = valid;
		return slot;
	}

	/// The backpack: item grid, 9 equipment slots, 3 chest slots, and the prefabs it clones.
	static BackpackLogic TownBackpack(Transform parent)
	{
		var pack = Child<BackpackLogic>(parent, "BackpackLogic");
		var p = pack.transform;
		var item = Engine.NewPrefab("BackpackItem");
		item.AddComponent<UI2DSprite>();
		item.AddComponent<BoxCollider>();
		item.AddComponent<BackpackDragAndDropItem>();
		item.AddComponent<GameItem>();
		ItemButton(item);
		pack.BackpackPrefab = item;
		var slot = Slot(Engine.NewPrefab("FrameItemSlot").transform, "Slot", BackpackDragAndDropContainer.CONTAINER_TYPE.BACKPACK, -1, Item.TYPE.INVALID);
		pack.prefabFrameItemSlot = Engine.MakePrefab(slot.gameObject);
		pack.chestSliderPrefab = Engine.NewPrefab("ChestSlider");
		pack.chestSliderPrefab.AddComponent<UISlider>();
		foreach (var name in new[] { "chestTimerPrefab", "chestStartPrefab", "diamondPrefab", "chestAdPrefab" })
		{
			var pf = Engine.NewPrefab(name);
			pf.AddComponent<UIWidget>();
			Child<UILabel>(pf.transform, "Label");
			typeof(BackpackLogic).GetField(name).SetValue(pack, pf);
		}
		pack.chestLabelOpenPrefab = Engine.NewPrefab("ChestLabelOpen").AddComponent<UILabel>();
		var rows = Child<UIGrid>(p, "BackpackRowsItems");
		rows.gameObject.AddComponent<UIScrollView>();
		pack.backpackRowsItemsContainer = pack.BackpackSlotsContainer = rows.gameObject;
		pack.backpackSlotsGrid = rows; // the category filter and the item popup's arrows go through it
		pack.TxtGroupItem = Child<UILabel>(FlowButton(pack, "btnGroupType", pack.ClickGroupType).transform, "TxtGroupItem"); // the category filter
		pack.InventorySlotsContainer = Child(p, "InventoryElementsContainer");
		var inv = new BackpackDragAndDropContainer[9];
		for (int i = 0; i < 9; i++)
			inv[i] = Slot(pack.InventorySlotsContainer.transform, "InventorySlot" + i, BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY, i, inventorySlotTypes[i]);
		(pack.inventoryWeaponCloseSlot, pack.inventoryWeaponRangeSlot) = (inv[0], inv[1]);
		(pack.inventoryMagicSlot_1, pack.inventoryMagicSlot_2, pack.inventoryMagicSlot_3) = (inv[2], inv[3], inv[4]);
		pack.ChestSlotsContainer = Child(p, "ChestElementsContainer");
		for (int i = 0; i < 3; i++)
			Slot(pack.ChestSlotsContainer.transform, "ChestSlot" + i, BackpackDragAndDropContainer.CONTAINER_TYPE.CHESTS, i, Item.TYPE.CHEST);
		return pack;
	}

	static void BuildOutro() { }
}
