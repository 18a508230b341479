/*
 * Enemy skill usable only while its owner is dead; each use restores health to liveMax, up to
 * useCount times. Once the uses run out, blockUse turns the skill off for good. Its priority is 1
 * while the owner is dead and 0 otherwise.
 */
using UnityEngine;

[System.Serializable]
public class ESkill_Ressurection : EnemySkillBase
{
    public int useCount = 1;

    public override void Initialize(EnemyBeh enemyBeh)
    {
        
        base.Initialize(enemyBeh);
    }

    public override void CopyStats(EnemySkillBase preset)
    {
        base.CopyStats(preset);
        var derived = preset as ESkill_Ressurection;
        this.useCount= derived.useCount;
    }

    public override bool CanUseSkill()
    {
        if (useCount <= 0)        
            return false;
        
        if (!enemyBeh.IsDeath())
        {
            return false;
        }
        return base.CanUseSkill();
    }

    public override void UseSkill()
    {
        base.UseSkill();

        // Decrementing before the check below lets the last use set blockUse. For example,
        // useCount 1 drops to 0 and blocks every later call.
        useCount--;
        enemyBeh.SetMaxHelath(enemyBeh.liveMax);
        MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Ressurection, enemyBeh.transform.position, -1);

        if (useCount <= 0)
        {
            blockUse = true;
        }

        MonoBehaviourSingleton<SndManager>.Instance.PlayRessurection();
        result = 2;
    }

    public override float GetSkillPriority()
    {
        if (enemyBeh.IsDeath())
        {
            return 1f;
        }
        return 0f;
    }

    public override void OnTurnEnd()
    {
        base.OnTurnEnd();
    }
}
