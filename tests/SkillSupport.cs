using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// The hero's magic loadout and the skill bar, as the start reaches them.
public static class Skills
{
	/// A 5x4 room: the hero at 1,1, gems elsewhere, the door at 4,3; "20:1" cells take the enemies given to Enter.
	public const string Room = "0,0,0,0,0\n0,10,0,0,0\n0,0,0,0,0\n0,0,0,0,90\n";

	/// Starts the game; in town, the magic items, researched (a research takes minutes of the clock: TownTests' T24_B4
	/// goes the whole way), are dragged from the mage's list onto the new hero's magic slots 2..; then enters a one-floor
	/// dungeon made of the CSV with game enemy presets (id at x,y) and waits for MagicManager to pick the skills.
	public static void Enter(string csv, int[] magicIds, params (int x, int y, int id)[] enemies)
	{
		Play.Start(cheats: true);
		Equip(magicIds);
		var dungeon = Floor.Dungeon(Cell.ENVIROTYPE.E_GRASS, csv);
		// The presets asset is loaded by name, so an id missing from it fails here.
		var presets = Resources.Load<EnemyPresetsManager>("EnemyPresetsManager");
		foreach (var e in enemies) dungeon.levels[0].enemies.Add(new EnemyInstance(e.x, e.y, presets.GetPreset(e.id), 0));
		Floor.Enter(dungeon);
		// These three frames let MagicManager pick the skills before the board is touched.
		Engine.RunFrames(3);
		foreach (var c in Floor.Logic.BoardArr) // the floor's random diamonds would block the walks the tests make
			if (c && c.Type == Cell.TYPE.T_DIAMOND) Gem(c.X, c.Y, Cell.TYPE.T_MONEY);
	}

	public static void Enter(params int[] magicIds) => Enter(Room, magicIds);

	/// In the started game's town (started with cheats): the tutorials' locks taken off by the developer button, then the
	/// magic items, researched, dragged from the mage's list onto magic slots 2...
	public static void Equip(params int[] magicIds)
	{
		TownTests.ThroughIntro();
		Play.Tap("ContainerMapMenuLogic.Hax_DisableTutorial");
		Engine.RunSeconds(2f); // the town reloads, without the intro
		// The items are unlocked straight in the save data, so the research clock is never run.
		foreach (var id in magicIds) MonoBehaviourSingleton<PersistenceData>.Instance.SetMagicUnlocked(id, true, false);
		TownTests.Go("OnTownMageBtnClick");
		Play.Tap("MageContainer.MageShowShop");
		// Item i goes to slot 2 + i. The first id lands in slot 2, which Use(2) and Aim(2) press.
		for (int i = 0; i < magicIds.Length; i++)
			Assert.Contains("holds " + magicIds[i], Play.Run("drag Spell" + magicIds[i] + " InventorySlot" + (2 + i)));
	}

	/// The room with enemy preset `id` on each of the given cells.
	public static void EnterWithEnemies(int[] magicIds, int id, params (int x, int y)[] at)
	{
		// The trailing newline is dropped so Split yields no empty last row. Join adds it back.
		var rows = Room.TrimEnd('\n').Split('\n').Select(r => r.Split(',')).ToArray();
		// Rows are indexed by y and columns by x.
		foreach (var (x, y) in at) rows[y][x] = "20:1";
		Enter(string.Join("\n", rows.Select(r => string.Join(",", r))) + "\n", magicIds, at.Select(a => (a.x, a.y, id)).ToArray());
	}

	/// Taps skill button `slot`; a skill that works without a target is then confirmed on its slid-out panel and run
	/// until the board waits for input.
	public static void Use(int slot)
	{
		Play.Tap("SkillBar.Select", slot.ToString());
		// The confirm is tapped on the same slot that was just selected.
		Play.Tap("SkillBar.Confirm", slot.ToString());
		Floor.Settle();
	}

	/// Readies an aimed skill, which then waits for its target cell: the button itself (skills hitting a cell) or
	/// the button and its confirm panel.
	public static void Aim(int slot, bool viaPanel = false)
	{
		Play.Tap("SkillBar.Select", slot.ToString());
		if (viaPanel) Play.Tap("SkillBar.Confirm", slot.ToString());
		// Two frames let the skill reach its wait for a target cell.
		Engine.RunFrames(2);
	}

	/// Touches one board cell (a skill's target), then runs until the board waits for input.
	public static void Hit(int x, int y)
	{
		Commands.Drag(new List<(int, int)> { (x, y) });
		Engine.RunSeconds(1f); // aimed skills strike after their animation
		Floor.Settle();
	}

	/// A chain from the hero over the given cells (one turn), then runs until the board waits for input.
	public static void Chain(params (int x, int y)[] cells)
	{
		var hero = Floor.Logic.GetPlayerPos();
		// A drag must start on the hero's cell, so that cell is put first.
		Commands.Drag(new[] { ((int)hero.x, (int)hero.y) }.Concat(cells).ToList());
		Floor.Settle();
	}

	/// <summary>
	/// InitRegular remakes the cell as a regular gem of the given type, whatever it held before.
	/// </summary>
	public static void Gem(int x, int y, Cell.TYPE t) => Floor.At(x, y).InitRegular(x, y, false, t);

	/// One turn: the hero walks two gems of one colour in a straight line (made so first) where the board has them.
	public static void Turn(Cell.TYPE colour = Cell.TYPE.T_MONEY)
	{
		var h = Floor.Logic.GetPlayerPos();
		// Dimension 0 of BoardArr is x (width) and dimension 1 is y (height).
		int hx = (int)h.x, hy = (int)h.y, w = Floor.Logic.BoardArr.GetLength(0), ht = Floor.Logic.BoardArr.GetLength(1);
		foreach (var (dx, dy) in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) })
		{
			int x1 = hx + dx, y1 = hy + dy, x2 = hx + 2 * dx, y2 = hy + 2 * dy;
			// Only the far cell's bounds are checked. The near cell lies between it and the hero,
			// so it is inside too.
			if (x2 < 0 || y2 < 0 || x2 >= w || y2 >= ht) continue;
			// Walls, holes, enemies and the door are never overwritten. Only regular cells become
			// the walk.
			if (!Floor.At(x1, y1).IsRegularType() || !Floor.At(x2, y2).IsRegularType()) continue;
			Gem(x1, y1, colour); Gem(x2, y2, colour);
			Chain((x1, y1), (x2, y2));
			// Only one direction is used, so a call is always exactly one turn.
			return;
		}
		Assert.Fail("no straight two-gem walk from the hero");
	}

	/// <summary>
	/// First throws when no skill of that type is in use, which fails the test.
	/// </summary>
	public static T InUse<T>() where T : PlayerSkillBase => Floor.Logic.playerSkillsInUse.OfType<T>().First();
	public static PlayerStats Hero => Floor.Hero;
	public static Cell HeroCell => MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell;
	public static EnemyBeh Enemy => Floor.Logic.EnemyMan.GetEnemies().First();
	public static bool Has(Cell c, CellEffectType t) => c.cellEffects.Any(e => e && e.effectType == t);
}
