using System;
using System.Linq;
using UnityEngine;
using Xunit;

// D2: enemy skills (B51-B73), each reached on a floor of the game's data through EnemyBeh.Init's skill roll and the
// enemy round (EnemyManager.StartEnemyLogic -> PickSkill -> DoWorkEnemyLogicSkill).
public class EnemySkillTests
{
	[Theory] // B51: elemental blasts (fire 39, ice 0, poison 15, lighting 28) hurt the hero in three ticks
	[InlineData(39, typeof(ESkill_FireBlast))]
	[InlineData(0, typeof(ESkill_IceBlast))]
	[InlineData(15, typeof(ESkill_PoisonBlast))]
	[InlineData(28, typeof(ESkill_LightingBlast))]
	public void ElementalBlastHurtsHero(int preset, Type skill)
	{
		Fight.Enter();
		var e = Fight.Spawn(preset, 2, 0, skill);
		var s = e.skillsInUse.First(k => k.GetType() == skill);
		// the new hero resists none of it, so the enemy picks it most often (9 in 10), not half the time
		Assert.InRange(Enumerable.Range(0, 200).Count(_ => s.CanUseSkill()), 160, 200);
		float hp = Fight.Hero.StatsHealth;
		Assert.True(Fight.Until(() => s.isActivated || Fight.Hero.StatsHealth < hp - 5));
		Assert.True(Fight.Hero.StatsHealth < hp);
		Assert.Empty(Engine.Exceptions);
	}
}

public class EnemySkillEffectTests
{
	static bool AnyEffect(CellEffectType t) => Fight.Logic.BoardArr.Cast<Cell>().Any(c => c != null && c.cellEffects.Any(f => f != null && f.effectType == t));

