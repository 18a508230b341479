using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// The town jobs (shared/jobs-town.md T01–T45) through the Town scene that host/TownScene.cs builds.
public class TownTests
{
	static PersistenceData Save => PersistenceData.Instance;
	static PlayerStats Stats => Save.SaveData.PlyStats;

	/// Start, wait out the loading scene, play through the intro (first visit: the first tutorial starts).
	/// A veteran has done the town tutorials: the town opens with its whole HUD.
	static string EnterTown(bool veteran = false)
	{
		AdNetwork.LoadAds(0);
		AchievementsManager.Triggered.Clear();
		iOSBasicPlugin.Internet = false;
		string dir = Play.Start();
		ThroughIntro();
		if (veteran)
		{
			for (int i = 0; i <= 10; i++) Save.SaveTutorial(i, true);
			Save.Save();
			Program.Start(dir);
			ThroughIntro();
		}
		return dir;
	}

	static void ThroughIntro()
	{
		Engine.RunSeconds(3.5f);
		Tap("IntroScenesManager.TapToPlay");
		Engine.RunSeconds(2f);
	}

	static void Tap(string target, string arg = null) =>
		Assert.Equal("tapped " + target, Commands.Tap(target, arg));

	/// A bottom-menu button: the camera flies to the building, then its room opens.
	static void Go(string button)
	{
		Tap("ContainerMapMenuLogic." + button);
		Engine.RunSeconds(2f);
	}

	static bool Open<T>() where T : Component => Engine.Components<T>().Any();

