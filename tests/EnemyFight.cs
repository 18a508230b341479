using System;
using System.Linq;
using UnityEngine;

/// Enemy-skill and boss tests: a floor of the game's data entered through Floor, an enemy placed next to the hero
/// by GameLogic.SpawnEnemy (the floor's own enemies removed silently), rounds played by dragging the hero.
public static class Fight
{
	public static GameLogic Logic => Floor.Logic;
	public static PlayerStats Hero => Floor.Hero;
	public static Cell HeroCell => MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell;

	/// Enters floor `floor` of dungeon `dungeon` (0-based, DungeonsManager order) and clears its enemies.
	public static void Enter(int dungeon = 1, int floor = 0, bool clear = true)
	{
		Play.Start();
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveTutorial(Declarations.TUTORIAL_ID_NOMOVES, true); // the second dungeon's bread tutorial seen
		Play.EnterDungeon(dungeon, floor);
		if (clear)
			foreach (var e in Logic.EnemyMan.GetEnemies().ToList()) Logic.EnemyMan.KillSilently(e);
		Engine.RunSeconds(0.5f);
		// 500 health lets a test play many enemy rounds without the hero dying; some tests compare
		// against this 500.
		Hero.StatsHealth = Hero.MaxHealth = 500;
		Engine.Exceptions.Clear(); // the floor start is the Board jobs' concern; these tests check the enemy rounds
	}

	/// Enters a boss floor of the game's data (the floor's own enemies kept) and waits out the boss's entrance; returns boss `id`.
	public static EnemyBeh EnterBoss(int dungeon, int floor, int id)
	{
		Enter(dungeon, floor, false);
		// Waits at most 20 × 0.5 s = 10 s for input to be enabled and the hero to be shown.
		for (int i = 0; i < 20 && !(InputController.Instance.enabled && HeroCell.gameObject.activeSelf); i++) Engine.RunSeconds(0.5f);
		Engine.Exceptions.Clear();
		Hero.StatsHealth = Hero.MaxHealth = 500;
		// A fixed seed makes the boss rounds repeat the same way on every run.
		UnityEngine.Random.InitState(1);
		return Logic.EnemyMan.GetEnemies().First(e => e.id == id);
	}

	/// Places preset `id` at the hero + (dx,dy); retries the skill roll (seeded) until the enemy has skill T.
	public static EnemyBeh Spawn(int id, int dx, int dy, Type skill = null, int level = 0)
	{
		var preset = Logic.enemyPresetManager.GetPreset(id);
		// Seeds count up from 1; seed 41 returns the enemy even without the skill, so at most 41
		// spawns are tried.
		for (int seed = 1; ; seed++)
		{
			UnityEngine.Random.InitState(seed);
			var e = Logic.SpawnEnemy(preset, HeroCell.X + dx, HeroCell.Y + dy, level);
			if (skill == null || e.skillsInUse.Any(s => s.GetType() == skill) || seed > 40) return e;
			// A spawn without the skill is removed silently, and two frames run before the next
			// try.
			Logic.EnemyMan.KillSilently(e);
			Engine.RunFrames(2);
		}
	}

	/// One round: the hero walks one step onto a free neighbouring gem, then frames run until input is awaited.
	public static bool Turn() => Turn((Vector2?)null);

	/// One round: the hero steps onto the free neighbouring gem nearest to enemy `toward` (its centre).
	public static bool Turn(EnemyBeh toward) => Turn(toward.GetPos() + (toward.size - Vector2.one) / 2);

	/// One round: the hero steps onto the free neighbouring gem nearest to board position `toward` (any free one when null).
	public static bool Turn(Vector2? toward)
	{
		var h = HeroCell;
		var steps = new[] { (0, 1), (0, -1), (1, 0), (-1, 0) }.AsEnumerable();
		// Steps are ordered by squared distance to the target; ties keep the list order because
		// OrderBy is stable.
		if (toward != null) steps = steps.OrderBy(d => (new Vector2(h.X + d.Item1, h.Y + d.Item2) - toward.Value).sqrMagnitude);
		foreach (var (dx, dy) in steps)
		{
			var c = Logic.getCell(h.X + dx, h.Y + dy);
			// Cells with any effect are skipped, so a plain step is never stopped or changed by a
			// web, block or trap.
			if (c == null || !c.IsRegularType() || c.isGhostLock || c.cellEffects.Count > 0) continue;
			Commands.Drag(new() { (h.X, h.Y), (c.X, c.Y) });
			return Settle();
		}
		// False when all four neighbours are ruled out; Until then stops playing rounds.
		return false;
	}

	/// Floor.Settle, then the frames until the camera pan that a boss's skill ends with gives input back (CenterCamera.CustomMove's callback).
	public static bool Settle()
	{
		bool ok = Floor.Settle();
		// At most 150 steps for input to be enabled again.
		for (int i = 0; i < 150 && !InputController.Instance.enabled; i++) Engine.Step();
		return ok;
	}

	/// One round: the hero's chain ends on a cell of enemy `e` next to it (an attack); false when no cell of it is adjacent.
	public static bool Strike(EnemyBeh e)
	{
		var h = HeroCell;
		// All eight neighbours are checked, diagonals included.
		for (int dx = -1; dx <= 1; dx++)
			for (int dy = -1; dy <= 1; dy++)
			{
				var c = Logic.getCell(h.X + dx, h.Y + dy);
				// A cell whose ghost is e matches as well as a cell holding e.
				if (c == null || (c.enemyBeh != e && c.ghost != e)) continue;
				Commands.Drag(new() { (h.X, h.Y), (c.X, c.Y) });
				return Settle();
			}
		return false;
	}

	/// Plays rounds until `done` holds (at most `max`).
	public static bool Until(Func<bool> done, int max = 12)
	{
		// Stops early when the hero has no step left, returning whether done holds at that point.
		for (int i = 0; i < max && !done(); i++) if (!Turn()) return done();
		return done();
	}

	/// The boss is using or has just used its logic T (BossBeh.DoLogic).
	public static bool Used<T>(EnemyBeh boss) where T : BossLogicBase => boss.bossBeh.currentSkillLogic is T || boss.bossBeh.previousSkillLogic is T;
	public static int Effects(CellEffectType t) => Logic.BoardArr.Cast<Cell>().Count(c => c != null && c.cellEffects.Any(f => f != null && f.effectType == t));
	public static int Enemies => Logic.EnemyMan.GetEnemies().Count(e => !e.IsDeath());

	public static T Skill<T>(EnemyBeh e) where T : EnemySkillBase => e.skillsInUse.OfType<T>().FirstOrDefault();
}
