/*
 * Enemy skill that shields one living orb. CanUseSkill and UseSkill both build candidates with
 * GetEnemiesToConsider, which keeps living E_ORB enemies whose cell has no shield or a shield
 * below max level; the caster itself can qualify. UseSkill picks the candidate nearest the player,
 * disables input, pans the camera to the caster and then to the target, and adds or raises a
 * shield on the target's cell. It sets result to VALID only in the last delayed callback, after
 * input is turned back on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ESkill_OrbBlue_Shield : EnemySkillBase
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
			// Sorting by squared distance keeps the same order as true distance without a square
			// root, so index 0 is the orb closest to the player.
			enemiesInRange.Sort(delegate (EnemyBeh a, EnemyBeh b)
			{
				float lhd = a.GetDistanceToPlayer().sqrMagnitude;
				return lhd.CompareTo(b.GetDistanceToPlayer().sqrMagnitude);
			});

			EnemyBeh enemyToBuff = enemiesInRange[0];

			// Input stays off for the whole camera and timer chain below; only the innermost
			// callback turns it back on.
			MonoBehaviourSingleton<InputController>.Instance.enabled = false;

			MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(enemyBeh.transform.position, 2f, delegate
			{
				MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Orb_Shield_Cast, enemyBeh.transform.position);
				MonoBehaviourSingleton<SndManager>.Instance.PlayShield();
				MonoBehaviourSingleton<GameLogic>.Instance.InvokeAfterTime(0.7f, delegate ()
				{
					MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(enemyToBuff.transform.position, 2f, delegate
					{
						// A cell with no shield gets a new Shield effect at level 1, and an
						// existing shield goes up one level. Shields already at max level were
						// filtered out when the candidates were built.
						if (enemyToBuff.cell.shieldEffect == null)
						{
							MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Shield, enemyToBuff.cell);
							enemyToBuff.cell.shieldEffect.SetParams(1);
						}
						else
						{
							enemyToBuff.cell.shieldEffect.AddLevel();
						}

						enemyBeh.InvokeAfterTime(0.5f, delegate ()
						{
							MonoBehaviourSingleton<InputController>.Instance.enabled = true;
							result = SpecialActionResult.VALID;
						});
					});
				});
			});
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
			if (e.EnemyType != Cell.ENEMYTYPE.E_ORB)
				return false;

			if (e.IsDeath() == true)
				return false;

			// An orb with no shield effect passes this check; only a shield already at max level
			// excludes an orb.
			if (e.cell.shieldEffect && e.cell.shieldEffect.IsMaxLevel())
				return false;

			return true;
		});

		return enemiesInRange;
	}
}
