using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// The town jobs (shared/jobs-town.md T01–T45) through the Town scene that host/TownScene.cs builds.
public partial class TownTests
{
	internal static PersistenceData Save => PersistenceData.Instance;
	internal static PlayerStats Stats => Save.SaveData.PlyStats;

	/// Start, wait out the loading scene, play through the intro (first visit: the first tutorial starts).
	/// A veteran has done the town tutorials: the town opens with its whole HUD.
	internal static string EnterTown(bool veteran = false, bool cheats = false)
	{
		// Each test starts with no ad loaded, no achievements recorded and no Internet; tests that
		// need an ad or a connection turn them on themselves.
		AdNetwork.LoadAds(0);
		AchievementsManager.Triggered.Clear();
		iOSBasicPlugin.Internet = false;
		// Play.Start returns the data folder, and later Program.Start calls reuse it so they read
		// the same save.
		string dir = Play.Start(cheats);
		ThroughIntro();
		if (veteran)
		{
			// Marks tutorials 0 to 12 inclusive (thirteen flags) as done. They are saved and the
			// game restarted so the town is built from the flags and not from the tutorial already
			// running.
			for (int i = 0; i <= 12; i++) Save.SaveTutorial(i, true);
			Save.Save();
			Program.Start(dir);
			ThroughIntro();
		}
		return dir;
	}

	/// A new player's town whose tutorials (their locks on the town's buttons) the developer button turned off (--cheats),
	/// as town.txt goes.
	internal static string EnterTownWithoutTutorials()
	{
		// Cheats must be on for this. Without them Hax_DisableTutorial is hidden and the tap is
		// refused (see T45).
		string dir = EnterTown(cheats: true);
		Tap("ContainerMapMenuLogic.Hax_DisableTutorial");
		Engine.RunSeconds(2f); // the town reloads, without the intro
		return dir;
	}

	/// <summary>
	/// The waits are long enough for the loading scene and the intro. Shorter ones leave the town
	/// unbuilt for the next step.
	/// </summary>
	internal static void ThroughIntro()
	{
		Engine.RunSeconds(3.5f);
		Play.Run("hold 1.2"); // the intro's scenes, held to skip
		Tap("IntroScenesManager.TapToPlay");
		Engine.RunSeconds(2f);
	}

	/// A bottom-menu button: the camera flies to the building, then its room opens.
	internal static void Go(string button)
	{
		Tap("ContainerMapMenuLogic." + button);
		Engine.RunSeconds(2f);
	}

	internal static bool Open<T>() where T : Component => Engine.Components<T>().Any();

