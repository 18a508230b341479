using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// Board flow jobs played as the start plays them: from the town through its taps (B1), or a CSV floor entered
// through Floor; input as the start feeds it (drags over cells, taps on handlers); turns run until the game settles.
public class BoardFlowTests
{
	static PersistenceData Save => PersistenceData.Instance;
	static GameLogic Logic => Floor.Logic;

	/// <summary>
	/// Repaints the cell at (x,y) as a regular gem of type t and returns that same cell, so a test
	/// can chain further calls on it.
	/// </summary>
	static Cell Gem(int x, int y, Cell.TYPE t) { Floor.At(x, y).InitRegular(x, y, false, t); return Floor.At(x, y); }

	static void EnterCsv(string csv)
	{
		// No ad is loaded and the internet is off, so popups that wait on an ad or a connection
		// take their "none" path unless a test changes these first.
		AdNetwork.LoadAds(0);
		iOSBasicPlugin.Internet = false;
		Play.Start();
		Floor.Enter(Floor.Dungeon(Cell.ENVIROTYPE.E_GRASS, csv));
	}

	[Fact] // B1: town -> map -> dungeon 0 -> Play: the Board scene builds the dungeon's first floor; a move costs one bread
	public void PlayFromTheMapEntersTheFirstFloorAndAMoveSpendsBread()
	{
		Play.Start(cheats: true);
		TownTests.ThroughIntro();
		Tap("ContainerMapMenuLogic.Hax_DisableTutorial"); // as board.txt: the gameplay tutorial is its own job (B128)
		Engine.RunSeconds(2f);
		Tap("ContainerMapMenuLogic.OnMapBtnClick");
		Engine.RunSeconds(2f);
		Tap("LevelSelect.OnClick");
		Tap("LevelSelectContainer.OnLevelStartCliked");
		Engine.RunSeconds(3f);
		Assert.Equal("Board", Play.Scene);
		Assert.True(Floor.Settle());
		Assert.Same(GameManager.Instance.dungeonsManager.GetDungeon(0), Logic.dungeon);
		Assert.Equal(0, Logic.dungeon.curLevelIndex);
		Assert.Equal(Cell.TYPE.T_PLAYER, Logic.FindPlayer().Type);
		Assert.Contains(Logic.BoardArr.Cast<Cell>(), c => c != null && c.Type == Cell.TYPE.T_DOOR);
		Assert.Equal(1, Save.SaveData.DungeonsAttempts[0]);
		int bread = Save.GetBreadCount();
		Assert.Equal(bread, Floor.Hero.StatsBread);
		var hero = Logic.FindPlayer();
		// The first regular gem among the eight cells around the hero (king moves, |dx| and |dy|
		// at most 1), so the drag is a single step.
		var next = Logic.BoardArr.Cast<Cell>().First(c => c != null && c.IsRegularType() && Mathf.Abs(c.X - hero.X) <= 1 && Mathf.Abs(c.Y - hero.Y) <= 1);
		Drag((hero.X, hero.Y), (next.X, next.Y));
		// One step costs exactly one loaf, both in the save and in the hero's stats.
		Assert.Equal(bread - 1, Save.GetBreadCount());
		Assert.Equal(bread - 1, Floor.Hero.StatsBread);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B12 (via B9's CheckOnGameLose): the last bread eaten mid-floor opens NoLoafsPopup; no ad ready -> nothing;
	       // a ready ad -> +25 bread and play goes on; next time 25 diamonds buy the 25 loaves
	public void OutOfBreadOffersAnAdOrDiamondsAndPlayGoesOn()
	{
		// The 10 at column 1, row 1 is where the drags start, so a 3x4 floor leaves the hero a gem
		// on every side.
		EnterCsv("0,0,0,0\n0,10,0,0\n0,0,0,0\n");
		// One loaf, so the single step below eats the last one.
		Save.SaveData.breadCount = 1;
		Drag((1, 1), (2, 1));
		Engine.RunSeconds(1f);
		var popup = Holder.Instance.noLoafsPopup;
		Assert.Equal(0, Save.GetBreadCount());
		Assert.True(popup.gameObject.activeSelf);

		// Internet on but no ad loaded, so the first watch finds no ad ready.
		iOSBasicPlugin.Internet = true;
		Tap("NoLoafsPopup.OnWatchAd");
		Assert.Equal(0, Save.GetBreadCount()); // no ad ready: no bread, a message says so; its button closes it
		Tap("PopupMsg.Close");
		// One ad is now ready for the second watch.
		AdNetwork.LoadAds(1);
		Tap("NoLoafsPopup.OnWatchAd");
		Engine.RunSeconds(1f);
		Assert.Equal(Declarations.BREAD_ADD_INGAMEPLAY_COUNT, Save.GetBreadCount());
		Assert.False(popup.gameObject.activeSelf);
		Assert.True(Floor.Settle());
		Assert.Equal(GameLogic.STATE.ST_DONOTHING, Logic.State);

		Save.SaveData.breadCount = 1;
		// Exactly the price, so buying leaves 0 diamonds, which is checked below.
		Save.SaveData.PlyStats.StatsDiamonds = Declarations.BREAD_DIAMOND_COST;
		Drag((2, 1), (2, 2));
		Engine.RunSeconds(1f);
		Assert.True(popup.gameObject.activeSelf);
		Tap("NoLoafsPopup.OnUseDiamonds");
		Assert.Equal(Declarations.BREAD_ADD_INGAMEPLAY_COUNT, Save.GetBreadCount());
		Assert.Equal(0, Save.SaveData.PlyStats.StatsDiamonds);
		Assert.Equal(Declarations.BREAD_ADD_INGAMEPLAY_COUNT, Floor.Hero.StatsBread);
		Assert.True(Floor.Settle());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B16: a chain of 5 red gems ending in a horizontal step makes a red LINE_X special with fire power
	public void FiveGemChainMakesALineSpecialOfItsColour()
	{
		EnterCsv("0,0,0,0,0,0,0\n10,0,0,0,0,0,0\n0,0,0,0,0,0,0\n");
		for (int x = 1; x <= 5; x++) Gem(x, 1, Cell.TYPE.T_ATTACK);
		Gem(6, 1, Cell.TYPE.T_HEALTH);
		// The drag starts on the hero's cell (0,1) and covers the five red gems; its last step,
		// (4,1) to (5,1), is horizontal.
		Drag((0, 1), (1, 1), (2, 1), (3, 1), (4, 1), (5, 1));
		var specials = Logic.BoardArr.Cast<Cell>().Where(c => c != null && c.specialType != Cell.SPECIALTYPE.NONE).ToList();
		var special = Assert.Single(specials);
		Assert.Equal(Cell.SPECIALTYPE.LINE_X, special.specialType);
		Assert.Equal(Cell.TYPE.T_ATTACK, special.Type);
		Assert.Contains(special.cellEffects, e => e is CellEffectPower p && p.damageType == DamageType.Fire);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B17: a LINE_X special walked over blasts its row at the path end: the enemy in the row is hurt, the special is spent
	public void WalkedLineSpecialBlastsItsRowAndHurtsTheEnemyInIt()
	{
		AdNetwork.LoadAds(0);
		Play.Start();
		// Rows are lines and columns are comma fields: the special at (1,2) and the enemy at (4,2)
		// share row 2.
		var d = Floor.Dungeon(Cell.ENVIROTYPE.E_GRASS, "0,0,0,0,0,0\n10,0,0,0,0,0\n0,0,0,0,20:1,0\n0,0,0,0,0,0\n");
		d.levels[0].enemies.Add(new EnemyInstance(4, 2, Resources.Load<EnemyPresetsManager>("EnemyPresetsManager").GetPreset(20), 0));
		Floor.Enter(d);
		var enemy = Logic.EnemyMan.GetEnemies().First();
		int live = enemy.live;
		Gem(1, 2, Cell.TYPE.T_ATTACK).SetSpecial(Cell.SPECIALTYPE.LINE_X, DamageType.Fire);
		Gem(2, 2, Cell.TYPE.T_ATTACK);
		Drag((0, 1), (1, 2), (2, 2));
		Assert.DoesNotContain(Logic.BoardArr.Cast<Cell>(), c => c != null && c.specialType != Cell.SPECIALTYPE.NONE);
		// Either hurt or killed; a kill can leave live unchanged.
		Assert.True(enemy.live < live || enemy.IsDeath());
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>
	/// Taps the HUD button with that name.
	/// </summary>
	static void Press(string button) => Tap("BoardHud.Press", button);
	/// <summary>
	/// True while any component of type T is in the scene, which these tests take as the window
	/// being open.
	/// </summary>
	static bool Open<T>() where T : Component => Engine.Components<T>().Any();

	[Fact] // B10: with the phoenix feather a killing blow revives the hero at full health once (the button locks); the next death ends the game
	public void PhoenixFeatherRevivesTheHeroOnce()
	{
		Skills.EnterWithEnemies(new[] { 30034 }, 20, (3, 1));
		var feather = Skills.InUse<PlayerSkill_PhoenixFeather>();
		// One health point, so the enemy's blow is lethal.
		Floor.Hero.StatsHealth = 1;
		Skills.Gem(2, 1, Cell.TYPE.T_MONEY);
		Drag((1, 1), (2, 1)); // next to the enemy: its blow kills, the feather revives after its 5 s
		Assert.Equal(GameLogic.STATE.ST_DONOTHING, Logic.State);
		Assert.Equal(Floor.Hero.MaxHealth, Floor.Hero.StatsHealth);
		Assert.False(feather.CanUseSkill());
		Assert.True(MonoBehaviourSingleton<MagicManager>.Instance.skillButtons[2].lockGo.activeSelf);

		// The feather is spent, so this lethal blow must end the game.
		Floor.Hero.StatsHealth = 1;
		Skills.Gem(2, 2, Cell.TYPE.T_MONEY);
		Drag((2, 1), (2, 2));
		Assert.Equal(GameLogic.STATE.ST_GAMEOVER, Logic.State);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B11: the HUD's settings button opens the pause menu (input blocked); restart rebuilds the floor from the
	       // dungeon's start; without bread restart offers bread instead; exit goes to the town
	public void PauseMenuRestartsTheFloorOrExitsToTown()
	{
		AdNetwork.LoadAds(0);
		iOSBasicPlugin.Internet = false;
		Play.Start();
		Save.SaveTutorial(Declarations.TUTORIAL_ID_NOMOVES, true); // the second dungeon's bread tutorial seen
		var d = Play.EnterDungeon(1);
		var before = Logic;
		Skills.Turn();
		// One turn counts as one move on the dungeon.
		Assert.Equal(1, d.moves);
		Press("btnSettings");
		Assert.True(Open<SettingsContainer>());
		Assert.False(InputController.Instance.enabled);
		Tap("SettingsContainer.OnRestartLevel");
		Assert.True(Floor.Settle());
		Assert.Equal("Board", Play.Scene);
		// A restart builds a new GameLogic, with the dungeon's moves and level index back at 0.
		Assert.NotSame(before, Logic);
		Assert.Equal(0, d.moves);
		Assert.Equal(0, d.curLevelIndex);
		Assert.True(InputController.Instance.enabled);

		// No bread, so the restart below opens the loaf offer instead of restarting.
		Save.SaveData.breadCount = 0;
		Press("btnSettings");
		Tap("SettingsContainer.OnRestartLevel");
		Assert.True(Holder.Instance.noLoafsPopup.gameObject.activeSelf);
		Tap("NoLoafsPopup.Close");
		Tap("SettingsContainer.OnExitToMenu");
		Engine.RunSeconds(1f);
		Assert.Equal("Town", Play.Scene);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B3: the settings' camera toggle turns the camera's centring on the hero off, kept in PlayerPrefs "centercam"
	public void CameraToggleInTheSettingsSavesCenterCam()
	{
		EnterCsv("0,0,0,0\n0,10,0,0\n0,0,0,0\n");
		Assert.True(MainGUI.Instance.settingsContainer.GetCenterCam());
		Press("btnSettings");
		Tap("SettingsContainer.OnCenterCamToggle"); // its toggle flips off, then calls OnCenterCamToggle
		// The default of 1 means a key that was never written would read as on; 0 proves the
		// toggle saved it.
		Assert.Equal(0, PlayerPrefs.GetInt("centercam", 1));
		Assert.False(MainGUI.Instance.settingsContainer.GetCenterCam());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B21: the pause menu's map button zooms the camera out to the whole floor, hiding the cells not yet seen;
	       // a second press zooms back and shows them again
	public void MapPreviewZoomsOutAndBack()
	{
		// Sixteen "0" fields joined: "0,0,...,0".
		var row = string.Join(",", Enumerable.Repeat("0", 16));
		// Substring(1) swaps the row's first "0" for "10", putting the hero at (0,0); with 23 more
		// rows the floor is 16 columns by 24 rows.
		EnterCsv("10" + row.Substring(1) + "\n" + string.Concat(Enumerable.Repeat(row + "\n", 23))); // a floor larger than the view
		var cam = Camera.main;
		float size = cam.orthographicSize;
		Press("btnSettings");
		Tap("SettingsContainer.ClickMapPreview");
		Engine.RunSeconds(1f);
		Assert.True(Logic.InPreviewMode);
		Assert.Equal(17f, cam.orthographicSize);
		Assert.Contains(Logic.BoardArr.Cast<Cell>(), c => c != null && !c.gameObject.activeSelf); // the far rows are unseen
		Tap("SettingsContainer.ClickMapPreview");
		Engine.RunSeconds(1f);
		Assert.False(Logic.InPreviewMode);
		Assert.Equal(size, cam.orthographicSize);
		Assert.DoesNotContain(Logic.BoardArr.Cast<Cell>(), c => c != null && !c.gameObject.activeSelf);
		Tap("SettingsContainer.OnClose");
		Assert.True(InputController.Instance.enabled);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B22: holding on an enemy opens its card (its health); on a gem the help popup; on the bow's button the item popup
	public void LongPressOpensEnemyCardHelpAndItemPopups()
	{
		Skills.EnterWithEnemies(new int[0], 20, (3, 1));
		// Holding for 1.2 s; the returned text names the cell that took the hold.
		Assert.Equal("held 3,1", BoardHud.Hold((3, 1), 1.2f));
		var card = Holder.Instance.enemyStatsContainer;
		Assert.True(card.IsOpen());
		Assert.Equal(Skills.Enemy.live.ToString(), card.labelHealthValue.text);
		Assert.False(InputController.Instance.enabled);
		Tap("EnemyStatsContainer.Close");
		Assert.True(InputController.Instance.enabled);
		Assert.Equal(GameLogic.STATE.ST_DONOTHING, Logic.State);

		BoardHud.Hold((2, 2), 1.2f);
		Assert.True(Holder.Instance.popupHelp.gameObject.activeSelf);
		Tap("PopupHelp.ClosePopup"); // its close: the board's input again
		Assert.False(Holder.Instance.popupHelp.gameObject.activeSelf || InputController.Instance.blockGameplayFullScreen.activeSelf);
		Tap("BoardHud.HoldSkill", "1");
		var popup = MonoBehaviourSingleton<MainGUI>.Instance.PopupItem;
		Assert.True(popup.gameObject.activeSelf);
		// Button index 1 is the one that HoldSkill "1" pressed.
		Assert.Equal(Localization.Get("item_name_" + MonoBehaviourSingleton<MagicManager>.Instance.skillButtons[1].gameItem.item.Id), popup.labelName.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B23: experience past a level gives points (the level-up popup shows them); the level-up window spends them on attack
	public void LevelUpGivesPointsToSpendOnStats()
	{
		Skills.Enter();
		Press("btnLevelUp"); // below the first level no reset: its button hidden, the price on it too
		Assert.False(MonoBehaviourSingleton<MainGUI>.Instance.levelupContainer.resetLabel.gameObject.activeInHierarchy);
		Tap("LevelUpContainer.OnClose");
		var so = MonoBehaviourSingleton<PlayerLogic>.Instance.playerStatsSO;
		Floor.Hero.Level = 1; Floor.Hero.PointsToSpend = 0;
		// One point short of so.Levels[1]; the turn's walked gem gives at least 1 XP, which
		// crosses into level 2.
		Floor.Hero.StatsExp = so.Levels[1] - 1;
		Skills.Turn();
		Assert.Equal(2, Floor.Hero.Level);
		Assert.Equal(so.PointsPerLevel, Floor.Hero.PointsToSpend);
		var gui = MonoBehaviourSingleton<MainGUI>.Instance;
		Assert.Equal(so.PointsPerLevel.ToString(), gui.levelupPopup.labelPoints.text);
		float attack = Floor.Hero.MaxAttack;
		Press("btnLevelUp");
		Assert.True(Open<LevelUpContainer>());
		// The loop runs PointsPerLevel + 1 times; with no points left the last press changes
		// nothing, so attack ends at attack + PointsPerLevel.
		for (int i = 0; i <= so.PointsPerLevel; i++) Tap("LevelUpContainer.OnAddAttack"); // one more than the points: ignored
		Tap("LevelUpContainer.OnAccept");
		Tap("LevelUpContainer.OnNoAccept"); // the reset with no diamonds: the diamond shop, its backdrop over the HUD
		Assert.True(Open<ShopDiamondsPopup>());
		// Commands.Tap returns its outcome as text rather than asserting, which lets the test
		// prove that the shop's backdrop swallowed the touch.
		Assert.Equal("refused: the touch on btnSettings went to shopDiamondsPopup/BLACK", Commands.Tap("BoardHud.Press", "btnSettings"));
		Tap("ShopDiamondsPopup.OnClickBuy_1"); // billing answers unpaid, and with no internet a message says so
		Assert.True(Open<PopupMsg>());
		Tap("PopupMsg.Close");
		Tap("ShopDiamondsPopup.OnClose");
		Assert.False(Open<ShopDiamondsPopup>() || Open<PopupMsg>());
		Tap("LevelUpContainer.OnClose");
		Assert.Equal(attack + so.PointsPerLevel, Floor.Hero.MaxAttack);
		Assert.Equal(0, Floor.Hero.PointsToSpend);
		Assert.True(InputController.Instance.enabled);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B25: the hero's statistics window lights the buffs in force (the unused phoenix feather); an icon opens its description
	public void StatisticsWindowShowsActiveBuffsAndTheirPopup()
	{
		Skills.Enter(30034);
		Press("btnBackpack");
		Press("btnStatistics");
		Assert.True(Open<GameStatisticsContainer>());
		var icons = Engine.Components<BuffIconElem>().ToDictionary(b => b.type);
		Assert.Equal(Color.white, icons[BuffType.Phoenix_feather].spr.color);
		Assert.Equal(Color.black, icons[BuffType.Xp].spr.color);
		Press("Buff_Phoenix_feather");
		var popup = Holder.Instance.buffPopup;
		Assert.True(popup.gameObject.activeSelf);
		Assert.Equal(Localization.Get("item_name_30034"), popup.labelTitle.text);
		Tap("BuffPopup.Close");
		Assert.False(popup.gameObject.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // T12: the HUD's map button opens the level window over the floor: the dungeon's quests with the progress so far,
	       // drags blocked; continue gives the board back; exit leads to the town
	public void MapButtonShowsQuestProgressAndContinuesOrExits()
	{
		Play.Start();
		// Ids 0 to 12 inclusive: 13 tutorials marked seen.
		for (int i = 0; i <= 12; i++) Save.SaveTutorial(i, true); // a hero past the first dungeon's tutorials
		Play.EnterDungeon(4);
		Skills.Turn(Cell.TYPE.T_ATTACK); // two gems walked toward "Wanderer"
		Press("btnMap");
		var quests = Engine.Components<QuestItemContainer>();
		Assert.Equal(3, quests.Count);
		// Quest 13 counts the two gems walked in the one turn above, out of 50.
		Assert.Equal("2 / 50", quests.Single(q => q.questId == 13).QuestProgressCounter.text);
		Assert.True(InputController.Instance.BlockDrag);
		Press("ContinueToGameBtn");
		Assert.False(Open<LevelSelectContainer>());
		Assert.False(InputController.Instance.BlockDrag);
		Press("btnMap");
		Press("BackToTownBtn");
		Engine.RunSeconds(1f);
		Assert.Equal("Town", Play.Scene);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // T28: the statistics window lists the game statistics, one row each, with the save's counts (the steps walked)
	public void StatisticsWindowListsTheGameStatistics()
	{
		Skills.Enter();
		Skills.Turn();
		Press("btnBackpack");
		Press("btnStatistics");
		var rows = Engine.Components<GameStatsItem>().ToDictionary(r => r.statsType);
		// One row for each GameStatsType value, none missing or doubled.
		Assert.Equal(System.Enum.GetValues(typeof(GameStatsType)).Length, rows.Count);
		Assert.Equal(Save.GetStatisticValue(GameStatsType.StepsCount).ToString(), rows[GameStatsType.StepsCount].labelValue.text);
		Assert.Equal("Steps taken", rows[GameStatsType.StepsCount].labelInfo.text);
		// The turn walks two gems (as the map-button test counts), so there are at least 2 steps.
		Assert.True(Save.GetStatisticValue(GameStatsType.StepsCount) >= 2);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B38 from the start (host/late.txt): the map's developer unlock reaches the last dungeon; the Rock Golem's entrance
	       // fills the generator of the hero's zone, which blows (80 % of his health); the level-up window's developer button
	       // gives level 20 and its points
	public void DeveloperButtonsReachTheGolemWhoseGeneratorBlowsTheHerosZone()
	{
		Play.Start(cheats: true);
		TownTests.ThroughIntro();
		Tap("ContainerMapMenuLogic.Hax_DisableTutorial");
		Engine.RunSeconds(2f);
		Tap("ContainerMapMenuLogic.OnMapBtnClick");
		Engine.RunSeconds(2f);
		Tap("Level9/LevelSelectPosition.Hax_Unlock");
		Tap("Level9/LevelSelect.OnClick");
		Tap("LevelSelectContainer.OnLevelStartCliked");
		Engine.RunSeconds(3f);
		Assert.Same(GameManager.Instance.dungeonsManager.GetDungeon(9), Logic.dungeon);
		var generator = Logic.generatorManager.FindGenerator(1);
		Assert.Equal(1, Logic.generatorManager.FindZoneId(Logic.FindPlayer()));
		// The generator fills from 0 to 3 within 5 s, then drops back to 0 once it blows.
		Assert.Equal(0, generator.lightLevel);
		Engine.RunSeconds(5f);
		Assert.Equal(3, generator.lightLevel);
		Engine.RunSeconds(5f);
		Assert.Equal(0, generator.lightLevel);
		// Its blast takes 80 % of the hero's health, leaving MaxHealth * 0.2, within 0.01.
		Assert.Equal(Floor.Hero.MaxHealth * 0.2f, Floor.Hero.StatsHealth, 0.01f);
		Engine.RunSeconds(5f); // the Golem lands: the HUD, blocked through its entrance (MainGUI.BlockInput), is the player's again
		Press("btnSettings");
		Press("HackAddExp");
		Assert.Equal(20, Floor.Hero.Level);
		Assert.Equal(60, Floor.Hero.PointsToSpend);
		Assert.Empty(Engine.Exceptions);
	}
}
