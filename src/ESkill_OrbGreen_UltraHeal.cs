/*
 * Skill that works only once its caster is dead and heals every other living orb by healPercentage
 * of its max health. For each orb it measures the real gain by comparing live before and after
 * AddHelath, and it adds that gain to boss 51 if the boss exists. The heals happen at once, and
 * result turns VALID only after a 1.5s timer on GameLogic.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ESkill_OrbGreen_UltraHeal : EnemySkillBase
{
	/// <summary>
	/// This is a percent, not a fraction: 25 means a quarter of liveMax per orb.
	/// </summary>
	float healPercentage = 25;

	public override void Initialize(EnemyBeh enemyBeh)
	{
		base.Initialize(enemyBeh);
	}

	public override void CopyStats(EnemySkillBase preset)
	{
		base.CopyStats(preset);
	}

	public override bool CanUseSkill()
	{
		if (!base.CanUseSkill())
			return false;

		if (enemyBeh.IsDeath() == false)
			return false;

		List<EnemyBeh> enemiesToConsider = GetEnemiesToConsider();
		if (enemiesToConsider.Count <= 0)
			return false;

		return true;
	}

	public override void UseSkill()
	{
		base.UseSkill();

		List<EnemyBeh> enemiesInRange = GetEnemiesToConsider();
		if (enemiesInRange.Count <= 0)
		{
			result = SpecialActionResult.VALID;
			return;
		}

		EnemyBeh boss = MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.GetBoss(51);
		MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Orb_Heal_Cast, enemyBeh.transform.position);
		for (int i = 0; i < enemiesInRange.Count; i++)
		{
			EnemyBeh eb = enemiesInRange[i];
			if (eb != enemyBeh)
				MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Orb_Heal_Receive, eb.transform.position);

			// Example: liveMax 50 gives Mathf.RoundToInt(12.5), which rounds half to even, so 12.
			int hpHealAmount = Mathf.RoundToInt(eb.liveMax * (healPercentage / 100f));
			int hpPrev = eb.live;
			eb.AddHelath(hpHealAmount);

			MonoBehaviourSingleton<SndManager>.Instance.PlayHeal();

			// The boss gets the measured change, not hpHealAmount, so an orb near full health
			// passes on only what it really gained; a zero change passes nothing.
			int hHealDelta = eb.live - hpPrev;
			if (hHealDelta > 0 && boss)
				boss.AddHelath(hHealDelta);
		}

		MonoBehaviourSingleton<GameLogic>.Instance.InvokeAfterTime(1.5f, delegate ()
		{
			result = SpecialActionResult.VALID;
		});
	}

	public override float GetSkillPriority()
	{
		return 1.0f;
	}

	public override void OnTurnEnd()
	{
		base.OnTurnEnd();
	}

	List<EnemyBeh> GetEnemiesToConsider()
	{
		GameLogic gl = MonoBehaviourSingleton<GameLogic>.Instance;
		List<EnemyBeh> enemies = gl.EnemyMan.GetEnemies();
		List<EnemyBeh> enemiesInRange = enemies.FindAll(delegate (EnemyBeh e)
		{
			if (e == enemyBeh)
				return false;

			if (e.EnemyType != Cell.ENEMYTYPE.E_ORB)
				return false;

			if (e.IsDeath() == true)
				return false;

			return true;
		});

		return enemiesInRange;
	}
}