	[Theory] // B53 berserk, B54 armour up, B55 elemental armour, B56 fifth element, B57 block, B58 web, B59 mines, B60 traps:
	// each skill puts its effect on the enemy's cell or on cells near the hero
	[InlineData(17, typeof(ESkill_Berserk), CellEffectType.Berserk)]
	[InlineData(7, typeof(ESkill_ArmorUp), CellEffectType.ArmorUp)]
	[InlineData(46, typeof(ESkill_ElementalArmor), CellEffectType.ArmorElemental)]
	[InlineData(30, typeof(ESkill_FifthElement), CellEffectType.Negative)]
	[InlineData(2, typeof(ESkill_BlockCells), CellEffectType.Block)]
	[InlineData(13, typeof(ESkill_WebCells), CellEffectType.Web)]
	[InlineData(27, typeof(ESkill_Mines), CellEffectType.Mine)]
	[InlineData(18, typeof(ESkill_MinesTrap), CellEffectType.Trap)]
	public void SkillPutsItsEffect(int preset, Type skill, CellEffectType effect)
	{
		Fight.Enter();
		Fight.Spawn(preset, 2, 1, skill);
		Assert.True(Fight.Until(() => AnyEffect(effect)));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B61: the slime screen opens over the hero
	public void SlimeCoversTheHero()
	{
		Fight.Enter();
		Fight.Spawn(54, 2, 1, typeof(ESkill_Slime));
		Assert.True(Fight.Until(() => Fight.Logic.slime.IsOpen()));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B54: Armor Up, carried by an ice enemy with armour (7: 4), raises it by half, rounded up
	public void ArmorUpRaisesTheArmour()
	{
		Fight.Enter();
		var e = Fight.Spawn(7, 2, 1, typeof(ESkill_ArmorUp));
		int armor = e.enemyData.Info.Armor;
		Assert.True(armor > 0);
		Assert.True(Fight.Until(() => e.enemyData.Info.Armor > armor));
		Assert.Equal(armor + (armor + 1) / 2, e.enemyData.Info.Armor);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B52: a healer heals a wounded ally
	public void HealerHealsWoundedAlly()
	{
		Fight.Enter();
		var ally = Fight.Spawn(20, 3, 2);
		ally.live = ally.liveMax / 4;
		Fight.Spawn(6, 2, 1, typeof(ESkill_Heal), 3);
		int hp = ally.live;
		Assert.True(Fight.Until(() => ally.live > hp));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B64: an enemy with Steal takes gold (2 %) on its melee hit
	public void StealTakesGold()
	{
		Fight.Enter();
		Fight.Spawn(31, 1, 0, typeof(ESkill_Steal));
		Fight.Hero.StatsMoney = 1000;
		Assert.True(Fight.Until(() => Fight.Hero.StatsMoney < 1000));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B65: Spawn Ally puts a copy of the enemy on the board
	public void SpawnAllyAddsEnemy()
	{
		Fight.Enter();
		Fight.Spawn(58, 2, 1, typeof(ESkill_SpawnAlly));
		Assert.True(Fight.Until(() => Fight.Logic.EnemyMan.GetEnemies().Count(x => !x.IsDeath() && x.id == 58) > 1));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B63: an enemy with Bite heals itself on its melee hit
	public void BiteStealsLife()
	{
		Fight.Enter();
		var e = Fight.Spawn(14, 1, 0, typeof(ESkill_Bite));
		e.live = e.liveMax / 3;
		int hp = e.live;
		Assert.True(Fight.Until(() => e.live > hp));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B62: a wounded kamikaze rushes the hero and dies on the hit
	public void KamikazeDiesOnHit()
	{
		Fight.Enter();
		var e = Fight.Spawn(5, 2, 1, typeof(ESkill_Kamikaze));
		e.live = e.liveMax / 5;
		float hp = Fight.Hero.StatsHealth;
		Assert.True(Fight.Until(() => e.wasKilled || e.IsDeath()));
		Assert.True(Fight.Hero.StatsHealth < hp);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B67: Level Up raises the enemy's level
	public void LevelupRaisesLevel()
	{
		Fight.Enter();
		var e = Fight.Spawn(4, 2, 1, typeof(ESkill_Levelup));
		Assert.True(Fight.Until(() => e.level > 0));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B73: Charge (joined in EnemySkillsPresets and EnemyBeh.Init) rushes through the hero and pushes it on
	public void ChargePushesHero()
	{
		Fight.Enter();
		var e = Fight.Spawn(26, 2, 0, typeof(ESkill_Charge));
		Assert.NotNull(Fight.Skill<ESkill_Charge>(e));
		var start = e.GetPos();
		var hero = Fight.HeroCell;
		var was = new Vector2(hero.X, hero.Y);
		bool pushed = false;
		bool Pushed() { var now = new Vector2(hero.X, hero.Y); pushed |= (now - was).sqrMagnitude > 1; was = now; return pushed; }
		Assert.True(Fight.Until(Pushed, 6)); // a round moved the hero further than its own step
		Assert.NotEqual(start, e.GetPos());
		Assert.Same(hero, Fight.Logic.BoardArr[hero.X, hero.Y]); // it stands on the board where it was pushed
		Assert.True(Fight.Turn()); // and walks on from there
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B66: a hit wakes a hive, which then spawns enemies near itself
	public void HiveSpawnsWhenHit()
	{
		Fight.Enter();
		var hive = Fight.Spawn(22, 1, 0);
		hive.live = hive.liveMax = 5000;
		Assert.True(Fight.Strike(hive));
		Assert.True(Fight.Until(() => Fight.Logic.EnemyMan.GetEnemies().Any(e => e.parentEnemy == hive)));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B68: a killed enemy with Resurrection stands up again with full health, once
	public void ResurrectionRevives()
	{
		Fight.Enter();
		var e = Fight.Spawn(1, 1, 0, typeof(ESkill_Ressurection));
		e.live = 1;
		Assert.True(Fight.Strike(e));
		Assert.False(e.IsDeath());
		Assert.Equal(e.liveMax, e.live);
		Assert.Equal(0, e.ressurection.useCount);
		Assert.Empty(Engine.Exceptions);
	}

	static EnemyBeh Orb(int id) => Fight.Logic.EnemyMan.GetEnemies().First(e => e.id == id);

	[Fact] // B69 red orb fire bomb, B70 green orb heal, B71 blue orb shields, on the Dark Lord's floor (dungeon 8)
	public void OrbsBombShieldAndHeal()
	{
		var boss = Fight.EnterBoss(7, 0, 51);
		var blue = Orb(81);
		blue.live = blue.liveMax * 2 / 5;
		int hp = blue.live;
		bool bomb = false;
		Assert.True(Fight.Until(() => (bomb |= Fight.Logic.EnemyMan.specialAttacksList.OfType<BossBombAttack>().Any(a => a.enemyBeh == Orb(79)))
			&& Fight.Effects(CellEffectType.Shield) > 0 && blue.live > hp, 20));
		Assert.True(Fight.Hero.StatsHealth < 500);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B43: while any orb lives the Dark Lord takes no damage from the hero's hit
	public void DarkLordShieldedByOrbs()
	{
		var boss = Fight.EnterBoss(7, 0, 51);
		int live = boss.live;
		bool hit = false;
		boss.OnDoHurt += () => hit = true;
		for (int i = 0; i < 20 && !hit; i++) if (!Fight.Strike(boss)) Fight.Turn(boss);
		Assert.True(hit);
		Assert.Contains(Fight.Logic.EnemyMan.GetEnemies(), e => e.EnemyType == Cell.ENEMYTYPE.E_ORB && !e.IsDeath());
		Assert.Equal(live, boss.live);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B72: a hit on the yellow orb makes it summon a golem next to it
	public void YellowOrbSummonsWhenHit()
	{
		Fight.EnterBoss(7, 0, 51);
		var yellow = Orb(82);
		for (int i = 0; i < 20 && !Fight.Strike(yellow); i++) Fight.Turn(yellow);
		Assert.True(Fight.Until(() => Fight.Logic.EnemyMan.GetEnemies().Any(e => e.parentEnemy == yellow), 4));
		Assert.Empty(Engine.Exceptions);
	}
}
