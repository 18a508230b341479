/*
 * Evaluates and performs an enemy poison blast against the player, dealing its damage as three
 * timed hits. CanUseSkill passes only if the base checks hold, the player is alive and in range,
 * and poison resistance does not exceed the damage, and then on a weighted random roll. UseSkill
 * plays the effect, queues the poison hurts and the result change on the enemy, and plays the
 * poison sound.
 */
using UnityEngine;
using System;

[Serializable]
public class ESkill_PoisonBlast : EnemySkillBase {
    public int damage = 10;
    public int range = 3;

    public ESkill_PoisonBlast() {

    }

    public override void Initialize(EnemyBeh enemyBeh) {
        base.Initialize(enemyBeh);
    }

    public override void CopyStats(EnemySkillBase preset) {
        base.CopyStats(preset);
        ESkill_PoisonBlast preset_cast = preset as ESkill_PoisonBlast;

        range = preset_cast.range;
        damage = preset_cast.damage;
    }

    public override bool CanUseSkill() {
        if (!base.CanUseSkill()) return false;

        if (MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats.StatsHealth <= 0) return false;

        Vector2 dist = enemyBeh.GetDistanceToPlayer();
        // Each axis is checked separately, so the allowed area is a square of side 2 × range
        // around the enemy, not a circle.
        if (dist.x > range || dist.y > range) return false;

        int playerPoisonResistance = MonoBehaviourSingleton<PlayerLogic>.Instance.GetResistances().
            Find(res => res.type == DamageType.Poison).value;

        int poisonDamage = GetDamage();
        if (playerPoisonResistance > poisonDamage) return false;
        int damageToReceive = poisonDamage - playerPoisonResistance;

        float chanceToUseSkill = (float)damageToReceive/(float)poisonDamage;
        // Worked case: 11 damage against 8 resistance gives 3/11 ≈ 0.27, the lowest band, so the
        // skill is used only when Random.value ≤ 0.5.
        if (chanceToUseSkill > 0.60f) {
            if (UnityEngine.Random.value > 0.90f) return false;
        } else if (chanceToUseSkill > 0.3f) {
            if (UnityEngine.Random.value > 0.75f) return false;
        } else {
            if (UnityEngine.Random.value > 0.5f) return false;
        }

        return true;
    }

    public override void UseSkill() {
        base.UseSkill();

        MonoBehaviourSingleton<ParticleManager>.Instance.PlayBlast(
                    DamageType.Poison, enemyBeh.transform.position, MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position);

        // 11 damage divided by 3 gives 3 per tick in integers, so 9 lands in total and 2 is
        // dropped by the division.
        int partDmg = GetDamage()/3;

        enemyBeh.InvokeAfterTime(0.5f, () => {
            // Poison damage goes in the third Hurt slot. Max keeps each tick at 1 or more even
            // when the damage is below 3.
            MonoBehaviourSingleton<PlayerLogic>.Instance.
                Hurt(0, 0, Mathf.Max(1, partDmg), 0, 0);
        });

        enemyBeh.InvokeAfterTime(1, () => {
            MonoBehaviourSingleton<PlayerLogic>.Instance.
                Hurt(0, 0, Mathf.Max(1, partDmg), 0, 0);
        });

        enemyBeh.InvokeAfterTime(1.5f,() => {
            MonoBehaviourSingleton<PlayerLogic>.Instance.
                Hurt(0, 0, Mathf.Max(1, partDmg), 0, 0);
        });

        // Fires half a second after the last damage tick.
        enemyBeh.InvokeAfterTime(2, () => {
            result = 2;
        });

        MonoBehaviourSingleton<SndManager>.Instance.PlayCellPoison();
    }



    public override float GetSkillPriority() {
        return UnityEngine.Random.value;
    }

    public override void OnTurnEnd() {
        base.OnTurnEnd();
    }

    /// <summary>
    /// Level scaling of 10% per level, rounded: damage 10 at level 1 gives 11.
    /// </summary>
    int GetDamage() {
        return (damage + Mathf.RoundToInt(damage * enemyBeh.level * 0.1f));
    }

}
