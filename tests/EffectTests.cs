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
		// Rows are split by newlines and cells by commas; the third cell of the second row carries
		// the effect in its seventh colon-separated field, which puts the effect on cell 2,1.
		Enter("0,0,0,0,0\n0,10,0:-1:0:0:False:0:" + (int)effect + ",0,0\n0,0,0,0,0\n0,0,0,0,90\n", new int[0]);
		Gem(2, 1, Cell.TYPE.T_MANA); Gem(3, 1, Cell.TYPE.T_MANA);
		var cell = Floor.At(2, 1);
		if (!Has(cell, effect) && effect != CellEffectType.Freeze) // a random diamond took the cell: put it as the loader does
			MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(effect, cell);
		// Set again after the effect is placed, so the cell is a mana gem whichever branch ran.
		Gem(2, 1, Cell.TYPE.T_MANA);
		Assert.True(Has(cell, effect));
		// Mana starts at zero, so afterwards it counts only what the walked gems paid.
		Hero.StatsMana = 0;
		Chain((2, 1), (3, 1));
		Assert.Empty(Engine.Exceptions);
		return cell;
	}

	/// <summary>
	/// The mana one gem pays: with a MaxMana of 100 and a CELL_VALUE of 0.05, one gem gives 5.
	/// </summary>
	static float OneGem => Hero.MaxMana * Declarations.CELL_VALUE;

	[Fact] // B91 + B92: a frozen gem stays frozen when walked over and gives nothing; the hero passes it
	public void FrozenGemGivesNothingAndStaysFrozen()
	{
		var cell = WalkOver(CellEffectType.Freeze);
		Assert.NotNull(cell.freezeEffect);
		Assert.Equal((3, 1), (HeroCell.X, HeroCell.Y));
		// Only the gem at 3,1 paid.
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
			// Both gems paid: the effect hurts the hero but does not stop the chain.
			Assert.Equal(2 * OneGem, Hero.StatsMana);
		}
	}

	[Fact] // B101 (block) + B102 (web): a blocked or webbed gem ends the chain there and is freed by it
	public void BlockAndWebStopTheChain()
	{
		foreach (var effect in new[] { CellEffectType.Block, CellEffectType.Web })
		{
			var cell = WalkOver(effect);
			// The chain ends on the affected cell, so only that gem paid.
			Assert.Equal((2, 1), (HeroCell.X, HeroCell.Y));
			Assert.False(Has(cell, effect));
			Assert.Equal(OneGem, Hero.StatsMana);
		}
	}

	[Fact] // B102 (stone): a chain reaching a stone strikes it like an enemy: the hero stays, the stone breaks
	public void ChainBreaksAStone()
	{
		var cell = WalkOver(CellEffectType.Stone);
		// The hero stays on its starting cell 1,1 and collects nothing.
		Assert.Equal((1, 1), (HeroCell.X, HeroCell.Y));
		Assert.Null(cell.stoneEffect);
		Assert.Equal(0, Hero.StatsMana);
	}

	[Fact] // B98 (red on Dungeon2's floor: BoardFloorObjectsTests): the other colour modifiers' bonus damage types (yellow
	// lightning, blue ice, green poison) over the aimed enemy; the gem takes the modifier away
	public void ModifierGemShowsItsBonusDamageOverTheAimedEnemy()
	{
		foreach (var (effect, type) in new[] { (CellEffectType.Defense_Modifier_Yellow, DamageType.Lighting),
			(CellEffectType.Movement_Modifier_Blue, DamageType.Ice), (CellEffectType.Heal_Modifier_Green, DamageType.Poison) })
		{
			// The chain ends on 4,1, where the aimed enemy stands.
			Enter("0,0,0,0,0\n0,10,0:-1:0:0:False:0:" + (int)effect + ",0,20:1\n0,0,0,0,0\n0,0,0,0,90\n", new int[0], (4, 1, 0));
			var cell = Floor.At(2, 1);
			if (!Has(cell, effect)) MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(effect, cell); // a random diamond took it
			Gem(2, 1, Cell.TYPE.T_MONEY); Gem(3, 1, Cell.TYPE.T_MONEY);
			Chain((2, 1), (3, 1), (4, 1));
			var labels = Floor.Logic.bonusDmgElem.labels; // shown while aiming; the strike hides the element, its lines stay
			Assert.Single(labels, l => l.gameObject.activeSelf); // the unequipped connect damage counts every third cell: the hero's
			Assert.Equal(PowerIndicator.GetDamageColor(type), labels[0].color);
			// A leading plus sign and a non-zero first digit are required, so "+0" fails.
			Assert.Matches(@"^\+[1-9]", labels[0].text);
			Assert.False(Has(cell, effect));
			Assert.Empty(Engine.Exceptions);
		}
	}
}

