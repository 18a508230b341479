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
		float hp = Fight.Hero.StatsHealth;
		Assert.True(Fight.Until(() => s.isActivated || Fight.Hero.StatsHealth < hp - 5));
		Assert.True(Fight.Hero.StatsHealth < hp);
		Assert.Empty(Engine.Exceptions);
	}
}
