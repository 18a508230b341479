/*
 * Has an enemy decide on and deliver a lightning blast, with the damage split into three delayed
 * hits. CanUseSkill applies the base checks, player health, range and lightning resistance, then
 * rolls randomly with odds that depend on the share of damage that would get through. UseSkill
 * shows the blast effect, schedules the hurts and the change to result, and plays the electric
 * sound.
 */
using UnityEngine;
using System;

[Serializable]
public class ESkill_LightingBlast : EnemySkillBase {
    public int damage = 10;
    public int range = 3;

    public ESkill_LightingBlast() {

    }

    public override void Initialize(EnemyBeh enemyBeh) {
        base.Initialize(enemyBeh);
    }

    public override void CopyStats(EnemySkillBase preset) {
        base.CopyStats(preset);
        ESkill_LightingBlast preset_cast = preset as ESkill_LightingBlast;

        range = preset_cast.range;
        damage = preset_cast.damage;
    }

    public override bool CanUseSkill() {
        if (!base.CanUseSkill()) return false;

        if (MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats.StatsHealth <= 0) return false;

        Vector2 dist = enemyBeh.GetDistanceToPlayer();
        if (dist.x > range || dist.y > range) return false;

        int playerLightingResistance = MonoBehaviourSingleton<PlayerLogic>.Instance.GetResistances().
            Find(res => res.type == DamageType.Lighting).value;

        int lightingDamage = GetDamage();
        // Resistance above the level-scaled damage means the skill is never chosen.
        if (playerLightingResistance > lightingDamage) return false;
        int damageToReceive = lightingDamage - playerLightingResistance;

        float chanceToUseSkill = (float)damageToReceive/(float)lightingDamage;
        // Three bands by the ratio that gets through. Above 0.6 the skill is used when
        // Random.value ≤ 0.9, above 0.3 when it is ≤ 0.75, and otherwise when it is ≤ 0.5. For
        // example, 12 damage against 6 resistance gives 0.5, which is the middle band.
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
                    DamageType.Lighting, enemyBeh.transform.position, MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position);

        int partDmg = GetDamage()/3;

        enemyBeh.InvokeAfterTime(0.5f, () => {
            // Lightning damage is passed in the fifth Hurt slot.
            MonoBehaviourSingleton<PlayerLogic>.Instance.
                Hurt(0, 0, 0, 0, Mathf.Max(1, partDmg));
        });

        enemyBeh.InvokeAfterTime(1, () => {
            MonoBehaviourSingleton<PlayerLogic>.Instance.
                Hurt(0, 0, 0, 0, Mathf.Max(1, partDmg));
        });

        enemyBeh.InvokeAfterTime(1.5f,() => {
            MonoBehaviourSingleton<PlayerLogic>.Instance.
                Hurt(0, 0, 0, 0, Mathf.Max(1, partDmg));
        });

        enemyBeh.InvokeAfterTime(2, () => {
            result = 2;
        });

        // The sound plays at once, because the calls above only queue their work on timers.
        MonoBehaviourSingleton<SndManager>.Instance.PlayCellElectric();
    }

    /// <summary>
    /// A fresh random value in 0 to 1 on each call, independent of the player's state.
    /// </summary>
    public override float GetSkillPriority() {
        return UnityEngine.Random.value;
    }

    public override void OnTurnEnd() {
        base.OnTurnEnd();
    }

    int GetDamage() {
        return (damage + Mathf.RoundToInt(damage * enemyBeh.level * 0.1f));
    }

}
