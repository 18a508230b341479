using System.Linq;
using UnityEngine;
using Xunit;
using static Skills;

// Cell effects placed by the floor's data (B91: LevelInfo's effect column -> CellEffectManager.AddEffect -> the
// cell's effect field), met by the hero walking a chain over them.
public class EffectTests
{
	/// The room with effect `effect` on the mana gem at 2,1 (a second mana gem at 3,1); the hero walks both.
	static Cell WalkOver(CellEffectType effect)
	{
		Enter("0,0,0,0,0\n0,10,0:-1:0:0:False:0:" + (int)effect + ",0,0\n0,0,0,0,0\n0,0,0,0,90\n", new int[0]);
		Gem(2, 1, Cell.TYPE.T_MANA); Gem(3, 1, Cell.TYPE.T_MANA);
		var cell = Floor.At(2, 1);
		if (!Has(cell, effect) && effect != CellEffectType.Freeze) // a random diamond took the cell: put it as the loader does
			MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(effect, cell);
		Gem(2, 1, Cell.TYPE.T_MANA);
		Assert.True(Has(cell, effect));
		Hero.StatsMana = 0;
		Chain((2, 1), (3, 1));
		Assert.Empty(Engine.Exceptions);
		return cell;
	}

	static float OneGem => Hero.MaxMana * Declarations.CELL_VALUE;

	[Fact] // B91 + B92: a frozen gem stays frozen when walked over and gives nothing; the hero passes it
	public void FrozenGemGivesNothingAndStaysFrozen()
	{
		var cell = WalkOver(CellEffectType.Freeze);
		Assert.NotNull(cell.freezeEffect);
		Assert.Equal((3, 1), (HeroCell.X, HeroCell.Y));
		Assert.Equal(OneGem, Hero.StatsMana);
	}

	[Fact] // B93 + B102 (trap): a burning cell or a trap hurts the hero walking on it and is gone after
	public void FireAndTrapsHurtTheHeroOnce()
	{
		foreach (var effect in new[] { CellEffectType.FireBurn, CellEffectType.Trap })
		{
			var cell = WalkOver(effect);
			Assert.True(Hero.StatsHealth < Hero.MaxHealth, effect + " hurts");
			Assert.False(Has(cell, effect));
			Assert.Equal(2 * OneGem, Hero.StatsMana);
		}
	}

	[Fact] // B101 (block) + B102 (web): a blocked or webbed gem ends the chain there and is freed by it
	public void BlockAndWebStopTheChain()
	{
		foreach (var effect in new[] { CellEffectType.Block, CellEffectType.Web })
		{
			var cell = WalkOver(effect);
			Assert.Equal((2, 1), (HeroCell.X, HeroCell.Y));
			Assert.False(Has(cell, effect));
			Assert.Equal(OneGem, Hero.StatsMana);
		}
	}

	[Fact] // B102 (stone): a chain reaching a stone strikes it like an enemy: the hero stays, the stone breaks
	public void ChainBreaksAStone()
	{
		var cell = WalkOver(CellEffectType.Stone);
		Assert.Equal((1, 1), (HeroCell.X, HeroCell.Y));
		Assert.Null(cell.stoneEffect);
		Assert.Equal(0, Hero.StatsMana);
	}
}
