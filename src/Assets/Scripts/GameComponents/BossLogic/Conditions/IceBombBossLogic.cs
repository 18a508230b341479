/*
 * Throws an ice bomb 0.6 seconds after the skill starts, using a state machine in result: 1 waits
 * for the delayed throw, 2 updates the bomb until it finishes and registers it in the enemy
 * manager's special attack list, and 3 pans back to the player and reports done. The target is the
 * player unless the boss id is 11, which aims at a random fired torch. PickChance returns zero
 * when the player is close or already inside a registered bomb's range, and for id 11 scales with
 * the number of fired torches.
 */
using UnityEngine;
using System;

[Serializable]
public class IceBombBoss : BossLogicBase
{
	public int damage = 10;
	public int range = 3;
    /// <summary>
    /// For id 12, the chance is zero while the player is within this distance on both axes.
    /// </summary>
    public int rangeMornteeth = 7;

    int result = 0;

	BossBombAttack bombAttack = null;

	public override void Initialize(EnemyBeh enemyBeh, BossBeh bossBeh)
	{
		base.Initialize(enemyBeh, bossBeh);
	}

	public override void CopyStats(BossLogicBase preset)
	{
		base.CopyStats(preset);

		damage = (preset as IceBombBoss).damage;
		range = (preset as IceBombBoss).range;
        rangeMornteeth = (preset as IceBombBoss).rangeMornteeth;
    }


	public override void OnEnterLogic()
	{
		result = 1;

		bossBeh.curState = BossState.UsingSkill;

		MonoBehaviourSingleton<InputController>.Instance.enabled = false;
		MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(enemyBeh.transform.position, 2.0f, () => {});

        Vector3 firePos = playerLogic.playerCell.transform.position;
        // Id 11 aims at a random fired torch if any exist; other ids, including 12, aim at the
        // player.
        if (enemyBeh.id == 11)
        {
            var cells = gameLogic.torchManager.torches.FindAll((t) => t.IsFired());
            if (cells.Count > 0)
            {
                firePos = cells[UnityEngine.Random.Range(0,cells.Count)].torch.transform.position;
            }
        }
        else if (enemyBeh.id == 12)
        {

        }
	
        

        gameLogic.InvokeAfterTime(0.6f, () =>
		{
            MonoBehaviourSingleton<SndManager>.Instance.PlayCellIce();
			// bombAttack is null until this callback runs; OnUpdateLogic only reads it in state 2.
			bombAttack = gameLogic.AddBombBossAttack(bossBeh.gameObject, bossBeh.transform.position, firePos, range, GetDamage(), DamageType.Ice);
			result = 2;
		}
		);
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
            MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(playerLogic.playerCell.transform.position, 1.0f, () => { });

            bossBeh.curState = BossState.UsingSkillDone;

            result = 99;
        }
	}

	public override void OnExitLogic()
	{
		result = 0;

        MonoBehaviourSingleton<InputController>.Instance.enabled = true;
    }



	public override float PickChance()
	{
		// if player is dead dont use
		if (playerLogic.PlayerStats.StatsHealth <= 0)
			return 0.0f;


		Vector2 dist = enemyBeh.GetDistanceToPlayer();

        if (enemyBeh.id == 11)
        {
            var cells = gameLogic.torchManager.torches.FindAll((t) => t.IsFired());

            if (bossBeh.previousSkillLogic == this)
                return 0;


            if (cells.Count <= 0)
                return 0;

            if (bossBeh.previousSkillLogic != null)
                return UnityEngine.Random.Range(0, 0.1f);

            // E.g. 6 fired torches give 0.1 to 2.0, and 1 gives 0.1 to about 0.33.
            return UnityEngine.Random.Range(0.1f, Mathf.Max(0, cells.Count / 3f));
        }
        else if (enemyBeh.id == 12)
        {
            if (dist.x < rangeMornteeth && dist.y < rangeMornteeth)
            {
                return 0;
            }
        }

        if (dist.x < range && dist.y < range)
		{
			return 0;
		}

        // Returns zero if any registered bomb already has the player in range.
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
