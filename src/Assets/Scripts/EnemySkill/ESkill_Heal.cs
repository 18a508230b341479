/*
 * Enemy skill that heals the most wounded other living enemy within range of this enemy, by a
 * percentage of that enemy's max health. GetEnemiesToConsider filters the enemy manager's list.
 * CanUseSkill rolls a chance that rises as the lowest health fraction falls. UseSkill re-queries,
 * sorts by health fraction, heals the first enemy after 0.25 seconds and sets result at 1.5
 * seconds. With no candidate at use time, it falls back to choosing follow or attack logic.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class ESkill_Heal : EnemySkillBase {
    public int healPercentage = 50;
    public int range = 6;

    public ESkill_Heal() {

    }

    public override void Initialize(EnemyBeh enemyBeh) {
        base.Initialize(enemyBeh);
    }

    public override void CopyStats(EnemySkillBase preset) {
        base.CopyStats(preset);
        ESkill_Heal preset_cast = preset as ESkill_Heal;

        healPercentage = preset_cast.healPercentage;
        range = preset_cast.range;
    }

    public override bool CanUseSkill() {
        if (!base.CanUseSkill()) return false;

        List<EnemyBeh> toConsider = GetEnemiesToConsider();

        if (toConsider.Count <= 0) return false;

        // Despite its name, this tracks the lowest health fraction among the candidates. Those are
        // all at 0.75 or below, so the start value 1 is always replaced.
        float maxHealth = 1;
        for (int i = 0; i < toConsider.Count; i++) {
            float currentHealth = (float)toConsider[i].live/(float)toConsider[i].liveMax;

            if (currentHealth < maxHealth) {
                maxHealth = currentHealth;
            }
        }

        // Example: a lowest fraction of 0.6 gives a 60% chance, 0.45 gives 70% and 0.35 gives 80%.
        // At 0.3 or below the check always passes.
        if (maxHealth > 0.5f) {
            if (UnityEngine.Random.value > 0.6f) return false;
        } else if (maxHealth > 0.4f) {
            if (UnityEngine.Random.value > 0.7f) return false;
        } else if (maxHealth > 0.3f) {
            if (UnityEngine.Random.value > 0.8f) return false;
        }


        return true;
    }

    public override void UseSkill() {
        base.UseSkill();

        Vector2 playerPos =  MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.GetPos();
        int x = (int)playerPos.x;
        int y = (int)playerPos.y;

        List<EnemyBeh> toConsider = GetEnemiesToConsider();
        // Ascending order puts the lowest health fraction at index 0. Ties keep no defined order,
        // because List.Sort is not stable.
        toConsider.Sort((lhs, rhs) => (((float)lhs.live/(float)lhs.liveMax).CompareTo((float)rhs.live/(float)rhs.liveMax)));

        if (toConsider.Count <= 0) {
            if (enemyBeh.SpotPlayer && enemyBeh.Type == EnemyBeh.E_TYPE.CLOSE) {
                enemyBeh.CalcDistToPlayer(x, y);
                enemyBeh.Logic = EnemyBeh.E_LOGIC.FALLOW_WAIT;
                if (!MonoBehaviourSingleton<GameLogic>.Instance.
                        EnemyMan.enemyLogicCloseList.Contains(enemyBeh))
                    MonoBehaviourSingleton<GameLogic>.Instance.
                        EnemyMan.enemyLogicCloseList.Add(enemyBeh);
            } else if (enemyBeh.SpotPlayer && enemyBeh.Type == EnemyBeh.E_TYPE.RANGE) {
                enemyBeh.CalcDistToPlayer(x, y);
                Vector2 dist = enemyBeh.GetDistanceToPlayer();
                // This local hides the heal range field. Here it is the enemy's attack range, used
                // only to choose ATTACK_WAIT or FALLOW_WAIT.
                int range = enemyBeh.attackRange;
                if (range >= (int)dist.x && range >= (int)dist.y) {
                    enemyBeh.Logic = EnemyBeh.E_LOGIC.ATTACK_WAIT;
                    if (!MonoBehaviourSingleton<GameLogic>.Instance.
                            EnemyMan.enemyLogicRangeList.Contains(enemyBeh))
                        MonoBehaviourSingleton<GameLogic>.Instance.
                            EnemyMan.enemyLogicRangeList.Add(enemyBeh);
                } else {
                    enemyBeh.Logic = EnemyBeh.E_LOGIC.FALLOW_WAIT;
                    if (!MonoBehaviourSingleton<GameLogic>.Instance.
                            EnemyMan.enemyLogicCloseList.Contains(enemyBeh))
                        MonoBehaviourSingleton<GameLogic>.Instance.
                            EnemyMan.enemyLogicCloseList.Add(enemyBeh);
                }
            }

            result = 2;
        }else {
            MonoBehaviourSingleton<ParticleManager>.Instance.
                PlayParticle(ParticleManager.TYPE.Heal_Cast, enemyBeh.transform.position);

            // Chosen now and captured by the callback, so the heal lands on this enemy 0.25
            // seconds later whatever happens in between.
            EnemyBeh enemyToHeal = toConsider[0];

            enemyBeh.InvokeAfterTime(0.25f, () => {
                MonoBehaviourSingleton<ParticleManager>.Instance.
                    PlayParticle(ParticleManager.TYPE.Heal_Receive, enemyToHeal.transform.position);

                // Example: liveMax 37 with healPercentage 50 gives RoundToInt(18.5) = 18, because
                // .5 rounds to the even integer.
                enemyToHeal.AddHelath(Mathf.RoundToInt(enemyToHeal.liveMax * (healPercentage / 100.0f)));
                MonoBehaviourSingleton<SndManager>.Instance.PlayHeal();
            });

            enemyBeh.InvokeAfterTime(1.5f, () => {
                result = 2;
            });
        }
    }

    public override float GetSkillPriority() {
        return UnityEngine.Random.value;
    }

    public override void OnTurnEnd() {
        base.OnTurnEnd();
    }

    List<EnemyBeh> GetEnemiesToConsider() {
        GameLogic gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;

        Vector2 pos = enemyBeh.GetPos();

        List<EnemyBeh> enemies = gameLogic.EnemyMan.GetEnemies();

        List<EnemyBeh> toConsider = enemies.FindAll(e =>  {
            // Excludes the caster itself, dead enemies and any enemy above 75% health. Distance is
            // measured from the caster's position, with both axes within range.
            if (e == enemyBeh) return false;

            if (e.IsDeath()) return false;

            if (((float)e.live/(float)e.liveMax) > 0.75f) return false;

            Vector2 dist = e.GetDistanceTo((int)pos.x, (int)pos.y);
            if (dist.x > range || dist.y > range) return false;

            return true;
        });

        return toConsider;
    }
}
