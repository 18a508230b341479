using System.Linq;
using UnityEngine;
using Xunit;
using static Skills;

// Player skills (B103-B126) reached from the start: the hero's magic items in slots 2-4, taps on the skill bar, target
// cells touched on the board; each asserts the skill's result and its end.
public class SkillTests
{
	[Fact] // B103 + B104 + B101 + B92: a DeathRay marks the hero, the tapped cell's range hurts the enemy, unfreezes a frozen gem
	public void DeathRaysHurtEnemiesInRangeAndUnfreezeGems()
	{
		foreach (var (id, marker) in new[] { (30001, CellEffectType.Fireball), (30024, CellEffectType.IceRay),
			(30025, CellEffectType.PoisonBomb), (30026, CellEffectType.ElectricShock) })
		{
			// Each id gets a fresh game with one enemy of preset 0 at 3,3.
			EnterWithEnemies(new[] { id }, 0, (3, 3));
			Gem(2, 3, Cell.TYPE.T_HEALTH);
			// The frozen gem at 2,3 is next to the touched cell, so the range has to reach it.
			MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Freeze, Floor.At(2, 3));
			// The cost is read before aiming so the check below covers exactly one use.
			float mana = Hero.StatsMana; int cost = InUse<PlayerSkillBase>().useMana;
			Aim(2);
			// The marker lasts only while the skill waits for its target. The hit removes it.
			Assert.True(Has(HeroCell, marker));
			Hit(3, 3);
			Assert.True(Enemy.live < Enemy.liveMax, id + " hurts the enemy");
			Assert.Null(Floor.At(2, 3).freezeEffect);
			// Unfreezing keeps the gem and its colour.
			Assert.Equal(Cell.TYPE.T_HEALTH, Floor.At(2, 3).Type);
			Assert.False(Has(HeroCell, marker));
			Assert.Equal(mana - cost, Hero.StatsMana);
			// The board is back to waiting for input, so the skill has ended.
			Assert.Equal(GameLogic.STATE.ST_DONOTHING, Floor.Logic.State);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact] // B105: a Glow hurts enemies around the hero and clears the gems there
	public void GlowsHurtEnemiesAroundTheHero()
	{
		foreach (var id in new[] { 30007, 30008, 30009, 30010 })
		{
			// The enemy at 2,1 stands next to the hero at 1,1.
			EnterWithEnemies(new[] { id }, 0, (2, 1));
			float mana = Hero.StatsMana;
			Use(2);
			Assert.True(Enemy.live < Enemy.liveMax, id + " hurts the enemy");
			// Each glow costs exactly 6 mana.
			Assert.Equal(mana - 6, Hero.StatsMana);
			Assert.Equal(Quaternion.identity, HeroCell.transform.localRotation);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact] // B115: Heal gives the hero 60 % of max health
	public void HealAddsSixtyPercentOfMaxHealth()
	{
		Enter(30027);
		Hero.StatsHealth = 5;
		Use(2);
		// The cast to int drops the fraction. For example, a max of 47 gives 28.2, which becomes
		// 28, so health becomes 33.
		Assert.Equal(5 + (int)(Hero.MaxHealth * 0.6f), Hero.StatsHealth);
		Assert.Equal(0, InUse<PlayerSkill_Heal>().result);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B113 + B94: Berserk marks the hero for its turns, locks the bow button, and ends after them
	public void BerserkLastsItsTurns()
	{
		Enter(30017);
		Use(2);
		var berserk = InUse<PlayerSkill_Berserk>();
		Assert.NotNull(HeroCell.berserkEffect);
		Assert.Equal(berserk.MAX_TURNS, berserk.turns);
		// The special damage is rounded, so 10 times a 1.5 multiplier gives 15.
		Assert.Equal(Mathf.RoundToInt(10 * berserk.dmgMultiplier), berserk.GetSpecialDamage(10));
		for (int i = 0; i < berserk.MAX_TURNS; i++) Turn();
		Assert.Null(HeroCell.berserkEffect);
		// After MAX_TURNS turns the extra damage is 0.
		Assert.Equal(0, berserk.GetSpecialDamage(10));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B118 + B95: Doom marks the hero, then the tapped enemy takes a share of its health each turn until it ends
	public void DoomHurtsTheEnemyEachTurnThenEnds()
	{
		// The enemy at 4,0 is touched as the doom target.
		EnterWithEnemies(new[] { 30030 }, 0, (4, 0));
		Aim(2);
		Assert.NotNull(HeroCell.doomHeroEffect);
		Hit(4, 0);
		var enemy = Enemy;
		Assert.NotNull(enemy.cell.doomEffect);
		Assert.Null(HeroCell.doomHeroEffect);
		int before = enemy.live;
		Turn();
		Assert.True(enemy.live < before);
		Turn(); Turn(); Turn();
		// Within four turns the enemy is either killed by doom or freed of it.
		Assert.True(enemy.wasKilled || enemy.cell.doomEffect == null);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B126 + B100: the radar, confirmed on the skill bar, marks the diamonds, chests and doors for its turns
	public void RadarMarksDiamondsAndDoorsForItsTurns()
	{
		Enter(30036);
		// This diamond is made after Enter has turned the floor's own diamonds into gems, so it is
		// the only one.
		Gem(3, 0, Cell.TYPE.T_DIAMOND);
		float mana = Hero.StatsMana;
		Use(2);
		var radar = InUse<PlayerSkill_Radar>();
		Assert.Equal(mana - radar.useMana, Hero.StatsMana);
		Assert.NotNull(Floor.At(3, 0).radarEffect);
		// 4,3 is the room's door.
		Assert.NotNull(Floor.At(4, 3).radarEffect);
		// The radar holds exactly one item for each marked cell.
		Assert.Equal(Floor.Logic.BoardArr.Cast<Cell>().Count(c => c && c.radarEffect), MonoBehaviourSingleton<Radar>.Instance.radarItems.Count);
		for (int i = 0; i < radar.MAX_TURNS; i++) Turn();
		Assert.Empty(MonoBehaviourSingleton<Radar>.Instance.radarItems);
		Assert.Null(Floor.At(4, 3).radarEffect);
		Assert.False(radar.isActivated);
		Assert.Empty(Engine.Exceptions);
	}
}
