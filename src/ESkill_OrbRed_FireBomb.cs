/*
 * Red orb skill that throws a fire bomb at the player's cell. Initialize builds two SpawnLogic
 * options, ids 1 and 2, weighted by pickChance1 and pickChance2. UseSkill draws one and stores its
 * damage and range in pickedDamage and pickedRange. After 0.6s it creates a boss bomb attack
 * toward the player, with damage from GetDamage. 0.5s later the area effect plays, the attack
 * joins EnemyMan.specialAttacksList, input returns and result becomes VALID. CanUseSkill refuses
 * while that list holds anything.
 */
using System;
using UnityEngine;

[Serializable]
public class ESkill_OrbRed_FireBomb : EnemySkillBase
{
	[Header("FireBomb 1")]
	public int damage1 = 10;
	public int range1 = 1;
	public float pickChance1 = 0.8f;

	[Header("FireBomb 2")]
	public int damage2 = 20;
	public int range2 = 2;
	int pickedDamage = 10;
	int pickedRange = 1;
	public float pickChance2 = 0.2f;

	SpawnLogic sp1;
	SpawnLogic sp2;

	BossBombAttack bombAttack;

	public override void Initialize(EnemyBeh enemyBeh)
	{
		base.Initialize(enemyBeh);
		// The chances are read here, so later changes to pickChance1 or pickChance2 do not reach
		// sp1 and sp2.
		sp1 = new SpawnLogic(1, true, pickChance1, "f1");
		sp2 = new SpawnLogic(2, true, pickChance2, "f2");
	}

	public override void CopyStats(EnemySkillBase preset)
	{
		base.CopyStats(preset);
		var presetLocal = preset as ESkill_OrbRed_FireBomb;
		range1 = presetLocal.range1;
		damage1 = presetLocal.damage1;
		range2 = presetLocal.range2;
		damage2 = presetLocal.damage2;
		pickChance1 = presetLocal.pickChance1;
		pickChance2 = presetLocal.pickChance2;
	}

	public override bool CanUseSkill()
	{
		if (!base.CanUseSkill())
			return false;

		if (MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats.StatsHealth <= 0)
			return false;

		if (enemyBeh.IsDeath() == true)
			return false;

		GameLogic gl = MonoBehaviourSingleton<GameLogic>.Instance;
		// Any pending special attack from any enemy blocks this skill.
		if (gl.EnemyMan.specialAttacksList.Count > 0)
			return false;

		return true;
	}

	public override void UseSkill()
	{
		base.UseSkill();

		// Result stays BLOCKED until the delayed chain ends; a draw with neither id ends as VALID
		// with no attack.
		result = SpecialActionResult.BLOCKED;

		SpawnLogic nextPick = SpawnLogic.GetRandomSpawn(new SpawnLogic[] { sp1, sp2 });
		if (nextPick.idToSpawn == 1)
		{
			pickedDamage = damage1;
			pickedRange = range1;
		}
		else if (nextPick.idToSpawn == 2)
		{
			pickedDamage = damage2;
			pickedRange = range2;
		}
		else
		{
			result = SpecialActionResult.VALID;
			return;
		}

		MonoBehaviourSingleton<InputController>.Instance.enabled = false;

		MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(enemyBeh.transform.position, 2f, delegate
		{
		});

		GameLogic gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;

		gameLogic.InvokeAfterTime(0.6f, delegate ()
		{
			MonoBehaviourSingleton<SndManager>.Instance.PlayBomb();
			bombAttack = gameLogic.AddBombBossAttack(enemyBeh.gameObject, enemyBeh.transform.position,
				MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position,
				pickedRange, GetDamage(), DamageType.Fire,
				1f, 1f);

			gameLogic.InvokeAfterTime(0.5f, delegate ()
			{
				bombAttack.PlayAreaEffectOnTarget();
				// Listing the attack here is what makes CanUseSkill refuse further bombs while it
				// stays listed.
				gameLogic.EnemyMan.specialAttacksList.Add(bombAttack);
				result = SpecialActionResult.VALID;
				MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position, 2f);

				MonoBehaviourSingleton<InputController>.Instance.enabled = true;
			});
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

	int GetDamage()
	{
		// Each level adds 10% of base damage, rounded: damage 20 at level 3 gives 20 +
		// RoundToInt(6) = 26.
		return pickedDamage + Mathf.RoundToInt((pickedDamage * enemyBeh.level) * 0.1f);
	}
}
