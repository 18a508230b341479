/*
 * Skill that works only once its caster is dead and sets a level-4 shield on the cell of every
 * other living orb whose shield is missing or below max level. GetEnemiesToConsider is read in
 * CanUseSkill and again in UseSkill. All shields are applied in one pass with no camera moves or
 * delays, so result becomes VALID at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ESkill_OrbBlue_UltraShield : EnemySkillBase
{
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

		// This check is the reverse of most skills: use is refused while the caster is still
		// alive.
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
		}
		else
		{
			MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Orb_Shield_Cast, enemyBeh.transform.position);

			for (int i = 0; i < enemiesInRange.Count; i++)
			{
				EnemyBeh eb = enemiesInRange[i];
				// The shield sound plays once for each buffed orb.
				MonoBehaviourSingleton<SndManager>.Instance.PlayShield();

				if (eb.cell.shieldEffect == null)
				{
					MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Shield, eb.cell);
					eb.cell.shieldEffect.SetParams(4);
				}
				else
				{
					// An existing shield is set straight to 4 rather than raised by one level.
					eb.cell.shieldEffect.SetParams(4);
				}
			}

			result = SpecialActionResult.VALID;
		}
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
			// The caster is excluded here, so a dead caster never shields itself.
			if (e == enemyBeh)
				return false;

			if (e.EnemyType != Cell.ENEMYTYPE.E_ORB)
				return false;

			if (e.IsDeath() == true)
				return false;

			if (e.cell.shieldEffect && e.cell.shieldEffect.IsMaxLevel())
				return false;

			return true;
		});

		return enemiesInRange;
	}
}
