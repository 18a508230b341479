using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Skills;

// Passive skills and collectors (B106-B112, B114) with the hero's magic items equipped, through chains and fights.
public class SkillPassiveTests
{
	/// What a two-gem chain of `colour` gives the hero's `stat`, with the given magic equipped (the stat starts at 0).
	static float Gain(int[] magic, Cell.TYPE colour, Func<PlayerStats, float> stat, Action<PlayerStats> zero, bool useFirst = false)
	{
		Enter(magic);
		if (useFirst) Use(2);
		zero(Hero);
		float before = stat(Hero);
		Gem(2, 1, colour); Gem(3, 1, colour);
		Chain((2, 1), (3, 1));
		Assert.Empty(Engine.Exceptions);
		return stat(Hero) - before;
	}

	[Fact] // B107: each collector adds its extra point (addPoints, 1) for every gem of its colour collected
	public void CollectorsDoubleTheirColour()
	{
		foreach (var (id, colour, stat, zero) in new (int, Cell.TYPE, Func<PlayerStats, float>, Action<PlayerStats>)[] {
			(30019, Cell.TYPE.T_HEALTH, h => h.StatsHealth, h => h.StatsHealth = 1),
			(30020, Cell.TYPE.T_MANA, h => h.StatsMana, h => h.StatsMana = 0),
			(30021, Cell.TYPE.T_MONEY, h => h.StatsMoney, h => { }),
			(30022, Cell.TYPE.T_ATTACK, h => h.StatsAttack, h => h.StatsAttack = 0) })
		{
			float plain = Gain(new int[0], colour, stat, zero);
			Assert.True(plain > 0);
			Assert.Equal(plain + 2, Gain(new[] { id }, colour, stat, zero));
		}
	}

	[Fact] // B108: the super collector adds its extra point to every gem collected for its turns, then stops
	public void SuperCollectorDoublesForItsTurns()
	{
		float plain = Gain(new int[0], Cell.TYPE.T_MONEY, h => h.StatsMoney, h => { });
		Assert.Equal(plain + 2, Gain(new[] { 30023 }, Cell.TYPE.T_MONEY, h => h.StatsMoney, h => { }, useFirst: true));
		var skill = InUse<PlayerSkill_SuperCollector>();
		while (skill.turns > 0) Turn();
		Assert.False(skill.isActivated);
		float money = Hero.StatsMoney;
		Turn(Cell.TYPE.T_MONEY);
		Assert.Equal(plain, Hero.StatsMoney - money);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B109: the knowledge bringer adds experience for each enemy killed
	public void KnowledgeBringerAddsExperienceOnKill()
	{
		float Kill(params int[] magic)
		{
			EnterWithEnemies(magic, 0, (3, 3));
			Enemy.live = 1;
			float exp = Hero.StatsExp;
			Aim(2);
			Hit(3, 3);
			Assert.DoesNotContain(Floor.Logic.EnemyMan.GetEnemies(), e => !e.IsDeath());
			Assert.Empty(Engine.Exceptions);
			return Hero.StatsExp - exp;
		}
		float plain = Kill(30001);
		Assert.True(Kill(30001, 30012) > plain);
	}

	[Fact] // B112 + B101: with the tesseract a chain may change colour once; the cell where it changes is marked
	public void TesseractLetsAChainChangeColourOnce()
	{
		Enter(30000);
		Gem(2, 1, Cell.TYPE.T_ATTACK); Gem(3, 1, Cell.TYPE.T_MANA); Gem(4, 1, Cell.TYPE.T_MANA);
		Chain((2, 1), (3, 1), (4, 1));
		Assert.Equal(Cell.TYPE.T_PLAYER, Floor.At(4, 1).Type);
		Assert.DoesNotContain(Floor.Logic.BoardArr.Cast<Cell>(), c => c.tesseraktEffect != null);
		Assert.Empty(Engine.Exceptions);
	}
}

public class SkillFightTests
{
	/// The health the hero loses in the round of an enemy standing next to him (a chain walks him along it).
	static float HitTaken(params int[] magic)
	{
		EnterWithEnemies(magic, 20, (3, 2));
		Hero.StatsHealth = Hero.MaxHealth = 500;
		float health = Hero.StatsHealth;
		Gem(2, 1, Cell.TYPE.T_MONEY); Gem(3, 1, Cell.TYPE.T_MONEY);
		Chain((2, 1), (3, 1));
		Assert.Empty(Engine.Exceptions);
		return health - Hero.StatsHealth;
	}

