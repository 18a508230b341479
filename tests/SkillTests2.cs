using System.Linq;
using UnityEngine;
using Xunit;
using static Skills;

// Player skills aimed at enemies or cells (B116-B125), reached from the skill bar and board touches.
public class SkillTargetTests
{
	[Fact] // B116 + B97: the blinding grenade blinds every enemy for its turns
	public void BlindingGrenadeBlindsEnemiesForItsTurns()
	{
		EnterWithEnemies(new[] { 30028 }, 0, (4, 0));
		Use(2);
		Assert.NotNull(Enemy.cell.blindnessEffect);
		var skill = InUse<PlayerSkill_BlindGranade>();
		while (skill.turns > 0) Turn();
		Assert.Null(Enemy.cell.blindnessEffect);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B117: tranquilize, aimed at a cell, keeps enemies in range from their skills for its turns
	public void TranquilizeBlocksEnemiesInRange()
	{
		EnterWithEnemies(new[] { 30031 }, 0, (4, 0));
		Aim(2, viaPanel: true);
		Assert.NotNull(HeroCell.tranquilizeHeroEffect);
		Hit(4, 0);
		Assert.NotNull(Enemy.cell.tranqulizeEffect);
		Assert.Null(HeroCell.tranquilizeHeroEffect);
		for (int i = 0; i < 4 && Enemy.cell.tranqulizeEffect != null; i++) Turn();
		Assert.Null(Enemy.cell.tranqulizeEffect);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B117: the two glows cast while tranquilize's shot flies kill its only target; the skill still ends and unmarks the hero
	public void TranquilizeEndsWhenItsTargetDiesBeforeTheShot()
	{
		EnterWithEnemies(new[] { 30031, 30007, 30008 }, 0, (2, 1));
		var enemy = Enemy;
		Aim(2, viaPanel: true);
		Commands.Drag(new() { (2, 1) });
		foreach (var slot in new[] { "3", "4" }) { Play.Tap("SkillBar.Select", slot); Play.Tap("SkillBar.Confirm", slot); }
		Engine.RunSeconds(2f);
		Assert.True(Floor.Settle());
		Assert.True(enemy.IsDeath());
		Assert.Null(HeroCell.tranquilizeHeroEffect);
		Assert.False(InUse<PlayerSkill_Tranquilize>().isSelected);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B120 + B101: the earth cage walls the cells around the tapped enemy, then the walls go
	public void EarthCageWallsTheEnemyThenCrumbles()
	{
		EnterWithEnemies(new[] { 30005 }, 0, (4, 0));
		Aim(2);
		Assert.NotNull(HeroCell.earthCageHeroEffect);
		Hit(4, 0);
		Assert.Null(HeroCell.earthCageHeroEffect);
		Assert.Equal(Cell.TYPE.T_HOLE, Floor.At(3, 0).Type);
		Assert.NotNull(Floor.At(3, 0).wallEffect);
		for (int i = 0; i < 5 && Floor.At(3, 0).wallEffect != null; i++) Turn();
		Assert.Null(Floor.At(3, 0).wallEffect);
		Assert.True(Floor.At(3, 0).IsRegularType());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B122: shadow phase blinks next to the tapped enemy, strikes it and comes back
	public void ShadowPhaseStrikesTheEnemy()
	{
		EnterWithEnemies(new[] { 30035 }, 0, (4, 3));
		Aim(2);
		Hit(4, 3);
		Assert.True(Enemy.live < Enemy.liveMax);
		Assert.Equal(Cell.TYPE.T_PLAYER, Floor.At(1, 1).Type);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B123 + B101: telekinesis smashes each touched gem for its mana until the button ends it
	public void TelekinesisSmashesTouchedGems()
	{
		Enter(30002);
		Aim(2);
		Assert.NotNull(HeroCell.telekinesisHeroEffect);
		float mana = Hero.StatsMana;
		MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Freeze, Floor.At(3, 2));
		Commands.Drag(new() { (3, 2) }); Engine.RunSeconds(0.5f);
		Assert.Null(Floor.At(3, 2).freezeEffect);
		Assert.Equal(mana - 4, Hero.StatsMana);
		Gem(3, 3, Cell.TYPE.T_MONEY);
		Assert.Contains("dragged 3,3", Play.Run("drag 3,3")); // a plain gem: smashed before the touch lets go over it
		Engine.RunSeconds(0.5f);
		Assert.Equal(mana - 8, Hero.StatsMana);
		Play.Tap("SkillBar.Select", "2");
		Floor.Settle();
		Assert.Null(HeroCell.telekinesisHeroEffect);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B125: shuffle moves the gems around the hero to other places
	public void ShuffleMovesTheGemsAroundTheHero()
	{
		Enter(30003);
		var before = Floor.Logic.BoardArr.Cast<Cell>().ToDictionary(c => c, c => (c.X, c.Y));
		float mana = Hero.StatsMana;
		Use(2);
		Assert.Equal(mana - 4, Hero.StatsMana);
		Assert.Contains(before, kv => kv.Key && kv.Key.IsRegularType() && (kv.Key.X, kv.Key.Y) != kv.Value);
		Assert.Equal(GameLogic.STATE.ST_DONOTHING, Floor.Logic.State);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B124 + B101: the philosopher's stone recolours the gems around the tapped cell to the chosen colour
	public void PhilosophersStoneRecoloursGems()
	{
		Enter(30006);
		for (int x = 2; x <= 4; x++) for (int y = 1; y <= 3; y++) if (Floor.At(x, y).IsRegularType()) Gem(x, y, Cell.TYPE.T_HEALTH);
		Aim(2);
		Assert.NotNull(HeroCell.philosopherStoneEffect);
		Play.Tap("SkillBar.Colour", "mana");
		Hit(3, 2);
		for (int x = 2; x <= 4; x++) for (int y = 1; y <= 3; y++)
			if (Floor.At(x, y).IsRegularType()) Assert.Equal(Cell.TYPE.T_MANA, Floor.At(x, y).Type);
		Assert.Null(HeroCell.philosopherStoneEffect);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B119 + B96: lure, aimed at a gem, puts a decoy there; the enemy walks to it and leaves the hero alone
	public void LurePutsADecoyAndLuresEnemies()
	{
		EnterWithEnemies(new[] { 30029 }, 0, (4, 0));
		Aim(2);
		Assert.NotNull(HeroCell.lureHeroEffect);
		Hit(2, 3);
		Assert.NotNull(Floor.At(2, 3).lureTargetEffect);
		Assert.NotNull(Enemy.cell.lureEnemyEffect);
		Assert.Equal((2, 2), (Enemy.cell.X, Enemy.cell.Y));
		Assert.Null(HeroCell.lureHeroEffect);
		var skill = InUse<PlayerSkill_LureEnemy>();
		while (skill.turns > 0) Turn();
		Assert.Equal(Hero.MaxHealth, Hero.StatsHealth);
		Assert.Null(Enemy.cell.lureEnemyEffect);
		Assert.True(Floor.At(2, 3).lureTargetEffect == null); // destroyed
		Assert.Empty(Engine.Exceptions);
	}
}
