/*
 * Lets an enemy choose and cast an ice blast that damages the player in three timed ticks.
 * CanUseSkill rejects the cast on the base rules, a dead player, distance, or ice resistance above
 * the damage, and otherwise rolls a chance weighted by how much damage would get through. UseSkill
 * plays sound and effect, queues the ice hurts on the enemy's timer, and sets result after two
 * seconds.
 */
using UnityEngine;
using System;

[Serializable]
public class ESkill_IceBlast : EnemySkillBase {
    public int damage = 10;
    public int range = 3;

    public ESkill_IceBlast() {

    }

    public override void Initialize(EnemyBeh enemyBeh) {
        base.Initialize(enemyBeh);
    }

    /// <summary>
    /// The preset must be an ESkill_IceBlast. With any other type, the as-cast gives null and
    /// reading its fields throws.
    /// </summary>
    public override void CopyStats(EnemySkillBase preset) {
        base.CopyStats(preset);
        ESkill_IceBlast preset_cast = preset as ESkill_IceBlast;

        range = preset_cast.range;
        damage = preset_cast.damage;
    }

    public override bool CanUseSkill() {
        if (!base.CanUseSkill()) return false;

        if (MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats.StatsHealth <= 0) return false;

        Vector2 dist = enemyBeh.GetDistanceToPlayer();
        if (dist.x > range || dist.y > range) return false;

        int playerIceResistance = MonoBehaviourSingleton<PlayerLogic>.Instance.GetResistances().
            Find(res => res.type == DamageType.Ice).value;

        int iceDamage = GetDamage();
        // Resistance greater than the damage rules the skill out. Equal resistance gives a ratio
        // of 0, which falls to the 50% branch.
        if (playerIceResistance > iceDamage) return false;
        int damageToReceive = iceDamage - playerIceResistance;

        float chanceToUseSkill = (float)damageToReceive/(float)iceDamage;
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

        MonoBehaviourSingleton<SndManager>.Instance.PlayCellIce();

        MonoBehaviourSingleton<ParticleManager>.Instance.PlayBlast(
                    DamageType.Ice, enemyBeh.transform.position, MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position);

        // Per-tick share of the level-scaled damage, rounded down: 10 damage gives 3 per tick, 9
        // in total.
        int partDmg = GetDamage()/3;

        enemyBeh.InvokeAfterTime(0.5f, () => {
            // Ice damage goes in the fourth Hurt slot, and every other slot is 0.
            MonoBehaviourSingleton<PlayerLogic>.Instance.
                Hurt(0, 0, 0, Mathf.Max(1, partDmg), 0);
        });

        enemyBeh.InvokeAfterTime(1, () => {
            MonoBehaviourSingleton<PlayerLogic>.Instance.
                Hurt(0, 0, 0, Mathf.Max(1, partDmg), 0);
        });

        enemyBeh.InvokeAfterTime(1.5f,() => {
            MonoBehaviourSingleton<PlayerLogic>.Instance.
                Hurt(0, 0, 0, Mathf.Max(1, partDmg), 0);
        });

        // Result is set at 2 s, after the last tick scheduled at 1.5 s.
        enemyBeh.InvokeAfterTime(2, () => {
            result = 2;
        });
    }

    public override float GetSkillPriority() {
        return UnityEngine.Random.value;
    }

    public override void OnTurnEnd() {
        base.OnTurnEnd();
    }

    /// <summary>
    /// Base damage plus 10% of it per level, rounded: 10 at level 5 gives 15.
    /// </summary>
    int GetDamage() {
        return (damage + Mathf.RoundToInt(damage * enemyBeh.level * 0.1f));
    }

}
