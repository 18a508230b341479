using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// The in-level tutorials (B128–B134) from a fresh save: started by the game's own triggers, followed as a player would
// (taps on the buttons they point at, drags over the cells they draw), completion read back from the save.
public class TutorialTests
{
	/// <summary>
	/// Tut&lt;T&gt; uses First, which throws if Holder has no tutorial of that type.
	/// </summary>
	static PersistenceData Save => MonoBehaviourSingleton<PersistenceData>.Instance;
	static Holder Holder => MonoBehaviourSingleton<Holder>.Instance;
	static T Tut<T>() where T : TutorialBase => Holder.tutorials.OfType<T>().First();
	/// <summary>
	/// This is null when no tutorial frame is on screen; the town test relies on that.
	/// </summary>
	static FrameInfoText Frame => Engine.Components<FrameInfoText>().LastOrDefault();
	/// <summary>
	/// Each click is followed by 0.3 s of play, so the tutorial can react before the next step.
	/// </summary>
	static void Click(GameObject button) { button.SendMessage("OnClick"); Engine.RunSeconds(0.3f); }

	/// A fresh save entering the first dungeon's first floor (dungeon 0, whose tutorials are GameplayStart and GameplayPlay).
	static void EnterFirstDungeon()
	{
		Play.Start();
		Play.EnterDungeon(0);
		Engine.RunSeconds(1);
	}

