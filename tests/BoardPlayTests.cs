using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// Board jobs played through the start: a floor entered through Floor (CSV floors where a rule needs an exact layout),
// input as the start feeds it (drags over cells, taps on handlers), turns run until the game settles.
public class BoardPlayTests
{
	static GameLogic Logic => Floor.Logic;
	static PlayerStats Hero => Floor.Hero;
	static PersistenceData Save => MonoBehaviourSingleton<PersistenceData>.Instance;

	/// Starts the game and enters a one-floor CSV dungeon; `enemies` places game presets (id at x,y) on its "20:1" spawners.
	static DungeonSO Enter(string csv, params (int x, int y, int id)[] enemies)
	{
		Play.Start();
		var d = Floor.Dungeon(Cell.ENVIROTYPE.E_GRASS, csv);
		var presets = Resources.Load<EnemyPresetsManager>("EnemyPresetsManager");
		foreach (var e in enemies) d.levels[0].enemies.Add(new EnemyInstance(e.x, e.y, presets.GetPreset(e.id), 0));
		Floor.Enter(d);
		foreach (var c in Logic.BoardArr) // the floor's random diamond would block the walks the tests make
			if (c && c.Type == Cell.TYPE.T_DIAMOND) Skills.Gem(c.X, c.Y, Cell.TYPE.T_MONEY);
		return d;
	}

	static EnemyBeh Enemy => Logic.EnemyMan.GetEnemies().First();

	[Fact] // B20, B9: an enemy's hit hurts the hero by its damage less the hero's armour; at 0 health the game is over
	public void EnemyHitHurtsHeroLessArmourAndDeathEndsTheGame()
	{
		Enter("0,0,0,0,0\n0,10,0,20:1,0\n0,0,0,0,0\n", (3, 1, 20));
		var res = MonoBehaviourSingleton<PlayerLogic>.Instance.GetResistances();
		// Damage a resistance cannot cover is floored at 0: 7 fire against 3 fire resistance hurts
		// 4, while 2 against 3 hurts 0, not -1.
		int Less(int dmg, DamageType t) => Mathf.Max(0, dmg - res.First(r => r.type == t).value);
		var hit = Enemy.enemyData.Info;
		// Without armour, expected would equal the raw sum and the test could not tell whether
		// resistances were applied.
		Assert.True(res.First(r => r.type == DamageType.Physical).value > 0); // the hero's starting armour
		int expected = Less(hit.Damage, DamageType.Physical) + Less(hit.DmgFire, DamageType.Fire) + Less(hit.DmgIce, DamageType.Ice)
			+ Less(hit.DmgPoison, DamageType.Poison) + Less(hit.DmgLighting, DamageType.Lighting);
		Assert.True(expected < hit.Damage + hit.DmgFire + hit.DmgIce + hit.DmgPoison + hit.DmgLighting);
		float health = Hero.StatsHealth;
		Drag((1, 1), (2, 1)); // next to the enemy: it strikes in its round
		Assert.Equal(health - expected, Hero.StatsHealth);

		// One health left, so the enemy's next strike must kill; the test expects health to stop
		// at 0, not go below it.
		Hero.StatsHealth = 1;
		Drag((2, 1), (2, 2));
		Assert.Equal(0, Hero.StatsHealth);
		Assert.Equal(GameLogic.STATE.ST_GAMEOVER, Logic.State);
		// Gives the game-over screen time to appear before it is checked.
		Engine.RunSeconds(3);
		Assert.True(MonoBehaviourSingleton<MainGUI>.Instance.gameOverScreen.gameObject.activeSelf);
		Play.Tap("GameOverScreen.OnTown"); // its town button
		Engine.RunSeconds(3);
		Assert.Equal("Town", Play.Scene);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B5: an enemy walks toward the hero along the path AStar finds around a wall
	public void EnemyWalksAroundAWallAlongTheAStarPath()
	{
		// hero (0,0); wall x=1, y=0..2; enemy (2,0): the only way is down and round the wall's end (x=1, y>=3)
		Enter("10,-1,20:1,0\n0,-1,0,0\n0,-1,0,0\n0,0,0,0\n0,0,0,0\n", (2, 0, 20));
		// Path from the enemy to (0,1), the cell the hero drags onto next; it comes back last step
		// first.
		var path = AStar.Instance.CalcPath(2, 0, 0, 1);
		path.Reverse(); // first step first
		Assert.Contains(path, n => n.LocX == 1 && n.LocY >= 3);
		Drag((0, 0), (0, 1));
		// With path[0] as the first step, the enemy should end its round on step number maxMoves;
		// for example, with maxMoves 2 that is path[1].
		var step = path[Enemy.maxMoves - 1];
		Assert.Equal((step.LocX, step.LocY), (Enemy.cell.X, Enemy.cell.Y));
		Assert.True(Enemy.cell.Y > 0); // went down along the wall, not through it
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B7, B8: the door of a dungeon's last floor opens WinGameScreen with the dungeon's figures; completion is saved
	public void LastFloorDoorOpensWinScreenWithTheFiguresAndSavesCompletion()
	{
		Play.Start();
		var d = Floor.Dungeon(Cell.ENVIROTYPE.E_GRASS, "0,0,0,0\n0,10,90,0\n0,0,0,0\n");
		d.questIds = new[] { 0, 1, 2 };
		// Save indices 0 (quest and dungeon) now refer to this floor, so the win screen and the
		// completion flag read it.
		Resources.Load<DungeonsManager>("DungeonsManager").dungeons[0] = d; // the floor stands as the first dungeon
		Save.SetQuestValue(0, 20); Save.SetQuestStatus(0, true, true); // one of its three quests done before
		Floor.Enter(d);
		Drag((1, 1), (2, 1));
		Engine.RunSeconds(1);
		var win = MonoBehaviourSingleton<MainGUI>.Instance.winGameScreen;
		Assert.True(win.gameObject.activeSelf);
		// Three questIds and only quest 0 done gives "1/3".
		Assert.Equal("1/3", win.labelQuests.text);
		Assert.Equal(d.GetStarsCount(), win.stars.Count(st => st.activeSelf));
		Assert.True(Save.GetDungeonCompleteValue(0));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B18, B19, B24: killing a small monster completes "kill 3 small monsters" (2 killed before) and the save keeps it
	public void KillingAnEnemyCompletesTheKillQuestAndSavesIt()
	{
		Play.Start();
		var d = Floor.Dungeon(Cell.ENVIROTYPE.E_GRASS, "0,0,0,0\n0,10,20:1,0\n0,0,0,0\n");
		d.levels[0].enemies.Add(new EnemyInstance(2, 1, Resources.Load<EnemyPresetsManager>("EnemyPresetsManager").GetPreset(20), 0));
		d.questIds = new[] { 1 };
		// Two kills already counted, so one more reaches the quest's three.
		Save.SetQuestValue(1, 2, true);
		Floor.Enter(d);
		var enemy = Enemy;
		enemy.live = 1; // wounded
		Drag((1, 1), (2, 1));
		Engine.RunSeconds(1);
		Assert.True(enemy.IsDeath());
		Assert.Empty(Engine.Exceptions);
		// Reloading makes the asserts below read what was written to the save, not the values
		// still held in memory.
		Save.Load();
		Assert.Equal(3, Save.GetQuestValue(1));
		Assert.True(Save.GetQuestStatus(1));
		Assert.Empty(Engine.Exceptions);
	}
}
