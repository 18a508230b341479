/*
 * Enemy skill that raises its owner's level by one per use, up to MAX_ADD_LVLS above the level
 * recorded at Initialize. It plays the sound and particle at once, applies the new level one
 * second later, and only then sets result to 2 to mark the skill finished.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ESkill_Levelup : EnemySkillBase
{
    private int baseEnemyLvl;

    public int MAX_ADD_LVLS = 3;

    public override void Initialize(EnemyBeh enemyBeh)
    {        
        base.Initialize(enemyBeh);
        baseEnemyLvl = enemyBeh.level;
    }

    public override void CopyStats(EnemySkillBase preset)
    {
        base.CopyStats(preset);
        var derived = preset as ESkill_Levelup;
        this.MAX_ADD_LVLS = derived.MAX_ADD_LVLS;
    }

    public override bool CanUseSkill()
    {
        // For example, a base level of 4 with MAX_ADD_LVLS 3 blocks the skill once the owner
        // reaches level 7.
        if(enemyBeh.level >= baseEnemyLvl+MAX_ADD_LVLS)
        {
            return false;
        }
        return base.CanUseSkill();
    }

    public override void UseSkill()
    {
        base.UseSkill();
        
        MonoBehaviourSingleton<SndManager>.Instance.PlayShield();
        MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.LevelUp, enemyBeh.transform.position, -1);

        this.enemyBeh.InvokeAfterTime(1f, () => {
            this.enemyBeh.SetNewLevel(this.enemyBeh.level + 1);
            result = 2;
        });
    }

    public override float GetSkillPriority()
    {
        // Returns 0 while this skill is the owner's pickedSkill; otherwise a random weight in [0,
        // 1].
        if (enemyBeh.pickedSkill == this)
        {
            return 0f;
        }
        return UnityEngine.Random.value;
    }

    public override void OnTurnEnd()
    {
        base.OnTurnEnd();
    }
}