	[Fact]
	public void T01_StartReachesTownWithFreshSaveAndFirstTutorial()
	{
		string dir = EnterTown();
		Assert.Equal("Town", Play.Scene);
		Assert.True(File.Exists(dir + PersistenceData.PlayerDataPath));
		Assert.Equal(Declarations.MAX_BREAD_COUNT, Save.GetBreadCount());
		Assert.False(GameManager.Instance.isFirstTimeTownScene);
		Assert.Contains(Engine.Components<UILabel>(), l => l.text == Localization.Get("tutorial_0") || l.name == "labelText");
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
		File.Delete(dir + PersistenceData.PlayerDataPath);
		Program.Start(dir);
		Assert.Equal(1234, Stats.StatsMoney);
		Assert.True(File.Exists(dir + PersistenceData.PlayerDataPath));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T07_BottomButtonsOpenTheRooms()
	{
		EnterTown();
		Go("OnTownBakerBtnClick");
		Assert.True(Open<BakerContainer>());
		Go("OnMapBtnClick");
		Assert.False(Open<BakerContainer>());
		Assert.True(Open<MapSelectorsContainer>());
		Go("OnTownBtnClick");
		Assert.False(Open<MapSelectorsContainer>());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T15_BakerSellsBreadForDiamondsAndForAWatchedAdOnly()
	{
		EnterTown();
		Save.SaveData.breadCount = 10;
		Stats.StatsDiamonds = 30;
		Go("OnTownBakerBtnClick");
		Tap("BakerContainer.OnShowBake");
		Tap("LoafsContainer.OnUseDiamonds");
		Assert.Equal(10 + Declarations.BREAD_ADD_INTOWN_COUNT, Save.GetBreadCount());
		Assert.Equal(30 - Declarations.BREAD_DIAMOND_COST, Stats.StatsDiamonds);
		Tap("LoafsContainer.OnUseDiamonds"); // 5 diamonds left: nothing bought
		Assert.Equal(10 + Declarations.BREAD_ADD_INTOWN_COUNT, Save.GetBreadCount());
		iOSBasicPlugin.Internet = true;
		Tap("LoafsContainer.OnWatchAd"); // no ad ready
		Assert.Equal(10 + Declarations.BREAD_ADD_INTOWN_COUNT, Save.GetBreadCount());
		AdNetwork.LoadAds(1);
		Tap("LoafsContainer.OnWatchAd");
		Assert.Equal(10 + 2 * Declarations.BREAD_ADD_INTOWN_COUNT, Save.GetBreadCount());
		Assert.Empty(Engine.Exceptions);
	}

	static LevelSelectPosition Pin(int level) =>
		Engine.Components<LevelSelectPosition>(true).First(p => p.LevelNumber == level);

	[Fact]
	public void T10_MapUnlocksTheFirstDungeonOnlyUntilTheTutorialLevelIsDone()
	{
		EnterTown();
		Go("OnMapBtnClick");
		Assert.False(Pin(0).IsLocked());
		Assert.True(Pin(1).IsLocked()); // gated by tutorial 2
		Assert.True(Pin(5).IsLocked()); // behind the second map's lock (3 stars)
		Assert.Equal("0", Engine.Components<LevelSelect>().First().labelLevelNumber.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T11_T16_DungeonWindowShowsQuestsAndStartLoadsTheBoardOrAsksForBread()
	{
		EnterTown();
		Go("OnMapBtnClick");
		Tap("LevelSelect.OnClick");
		var dungeon = GameManager.Instance.currentDungeon;
		Assert.Equal(0, GameManager.Instance.currentDungeonLevelNumber);
		Assert.Equal(dungeon.questIds.Length, Engine.Components<QuestItemContainer>().Count);
		Save.SaveData.breadCount = 0;
		Tap("LevelSelectContainer.OnLevelStartCliked");
		Assert.True(Open<NoLoafsPopup>());
		Stats.StatsDiamonds = Declarations.BREAD_DIAMOND_COST;
		Tap("NoLoafsPopup.OnUseDiamonds");
		Assert.Equal(Declarations.BREAD_ADD_INGAMEPLAY_COUNT, Save.GetBreadCount());
		Assert.Equal(0, Stats.StatsDiamonds);
		Engine.RunSeconds(2f);
		Assert.Equal("Board", Play.Scene);
		Assert.Equal(1, Save.SaveData.DungeonsAttempts[0]);
	}

	[Fact]
	public void T18_T19_ChestShopSellsASilverChestForDiamondsAndItsRewardsAreGranted()
	{
		EnterTown();
		Go("OnChestsShopClick");
		Tap("BuyChest.OnClickChest"); // the silver chest (70002)
		Tap("OpenChestPopup.OnBuy"); // no diamonds: the diamond shop opens, nothing is given
		Assert.True(Open<ShopDiamondsPopup>());
		Assert.False(Open<ChestRewardWindow>());
		Tap("ShopDiamondsPopup.OnClose");
		Stats.StatsDiamonds = Declarations.CHEST_SILVER_DIAM_COST;
		int items = Save.SaveData.PlyPack.Backpack.Count(id => id > 0);
		Tap("BuyChest.OnClickChest");
		Tap("OpenChestPopup.OnBuy");
		Engine.RunSeconds(5f);
		Assert.True(Open<ChestRewardWindow>());
		Assert.InRange(Stats.StatsMoney, 50, 100);
		Assert.InRange(Stats.StatsDiamonds, 2, 5);
		Assert.True(Save.SaveData.PlyPack.Backpack.Count(id => id > 0) > items);
		Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
	}

	[Fact]
	public void T34_T35_UnpaidPurchasesGrantNoDiamondsAndNoVip()
	{
		EnterTown();
		iOSBasicPlugin.Internet = true;
		UM_InAppPurchaseManager.TestSetPurchased(DeclarationsIAP.IAP_MEDIUMPACK); // the store says paid; the receipt never validates
		Go("OnDiamondsShopClick");
		Tap("BuyDiamonds.OnClickBuy");
		Tap("ContainerMapMenuLogic.OpenShopDiamonds");
		Tap("ShopDiamondsPopup.OnClickBuy_1");
		Tap("VipPackPopup.BuyClick");
		Engine.RunSeconds(1f);
		Assert.Equal(0, Stats.StatsDiamonds);
		Assert.Equal(0, Stats.InAppBuyTotal);
		Assert.False(Stats.IsSubscribe);
		Assert.Empty(Engine.Exceptions);
	}

	static string Label(string name) => Engine.Components<UILabel>().First(l => l.name == name).text;

	[Fact]
	public void T40_HudShowsGoldDiamondsBreadAndStars()
	{
		EnterTown(veteran: true);
		Stats.StatsMoney = 321;
		Stats.StatsDiamonds = 45;
		Save.SaveData.breadCount = 7;
		Engine.RunSeconds(0.5f);
		Assert.Equal("321", Label("Gold"));
		Assert.Equal("45", Label("Diamonds"));
		Assert.Equal("7", Label("Bread"));
		Assert.Equal("0", Label("Stars"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T29_T30_SettingsSaveSoundAndRestartWipesTheSave()
	{
		string dir = EnterTown();
		Go("OnTownSettingsBtnClick");
		var settings = Engine.Components<SettingsContainer>().Single();
		settings.soundToggle.value = false; // the toggle flips, then calls OnSound
		Tap("SettingsContainer.OnSound");
		Program.Start(dir);
		Assert.False(Save.SaveData.Sfx);
		ThroughIntro();
		Stats.StatsMoney = 500;
		Save.Save();
		Go("OnTownSettingsBtnClick");
		Tap("SettingsContainer.OnRestartGame");
		Tap("RestartGameQuestion.ClickYes");
		Engine.RunSeconds(1f);
		Assert.Equal("Town", Play.Scene);
		Assert.Equal(0, Stats.StatsMoney);
		Assert.True(Engine.Components<IntroScenesManager>().Single().isIntroOpen);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T25_TavernSellsAHeroForDiamondsAndPicksIt()
	{
		EnterTown();
		Go("OnTownTawernBtnClick");
		Tap("TavernContainer.TavernShowShop");
		Engine.Components<SelectHeroTavern>().Single(h => h.heroID == 1).OnSelectHeroClicked(); // the Huntress, 100 diamonds
		Tap("TavernContainer.OnClickBuy");
		Assert.True(Open<ShopDiamondsPopup>());
		Assert.False(Save.IsHeroUnlocked(1));
		Tap("ShopDiamondsPopup.OnClose");
		Stats.StatsDiamonds = 120;
		Tap("TavernContainer.OnClickBuy");
		Assert.True(Save.IsHeroUnlocked(1));
		Assert.Equal(1, Save.SaveData.PlayerPortraitId);
		Assert.Equal(20, Stats.StatsDiamonds);
		Assert.Contains(AchivementType.UnlockHero, AchievementsManager.Triggered);
		Assert.Empty(Engine.Exceptions);
	}
}
