/*
 * Enemy skill that multiplies this enemy's damage for a set number of turns and then restores the
 * damage computed from its preset. UseSkill sets isActivated and a turn counter. OnTurnEnd counts
 * the turn down and, at zero, clears the flag, rebuilds the base damage and removes the cell's
 * berserk effect. CanUseSkill refuses while the flag is set or the counter is positive, so the
 * boost cannot stack.
 */
using UnityEngine;
using System;

[Serializable]
public class ESkill_Berserk : EnemySkillBase {
    public int TURNS_DURATION = 5;
    public float dmgMultiplier = 2f;

    int turnsDuration;

    EnemyInfo baseEnemyInfo;

    public ESkill_Berserk() {

    }

    public override void Initialize(EnemyBeh enemyBeh) {
        base.Initialize(enemyBeh);
        isActivated = false;
    }

    public override void CopyStats(EnemySkillBase preset) {
        base.CopyStats(preset);

        ESkill_Berserk preset_cast = preset as ESkill_Berserk;

        TURNS_DURATION = preset_cast.TURNS_DURATION;
        turnsDuration = preset_cast.turnsDuration;
        dmgMultiplier = preset_cast.dmgMultiplier;
    }

    public override bool CanUseSkill() {
        if (isActivated) return false;

        if (turnsDuration > 0) return false;

        return base.CanUseSkill();
    }

    public override void UseSkill() {
        base.UseSkill();
        isActivated = true;
        // Example: with TURNS_DURATION 5 the counter starts at 6, so the boost ends on the sixth
        // OnTurnEnd after use.
        turnsDuration = TURNS_DURATION + 1; //To compensate for the call in OnTurnEnd

        // Only the first damage component is scaled; the other four multipliers are 1, which
        // leaves those components as they are.
        enemyBeh.MultiplayDamage(dmgMultiplier, 1, 1, 1, 1);

        MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Berserk, enemyBeh.transform.position);

        MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Berserk, enemyBeh.GetComponent<
            Cell>());

        // Set at once, whereas the blast skills set the same value only from a delayed callback.
        result = 2;
        MonoBehaviourSingleton<SndManager>.Instance.PlayBerseker();
    }

    public override float GetSkillPriority() {
        return UnityEngine.Random.value;
    }

    public override void OnTurnEnd() {
        if (turnsDuration > 0) {
            turnsDuration--;
            if (turnsDuration <= 0) {
                isActivated = false;

                // Damage is rebuilt from the preset, the level and the scale factor rather than
                // divided back by dmgMultiplier. Any other damage change made during the boost is
                // therefore overwritten as well.
                baseEnemyInfo = new EnemyInfo(enemyBeh.enemyPreset, enemyBeh.level,
                    MonoBehaviourSingleton<GameLogic>.Instance.
                    enemyPresetManager.scaleFactor);
                enemyBeh.SetDamage(baseEnemyInfo.Damage, baseEnemyInfo.DmgFire, baseEnemyInfo.DmgPoison,
                        baseEnemyInfo.DmgIce, baseEnemyInfo.DmgLighting);

                if (enemyBeh.GetComponent
                        <Cell>().berserkEffect)
                    enemyBeh.GetComponent<Cell>().berserkEffect.RemoveEffect();
            }
        }
        base.OnTurnEnd();
    }
}
