using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// The town jobs T03, T04, T08, T41, T43, T44 (shared/jobs-town.md) through the scenes that host/ builds.
public class TownTests2
{
	/// <summary>
	/// Save and Stats come from TownTests so both test classes read the same singletons.
	/// </summary>
	static PersistenceData Save => TownTests.Save;
	static PlayerStats Stats => TownTests.Stats;

	[Fact]
	public void T03_StartingALevelSendsTheSaveToTheCloud()
	{
		TownTests.EnterTown(veteran: true);
		int magic = Stats.Magic;
		TownTests.Go("OnMapBtnClick");
		Tap("LevelSelect.OnClick");
		Tap("LevelSelectContainer.OnLevelStartCliked");
		Engine.RunSeconds(2f);
		Assert.Equal("Board", Play.Scene);
		// Starting a level adds exactly one to Magic, and that new value is what the cloud must
		// hold.
		Assert.Equal(magic + 1, Stats.Magic);
		// Each requested key's answer lands in this dictionary, keyed by the iCloudData key.
		var cloud = new Dictionary<string, string>();
		System.Action<iCloudData> got = d => cloud[d.key] = d.stringValue;
		iCloudManager.OnCloudDataReceivedAction += got;
		foreach (var key in new[] { CloudManager.KEY_PLAYER, CloudManager.KEY_PROGRESS, CloudManager.KEY_BACKPACK, CloudManager.KEY_MAGIC })
			iCloudManager.Instance.requestDataForKey(key);
		// The handler is removed before the dictionary is read. Each request must therefore answer
		// during its own call, or the lookups below find nothing.
		iCloudManager.OnCloudDataReceivedAction -= got;
		// These literal keys must match what the CloudManager constants above request. A key with
		// no answer makes the indexer throw KeyNotFoundException.
		Assert.Equal(Stats.GetCloudData(), cloud["k_ply"]);
		Assert.Equal(Save.SaveData.PlyPack.GetCloudData(), cloud["k_pak"]);
		Assert.Equal((magic + 1).ToString(), cloud["k_mag"]);
		// progress: all but the monsters met, the play-time statistics, the tutorials and the bread, which the Board has moved on since
		var sent = cloud["k_prg"].Split('#');
		// Progress is compared as '#'-separated fields. The skipped indices below are positions in
		// that split, so adding or reordering fields shifts them.
		var now = Save.GetCloudProgressData().Split('#');
		// The lengths must agree first, or skipping by index would compare unrelated fields.
		Assert.Equal(now.Length, sent.Length);
		foreach (int i in Enumerable.Range(0, now.Length).Except(new[] { 8, 9, 10, 14, 15 }))
			Assert.Equal(now[i], sent[i]);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T04_RemoteBalanceDataIsOffAndAFailedDownloadChangesNothing()
	{
		TownTests.EnterTown(veteran: true);
		var loader = MonoBehaviourSingleton<WWWLoader>.Instance;
		Assert.False(loader.LoadWWW);
		// These are taken before the loader starts, so any change a download made would show
		// against them.
		int maxBread = Declarations.MAX_BREAD_COUNT, breadCost = Declarations.BREAD_DIAMOND_COST, diamonds = Declarations.DIAMONDS_1;
		int items = GameManager.Instance.itemsPresetsManager.weaponPresets.Count;
		loader.LoadWWW = true; // as a build that fetches would start it
		// SendMessage calls Start again by name, the way the engine first ran it.
		loader.SendMessage("Start");
		Engine.RunFrames(3);
		// Concatenating the four strings gives "" only if each one is null or empty, since C#
		// concatenation treats null as empty.
		Assert.Equal("", loader.EnemyData + loader.ItemsData + loader.PlayerData + loader.MainData);
		// Tuple equality checks all three declarations in one assertion.
		Assert.Equal((maxBread, breadCost, diamonds), (Declarations.MAX_BREAD_COUNT, Declarations.BREAD_DIAMOND_COST, Declarations.DIAMONDS_1));
		Assert.Equal(items, GameManager.Instance.itemsPresetsManager.weaponPresets.Count);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T08_TiltMovesTheParallaxLayersAndPeopleWalkThePaths()
	{
		TownTests.EnterTown(veteran: true);
		var town = Engine.Components<TownLogic>().Single();
		Run("tilt 0.5,-0.5"); // tilted right, held level
		Engine.RunSeconds(2f);
		Assert.InRange(town.Layer0.position.x, 0.07f, 0.076f); // 0.05 x 1.5 at full tilt
		Assert.InRange(town.Layer6.position.x, 0.5f, 0.526f); // 0.35 x 1.5
		// Each nearer layer moves farther. At the same tilt, Layer6's 0.35 gives about ten times
		// Layer0's 0.05.
		Assert.True(town.Layer6.position.x > town.Layer3.position.x && town.Layer3.position.x > town.Layer0.position.x);
		// The tilt's second value holds the device level, so the layers stay at y = 0.
		Assert.InRange(town.Layer6.position.y, -0.01f, 0.01f);
		// Only the people placed under PeopleAnchor (the grandparent) count as walkers.
		var walking = Engine.Components<PersonBeh>().Where(p => p.transform.parent.parent == town.PeopleAnchor).ToList();
		Assert.True(walking.Count >= 4);
		var before = walking.Select(p => p.transform.localPosition).ToList();
		Engine.RunSeconds(0.5f);
		// Zip pairs each person (First) with its own start position (Second). Anyone standing
		// still for the half second fails the test.
		Assert.All(walking.Zip(before), w => Assert.NotEqual(w.Second, w.First.transform.localPosition));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T41_MessagePopupSaysWhyNoAdWasShownAndCloses()
	{
		TownTests.EnterTown(veteran: true);
		// Ten loaves make the check below show that no bread came without an ad.
		Save.SaveData.breadCount = 10;
		TownTests.Go("OnTownBakerBtnClick");
		Tap("BakerContainer.OnShowBake");
		Tap("LoafsContainer.OnWatchAd");
		var popup = MonoBehaviourSingleton<Holder>.Instance.containerPopupMsg;
		Assert.True(popup.gameObject.activeSelf);
		Assert.Equal("No internet connection.", popup.TxtMsg.text);
		Tap("PopupMsg.Close");
		Assert.False(popup.gameObject.activeSelf);
		// The connection flag is static, so it is set back to false at the end for the tests that
		// follow.
		iOSBasicPlugin.Internet = true;
		Tap("LoafsContainer.OnWatchAd");
		Assert.Equal("No ads available.", popup.TxtMsg.text);
		Assert.Equal(10, Save.GetBreadCount());
		iOSBasicPlugin.Internet = false;
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T43_IntroReplaysFromSettingsAndTheLastDiablosDefeatLeadsToTheOutro()
	{
		TownTests.EnterTown(veteran: true);
		TownTests.Go("OnTownSettingsBtnClick");
		Tap("SettingsContainer.OnPlayIntro");
		Engine.RunSeconds(2f);
		var intro = Engine.Components<IntroScenesManager>().Single();
		Assert.True(intro.isIntroOpen);
		Assert.Equal(new[] { true, false, false }, intro.introScenes.Select(s => s.activeSelf)); // one after another
		Engine.RunSeconds(4f);
		Assert.Equal(new[] { false, true, false }, intro.introScenes.Select(s => s.activeSelf));
		// Each intro scene lasts about four seconds: the second shows after six seconds in all.
		Play.Run("hold 1.2"); // held: the rest are skipped
		Assert.DoesNotContain(intro.introScenes, s => s.activeSelf);
		Assert.True(ContainerMapMenuLogic.Instance.tapToPlay.activeSelf);
		Tap("IntroScenesManager.TapToPlay");
		Engine.RunSeconds(2f);
		Assert.False(intro.isIntroOpen);

		var d = Floor.Dungeon(Cell.ENVIROTYPE.E_GRASS, "0,0,0,0\n0,10,90,0\n0,0,0,0\n");
		Floor.Enter(d);
		// The flag is set directly, so no fight is needed before the win.
		Floor.Logic.wasLastDiabloKilled = true; // as EnemyManager marks Diablo's death (B90 fights him)
		Commands.Drag(new List<(int, int)> { (1, 1), (2, 1) }); // through the door: the dungeon is won
		Floor.Settle();
		Engine.RunSeconds(1f);
		Tap("WinGameScreen.OnContinue");
		Tap("LevelSelectContainer.OnLevelStartCliked");
		Engine.RunSeconds(2f);
		Assert.Equal("Outro", Play.Scene);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // T28: the hero screen's bread is the player's: a new save's 250, and after a dungeon's rounds what is left
	public void T28_TheHeroScreenShowsTheBreadThePlayerHas()
	{
		TownTests.EnterTown(veteran: true);
		TownTests.Go("OnHeroBtnClick");
		Assert.Equal("250", Engine.Components<ContainerPlayer>().Single().TxtBread.text);
		Play.EnterDungeon(0);
		Skills.Turn();
		Skills.Turn();
		Tap("BoardHud.Press", "btnMap"); // the level window's exit
		Tap("BoardHud.Press", "BackToTownBtn");
		Engine.RunSeconds(1f);
		TownTests.Go("OnHeroBtnClick");
		// Some bread was spent over the two turns, but not all 250.
		Assert.InRange(Save.GetBreadCount(), 1, 249);
		Assert.Equal(Save.GetBreadCount().ToString(), Engine.Components<ContainerPlayer>().Single().TxtBread.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T44_RankingAnItemUpTriggersAnAchievementAndSettingsResetIt()
	{
		TownTests.EnterTown(veteran: true);
		TownTests.Go("OnHeroBtnClick");
		var data = TownTests.Data(10047);
		(data.level, data.itemCount) = (1, 100);
		// Enough money that the rank-up's price is covered.
		Stats.StatsMoney = 100000;
		TownTests.TapItem(10047); // its popup's rank button is on: the rank-up can be paid
		Tap("PopupItem.OnRankUp");
		Assert.Equal(2, data.level);
		Assert.Equal(new[] { AchivementType.UpgradeItemToLvl3 }, AchievementsManager.Triggered);
		Tap("PopupItem.ClickBtn");
		TownTests.Go("OnTownSettingsBtnClick");
		Tap("SettingsContainer.OnGameCenter"); // not signed in: it signs in (which fails here) and remembers the choice
		Assert.Equal(1, PlayerPrefs.GetInt("GP_LOGIN", 0));
		Tap("SettingsContainer.OnReset");
		Assert.Empty(AchievementsManager.Triggered);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // T29: Japanese, picked in the town's settings, shows in the first dungeon's window and is kept: the next start's first
	// tutorial frame speaks it (the developer button skips the tutorials that keep a new player's settings locked)
	public void T29_JapanesePickedInTheSettingsShowsAndIsKeptForTheNextStart()
	{
		// The returned directory holds this run's save. Program.Start(dir) below starts again from
		// it, so the language must have been written there.
		string dir = Play.Start(cheats: true);
		TownTests.ThroughIntro();
		TownTests.Go("Hax_DisableTutorial");
		TownTests.Go("OnTownSettingsBtnClick");
		Tap("SettingsContainer.OnLanguages");
		Tap("SettingsContainer.ClickJapan");
		Tap("SettingsContainer.OnClose");
		TownTests.Go("OnMapBtnClick");
		Tap("LevelSelect.OnClick");
		Assert.Equal("蜘蛛殺し", Engine.Components<UILabel>().First(l => l.name == "QuestTitle").text);
		Program.Start(dir);
		TownTests.ThroughIntro();
		Assert.Equal("ようこそ、ハンター！この町は狩りの合間に帰ってくる、あなたの家です。", Engine.Components<FrameInfoText>().Single().labelText.text);
		Assert.Empty(Engine.Exceptions);
	}
}
