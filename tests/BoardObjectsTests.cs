using System.Linq;
using UnityEngine;
using Xunit;

// Board objects and enemies on the floors of the game's data (Dungeons/DungeonN, DungeonsManager order, 0-based): chests,
// diamonds, notes, gates, teleports, torches, chimeras, frozen floor, the floors' enemies, secrets, weather and the boss floors' objects.
public class BoardFloorObjectsTests
{
	/// Enters floor `floor` of dungeon `dungeon` from the start (the magic items equipped in town) and waits out a boss floor's
	/// entrance; the hero gets a big purse of health.
	static GameLogic Enter(int dungeon, int floor, params int[] magicIds)
	{
		Play.Start(cheats: true);
		// The items are equipped in town before the dungeon is entered.
		if (magicIds.Length > 0) Skills.Equip(magicIds);
		for (int i = 0; i <= 12; i++) MonoBehaviourSingleton<PersistenceData>.Instance.SaveTutorial(i, true); // a hero past the tutorials
		Play.EnterDungeon(dungeon, floor);
		Ready();
		// MaxHealth is set first and then copied to StatsHealth, so the fights below cannot end
		// the game.
		Floor.Hero.StatsHealth = Floor.Hero.MaxHealth = 100000;
		return Floor.Logic;
	}

	/// <summary>
	/// Waits in 0.5 s steps, at most 60 of them (30 s of game time), until input is on and the
	/// hero's cell is shown; on timeout it returns quietly.
	/// </summary>
	static void Ready() { for (int i = 0; i < 60 && !(InputController.Instance.enabled && Fight.HeroCell.gameObject.activeSelf); i++) Engine.RunSeconds(0.5f); }

	/// Rounds of one step each (waiting for the input the game's camera sequences take away) until `done` holds.
	static bool Until(System.Func<bool> done, int max = 12)
	{
		// done is checked before each round and once more after, so it yields true with no round
		// played if done already holds.
		for (int i = 0; i < max && !done(); i++) { Ready(); Fight.Turn(); }
		return done();
	}

	/// The hero chains the given cells, their gems (and the start's random diamond) painted red.
	static void Chain(params (int x, int y)[] path)
	{
		// Only regular gems and diamonds are painted; chests, levers, teleports and the like keep
		// their type. The start's random diamond sits on a gem and would break the chain's single
		// colour.
		foreach (var (x, y) in path.Where(p => Floor.At(p.x, p.y).IsRegularType() || Floor.At(p.x, p.y).Type == Cell.TYPE.T_DIAMOND)) Skills.Gem(x, y, Cell.TYPE.T_ATTACK);
		Skills.Chain(path);
	}

	/// A shortest king-move path from the hero to (x,y) over free gems (no enemy, freeze or chimera fire); the hero's cell excluded.
	static (int x, int y)[] PathTo(int x, int y)
	{
		var h = Fight.HeroCell;
		// Maps each reached cell to the cell it came from; the hero's cell maps to itself, which
		// ends the walk back.
		var from = new System.Collections.Generic.Dictionary<(int, int), (int, int)> { [(h.X, h.Y)] = (h.X, h.Y) };
		var queue = new System.Collections.Generic.Queue<(int x, int y)>(new[] { (h.X, h.Y) });
		while (queue.Count > 0 && !from.ContainsKey((x, y)))
		{
			var p = queue.Dequeue();
			for (int dx = -1; dx <= 1; dx++)
				for (int dy = -1; dy <= 1; dy++)
				{
					var n = (x: p.x + dx, y: p.y + dy);
					var c = Floor.Logic.getCell(n.x, n.y);
					if (c == null || from.ContainsKey(n)) continue;
					bool free = (c.IsRegularType() || c.Type == Cell.TYPE.T_DIAMOND) && c.freezeEffect == null && !c.chimeraBurn;
					// A blocked cell is a dead end unless it is the target, so chests, levers and
					// enemies can end a path.
					if (!free && n != (x, y)) continue;
					from[n] = p; queue.Enqueue(n);
				}
		}
		var path = new System.Collections.Generic.List<(int x, int y)>();
		// Walks back from the target, leaving out the hero's cell. For example, a hero at (1,1)
		// and a target at (3,3) give [(2,2),(3,3)]. An unreached target throws
		// KeyNotFoundException here.
		for (var p = (x, y); p != (h.X, h.Y); p = from[p]) path.Insert(0, p);
		return path.ToArray();
	}

	static Cell Hero => Fight.HeroCell;