	[Fact] // B128 + B129: the first floor starts GameplayStart; the player equips the weapon as it shows; completion is saved
	public void GameplayStartRunsAsThePlayerFollowsItAndIsSaved()
	{
		EnterFirstDungeon();
		var tut = Tut<Tutorial_GameplayStart>();
		Assert.True(tut.IsWorking());
		// Range(2, 4) yields x = 2, 3, 4, 5 on row 6.
		Assert.All(Enumerable.Range(2, 4), x => Assert.Equal(Cell.TYPE.T_ATTACK, Floor.At(x, 6).Type)); // red gems right of the hero
		// Single throws unless exactly one enemy stands at 9,6.
		Assert.Equal(19, Floor.Logic.EnemyMan.GetEnemies().Single(e => e.cell.X == 9 && e.cell.Y == 6).id);
		Assert.False(MonoBehaviourSingleton<MainGUI>.Instance.btnMap.gameObject.activeSelf);
		var bp = Holder.backpackLogic;
		// The hand slot starts empty, so the weapon found there later came from the drag.
		Assert.Null(bp.GetInventoryItem(0));
		Click(Frame.btnAccept.gameObject); // "open the backpack"
		Click(tut.btnBackpack);
		Assert.True(bp.gameObject.activeSelf);
		var weapon = bp.GetBackpackItem(0);
		Click(weapon.gameObject); // "look at your weapon"
		var popup = MonoBehaviourSingleton<MainGUI>.Instance.PopupItem;
		Assert.True(popup.gameObject.activeSelf);
		Click(Frame.btnAccept.gameObject);
		Click(popup.btnCloseGo); // "close it"
		Assert.False(popup.gameObject.activeSelf);
		// The drag command names the item by its id and the target by the slot's object name.
		Run("drag " + weapon.item.Id + " " + bp.GetInventoryWeaponCloseSlot().name); // "drag it to your hand"
		Engine.RunSeconds(0.3f);
		// With ?. an empty slot fails the equality rather than throwing.
		Assert.Equal(weapon.item, bp.GetInventoryItem(0)?.item);
		Assert.Empty(Engine.Exceptions);
		Click(tut.btnCloseBackpack); // "close the backpack": done
		Engine.RunSeconds(1);
		Assert.True(Save.GetTutorial(tut.id));
		Assert.True(Tut<Tutorial_GameplayPlay>().IsWorking()); // it chains into GameplayPlay
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B130 + B133: GameplayPlay's scripted chains, taps, backpack, bow, enemy stats, specials, view drag, chest; ChestFoundBackpack inside it
	public void GameplayPlayRunsToItsEndWithTheChestTutorial()
	{
		Play.Start();
		// The save is marked before entering the dungeon, so the floor skips GameplayStart.
		Save.SaveTutorial(11, true); // GameplayStart (id 11 on the Board) seen: the first floor starts GameplayPlay
		Play.EnterDungeon(0);
		Engine.RunSeconds(2);
		var tut = Tut<Tutorial_GameplayPlay>();
		Assert.True(tut.IsWorking());
		Assert.Equal(Cell.TYPE.T_CHEST, Floor.At(19, 6).Type);
		Assert.Equal(10047, Holder.backpackLogic.GetInventoryItem(0).item.Id); // the sword in hand, the bow in the pack
		Drag((1, 6), (2, 6), (3, 6), (4, 6)); Engine.RunSeconds(3); // "tutorial_5a": the feather's 4 cells
		Assert.Equal(Cell.TYPE.T_PLAYER, Floor.At(4, 6).Type);
		Drag((4, 6), (5, 6), (6, 6), (7, 6), (8, 6)); Engine.RunSeconds(3); // "tutorial_5": 5 cells up to the enemy
		Assert.Equal(Cell.TYPE.T_PLAYER, Floor.At(8, 6).Type);
		var enemy = Floor.At(9, 6).enemyBeh;
		Assert.Equal(19, enemy.id);
		Drag((9, 6)); Engine.RunSeconds(3); // "tutorial_5b": tap the enemy to strike
		Assert.True(enemy.live < enemy.liveMax);
		Click(tut.btnBackpack); Engine.RunSeconds(1); // "tutorial_6": the portrait opens the backpack
		var bp = Holder.backpackLogic;
		Assert.True(bp.gameObject.activeSelf);
		Click(bp.GetBackpackItemById(10009).gameObject); Engine.RunSeconds(1); // "tutorial_7": the bow
		Click(MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.btnEquip); Engine.RunSeconds(1); // "tutorial_8": equip it
		Assert.Equal(10009, bp.GetInventoryItem(1).item.Id);
		Click(tut.btnCloseBackpack); Engine.RunSeconds(1);
		Assert.False(bp.gameObject.activeSelf);
		Assert.Equal(Localization.Get("tutorial_9"), Frame.GetComponentInChildren<UILabel>(true).text); // next: shoot the enemy at 13,3
		Assert.Empty(Engine.Exceptions);
		var far = Floor.At(13, 3).enemyBeh;
		Drag((13, 3)); Engine.RunSeconds(3); // tap the far enemy: the equipped bow shoots it
		Assert.True(far.IsDeath());
		Assert.Equal(7, enemy.live); // the near one is untouched (the sword hit it once: 9 - 2)
		Engine.RunSeconds(3);
		var (hx, hy) = (Floor.Logic.FindPlayer().X, Floor.Logic.FindPlayer().Y);
		var big = Floor.At(13, 8).enemyBeh;
		Drag((hx, hy), (hx + 1, hy + 1), (hx + 2, hy + 1), (hx + 3, hy + 1), (hx + 3, hy + 2), (hx + 4, hy + 2), (hx + 5, hy + 2)); Engine.RunSeconds(3); // 7 cells onto the enemy
		Assert.False(big.IsDeath());
		var p = Board.CellToScreen((13, 8)); // "tutorial_10": hold on the enemy: its stats
		// Began, a second of holding, then Ended: a hold rather than a tap, which opens the
		// enemy's stats.
		Input.SimulateTouch(p, TouchPhase.Began); Engine.RunSeconds(1); Input.SimulateTouch(p, TouchPhase.Ended); Engine.RunSeconds(1);
		Assert.True(Holder.enemyStatsContainer.IsOpen());
		Click(Frame.btnAccept.gameObject); Click(Frame.btnAccept.gameObject); // "tutorial_11", "tutorial_12"
		Assert.False(Holder.enemyStatsContainer.IsOpen());
		(hx, hy) = (Floor.Logic.FindPlayer().X, Floor.Logic.FindPlayer().Y);
		Drag((hx, hy), (hx - 1, hy)); Engine.RunSeconds(3); // "tutorial_13": onto the special the chain made: it blasts the enemy
		Assert.True(big.live < 5);
		// Single throws if more than one crystals window's close button is present.
		var crystals = Engine.Components<UIButton>().Single(b => b.name == "btnClose" && b.transform.parent.parent.name.StartsWith("CrystalsWindow"));
		Click(crystals.gameObject); Engine.RunSeconds(2);
		Assert.Equal(Localization.Get("tutorial_17"), Frame.labelText.text); // drag the view
		Input.SimulateTouch(new Vector2(500, 700), TouchPhase.Began); Engine.Step();
		// Five moves of (-40, -60) from (500, 700) end at (300, 400), where the touch is released.
		for (int k = 1; k <= 5; k++) { Input.SimulateTouch(new Vector2(500 - 40 * k, 700 - 60 * k), TouchPhase.Moved); Engine.Step(); }
		Input.SimulateTouch(new Vector2(300, 400), TouchPhase.Ended); Engine.RunSeconds(4);
		(hx, hy) = (Floor.Logic.FindPlayer().X, Floor.Logic.FindPlayer().Y); // "tutorial_37": the feather's way to the chest at 19,6
		// The path runs seven cells right along the hero's row (k = 0..6), then steps up and right
		// twice: nine cells in all.
		Drag(Enumerable.Range(0, 7).Select(k => (hx + k, hy)).Concat(new[] { (hx + 7, hy - 1), (hx + 8, hy - 2) }).ToArray()); Engine.RunSeconds(2);
		var chestTut = Tut<Tutorial_ChestFoundBackpack>(); // B133: the chest collected starts it, the backpack open
		Assert.True(chestTut.IsWorking());
		var chest = Holder.backpackLogic.GetChestsGameItems()[0];
		// The first click starts the chest's countdown and the second opens it. Their order
		// matters.
		Click(chest.gameObject); Engine.RunSeconds(1); // "tutorial_26": start the chest
		Assert.True(chest.IsCountDownStarted());
		Click(chest.gameObject); Engine.RunSeconds(1); // "tutorial_27": open it, for free
		Tap("OpenChestPopup.OnOpenChest"); Engine.RunSeconds(2);
		Assert.True(Holder.chestRewardWindow.IsOpen());
		Holder.chestRewardWindow.CloseWindow(); Engine.RunSeconds(2);
		Assert.True(Save.GetTutorial(chestTut.id));
		Click(Frame.btnAccept.gameObject); Engine.RunSeconds(3); // "tutorial_18": done
		Assert.True(Save.GetTutorial(tut.id));
		Tap("BoardHud.Press", "btnBackpack"); // the item card's sell button, switched off during the tutorial, works again
		Tap("InventorySlot0/GameItem.GameItemOnClick");
		Tap("PopupItem.OnSell");
		Assert.True(MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.btnSellConfirm.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B132: the first level-up on a board starts Levelup; the player drags the orb onto the stats until no point is left
	public void LevelupRunsOnTheFirstLevelUp()
	{
		Play.Start();
		Play.EnterDungeon(1);
		Floor.Settle();
		var player = MonoBehaviourSingleton<PlayerLogic>.Instance;
		float attack = Floor.Hero.MaxAttack;
		// Levels[0] is the experience that takes level 0 to 1.
		player.AddExp(player.playerStatsSO.Levels[0]); // level 0 -> 1
		var tut = Tut<Tutorial_Levelup>();
		Assert.True(tut.IsWorking());
		Engine.RunSeconds(4); // the "level up" popup closes by itself
		Assert.Equal(Localization.Get("tutorial_24"), Frame.labelText.text);
		Click(Tut<Tutorial_GameplayPlay>().btnBackpack); // the portrait: the tutorial turns it into the level-up window
		var lu = MonoBehaviourSingleton<MainGUI>.Instance.levelupContainer;
		Assert.True(lu.gameObject.activeSelf);
		// Three points, each dragged onto attack. That is why MaxAttack rises by 3 below.
		Assert.Equal(3, lu.pointsToSpend);
		while (lu.pointsToSpend > 0) Run("drag DragLevelItem DropAttack"); // "tutorial_25"
		Engine.RunSeconds(2);
		Assert.True(Save.GetTutorial(tut.id));
		Tap("LevelUpContainer.OnAccept");
		Assert.Equal(attack + 3, Floor.Hero.MaxAttack);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B131: a new player's first floor of the second dungeon starts LittleMoves: its frame tells what bread is for
	// (tutorial_36) and holds the board until accepted; then a chain plays and the save keeps it done for the next start
	public void LittleMovesHoldsTheSecondDungeonUntilAccepted()
	{
		Play.Start();
		Play.EnterDungeon(1);
		Engine.RunSeconds(1);
		var tut = Tut<Tutorial_LittleMoves>();
		Assert.True(tut.IsWorking());
		Assert.Equal(Localization.Get("tutorial_36"), Frame.labelText.text);
		Assert.Contains("bread", Frame.labelText.text);
		var hero = Floor.Logic.GetPlayerPos();
		// A money gem is placed right of the hero so the chain has a cell to move onto.
		Skills.Gem((int)hero.x + 1, (int)hero.y, Cell.TYPE.T_MONEY);
		Skills.Chain(((int)hero.x + 1, (int)hero.y));
		Assert.Equal(hero, Floor.Logic.GetPlayerPos()); // the board waits for the frame
		Click(Frame.btnAccept.gameObject);
		Assert.True(Save.GetTutorial(Declarations.TUTORIAL_ID_NOMOVES));
		Skills.Chain(((int)hero.x + 1, (int)hero.y));
		// Once accepted, the same chain moves the hero one cell right.
		Assert.Equal(hero + new Vector2(1, 0), Floor.Logic.GetPlayerPos());
		// The save now has the tutorial done, so re-entering the dungeon does not start it again.
		Play.EnterDungeon(1);
		Assert.False(Tut<Tutorial_LittleMoves>().IsWorking());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B134: winning the first dungeon as host/win.txt plays it (dungeon 0 from a fresh save: its tutorials, floors and
	// Giant Spider) starts Victory: the summary's three star chests in turn (chest 2 is refused before chest 1), then the way to
	// town; the intro tutorials are saved done
	public void VictoryLeadsThroughTheStarChests()
	{
		Play.Start();
		// Cleared so that only the achievements from this run are checked.
		AchievementsManager.Triggered.Clear();
		// Replay stops before the first chest's tap, leaving the summary open with nothing
		// collected.
		ReplayWin(Win, "tap LevelSelectContainer.OnCollectReward");
		var tut = Tut<Tutorial_Victory>(); // the door the spider left: the dungeon is won
		Assert.True(tut.IsWorking());
		Assert.False(MonoBehaviourSingleton<MainGUI>.Instance.winGameScreen.btnAdGo.GetComponent<UIButton>().enabled);
		var summary = MonoBehaviourSingleton<MainGUI>.Instance.containerLevelSelect;
		Assert.True(summary.gameObject.activeSelf); // the summary is open
		Assert.Equal(3, Floor.Logic.dungeon.GetStarsCount()); // the dungeon's three quests done on the way
		Assert.Equal("Each star opens a chest. Take all three rewards.", Frame.labelText.text);
		Assert.False(summary.SummaryToTownBtn.activeSelf);
		var noIcon = Resources.Load<SprItemsSet>("SpriteSets/Items/SprItemsSet").invalid;
		// Commands.Tap returns the refusal as text rather than throwing, so the message itself is
		// asserted.
		Assert.Equal("refused: Chest2 is disabled (its collider is off)", Commands.Tap("LevelSelectContainer.OnCollectReward2", null)); // Victory switched it off
		Assert.False(Save.IsRewardCollected(0, 1));
		foreach (var n in new[] { "OnCollectReward1", "OnCollectReward2", "OnCollectReward3" }) // the chests in turn, as the hand points
		{
			Tap("LevelSelectContainer." + n); Engine.RunSeconds(1);
			Assert.True(Holder.chestRewardWindow.IsOpen());
			Assert.DoesNotContain(Holder.chestRewardWindow.GetComponentsInChildren<UI2DSprite>(true), s => s.sprite2D == noIcon); // each reward with its icon (the biggest coin and diamond piles too)
			Tap("ChestRewardWindow.CloseWindow"); Engine.RunSeconds(1);
		}
		Assert.True(summary.SummaryToTownBtn.activeSelf);
		// The intro tutorials 0, 1 and 2 are checked along with Victory's own id.
		Assert.All(new[] { 0, 1, 2, tut.id }, id => Assert.True(Save.GetTutorial(id)));
		// one note of the fifteen and three stars of the thirty: neither "all" achievement yet
		Assert.True(Save.IsNoteUnlocked(1));
		Assert.DoesNotContain(AchivementType.CollectAllNotes, AchievementsManager.Triggered);
		Assert.DoesNotContain(AchivementType.CollectAllStars, AchievementsManager.Triggered);
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>
	/// host/win.txt is found two directories above Resources.Root.
	/// </summary>
	static string[] Win => System.IO.File.ReadAllLines(System.IO.Path.Combine(Resources.Root, "..", "..", "host", "win.txt"));

	/// Runs host/win.txt's lines through the start's commands up to the first that starts with `until`; returns that line and the rest.
	static string[] ReplayWin(string[] lines, string until)
	{
		// Command output goes to TextWriter.Null; only the game state is checked.
		var commands = new Commands(System.IO.TextWriter.Null);
		int i = 0;
		// If no line starts with `until`, every line runs and the result is empty.
		for (; i < lines.Length && !lines[i].StartsWith(until); i++) commands.Run(lines[i]);
		// The returned lines begin with the `until` line itself, so the next call runs it first.
		return lines.Skip(i).ToArray();
	}

	[Fact] // T42: back in town after the victory (host/win.txt), Equipment (the hero screen, the sword's free rank-up) and Mage (from
	// the mage's button: Shuffle researched, sped up, dragged onto the first magic slot, then Fire Ray's card) run to their end
	// as the player follows them, and the town button's last frame (tutorial 3)
	public void TownTutorialsAfterTheVictoryRunToTheirEnd()
	{
		Play.Start();
		// Each call replays from where the previous one stopped, walking win.txt in stages.
		var rest = ReplayWin(Win, "tap btnHero/");
		Assert.True(Tut<Tutorial_Equipment>().IsWorking());
		Assert.Equal(Localization.Get("tutorial_20"), Frame.labelText.text);
		var statistics = Holder.transform.Find("MapMenuContainer/HeroContainer/ContainerPlayer/BtnGameStatistics").gameObject;
		Assert.False(statistics.activeSelf);
		rest = ReplayWin(rest, "tap btnTownMage/");
		Assert.True(Save.GetTutorial(Tut<Tutorial_Equipment>().id) && statistics.activeSelf);
		Assert.Equal((10047, 1), (Holder.backpackLogic.GetInventoryItem(0).item.Id, Holder.backpackLogic.GetInventoryItem(0).itemData.level));
		rest = ReplayWin(rest, "tap Spell30003/");
		Assert.Equal(Localization.Get("tutorial_29"), Frame.labelText.text); // the spell list held still, the hand on Shuffle
		Assert.False(ContainerMapMenuLogic.Instance.containerMageItems.GetComponent<UIScrollView>().enabled);
		ReplayWin(rest, "tap ContainerMapMenuLogic.OnTownTawernBtnClick");
		Assert.All(new[] { 3, Tut<Tutorial_Mage>().id }, id => Assert.True(Save.GetTutorial(id)));
		Assert.True(Save.IsMagicUnlocked(30003));
		Assert.Equal(30003, Holder.backpackLogic.GetInventoryItem(2).item.Id);
		Assert.Null(Frame);
		Tap("ContainerMapMenuLogic.OnMapBtnClick"); Engine.RunSeconds(2); // the map's arrows, switched off during Equipment, turn the pages again
		Tap("MapSelectorsContainer.OnArrow_R");
		var map = Engine.Components<MapSelectorsContainer>().Single();
		Assert.Same(map.maps[1], map.scrollView.centerOnChild.centeredObject);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B136: the level's cheat buttons show only with GameManager.cheatsEnabled; they add experience, a chest, immortality, diamonds
	public void CheatsShowOnlyWhenEnabledAndWork()
	{
		Play.Start();
		var d = Floor.Dungeon(Cell.ENVIROTYPE.E_GRASS, "0,0,0,0\n0,10,0,0\n0,0,0,0\n");
		// Cheats are off before the first Enter, so the level is built with its buttons hidden.
		ASingleton<GameManager>.Instance.cheatsEnabled = false; // as shipped (the town's cheat test turns them on)
		Floor.Enter(d);
		GameObject Hax(string path) => Holder.transform.Find("SettingsContainer/" + path).gameObject;
		Assert.False(Hax("HackAddExp").activeSelf);
		Assert.False(Hax("ButtonsContainer/ToggleImmortal").activeSelf);
		Tap("BoardHud.Press", "btnSettings"); // the settings open: the hidden button can't be pressed
		Assert.Equal("nothing on screen named ToggleImmortal", Commands.Tap("BoardHud.Press", "ToggleImmortal"));
		// A direct OnClick on the hidden toggle must not make the hero immortal.
		Click(Hax("ButtonsContainer/ToggleImmortal"));
		Assert.False(MonoBehaviourSingleton<PlayerLogic>.Instance.autoRefillLife);
		ASingleton<GameManager>.Instance.cheatsEnabled = true;
		// Entering again builds the level with cheats on, so the buttons show.
		Floor.Enter(d);
		var settings = MonoBehaviourSingleton<MainGUI>.Instance.settingsContainer;
		settings.gameObject.SetActive(true); // the settings open
		Assert.True(Hax("HackAddExp").activeSelf && Hax("HackAddChest").activeSelf && Hax("ButtonsContainer/ToggleImmortal").activeSelf);
		int level = Floor.Hero.Level;
		Click(Hax("HackAddExp"));
		Assert.True(Floor.Hero.Level > level);
		// Only chest slots holding an item count; empty or null slots do not.
		int chests = Holder.backpackLogic.GetChestsGameItems().Count(c => c != null && c.item != null);
		Click(Hax("HackAddChest"));
		Assert.Equal(chests + 1, Holder.backpackLogic.GetChestsGameItems().Count(c => c != null && c.item != null));
		Click(Hax("ButtonsContainer/ToggleImmortal"));
		Assert.True(MonoBehaviourSingleton<PlayerLogic>.Instance.autoRefillLife);
		int diamonds = Save.SaveData.PlyStats.StatsDiamonds;
		settings.OnAddMoney();
		Assert.Equal(diamonds + 1000, Save.SaveData.PlyStats.StatsDiamonds);
		// Set back to off so later tests start with cheats as shipped.
		ASingleton<GameManager>.Instance.cheatsEnabled = false;
		Assert.Empty(Engine.Exceptions);
	}
}