	[Fact] // a tap is a touch (UICamera): in Tutorial_EnterMap's first frame the mage's button lies under its lock, which takes it
	public void ATapOnALockedButtonIsTakenByItsLock()
	{
		EnterTown();
		// Commands.Tap reports a refusal as text and returns null when the touch lands. Tap is
		// used where a refusal should fail the step.
		Assert.Equal("refused: the touch on btnTownMage went to btnTownMage/LockElem(Clone)", Commands.Tap("btnTownMage/UIButton.OnClick", null));
		Engine.RunSeconds(2f);
		Assert.False(Open<MageContainer>());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T01_StartReachesTownWithFreshSaveAndFirstTutorial()
	{
		string dir = EnterTown();
		Assert.Equal("Town", Play.Scene);
		Assert.True(File.Exists(dir + PersistenceData.PlayerDataPath));
		// A fresh save starts with a full stock of bread.
		Assert.Equal(Declarations.MAX_BREAD_COUNT, Save.GetBreadCount());
		Assert.False(GameManager.Instance.isFirstTimeTownScene);
		Assert.Contains(Engine.Components<UILabel>(), l => l.text == Localization.Get("tutorial_0") || l.name == "labelText");
		Assert.False(Open<NoMoneyPopup>() || Open<ShopDiamondsPopup>() || Open<BuffPopup>() || Open<NoLoafsPopup>() || Open<VipPackPopup>());
		Engine.RunSeconds(30f); // the intro's themes fade out under the menu's
		Assert.Equal(new[] { "ThemeMenu" }, Engine.Components<AudioSource>().Where(a => a.isPlaying).Select(a => a.name));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T02_SaveIsLoadedByTheNextStartAndBackupReplacesMissingFile()
	{
		string dir = EnterTown();
		Stats.StatsMoney = 1234;
		Save.Save();
		Save.Save(); // the second save copies the first to the backup
		Program.Start(dir);
		Assert.Equal(1234, Stats.StatsMoney);
		// With the main file gone, the next start reads the backup and writes the main file again.
		File.Delete(dir + PersistenceData.PlayerDataPath);
		Program.Start(dir);
		Assert.Equal(1234, Stats.StatsMoney);
		Assert.True(File.Exists(dir + PersistenceData.PlayerDataPath));
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>
	/// The implicit Vector3 to Vector2 conversion drops z, so only the camera's x and y are
	/// compared with a building's.
	/// </summary>
	static Vector2 Camera2D => Camera.main.transform.position;

	/// <summary>
	/// Single throws if no building, or more than one, has that name.
	/// </summary>
	static Vector2 Building(string name) => ContainerMapMenuLogic.Instance.townElemsPosZooms.Single(e => e.name == name).transf.position;

	[Fact]
	public void T07_BottomButtonsFlyTheCameraAndOpenTheRooms()
	{
		EnterTownWithoutTutorials();
		// The town view puts the camera at the origin.
		Assert.Equal(Vector2.zero, Camera2D);
		Go("OnTownBakerBtnClick");
		Assert.True(Open<BakerContainer>());
		Assert.Equal(Building("baker"), Camera2D);
		Go("OnMapBtnClick");
		Assert.False(Open<BakerContainer>());
		Assert.True(Open<MapSelectorsContainer>());
		Assert.Equal(Building("map"), Camera2D);
		Go("OnTownBtnClick");
		Assert.False(Open<MapSelectorsContainer>());
		Assert.Equal(Vector2.zero, Camera2D);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T15_AFacebookLikeGivesDiamondsOnceAndTheBakerStillOpens()
	{
		string dir = EnterTown(veteran: true);
		Go("OnTownBakerBtnClick");
		Tap("BakerContainer.OnFBClick");
		// The button hides after the first like, so a second tap cannot pay twice.
		Assert.Equal("refused: BtnFacebook is hidden (not on screen)", Commands.Tap("BakerContainer.OnFBClick", null)); // liked already
		// Equal to the price alone because a fresh save holds no diamonds.
		Assert.Equal(Declarations.FB_PRICE, Stats.StatsDiamonds);
		Assert.False(Engine.Components<BakerContainer>().Single().fbTxt.gameObject.activeInHierarchy);
		// After a like and a restart, the baker must still open.
		Program.Start(dir);
		ThroughIntro();
		Go("OnTownBakerBtnClick");
		Assert.True(Open<BakerContainer>());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T15_BakerSellsBreadForDiamondsAndForAWatchedAdOnly()
	{
		EnterTownWithoutTutorials();
		Save.SaveData.breadCount = 10;
		// Enough for one batch of bread but not two, so the second tap takes the shortfall path.
		Stats.StatsDiamonds = 30;
		Go("OnTownBakerBtnClick");
		Tap("BakerContainer.OnShowBake");
		Tap("LoafsContainer.OnUseDiamonds");
		Assert.Equal(10 + Declarations.BREAD_ADD_INTOWN_COUNT, Save.GetBreadCount());
		Assert.Equal(30 - Declarations.BREAD_DIAMOND_COST, Stats.StatsDiamonds);
		Tap("LoafsContainer.OnUseDiamonds"); // 5 diamonds left: nothing bought, the diamond shop opens
		Assert.Equal(10 + Declarations.BREAD_ADD_INTOWN_COUNT, Save.GetBreadCount());
		Tap("ShopDiamondsPopup.OnClose");
		// With Internet on, the only thing the ad path lacks is a loaded ad. LoadAds(1) below
		// supplies it.
		iOSBasicPlugin.Internet = true;
		Tap("LoafsContainer.OnWatchAd"); // no ad ready: a message says so
		Assert.Equal(10 + Declarations.BREAD_ADD_INTOWN_COUNT, Save.GetBreadCount());
		Tap("PopupMsg.Close");
		AdNetwork.LoadAds(1);
		Tap("LoafsContainer.OnWatchAd");
		// Two batches in all: one bought with diamonds, one for the ad.
		Assert.Equal(10 + 2 * Declarations.BREAD_ADD_INTOWN_COUNT, Save.GetBreadCount());
		Assert.Empty(Engine.Exceptions);
	}

	static LevelSelectPosition Pin(int level) =>
		Engine.Components<LevelSelectPosition>(true).First(p => p.LevelNumber == level);

	[Fact]
	public void T10_MapUnlocksTheFirstDungeonOnlyUntilTheTutorialLevelIsDone()
	{
		EnterTownWithoutTutorials();
		Go("OnMapBtnClick");
		Assert.False(Pin(0).IsLocked());
		Assert.True(Pin(1).IsLocked()); // gated by tutorial 2
		Assert.True(Pin(5).IsLocked()); // behind the second map's lock (3 stars)
		Assert.Equal("0", Engine.Components<LevelSelect>().First().labelLevelNumber.text);
		var map = Engine.Components<MapSelectorsContainer>().Single();
		// StartsWith, because the refusal text goes on after "hidden".
		Assert.StartsWith("refused: Arrow_L is hidden", Commands.Tap("MapSelectorsContainer.OnArrow_L", null)); // no page before the first
		Tap("MapSelectorsContainer.OnArrow_R");
		Assert.Same(map.maps[1], map.scrollView.centerOnChild.centeredObject);
		Tap("MapSelectorsContainer.OnArrow_L");
		Assert.Same(map.maps[0], map.scrollView.centerOnChild.centeredObject);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T11_T16_DungeonWindowShowsQuestsAndStartLoadsTheBoardOrAsksForBread()
	{
		EnterTownWithoutTutorials();
		Go("OnMapBtnClick");
		Tap("LevelSelect.OnClick");
		var dungeon = GameManager.Instance.currentDungeon;
		Assert.Equal(0, GameManager.Instance.currentDungeonLevelNumber);
		Assert.Equal(dungeon.questIds.Length, Engine.Components<QuestItemContainer>().Count);
		// Bread is emptied only after the dungeon window opens, so Start meets the no-bread popup.
		Save.SaveData.breadCount = 0;
		Tap("LevelSelectContainer.OnLevelStartCliked");
		Assert.True(Open<NoLoafsPopup>());
		// Exactly one batch's cost, so the purchase leaves 0 diamonds.
		Stats.StatsDiamonds = Declarations.BREAD_DIAMOND_COST;
		Tap("NoLoafsPopup.OnUseDiamonds");
		// The gameplay batch size applies here, not the town one.
		Assert.Equal(Declarations.BREAD_ADD_INGAMEPLAY_COUNT, Save.GetBreadCount());
		Assert.Equal(0, Stats.StatsDiamonds);
		Engine.RunSeconds(2f);
		Assert.Equal("Board", Play.Scene);
		// The start counts as the first attempt at dungeon 0.
		Assert.Equal(1, Save.SaveData.DungeonsAttempts[0]);
	}

	[Fact]
	public void T18_T19_ChestShopSellsASilverChestForDiamondsAndItsRewardsAreGranted()
	{
		EnterTownWithoutTutorials();
		Go("OnChestsShopClick");
		Tap("BuyChest.OnClickChest"); // the silver chest (70002)
		Tap("OpenChestPopup.OnBuy"); // no diamonds: the diamond shop opens, nothing is given
		Assert.True(Open<ShopDiamondsPopup>());
		Assert.False(Open<ChestRewardWindow>());
		Tap("ShopDiamondsPopup.OnClose"); // back on the chest popup
		Stats.StatsDiamonds = Declarations.CHEST_SILVER_DIAM_COST;
		// Summed before buying, so growth shows whether the reward adds a new item or stacks on an
		// owned one.
		int items = Save.SaveData.PlyPack.itemsData.Sum(d => d.itemCount); // new items, or more of ones already owned
		Tap("OpenChestPopup.OnBuy");
		Engine.RunSeconds(5f);
		Assert.True(Open<ChestRewardWindow>());
		// The save had no gold. Diamonds were spent down to 0, so both ranges are the chest's
		// reward alone.
		Assert.InRange(Stats.StatsMoney, 50, 100);
		Assert.InRange(Stats.StatsDiamonds, 2, 5);
		Assert.True(Save.SaveData.PlyPack.itemsData.Sum(d => d.itemCount) > items);
		// The message lists the exceptions if any were raised.
		Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
	}

	[Fact] // a town popup's backdrop covers the town's buttons: a tap meant for one falls on it, until the popup is closed
	public void ATownPopupsBackdropTakesATapMeantForAButtonUnderIt()
	{
		EnterTownWithoutTutorials();
		Go("OnChestsShopClick");
		Tap("BuyChest.OnClickChest");
		Tap("OpenChestPopup.OnBuy"); // no diamonds: the diamond shop opens over the chest popup
		// The diamond shop's backdrop lies over the chest popup's, so the top one takes the touch.
		Assert.Equal("refused: the touch on btnSettings went to shopDiamondsPopup/BLACK", Commands.Tap("ContainerMapMenuLogic.OnTownSettingsBtnClick", null));
		Tap("ShopDiamondsPopup.OnClose");
		Assert.Equal("refused: the touch on btnTownBaker went to OpenChestPopup/BLACK", Commands.Tap("ContainerMapMenuLogic.OnTownBakerBtnClick", null));
		Assert.False(Open<BakerContainer>());
		Tap("OpenChestPopup.ClosePopupWithoutMoves");
		Go("OnTownBakerBtnClick");
		Assert.True(Open<BakerContainer>());
	}

	[Fact]
	public void T34_T35_UnpaidPurchasesGrantNoDiamondsAndNoVip()
	{
		EnterTownWithoutTutorials();
		iOSBasicPlugin.Internet = true;
		UM_InAppPurchaseManager.TestSetPurchased(DeclarationsIAP.IAP_MEDIUMPACK); // the store says paid; the receipt never validates
		Go("OnDiamondsShopClick");
		Tap("BuyDiamonds.OnClickBuy");
		Go("OnChestsShopClick");
		Tap("BuyChest.OnClickChest");
		Tap("OpenChestPopup.OnBuy"); // no diamonds: the diamond shop's popup
		Tap("ShopDiamondsPopup.OnClickBuy_1");
		Tap("ShopDiamondsPopup.OnClose");
		Tap("OpenChestPopup.ClosePopupWithoutMoves");
		Go("OnTownBakerBtnClick");
		Tap("BakerContainer.OnVipPack");
		Tap("VipPackPopup.BuyClick");
		Engine.RunSeconds(1f);
		// Three routes were tried (the diamond shop, the popup's pack and VIP). None may grant
		// anything.
		Assert.Equal(0, Stats.StatsDiamonds);
		Assert.Equal(0, Stats.InAppBuyTotal);
		Assert.False(Stats.IsSubscribe);
		Assert.Empty(Engine.Exceptions);
	}

	/// How many of an item the backpack, equipment and storage hold.
	static int Owned(int itemId) => Save.SaveData.PlyPack.itemsData.Where(d => d.itemId == itemId).Sum(d => d.itemCount);

	/// <summary>
	/// First, so if several labels share the name, the first found is read.
	/// </summary>
	static string Label(string name) => Engine.Components<UILabel>().First(l => l.name == name).text;

	[Fact]
	public void T40_HudShowsGoldDiamondsBreadAndStars()
	{
		EnterTown(veteran: true);
		Stats.StatsMoney = 321;
		Stats.StatsDiamonds = 45;
		Save.SaveData.breadCount = 7;
		// Gives the HUD time to show the new values.
		Engine.RunSeconds(0.5f);
		Assert.Equal("321", Label("Gold"));
		Assert.Equal("45", Label("Diamonds"));
		Assert.Equal("7", Label("Bread"));
		Assert.Equal("0", Label("Stars"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T06_T29_T30_SettingsSilenceMusicSaveSoundAndRestartWipesTheSave()
	{
		string dir = EnterTownWithoutTutorials();
		var menuTheme = SndManager.Instance.ThemeMenu;
		Assert.True(menuTheme.isPlaying);
		Assert.Equal(1f, menuTheme.volume);
		Go("OnTownSettingsBtnClick");
		Tap("SettingsContainer.OnMusic"); // its toggle flips off, then calls OnMusic
		Engine.RunSeconds(1f);
		Assert.Equal(0f, menuTheme.volume);
		Assert.False(Save.SaveData.Music);
		Tap("SettingsContainer.OnSound");
		Tap("SettingsContainer.OnLanguages");
		Tap("SettingsContainer.ClickPolish");
		// Restarted with cheats, so the tutorials can be turned off below. The sound setting must
		// come from the save.
		Program.Start(dir, cheats: true);
		Assert.False(Save.SaveData.Sfx);
		ThroughIntro();
		Assert.Equal("Polish [PL]", Localization.language); // kept for the next start
		Tap("ContainerMapMenuLogic.Hax_DisableTutorial");
		Engine.RunSeconds(2f);
		Stats.StatsMoney = 500;
		// Saved first, so the restart wipes a save that exists on disk.
		Save.Save();
		Go("OnTownSettingsBtnClick");
		Tap("SettingsContainer.OnRestartGame");
		Tap("RestartGameQuestion.ClickYes");
		Engine.RunSeconds(1f);
		Assert.Equal("Town", Play.Scene);
		Assert.Equal(0, Stats.StatsMoney);
		// The wiped save counts as a first visit, so the intro opens again.
		Assert.True(Engine.Components<IntroScenesManager>().Single().isIntroOpen);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // T06: a one-shot sound ends after its clip, and SndManager clears it, so the next tap plays it again
	public void T06_OneShotSoundsEndAndPlayAgain()
	{
		EnterTown(veteran: true);
		var anchor = SndManager.Instance.transform.Find("SfxAnchor");
		// The clip is cut to 0.5 s, so the 0.6 s wait below outlasts it.
		SndManager.Instance.SfxTapButton.length = 0.5f;
		Tap("ContainerMapMenuLogic.OnTownBakerBtnClick");
		Assert.Equal("tapbutton", anchor.GetChild(0).name);
		Engine.RunSeconds(0.6f);
		Assert.Equal(0, anchor.childCount);
		Tap("ContainerMapMenuLogic.OnTownShopBtnClick");
		Assert.Equal("tapbutton", anchor.GetChild(0).name);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T25_TavernSellsAHeroForDiamondsAndPicksIt()
	{
		EnterTownWithoutTutorials();
		Go("OnTownTawernBtnClick");
		Tap("TavernContainer.TavernShowShop");
		Tap("Hero1/SelectHeroTavern.OnSelectHeroClicked"); // the Huntress's card, 100 diamonds
		Tap("TavernContainer.OnClickBuy");
		Assert.True(Open<ShopDiamondsPopup>());
		Assert.False(Save.IsHeroUnlocked(1));
		Tap("ShopDiamondsPopup.OnClose");
		// 120 minus the card's 100 leaves 20.
		Stats.StatsDiamonds = 120;
		Tap("TavernContainer.OnClickBuy");
		Assert.True(Save.IsHeroUnlocked(1));
		Assert.Equal(1, Save.SaveData.PlayerPortraitId);
		Assert.Equal(20, Stats.StatsDiamonds);
		Assert.Contains(AchivementType.UnlockHero, AchievementsManager.Triggered);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T17_ShopOffersTimedItemsAndSellsOneForGold()
	{
		EnterTownWithoutTutorials();
		Go("OnTownShopBtnClick");
		Tap("ShopContainer.ShopShowShop");
		var offers = Save.SaveData.itemsShopTimeDatas;
		Assert.Equal(3, offers.Count);
		var item = GameManager.Instance.itemsPresetsManager.GetPreset(offers[0].itemId);
		int price = Helpers.GetItemBaseShopPrice(item.levelReq);
		Tap("ItemShopTime.OnBuy"); // no gold: the gold-for-diamonds popup opens
		Assert.True(Open<NoMoneyPopup>());
		Assert.False(offers[0].bought);
		Tap("NoMoneyPopup.OnClose");
		// With 0 diamonds, the refresh opens the diamond shop and not new offers.
		Tap("ShopContainer.RefreshShopItems"); // new offers for diamonds: too few, the diamond shop
		Assert.True(Open<ShopDiamondsPopup>());
		Tap("ShopDiamondsPopup.OnClose");
		// 10 over the price, so exactly 10 gold must remain.
		Stats.StatsMoney = price + 10;
		int owned = Owned(offers[0].itemId);
		Tap("ItemShopTime.OnBuy");
		Assert.True(offers[0].bought);
		Assert.Equal(10, Stats.StatsMoney);
		Assert.Equal(owned + 1, Owned(offers[0].itemId));
		AdNetwork.LoadAds(1);
		Tap("ShopContainer.OnRefreshAd"); // new offers for an ad: none bought
		Engine.RunSeconds(1f);
		Assert.Equal(3, offers.Count);
		Assert.DoesNotContain(offers, o => o.bought);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T13_T14_CompletedQuestsGiveExpStarsAndAStarChestOnce()
	{
		EnterTownWithoutTutorials();
		Go("OnMapBtnClick");
		Tap("LevelSelect.OnClick");
		var presets = Resources.Load<QuestPresetsSO>("QuestPresetsSO");
		foreach (int id in GameManager.Instance.currentDungeon.questIds)
			Save.SetQuestValue(id, presets.GetPreset(id).reqValue); // as the Board records them
		// Reopened so the window shows the quests as completed.
		Tap("LevelSelect.OnClick");
		// A null result means the press reached the reward button.
		foreach (var quest in Engine.Components<QuestItemContainer>()) Assert.Null(Commands.Press(quest.transform.Find("RewardButton").gameObject));
		Assert.Equal(3, Save.GetCompletedQuestsCount());
		// The three quests' exp: 5 + 10 + 15 = 30.
		Assert.Equal(5 + 10 + 15, Stats.StatsExp);
		Tap("LevelSelect.OnClick");
		Assert.Equal("3/3", Label("starsTotal"));
		Tap("LevelSelectContainer.OnCollectReward1"); // the gold bag (70004)
		Engine.RunSeconds(5f);
		Assert.True(Open<ChestRewardWindow>());
		Assert.True(Save.IsRewardCollected(0, 0));
		int gold = Stats.StatsMoney;
		Assert.InRange(gold, 100, 150);
		Tap("LevelSelectContainer.OnCollectReward1"); // collected: nothing more
		Assert.Equal(gold, Stats.StatsMoney);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T36_T37_DailyChestNeedsAReadyAdAndAnAdUpgradesItToSilver()
	{
		string dir = EnterTown(veteran: true);
		Engine.RunSeconds(3f);
		Assert.False(Open<PushChestPopup>()); // no ad ready, no VIP: no daily chest
		// Loaded before the restart, because the daily chest is offered on entering the town.
		AdNetwork.LoadAds(2);
		Program.Start(dir);
		ThroughIntro();
		Engine.RunSeconds(3f);
		Assert.True(Open<PushChestPopup>());
		// Compared with today's day of the year.
		Assert.Equal(System.DateTime.Now.DayOfYear, Stats.LastDayReward);
		Tap("PushChestPopup.OnClickUgrade"); // watch an ad: wooden to silver
		Tap("PushChestPopup.OnClickOpen");
		Engine.RunSeconds(6f);
		Assert.True(Open<ChestRewardWindow>());
		Assert.InRange(Stats.StatsMoney, 50, 100); // the silver chest's gold (a wooden one gives 10-30)
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T05_BackButtonClosesTheLastOpenedPanel()
	{
		EnterTown(veteran: true);
		Go("OnTownTawernBtnClick");
		Tap("TavernContainer.TavernShowShop");
		var tavern = Engine.Components<TavernContainer>().Single();
		Assert.True(tavern.containerCharacters.activeSelf);
		// Escape is the back button.
		Run("key escape");
		Engine.RunSeconds(2f);
		Assert.False(tavern.containerCharacters.activeSelf);
		Assert.True(tavern.buttonsContainer.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T09_RoomTalkShowsTheCharactersDialogLineByLine()
	{
		EnterTown(veteran: true);
		Go("OnTownBakerBtnClick");
		Tap("BakerContainer.OnShowTalk");
		Assert.Equal(Localization.Get("dialog_baker_1_1"), Engine.Components<DialogBox>().Single().labelText.text);
		Tap("DialogBox.OnNext");
		Assert.Equal(Localization.Get("dialog_baker_1_2"), Engine.Components<DialogBox>().Single().labelText.text);
		Tap("DialogBox.OnNext");
		Assert.False(Open<DialogBox>());
		Assert.True(Engine.Components<BakerContainer>().Single().buttonsContainer.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>
	/// Transform.Find reaches inactive children, so a hidden button can still be checked.
	/// </summary>
	static GameObject Find(string path) => Engine.Components<Holder>().Single().transform.Find(path).gameObject;

	[Fact]
	public void T45_CheatButtonsShowOnlyWithCheatsOnAndSkipTheTutorial()
	{
		string dir = EnterTown();
		Assert.False(Find("HAX_DisableTutorial").activeSelf);
		Assert.False(Find("MapMenuContainer/MapContainer/Scroll View/MapPage1/HAX_Unlock").activeSelf);
		Assert.Equal("refused: HAX_DisableTutorial is hidden (not on screen)", Commands.Tap("ContainerMapMenuLogic.Hax_DisableTutorial", null));
		Assert.False(GameManager.Instance.disableTutorials);
		Program.Start(dir, cheats: true);
		ThroughIntro();
		Assert.True(Find("MapMenuContainer/MapContainer/Scroll View/MapPage2/HAX_Unlock (1)").activeSelf);
		Tap("ContainerMapMenuLogic.Hax_DisableTutorial");
		Engine.RunSeconds(3f);
		Assert.False(Find("HAX_DisableTutorial").activeSelf); // used: the menu hides it once the tutorials are off
		Assert.True(GameManager.Instance.disableTutorials);
		Assert.DoesNotContain(Engine.Components<FrameInfoText>(), f => f.labelText.text.StartsWith("Tutorial"));
		Assert.Empty(Engine.Exceptions);
	}

	/// A finger on the item's icon (its button calls GameItem.GameItemOnClick).
	internal static void TapItem(GameItem item) => Assert.Null(Commands.Press(item.gameObject));
	/// <summary>
	/// Skips icons with no item and takes the first icon holding that id.
	/// </summary>
	internal static void TapItem(int itemId) => TapItem(Engine.Components<GameItem>().First(g => g.item != null && g.item.Id == itemId));

	/// <summary>
	/// SingleOrDefault returns null once the item is gone, and throws if it is held in more than
	/// one entry. Owned sums such entries.
	/// </summary>
	internal static ItemData Data(int itemId) => Save.SaveData.PlyPack.itemsData.SingleOrDefault(d => d.itemId == itemId);

	[Fact]
	public void T21_T22_ItemDetailsEquipUnequipAndSellForGold()
	{
		EnterTown(veteran: true);
		Go("OnHeroBtnClick");
		TapItem(10047); // a sword in the backpack; the melee slot is empty
		Assert.True(Open<PopupItem>());
		Tap("PopupItem.OnEquip");
		// One frame for the move to take effect in the save.
		Engine.Step();
		// An equipped item is stored as INVENTORY, in the slot it was equipped to.
		Assert.Equal(BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY, Data(10047).containerType);
		Assert.Equal(0, Data(10047).slotId);
		TapItem(10047);
		Tap("PopupItem.OnUnEquip");
		Engine.Step();
		Assert.Equal(BackpackDragAndDropContainer.CONTAINER_TYPE.BACKPACK, Data(10047).containerType);
		// The price is read before selling, because the item's data is gone afterwards.
		int price = Helpers.GetItemSellPrice(GameManager.Instance.itemsPresetsManager.GetPreset(10047), Data(10047).itemCount, Data(10047).level);
		TapItem(10047);
		Tap("PopupItem.OnSell");
		Tap("PopupItem.OnSellConfirm");
		Engine.Step();
		// The save had no gold, so the balance is the sale price.
		Assert.Equal(price, Stats.StatsMoney);
		Assert.Null(Data(10047));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T24_T39_MageResearchesASpellAsksForPushesAndDiamondsSpeedItUp()
	{
		EnterTown(veteran: true);
		Go("OnTownMageBtnClick");
		Tap("MageContainer.MageShowShop");
		Engine.RunSeconds(1f);
		var spell = Engine.Components<GameItem>().First(g => g.ItemID == 30000);
		TapItem(spell);
		Tap("PopupItemMagic.InventClick");
		Assert.Equal(30000, Save.SaveData.currentMagicUnlockId);
		Assert.True(Open<PushQuestionPopup>()); // asked once, after the mage tutorial
		// Cleared first, so any pending notification must come from the Yes.
		DeviceNotifications.Pending.Clear();
		Tap("PushQuestionPopup.OnClickYes");
		Assert.Equal(1, Stats.PushQuestion);
		Assert.NotEmpty(DeviceNotifications.Pending);
		Tap("PopupItemMagic.SpeedUpClick"); // no diamonds: still researching, the diamond shop opens
		Assert.False(Save.IsMagicUnlocked(30000));
		Tap("ShopDiamondsPopup.OnClose");
		Stats.StatsDiamonds = 10;
		Tap("PopupItemMagic.SpeedUpClick");
		Assert.True(Save.IsMagicUnlocked(30000));
		Assert.Equal(-1, Save.SaveData.currentMagicUnlockId);
		// The speed-up costs the diamond price of five minutes' research.
		Assert.Equal(10 - Helpers.GetDiamondPriceByTime(5 * 60), Stats.StatsDiamonds);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // T24 + B4: a researched spell, dragged from the mage's list onto a magic slot beside it, is the hero's skill on the board
	public void T24_B4_ASpellDraggedOntoAMagicSlotIsTheHerosSkillOnTheBoard()
	{
		EnterTown(veteran: true);
		Go("OnTownBakerBtnClick");
		Tap("BakerContainer.OnFBClick"); // the like's 50 diamonds
		Go("OnTownMageBtnClick");
		Tap("MageContainer.MageShowShop");
		var pack = Engine.Components<BackpackLogic>(true).Single();
		var beside = Engine.Components<MageContainer>().Single().backpackMageSlots.slotsParents;
		Assert.Equal(beside, new[] { pack.inventoryMagicSlot_1, pack.inventoryMagicSlot_2, pack.inventoryMagicSlot_3 }.Select(s => s.transform.parent));
		Assert.Contains("holds nothing", Run("drag Spell30001 InventorySlot2")); // not researched yet
		Tap("Spell30001/GameItem.GameItemOnClick");
		Tap("PopupItemMagic.InventClick");
		Tap("PushQuestionPopup.OnClickNo");
		Tap("PopupItemMagic.SpeedUpClick");
		Assert.Contains("holds 30001", Run("drag Spell30001 InventorySlot2"));
		// After the move, slot 2 is left empty.
		Assert.Contains("holds 30001", Run("drag Spell30001 InventorySlot3")); // a spell takes one slot: it leaves the first
		Assert.Null(pack.GetInventoryItem(2));
		Tap("MageContainer.MageHideShop");
		Assert.DoesNotContain(pack.inventoryMagicSlot_1.transform.parent, beside); // back on the hero screen
		EnterDungeon(0);
		// InventorySlot3's spell is skill button 3, and the empty slot 2 leaves button 2 without
		// an item.
		Assert.Equal(30001, MonoBehaviourSingleton<MagicManager>.Instance.skillButtons[3].gameItem.item.Id);
		Assert.Null(MonoBehaviourSingleton<MagicManager>.Instance.skillButtons[2].gameItem);
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>
	/// SendMessage calls the handler directly, without a touch. Locks and backdrops cannot take it,
	/// which lets the tutorial's own buttons be driven.
	/// </summary>
	static void Click(Component button) { button.SendMessage("OnClick"); Engine.RunSeconds(1f); }

	[Fact]
	public void T42_FirstTutorialLocksTheTownAndLeadsToTheMap()
	{
		EnterTown();
		var menu = ContainerMapMenuLogic.Instance;
		var tutorials = Engine.Components<Holder>().Single().tutorials;
		Assert.True(tutorials[0].IsWorking());
		Assert.NotNull(menu.btnTownBaker.GetComponentInChildren<LockItem>());
		var frame = Engine.Components<FrameInfoText>().Single();
		Assert.Equal(Localization.Get("tutorial_1"), frame.labelText.text);
		Click(frame.btnAccept);
		// Accepting the frame lifts only the map's lock.
		Assert.Null(menu.btnMap.GetComponentInChildren<LockItem>()); // the map's lock is lifted, the others stay
		Assert.NotNull(menu.btnTownBaker.GetComponentInChildren<LockItem>());
		Assert.Equal(Localization.Get("tutorial_2"), Engine.Components<FrameInfoText>().Single().labelText.text);
		Click(menu.btnMap);
		Engine.RunSeconds(2f);
		Assert.True(menu.viewMap.activeSelf);
		Assert.True(tutorials[1].IsWorking()); // Tutorial_Map: the first pin
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T26_TavernNotesShowFoundNotesOnly()
	{
		EnterTown(veteran: true);
		Save.SetNoteUnlocked(2, true, true); // found in a dungeon
		Save.SetNoteUnlocked(3, true, true);
		Go("OnTownTawernBtnClick");
		Tap("TavernContainer.TavernShowNotes");
		Engine.Step();
		var notes = Engine.Components<NotesSelectMenu>();
		// One entry for each note, found or not.
		Assert.Equal(15, notes.Count);
		Assert.True(Open<PopupNote>()); // the last found note opens
		Assert.Equal(Localization.Get("note_3"), Engine.Components<PopupNote>().Single().noteText.text);
		Assert.Equal("refused: NoteItem(Clone) is disabled", Commands.Press(notes.First(n => n.noteId == 1).gameObject)); // not found: its button is off
		Assert.Null(Commands.Press(notes.First(n => n.noteId == 2).gameObject)); // a found one opens
		Assert.Equal(Localization.Get("note_2"), Engine.Components<PopupNote>().Single().noteText.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T32_T33_TrophyRoomOffersPvPButItCannotConnectHere()
	{
		// The connection state is static and outlives a test, so it is set here before entering
		// the town.
		PhotonNetwork.TestSetConnected(false, false); // offline, whatever an earlier test set
		EnterTown(veteran: true);
		// The lowest level at which multiplayer opens.
		Stats.Level = Declarations.MULTI_MIN_LVL; // multiplayer opens at this level
		Go("OnTownTrophyBtnClick");
		Assert.True(Open<TrophyContainer>());
		Tap("TrophyContainer.ShowMultiPlayer"); // no spell that PvP forbids: the PvP menu, but offline no room is found
		var trophy = Engine.Components<TrophyContainer>().Single();
		Assert.False(PhotonNetwork.connected);
		Assert.Equal(Localization.Get("MultiError"), Label("TxtMsg"));
		Assert.False(trophy.containerMultiplayer.activeSelf);
		Assert.True(trophy.buttonsContainer.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}
}