	/// <summary>
	/// On failure the message lists each distinct exception with its type, message and first three
	/// stack lines.
	/// </summary>
	static void NoErrors() => Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions.Select(e => e.GetType().Name + ": " + e.Message + " @ " + string.Join(" / ", (e.StackTrace ?? "").Split('\n').Take(3).Select(l => l.Trim()))).Distinct()));

	/// One round: the hero strikes the enemy when it stands beside him (the enemies close in), else steps.
	static void StrikeOrStep(EnemyBeh e)
	{
		Ready();
		var h = Fight.HeroCell;
		int live = e.live;
		// Drags from the hero onto the enemy's cell; e.cell is null while the enemy is off the
		// board.
		if (e.cell != null) { Commands.Drag(new() { (h.X, h.Y), (e.cell.X, e.cell.Y) }); Floor.Settle(); }
		// No damage was dealt, so a plain turn lets the enemies close in.
		if (e.live == live && !e.IsDeath()) Fight.Turn();
	}

	[Fact] // B30: on Dungeon2's first floor a chain ending on the lever (3,9) opens its gate (posts 7,3 and 7,6) at round end; the gate's cells become walkable
	public void LeverOpensItsGate()
	{
		var game = Enter(1, 0);
		var gate = game.gatemanager.GetGateArr().Single();
		// (7,4) is a gate cell, a hole until the gate opens.
		Assert.Equal(Cell.TYPE.T_HOLE, Floor.At(7, 4).Type);
		Chain(PathTo(3, 9));
		// The gate opens only at the end of the round.
		Engine.RunSeconds(1.5f);
		Assert.Equal(GateBeh.STYPE.G_OPENED, gate.SType);
		Assert.True(Floor.At(7, 4).IsRegularType());
		NoErrors();
	}

	/// Dungeon2's first floor, the hero through the teleport 2,5 into the east room (13,3), beside the chest 13,2.
	static GameLogic EnterEastRoom()
	{
		var game = Enter(1, 0);
		Chain(PathTo(2, 5));
		Ready();
		return game;
	}

	[Fact] // B31: a chain ending on a teleport (Dungeon2's 2,5) moves the hero to its pair (13,3)
	public void TeleportMovesHeroToItsPair()
	{
		EnterEastRoom();
		Assert.Equal(new Vector2(13, 3), Hero.GetPos());
		Assert.Same(Hero, Floor.At(13, 3));
		NoErrors();
	}

	[Fact] // B26: a chain onto a chest puts it in a free chest slot of the backpack
	public void ChestGoesToBackpack()
	{
		var game = EnterEastRoom();
		int id = Floor.At(13, 2).customId;
		Assert.Equal(Cell.TYPE.T_CHEST, Floor.At(13, 2).Type);
		Chain((13, 2));
		Assert.Contains(game.backpackLogic.GetChestsGameItems(), i => i != null && i.item != null && i.item.Id == id);
		Assert.NotEqual(Cell.TYPE.T_CHEST, Floor.At(13, 2).Type);
		NoErrors();
	}

	[Fact] // B24: the chest completes Dungeon2's quest "Collect a chest": its popup slides in, waits and leaves, so a next one can show
	public void QuestCompletePopupShowsAndLeaves()
	{
		EnterEastRoom();
		Chain((13, 2));
		var popups = MonoBehaviourSingleton<QuestCompleteContainer>.Instance.container.transform;
		Engine.RunSeconds(0.5f);
		var popup = Assert.Single(popups.GetComponentsInChildren<QuestCompletePopupItem>());
		Assert.Equal(Localization.Get("quest_desc_5"), popup.labelInfo.text);
		Engine.RunSeconds(4f);
		Assert.Equal(0, popups.childCount);
		NoErrors();
	}

	[Fact] // T39: past the chest tutorial, starting a chest asks once for notifications (the Holder's PushQuestionPanel); yes schedules them
	public void ChestStartedAfterItsTutorialAsksForNotifications()
	{
		EnterEastRoom();
		Chain((13, 2));
		Play.Tap("ChestSlot0/GameItem.GameItemOnClick");
		Assert.True(MonoBehaviourSingleton<Holder>.Instance.transform.Find("PushQuestionPanel").gameObject.activeSelf);
		// Cleared, so only notifications scheduled by the yes answer are counted.
		DeviceNotifications.Pending.Clear();
		Play.Tap("PushQuestionPopup.OnClickYes");
		Assert.Equal(1, MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.PushQuestion);
		Assert.NotEmpty(DeviceNotifications.Pending);
		NoErrors();
	}

	[Fact] // B26: with every chest slot taken, a chain onto a chest asks; opening it now costs its diamonds and shows its rewards
	public void FullBackpackChestIsOpenedNowForDiamonds()
	{
		var game = EnterEastRoom();
		var save = MonoBehaviourSingleton<PersistenceData>.Instance;
		int id = Floor.At(13, 2).customId;
		while (game.backpackLogic.GetBackbackFreeSlotId_Chest() > -1) Assert.True(game.backpackLogic.AddItemToBackpack(70000, 1));
		var popup = MonoBehaviourSingleton<Holder>.Instance.openChestPopup;
		Chain((13, 2));
		Assert.True(popup.gameObject.activeSelf);
		Assert.Equal(Cell.TYPE.T_CHEST, Floor.At(13, 2).Type); // asked, not taken
		// The hero did not step onto the chest.
		Assert.Equal(new Vector2(13, 3), Hero.GetPos());
		var stats = save.SaveData.PlyStats;
		int price = Helpers.GetDiamondPriceByTime(ASingleton<GameManager>.Instance.itemsPresetsManager.GetPreset(id).value);
		// Exactly the price, which the opening must spend in full.
		stats.StatsDiamonds = price;
		int spent = stats.DiamondsSpentTotal;
		Play.Tap("OpenChestPopup.OnOpenChest");
		Assert.True(Floor.Settle());
		Assert.Equal(spent + price, stats.DiamondsSpentTotal);
		Assert.True(MonoBehaviourSingleton<Holder>.Instance.chestRewardWindow.IsOpen());
		Assert.False(popup.gameObject.activeSelf);
		// The ?. allows for the cell being gone.
		Assert.NotEqual(Cell.TYPE.T_CHEST, Floor.At(13, 2)?.Type);
		NoErrors();
	}

	[Fact] // B26: a chain of three onto a chest with every chest slot taken walks, then asks (ST_CHEST_QUESTION); once the chest
	// is opened now, closing its reward window ends the chest event: the round goes on and the next chain plays
	public void PaidChestsRewardWindowEndsTheChestEvent()
	{
		var game = EnterEastRoom();
		while (game.backpackLogic.GetBackbackFreeSlotId_Chest() > -1) Assert.True(game.backpackLogic.AddItemToBackpack(70000, 1));
		int id = Floor.At(13, 2).customId;
		Chain((12, 2), (13, 2));
		Engine.RunSeconds(2f);
		Assert.Equal(GameLogic.STATE.ST_CHEST_QUESTION, game.State);
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsDiamonds =
			Helpers.GetDiamondPriceByTime(ASingleton<GameManager>.Instance.itemsPresetsManager.GetPreset(id).value);
		Play.Tap("OpenChestPopup.OnOpenChest");
		Engine.RunSeconds(2f);
		Assert.Equal(GameLogic.STATE.ST_CHEST_QUESTION, game.State); // the reward window is open
		Play.Tap("ChestRewardWindow.CloseWindow");
		Assert.True(Floor.Settle());
		Assert.False(game.IsChestEvent());
		Assert.True(Floor.At(13, 2).IsRegularType());
		Chain((13, 2));
		Assert.Equal(new Vector2(13, 2), Hero.GetPos());
		NoErrors();
	}

	[Fact] // B27: a diamond is put on a gem at the floor's start (Dungeon1's first floor); collecting it gives 2-5 diamonds
	public void DiamondOnBoardGivesDiamonds()
	{
		var game = Enter(0, 0);
		var diamond = game.BoardArr.Cast<Cell>().First(c => c != null && c.Type == Cell.TYPE.T_DIAMOND);
		var path = PathTo(diamond.X, diamond.Y);
		// Every cell but the last (the diamond itself) is painted red.
		foreach (var (x, y) in path.SkipLast(1)) Skills.Gem(x, y, Cell.TYPE.T_ATTACK);
		var stats = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats;
		int before = stats.StatsDiamonds;
		Skills.Chain(path);
		Assert.InRange(stats.StatsDiamonds - before, 2, 5);
		NoErrors();
	}

	[Fact] // B28: collecting an unread note (Dungeon1's second floor, 2,2) opens the note popup
	public void NoteOpensNotePopup()
	{
		Enter(0, 1);
		int id = Floor.At(2, 2).customId;
		var popup = MonoBehaviourSingleton<Holder>.Instance.containerPopupNote;
		Assert.False(popup.gameObject.activeSelf);
		Chain(PathTo(2, 2));
		Engine.RunSeconds(2f);
		Assert.True(popup.gameObject.activeSelf);
		Assert.True(MonoBehaviourSingleton<PersistenceData>.Instance.IsNoteUnlocked(id));
		Play.Tap("PopupNote.ClosePopup");
		Assert.True(Floor.Settle());
		Assert.False(popup.gameObject.activeSelf);
		NoErrors();
	}

	[Fact] // B32: a chain ending on an unlit torch (Dungeon3's first floor, 2,9) lights it
	public void ChainToTorchLightsIt()
	{
		var game = Enter(2, 0);
		var torch = game.torchManager.FindTorch(Floor.At(2, 9));
		Assert.False(torch.IsFired());
		Chain(PathTo(2, 9));
		Assert.True(torch.IsFired());
		NoErrors();
	}

	[Fact] // B32 + B34: on Dungeon3's ice floor a lit torch (2,9) keeps its light free of the level's ice (host/torch.txt): Shuffle
	// moves the frozen gems off the kept ice places around the hero, 4,7 (in the light) among them; the round's refill freezes
	// those out of the light again but not 4,7
	public void LitTorchKeepsTheIceAwayFromItsLight()
	{
		var game = Enter(2, 0, 30003);
		// The enemies are removed so none of them stands on an ice place.
		foreach (var e in game.EnemyMan.GetEnemies().ToList()) game.EnemyMan.KillSilently(e); // none walks onto the ice places
		Chain(PathTo(2, 9));
		Assert.True(game.torchManager.FindTorch(Floor.At(2, 9)).IsFired());
		// A fixed seed, so the shuffle below lands the same way every run.
		Random.InitState(1);
		Skills.Use(2);
		var bare = game.keepFrozenEffects.Where(p => Floor.At(p.X, p.Y).freezeEffect == null).ToList();
		Assert.Contains(bare, p => (p.X, p.Y) == (4, 7)); // the only ice place in the light (two cells around 2,9)
		Assert.True(bare.Count > 1);
		Engine.RunSeconds(1f); // the shuffled gems move to their places
		Fight.Turn(new Vector2(1, 10));
		foreach (var p in bare)
			Assert.Equal((p.X, p.Y) != (4, 7), Floor.At(p.X, p.Y).freezeEffect != null);
		NoErrors();
	}

	[Fact] // B33 + B50: Dungeon3's active chimera (0,5, "70:241": east, ice) burns 1,5-3,5; an enemy standing there dies at
	// the enemies' round, giving its XP
	public void ChimeraBurnsEnemyInItsLine()
	{
		var game = Enter(2, 0);
		// Spawn takes an offset from the hero: (2 - X, 5 - Y) places the enemy at (2,5) wherever
		// the hero stands.
		var enemy = Fight.Spawn(game.EnemyMan.GetEnemies().First().id, 2 - Hero.X, 5 - Hero.Y);
		Assert.True(game.chimeraManager.CheckStep(Floor.At(2, 5)));
		int exp = Floor.Hero.StatsExp;
		Chain((Hero.X + 1, Hero.Y));
		Assert.DoesNotContain(enemy, game.EnemyMan.GetEnemies());
		Assert.True(Floor.At(2, 5).IsRegularType());
		Assert.Equal(exp + enemy.exp + 1, Floor.Hero.StatsExp); // and 1 for the gem walked
		NoErrors();
	}

	[Fact] // B45 + B46 + B47 + B48: Dungeon2's enemy at 4,2 is spawned from the dungeon's spawner presets; the hero's attack
	// hurts it and, in the enemies' round, it spots the hero and strikes back
	public void EnemyTakesHitAndStrikesBack()
	{
		Enter(1, 0);
		var enemy = Floor.At(4, 2).enemyBeh;
		var dungeon = Resources.Load<DungeonsManager>("DungeonsManager").GetDungeon(1);
		Assert.Contains(enemy.id, dungeon.spawner_1x1.spawnLogic.Select(s => s.idToSpawn));
		float live = enemy.live, hp = Floor.Hero.StatsHealth;
		Chain((2, 1), (3, 1), (4, 2));
		Assert.True(enemy.live < live);
		Assert.True(enemy.SpotPlayer);
		Assert.True(Floor.Hero.StatsHealth < hp);
		// The hero stops beside the enemy at (3,1), not on the enemy's cell.
		Assert.Equal(new Vector2(3, 1), Hero.GetPos());
		NoErrors();
	}

	[Fact] // B98: Dungeon2's first floor puts a red modifier on the gem at 2,2; a chain through it at the enemy shows a fire
	// bonus over the enemy, and the collected gem takes the modifier away
	public void RedModifierGemShowsFireBonusOverTheAimedEnemy()
	{
		Enter(1, 0);
		Assert.Contains(Floor.At(2, 2).cellEffects, e => e.effectType == CellEffectType.Attack_Modifier_Red);
		Chain((2, 2), (3, 1), (4, 2));
		var labels = Floor.Logic.bonusDmgElem.labels; // shown while aiming; the strike hides the element, its lines stay
		Assert.Single(labels, l => l.gameObject.activeSelf);
		Assert.Equal(PowerIndicator.GetDamageColor(DamageType.Fire), labels[0].color);
		Assert.DoesNotContain(Floor.At(2, 2).cellEffects, e => e.effectType == CellEffectType.Attack_Modifier_Red);
		NoErrors();
	}

	[Fact] // B34: on Dungeon3's ice floor a level-placed freeze (4,3) comes back on its cell after the hero walks off and the board refills
	public void FrozenPlaceRefreezesAfterRefill()
	{
		var game = Enter(2, 0);
		// the start's random diamond (AddDiamondsOnBoard) may have taken the frozen gem: a gem again, with the level's kept freeze
		if (Floor.At(4, 3).Type == Cell.TYPE.T_DIAMOND) { Floor.At(4, 3).InitRegular(4, 3); game.RefreshFrozenEffects(); }
		Assert.NotNull(game.GetFrozenPlace(4, 3));
		Assert.NotNull(Floor.At(4, 3).freezeEffect);
		// The hero reaches (3,2), steps onto the frozen (4,3), then walks back off it so the
		// refill can freeze it again.
		Chain((2, 2), (3, 2));
		Ready();
		Skills.Chain((4, 3));
		Assert.Equal(new Vector2(4, 3), Hero.GetPos());
		Ready();
		Skills.Chain((3, 2));
		Assert.Equal(new Vector2(3, 2), Hero.GetPos());
		Assert.NotNull(Floor.At(4, 3).freezeEffect);
		Assert.True(Floor.At(4, 3).IsRegularType());
		NoErrors();
	}

	[Fact] // B29: Dungeon1's second floor hides a room east of 10,4; a chain through the trigger reveals it
	public void SecretRoomOpensOnItsTrigger()
	{
		Enter(0, 1);
		AchievementsManager.Triggered.Clear();
		Assert.Equal(Cell.TYPE.T_HOLE, Floor.At(11, 4).Type);
		Chain((2, 9), (3, 8), (4, 7), (5, 7), (6, 7), (7, 6), (8, 5), (9, 4), (10, 4));
		Assert.NotEqual(Cell.TYPE.T_HOLE, Floor.At(11, 4).Type);
		Assert.Contains(AchivementType.FindFirstSecret, AchievementsManager.Triggered);
		NoErrors();
	}

	[Fact] // B36: on a desert floor a tornado sweeps a row near the hero every few rounds (ST_LAND_BREAK), stripping its specials
	public void DesertTornadoSweepsARow()
	{
		var game = Enter(4, 0);
		// Waits up to 8 rounds until one round remains before the break.
		Assert.True(Until(() => game.weatherSave.roundsToBreak == 1, 8));
		var hero = Fight.HeroCell;
		int hx = hero.X, hy = hero.Y;
		// Marks every gem outside the hero's column ±1 and outside rows hy - 3 to hy + 1. For
		// example, a hero at (5,8) leaves x 4..6, y 5..9 unmarked, so the drag and the refill
		// cannot spend a marked special.
		var marked = game.BoardArr.Cast<Cell>().Where(c => c != null && c.IsRegularType() && (System.Math.Abs(c.X - hx) > 1 || c.Y > hy + 1 || c.Y < hy - 3)).ToList();
		foreach (var c in marked) c.SetSpecial(Cell.SPECIALTYPE.LINE_X, DamageType.Fire);
		Skills.Gem(hx, hy - 1, Cell.TYPE.T_ATTACK); Skills.Gem(hx, hy - 2, Cell.TYPE.T_ATTACK);
		Commands.Drag(new() { (hx, hy), (hx, hy - 1), (hx, hy - 2) }); // two rows up: the swept row (hero's row ±2) is inside the board
		bool swept = false;
		// Up to 600 frames: records whether ST_LAND_BREAK was seen, and stops once play is back at
		// ST_DONOTHING after it.
		for (int i = 0; i < 600 && !(swept && game.State == GameLogic.STATE.ST_DONOTHING); i++) { Engine.Step(); swept |= game.State == GameLogic.STATE.ST_LAND_BREAK; }
		Assert.True(swept);
		// After the sweep the counter restarts between 5 and 8.
		Assert.InRange(game.weatherSave.roundsToBreak, 5, 8);
		// The swept row is the one whose marked cells all lost their specials.
		var tornadoRow = marked.GroupBy(c => c.Y).FirstOrDefault(row => row.All(c => c.specialType == Cell.SPECIALTYPE.NONE));
		Assert.True(tornadoRow != null, "hero at " + Fight.HeroCell.X + "," + Fight.HeroCell.Y + "; rows with specials left: " + string.Join(",", marked.Where(c => c.specialType != Cell.SPECIALTYPE.NONE).Select(c => c.Y).Distinct()));
		NoErrors();
	}

	[Fact] // B37: on the Feral Ogre's floor a chain onto a stone bomb throws it back toward the Ogre, where it blows up
	public void StoneBombIsThrownBack()
	{
		var game = Enter(8, 0);
		var bomb = game.stoneBombManager.FindStoneBombBeh(Floor.At(4, 6));
		Assert.Equal("3", bomb.textMesh.text);
		Chain((3, 10), (3, 9), (4, 8), (4, 7)); // beside the bomb (it ends a chain only as its first cell)
		Ready();
		Chain((4, 6));
		Engine.RunSeconds(3f);
		Assert.True(bomb == null); // blown up where it landed
		Assert.NotEqual(Cell.TYPE.T_STONE_BOMB, Floor.At(4, 6).Type);
		NoErrors();
	}

	[Fact] // B35 + B38: on the Rock Golem's floor thunder charges the generator of the Golem's zone; a full one electrifies its zone
	public void ThunderChargesGeneratorThatBlowsItsZone()
	{
		var game = Enter(9, 0);
		var gens = game.generatorManager.generators;
		Assert.Equal(4, gens.Count);
		Assert.All(gens, g => Assert.Equal(0, g.lightLevel));
		Assert.True(Until(() => gens.Any(g => g.lightLevel > 0), 6));
		var boss = game.generatorManager.boss;
		// Every generator starts at level 2 so one of them fills within the rounds allowed below.
		foreach (var g in gens) g.SetLevel(2, 0f);
		int hp = boss.live;
		// The boss must lose at least a quarter of its liveMax within 8 rounds.
		Assert.True(Until(() => boss.live <= hp - boss.liveMax / 4, 8));
		NoErrors();
	}

	[Fact] // B39: on the Vessel of the Wicked's floor, rain striking a special beside a pylon pair activates it; the Vessel
	// coming close to it is hurt, and answers with telekinesis: it leaves the board while spikes strike, then returns
	public void PylonHurtsVesselWhichStrikesWithSpikes()
	{
		var game = Enter(8, 1);
		var near = Floor.At(3, 11);
		near.SetSpecial(Cell.SPECIALTYPE.LINE_X, DamageType.Fire);
		var pylon = game.pylonManager.GetComponentsInChildren<PylonBeh>().Single(p => p.IsClose(near));
		var vessel = game.pylonManager.boss;
		Assert.Equal(PylonBeh.P_STATE.P_NORMAL, pylon.State);
		Assert.True(Until(() => pylon.State != PylonBeh.P_STATE.P_NORMAL, 3));
		Assert.True(Until(() => vessel.live < vessel.liveMax, 12));
		Assert.True(Until(() => Fight.Used<Telekinesis>(vessel), 4));
		for (int i = 0; i < 4; i++) { Ready(); Assert.True(Fight.Turn()); }
		NoErrors();
	}

	[Fact] // B41: on the Iron Giant's floor a chain to the metal lock pulls the lever: the giant's shield drops, its fire blast wakes
	public void MetalLockDropsGiantShield()
	{
		var game = Enter(6, 1);
		var giant = game.lockManager.boss;
		Assert.Equal(100, giant.enemyData.Info.Armor);
		Chain((19, 32), (19, 33), (19, 34), (19, 35), (19, 36));
		Engine.RunSeconds(8f);
		Assert.Equal(10, giant.enemyData.Info.Armor);
		Assert.True(((FireBlastBoss)giant.bossBeh.skillsLogics[0]).Active);
		NoErrors();
	}

	[Fact] // B50: on Dungeon1's last floor the hero kills the last boss: its XP and the kill statistics are granted, a chest and the exit door appear
	public void KillingLastBossGivesRewards()
	{
		var game = Enter(0, 2);
		var boss = game.EnemyMan.GetEnemies().Single(e => e.Type == EnemyBeh.E_TYPE.BOSS);
		foreach (var e in game.EnemyMan.GetEnemies().Where(e => e != boss).ToList()) game.EnemyMan.KillSilently(e);
		var save = MonoBehaviourSingleton<PersistenceData>.Instance;
		int exp = Floor.Hero.StatsExp, bosses = save.GetStatisticValue(GameStatsType.BossesKilled), kills = save.GetStatisticValue(GameStatsType.KilledEnemies);
		Assert.DoesNotContain(game.BoardArr.Cast<Cell>(), c => c != null && (c.Type == Cell.TYPE.T_DOOR || c.Type == Cell.TYPE.T_CHEST));
		// One live point, so a single strike kills.
		boss.live = 1;
		for (int i = 0; i < 15 && !boss.IsDeath(); i++) StrikeOrStep(boss);
		Engine.RunSeconds(3f);
		Assert.True(Floor.Hero.StatsExp >= exp + boss.exp); // (and any exp gems walked over)
		Assert.Equal(bosses + 1, save.GetStatisticValue(GameStatsType.BossesKilled));
		Assert.Equal(kills + 1, save.GetStatisticValue(GameStatsType.KilledEnemies));
		Assert.Contains(game.BoardArr.Cast<Cell>(), c => c != null && c.Type == Cell.TYPE.T_DOOR);
		Assert.Contains(game.BoardArr.Cast<Cell>(), c => c != null && c.Type == Cell.TYPE.T_CHEST);
		NoErrors();
	}

	[Fact] // B40: on the Golden Dragon's floor, hit three times, the dragon leaves the board and burns the rows or columns across the hero's
	public void DragonIncineratesRows()
	{
		var game = Enter(6, 0);
		var dragon = game.incirenateManager.boss;
		Assert.NotNull(dragon);
		for (int i = 0; i < 20 && Fight.Effects(CellEffectType.FireBurn) == 0; i++) StrikeOrStep(dragon);
		Assert.True(Fight.Used<Incirenate>(dragon));
		Assert.True(Fight.Effects(CellEffectType.FireBurn) > 0);
		NoErrors();
	}

	[Fact] // B49: the Giant Scorpion throws a poison bomb at the hero's area; it waits in the special-attack queue and explodes on a later enemy round
	public void QueuedBombExplodesLater()
	{
		var game = Enter(4, 1);
		Assert.NotNull(game.EnemyMan.GetBoss(37));
		var queue = game.EnemyMan.specialAttacksList;
		Assert.True(Until(() => queue.Count > 0, 15));
		var bomb = queue[0];
		Assert.True(Until(() => !queue.Contains(bomb), 4));
		Assert.True(Floor.Hero.StatsHealth < Floor.Hero.MaxHealth);
		NoErrors();
	}

	[Fact] // B42: on Diablo's arena (Dungeon10's second floor) the grass gate opens after the entrance; a chain ending on the
	// active (green) broken orb collects it, and at the round's end the next (lava) gate opens and the red orb becomes active
	public void DiabloOrbOpensNextGate()
	{
		var game = Enter(9, 1);
		var diablo = game.diabloManager;
		var gates = game.gatemanager.GetGateArr();
		Assert.Equal(GateBeh.STYPE.G_OPENED, gates[0].SType);
		Assert.NotEqual(GateBeh.STYPE.G_OPENED, gates[1].SType);
		Assert.True(diablo.GreenActive);
		Assert.Equal(Cell.TYPE.T_ORB_BROKEN_GREEN, Floor.At(13, 6).Type);
		Chain((3, 7), (4, 8), (5, 9), (6, 9), (7, 9), (8, 9), (9, 9), (10, 9), (11, 8), (12, 7), (13, 6));
		Engine.RunSeconds(3f);
		Assert.NotEqual(Cell.TYPE.T_ORB_BROKEN_GREEN, Floor.At(13, 6).Type);
		Assert.False(diablo.GreenActive);
		Assert.True(diablo.RedActive);
		Assert.Equal(GateBeh.STYPE.G_OPENED, gates[1].SType);
		NoErrors();
	}

	[Fact] // B42: Diablo's Armageddon marks cells around the hero; on his next turn meteors fall on the marks, hurting the
	// hero who stands on one
	public void DiabloMeteorsFallOnMarks()
	{
		var game = Enter(9, 1);
		// Armageddon's marks are found by their clone name among active objects.
		System.Collections.Generic.List<GameObject> Marks() => Engine.AllObjects.Where(o => o && o.activeInHierarchy && o.name == "Mark(Clone)").ToList();
		Assert.True(Until(() => Marks().Count > 0, 20));
		var h = Fight.HeroCell;
		var marked = Marks().Select(m => game.BoardArr.Cast<Cell>().FirstOrDefault(c => c != null && c.transform.position == m.transform.position)).ToList();
		Assert.Contains(h, marked);
		// a marked gem beside the hero, or two steps away over a gem: the hero walks onto it before the meteors fall
		(int x, int y) Step(Cell c) => (h.X + System.Math.Sign(c.X - h.X), h.Y + System.Math.Sign(c.Y - h.Y));
		var to = marked.First(c => c != null && c != h && c.IsRegularType() && Floor.At(Step(c).x, Step(c).y).IsRegularType());
		var path = new[] { Step(to), (to.X, to.Y) }.Distinct().ToArray();
		float hp = Floor.Hero.StatsHealth;
		Chain(path);
		Engine.RunSeconds(2f);
		Assert.Empty(Marks());
		Assert.True(game.diabloManager.IsMeteorFinished());
		Assert.True(Floor.Hero.StatsHealth < hp);
		NoErrors();
	}

	[Fact] // B42, B90: host/late.txt reaches Diablo's arena from the start and collects the orbs in turn; the yellow one blocks
	// Armageddon, and the marks it had placed go with it (no meteor falls on them any more)
	public void YellowOrbTakesArmageddonsMarks()
	{
		Play.Start(cheats: true);
		var lines = System.IO.File.ReadAllLines(System.IO.Path.Combine(Resources.Root, "..", "..", "host", "late.txt"));
		var commands = new Commands(System.IO.TextWriter.Null);
		int i = 0;
		// Runs the script's lines up to, but not including, the drag onto the yellow orb.
		for (; !lines[i].StartsWith("drag 30,6 31,6 32,6 33,6"); i++) commands.Run(lines[i]); // up to the chain onto the yellow orb
		var diablo = Floor.Logic.diabloManager;
		int Marks() => Engine.AllObjects.Count(o => o && o.activeInHierarchy && o.name == "Mark(Clone)");
		Assert.True(diablo.YellowActive);
		Assert.True(Marks() > 0);
		commands.Run(lines[i]);
		commands.Run("wait 8");
		Assert.False(diablo.YellowActive);
		Assert.True(diablo.boss.bossBeh.GetSkill<ArmagedonBoss>().Block);
		Assert.Equal(0, Marks());
		NoErrors();
	}

	[Fact] // B44: Dungeon1's first floor is dressed: a grass tile under every walkable cell, the background tiled with grass, and
	// the level's three decorations (two grass ones, one custom) placed, turned and scaled as its DECOR entry says
	public void FloorIsDressed()
	{
		var game = Enter(0, 0);
		var grass = game.enviroSprManager.GetSprite(Cell.ENVIROTYPE.E_GRASS, Cell.TYPE.T_REGULAR);
		// One floor tile is expected for each cell that is neither a wall nor a hole.
		int floorCells = game.BoardArr.Cast<Cell>().Count(c => c.Type != Cell.TYPE.T_WALL && c.Type != Cell.TYPE.T_HOLE);
		Assert.Equal(floorCells, game.BoardTailArr.Count);
		Assert.All(game.BoardTailArr, t => Assert.Same(grass, t.sprite));
		var bg = TileSpriteTexture.Instance;
		Assert.Equal(new Vector3(200, 200, 1), bg.transform.localScale);
		Assert.NotNull(bg.MatBg.mainTexture);
		var decors = Engine.Components<DecorationElem>(false).OrderBy(d => d.transform.localPosition.x).ToList();
		// The decorations are sorted by x, so this order is left to right.
		Assert.Equal(new[] { (1, Cell.ENVIROTYPE.E_GRASS), (0, Cell.ENVIROTYPE.E_GRASS), (0, Cell.ENVIROTYPE.E_NONE) }, decors.Select(d => (d.id, d.enviroType)));
		var origin = Helpers.BoardToWorldPos(Vector2.zero);
		// Board position (5,-2), in cell widths from the board's origin.
		Assert.Equal(origin + new Vector3(5, -2, 0) * Declarations.WIDTH_CELL, decors[1].transform.localPosition);
		Assert.Same(game.BoardAnchor, decors[1].transform.parent);
		Assert.Equal(90f, decors[0].transform.rotation.eulerAngles.z, 2);
		// 2 / 0.65 is about 3.077, checked to 3 decimal places.
		Assert.Equal(2f / 0.65f, decors[0].transform.localScale.x, 3);
		NoErrors();
	}
}
