using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// The town jobs (shared/jobs-town.md T01–T45) through the Town scene that host/TownScene.cs builds.
public class TownTests
{
	static PersistenceData Save => PersistenceData.Instance;
	static PlayerStats Stats => Save.SaveData.PlyStats;

	/// Start, wait out the loading scene, play through the intro (first visit).
	static string EnterTown()
	{
		AdNetwork.LoadAds(0);
		iOSBasicPlugin.Internet = false;
		string dir = Play.Start();
		Engine.RunSeconds(3.5f);
		Tap("IntroScenesManager.TapToPlay");
		Engine.RunSeconds(2f);
		return dir;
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
}
