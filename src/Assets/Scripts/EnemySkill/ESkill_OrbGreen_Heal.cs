/*
 * Lets an orb heal every living orb at or below half health, itself included. Each is healed by
 * healPercentage of its maximum, and the amount actually gained is passed on to one boss.
 * GetEnemiesToConsider supplies the targets for both the check and the heal. The heal runs inside
 * camera and timer callbacks with input disabled, and result becomes 2 only after a final 1.5
 * second delay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Xml.Serialization;

[System.Serializable]
public class ESkill_OrbGreen_Heal : EnemySkillBase
{
    /// <summary>
    /// Percent of liveMax restored per orb; CopyStats does not copy it, so it keeps this value.
    /// </summary>
    float healPercentage = 15;

    public ESkill_OrbGreen_Heal() { }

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

        var enemyToConsider = GetEnemiesToConsider();
        if (enemyToConsider.Count <= 0)
            return false;

        // Starts at 1, meaning full health, and keeps the lowest live/liveMax ratio among the
        // candidates.
        float lowest = 1;
        for (int i = 0; i < enemyToConsider.Count; i++)
        {
            float t = ((float)enemyToConsider[i].live / (float)enemyToConsider[i].liveMax);
            if (t < lowest)
                lowest = t;
        }


        if (lowest <= 0.5f)
        {
            // Random.value above 0.7 gives roughly a 30% chance to use the skill once a candidate
            // exists.
            if(UnityEngine.Random.value > 0.7f)
            return true;
        }

        return false;
    }


    public override void UseSkill()
    {
        base.UseSkill();
        var enemiesToConsider = GetEnemiesToConsider();
        // Weakest first, by health fraction.
        enemiesToConsider.Sort((lhs, rhs) => 
                               ((float)lhs.live / (float)lhs.liveMax)
                               .CompareTo((float)rhs.live / (float)rhs.liveMax));

        if (enemiesToConsider.Count <= 0)
        {
            result = 2;
            return;
        }

        MonoBehaviourSingleton<InputController>.Instance.enabled = false;

        MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(enemyBeh.transform.position, 2, () =>
            {
            MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Orb_Heal_Cast,
                                                                          enemyBeh.transform.position);
            MonoBehaviourSingleton<GameLogic>.Instance.InvokeAfterTime(0.5f, ()=>
                {
                    for (int i = 0; i < enemiesToConsider.Count; i++)
                    {
                        var enemy = enemiesToConsider[i];

                        // The caster gets no camera move or particle but is still healed.
                        if (enemy != enemyBeh)
                        {
                            MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(enemy.transform.position, 2);
                            MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Orb_Heal_Receive,
                                                                                          enemy.transform.position);
                        }

                        //apply heal to yellow too
                        var yBoss = MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.GetBoss(51);
	                    // For example, liveMax 40 gives round(40 × 0.15) = 6.
	                    int gain = Mathf.RoundToInt((enemy.liveMax * (healPercentage / 100f)));
                        int before = enemy.live;
                        enemy.AddHelath(gain);
                        MonoBehaviourSingleton<SndManager>.Instance.PlayHeal();
                        // The boss gets the measured change in live rather than gain, and only
                        // when that change is positive.
                        int xgain = enemy.live - before;
						if(xgain > 0 && yBoss)
							yBoss.AddHelath(xgain);
                    }
					enemyBeh.InvokeAfterTime(1.5f, () =>
                    {
						MonoBehaviourSingleton<InputController>.Instance.enabled = true;
						result = 2;
                        MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove
(MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position, 2,
                            () =>
                            {
						MonoBehaviourSingleton<InputController>.Instance.enabled = true;
                            });
					});
                });
        });
    }

    public override float GetSkillPriority()
    {
        return 1;
    }

    public override void OnTurnEnd()
    {
        base.OnTurnEnd();
    }

    /// <summary>
    /// Builds a new list on each call, so CanUseSkill and UseSkill each filter the current state.
    /// </summary>
    List<EnemyBeh> GetEnemiesToConsider()
    {
        GameLogic gl = MonoBehaviourSingleton<GameLogic>.Instance;
        var eman = gl.EnemyMan;
        List<EnemyBeh> enemies = eman.GetEnemies();
        var enemiesToConsider = enemies.FindAll(e =>
                                                {
            if (e.EnemyType != Cell.ENEMYTYPE.E_ORB) //only other orbs
                return false;
            if (e.IsDeath()) //is death
                return false;
            if ((float)e.live / (float)e.liveMax > 0.5f) //is over half health
                return false;
                return true;
        });

        return enemiesToConsider;
    }
}
