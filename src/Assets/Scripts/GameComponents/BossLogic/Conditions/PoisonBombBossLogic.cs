/*
 * Throws a poison bomb at the player's position 0.6 seconds after the skill starts, drives it each
 * frame until it finishes, then registers it in the enemy manager's special attack list. The
 * camera then returns to the player and input comes back when that move ends. turnsBlock is set to
 * 2 on each throw and lowered in OnEndTurn, keeping PickChance at zero until two turn ends have
 * passed.
 */
using UnityEngine;
using System;

[Serializable]
public class PoisonBombBoss : BossLogicBase
{
	public int damage = 10;
	public int range = 3;

	int result = 0;

	BossBombAttack bombAttack = null;

    int turnsBlock = 0;

	public override void Initialize(EnemyBeh enemyBeh, BossBeh bossBeh)
	{
		base.Initialize(enemyBeh, bossBeh);
	}

	public override void CopyStats(BossLogicBase preset)
	{
		base.CopyStats(preset);

		damage = (preset as PoisonBombBoss).damage;
		range = (preset as PoisonBombBoss).range;
	}


	public override void OnEnterLogic()
	{
		result = 1;

		bossBeh.curState = BossState.UsingSkill;

		MonoBehaviourSingleton<InputController>.Instance.enabled = false;
		MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(enemyBeh.transform.position, 2.0f, null);

		gameLogic.InvokeAfterTime(0.6f, () =>
		{
            MonoBehaviourSingleton<SndManager>.Instance.PlayCellPoison();
            // Blocks reuse for the next two OnEndTurn calls.
            turnsBlock = 2;
			bombAttack = gameLogic.AddBombBossAttack(bossBeh.gameObject, bossBeh.transform.position, playerLogic.playerCell.transform.position, range, GetDamage(), DamageType.Poison);
			result = 2;
		}
		);
	}

    public override void OnEndTurn()
    {
        if (turnsBlock > 0)
        {
            turnsBlock--;
        }
    }

	public override void OnUpdateLogic()
	{
		if (result == 2)
		{
			if (bombAttack.curState == SpecialAttackState.Working)
			{
				bombAttack.OnUpdateLogic();
			}
			else if (bombAttack.curState == SpecialAttackState.FinishedStep)
			{
				result = 3;

				gameLogic.EnemyMan.specialAttacksList.Add(bombAttack);
			}
		}
		else if (result == 3)
		{
            // State 3 runs every frame until OnExitLogic resets result to 0.
            MonoBehaviourSingleton<InputController>.Instance.enabled = false;
			MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(playerLogic.playerCell.transform.position, 1.0f, () =>
			{
                MonoBehaviourSingleton<InputController>.Instance.enabled = true;
            });

            bossBeh.curState = BossState.UsingSkillDone;

        }
	}

	public override void OnExitLogic()
	{
		result = 0;
	}



	public override float PickChance()
	{
		// if player is dead dont use
		if (playerLogic.PlayerStats.StatsHealth <= 0)
			return 0.0f;

        if (turnsBlock > 0)
            return 0f;

		// if player is close dont use
		Vector2 dist = enemyBeh.GetDistanceToPlayer();

		// Uses a fixed distance of 5 on both axes, not range.
		if (dist.x < 5 && dist.y < 5)
		{
			return 0;
		}

        // No new bomb while the player stands inside a registered bomb's range.
        if (gameLogic.EnemyMan.specialAttacksList.Count > 0)
        {
            for (int i = 0; i < gameLogic.EnemyMan.specialAttacksList.Count; i++)
            {
                BossBombAttack evilBox = gameLogic.EnemyMan.specialAttacksList[i] as BossBombAttack;
                if (evilBox != null && evilBox.IsPlayerInRange())
                    return 0f;
            }
        }


		return base.PickChance();
	}

	public override int GetDamage()
	{
		return damage;
	}
}