// Effects that enemies' skills put on the board (their sources: B54/B55 armour skills, B56 fifth element, B59 mines),
// met in enemy rounds on a floor of the game's data.
public class EnemyEffectTests
{
	/// <summary>
	/// Armour and fire defence are summed, so one helper measures the raise of either armour skill.
	/// </summary>
	static int Def(EnemyBeh e) => e.enemyData.Info.Armor + e.enemyData.Info.DefFire;

	[Theory] // B99: the armour markers come with the armour skill's raise and go with it when its turns end
	[InlineData(42, typeof(ESkill_ArmorUp), CellEffectType.ArmorUp)]
	[InlineData(46, typeof(ESkill_ElementalArmor), CellEffectType.ArmorElemental)]
	public void ArmourMarkerLastsAsLongAsTheRaise(int preset, System.Type skill, CellEffectType marker)
	{
		Fight.Enter();
		var e = Fight.Spawn(preset, 2, 1, skill);
		int def = Def(e);
		Assert.True(Fight.Until(() => Fight.Effects(marker) > 0));
		Assert.True(Def(e) > def);
		// The raise gets up to 15 rounds to run out, more than the default of 12.
		Assert.True(Fight.Until(() => Fight.Effects(marker) == 0, 15));
		Assert.Equal(def, Def(e));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B102 (mine): the mines an enemy throws blow up by themselves after their rounds and leave the board
	public void ThrownMinesBlowUpAfterTheirRounds()
	{
		Fight.Enter();
		Fight.Spawn(27, 2, 1, typeof(ESkill_Mines));
		Assert.True(Fight.Until(() => Fight.Effects(CellEffectType.Mine) > 0));
		// Once they appear, the mines must be gone within 4 rounds.
		Assert.True(Fight.Until(() => Fight.Effects(CellEffectType.Mine) == 0, 4));
		Assert.Empty(Fight.Logic.mines);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // B102 (shield): a full shield (as ESkill_OrbBlue_UltraShield sets it) takes the hero's hit down to the 1-point minimum and is spent by it
	public void ShieldTakesOneHit()
	{
		Fight.Enter();
		var e = Fight.Spawn(20, 1, 0);
		MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Shield, e.cell);
		e.cell.shieldEffect.SetParams(4);
		int live = e.live;
		Commands.Drag(new() { (Fight.HeroCell.X, Fight.HeroCell.Y), (e.cell.X, e.cell.Y) });
		Floor.Settle();
		// Exactly one point is lost, whatever the hero's hit would have done.
		Assert.Equal(live - 1, e.live);
		Assert.Null(e.cell.shieldEffect);
		Assert.Empty(Engine.Exceptions);
	}
}

// B102 (negative): a negative gem (ESkill_FifthElement's mark) in a chain takes the chain's special away
public class NegativeEffectTests
{
	[Fact]
	public void NegativeGemInAChainMakesNoSpecial()
	{
		Skills.Enter();
		var chain = new[] { (2, 1), (3, 1), (4, 1), (4, 2), (3, 2) };
		foreach (var (x, y) in chain) Skills.Gem(x, y, Cell.TYPE.T_MONEY);
		// The negative effect sits on the second of the five chained gems.
		MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Negative, Floor.At(3, 1));
		Skills.Chain(chain);
		// The chain still reaches its last cell 3,2: the negative gem takes only the special away.
		Assert.Equal((3, 2), (Skills.HeroCell.X, Skills.HeroCell.Y));
		// The Unity object test skips empty or destroyed board entries.
		Assert.DoesNotContain(Floor.Logic.BoardArr.Cast<Cell>(), c => c && c.specialType != Cell.SPECIALTYPE.NONE);
		Assert.Empty(Engine.Exceptions);
	}
}