	[Fact] // B106: a shell armour (here the magic one, physical hits) cuts the enemies' hits on the hero
	public void ShellArmourCutsEnemyHits()
	{
		float plain = HitTaken();
		Assert.True(plain > 1);
		float armoured = HitTaken(30018);
		Assert.True(armoured < plain, armoured + " of " + plain);
	}

	/// The health an enemy next to the hero loses to a chain of red gems ending on it.
	static float Strike(Action before, params int[] magic)
	{
		EnterWithEnemies(magic, 0, (4, 1));
		before();
		int live = Enemy.live;
		Gem(2, 1, Cell.TYPE.T_ATTACK); Gem(3, 1, Cell.TYPE.T_ATTACK);
		Chain((2, 1), (3, 1), (4, 1));
		Assert.Empty(Engine.Exceptions);
		return live - Enemy.live;
	}

	[Fact] // B111: connect damage, when equipped, adds damage for every chained gem of an attack
	public void ConnectDamageAddsDamagePerChainedGem()
	{
		float plain = Strike(() => { });
		Assert.True(plain > 0);
		Assert.True(Strike(() => { }, 30032) > plain);
	}

	[Fact] // B114 + B101: life drain marks the hero; his next close attack heals him, then the mark goes
	public void LifeDrainHealsOnTheNextCloseAttack()
	{
		EnterWithEnemies(new[] { 30011 }, 0, (4, 1));
		Use(2);
		Assert.NotNull(HeroCell.lifeDrainEffect);
		Hero.StatsHealth = 5;
		Gem(2, 1, Cell.TYPE.T_ATTACK); Gem(3, 1, Cell.TYPE.T_ATTACK);
		Commands.Drag(new() { (1, 1), (2, 1), (3, 1), (4, 1) });
		for (int i = 0; i < 1000 && Hero.StatsHealth <= 5 && Floor.Logic.State != GameLogic.STATE.ST_DONOTHING; i++) Engine.Step();
		Assert.True(Hero.StatsHealth > 5); // the attack's heal, seen before the enemy's ice blast of the same round can hurt him
		Floor.Settle();
		Assert.Null(HeroCell.lifeDrainEffect);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B121: the portal marks a cell next to the hero; pressing the skill again later brings him back to it
	public void PortalBringsTheHeroBack()
	{
		Enter(30004);
		Gem(2, 2, Cell.TYPE.T_MANA);
		Aim(2);
		Hit(2, 2);
		Assert.Equal(Cell.TYPE.T_HOLE, Floor.At(2, 2).Type);
		Turn();
		Assert.NotEqual((2, 2), (HeroCell.X, HeroCell.Y));
		Play.Tap("SkillBar.Select", "2");
		Floor.Settle();
		Assert.Equal((2, 2), (HeroCell.X, HeroCell.Y));
		Assert.Equal(Cell.TYPE.T_PLAYER, Floor.At(2, 2).Type);
		Assert.Empty(Engine.Exceptions);
	}

	/// Whether a chain of the hero and four gems leaves a special gem on the board.
	static bool FiveChainMakesASpecial(params int[] magic)
	{
		Enter(magic);
		foreach (var (x, y) in new[] { (2, 1), (3, 1), (4, 1), (4, 2) }) Gem(x, y, Cell.TYPE.T_MONEY);
		Chain((2, 1), (3, 1), (4, 1), (4, 2));
		Assert.Empty(Engine.Exceptions);
		return Floor.Logic.BoardArr.Cast<Cell>().Any(c => c && c.specialType != Cell.SPECIALTYPE.NONE);
	}

	[Fact] // B110: more-for-less makes a special gem from a chain one gem shorter
	public void MoreForLessMakesSpecialsFromShorterChains()
	{
		Assert.False(FiveChainMakesASpecial());
		Assert.True(FiveChainMakesASpecial(30033));
	}
}
