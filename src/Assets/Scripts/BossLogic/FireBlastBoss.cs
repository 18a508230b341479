/*
 * Fire attack that hurts the player in three timed ticks and then reports the skill as done, with
 * a cooldown counted in turns. PickChance allows selection only when Active, off cooldown and
 * within range. OnEnterLogic plays the blast, schedules the damage ticks and a completion flag,
 * and starts the cooldown. OnUpdateLogic polls that flag each frame, and OnEndTurn counts the
 * cooldown down.
 */
using UnityEngine;
using System;

[Serializable]
public class FireBlastBoss : BossLogicBase
{
    public int damage = 10;
    public int range = 3;
    /// <summary>
    /// Stays 0 while the blast plays; the callback scheduled at 2s sets it to 2, which
    /// OnUpdateLogic turns into UsingSkillDone.
    /// </summary>
    int result = 0;
    public int TURNS_DELAY = 1;
    public bool Active = false;
    /// <summary>
    /// Turns left before PickChance may return a nonzero chance again.
    /// </summary>
    int turnsLeft = 0;

    public override void Initialize(EnemyBeh enemyBeh, BossBeh bossBeh)
    { 
        base.Initialize(enemyBeh, bossBeh);
    }

    public override void CopyStats(BossLogicBase preset)
    {
        base.CopyStats(preset);
        this.damage = (preset as FireBlastBoss).damage;
        this.range = (preset as FireBlastBoss).range;
        this.TURNS_DELAY = (preset as FireBlastBoss).TURNS_DELAY;
    }

    public override void OnEndTurn()
    { 
        if (turnsLeft > 0)
            turnsLeft--; 
    }

    public override void OnEnterLogic()
    { 
        MonoBehaviourSingleton<SndManager>.Instance.PlayCellFire();
        MonoBehaviourSingleton<ParticleManager>.Instance.PlayBlast(DamageType.Fire, enemyBeh.transform.position, MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position);
        result = 0;
        // Integer division splits damage over three ticks: 10 gives 3 per tick (9 total); 2 gives
        // 0, which Mathf.Max raises to 1 per tick.
        int partDmg = GetDamage() / 3;
        gameLogic.InvokeAfterTime(0.5f, () =>
        {
            MonoBehaviourSingleton<PlayerLogic>.Instance.Hurt(0, 0, (Mathf.Max(1, partDmg)));
        });
        gameLogic.InvokeAfterTime(1f, () =>
        {
            MonoBehaviourSingleton<PlayerLogic>.Instance.Hurt(0, 0, (Mathf.Max(1, partDmg)));
        });
        gameLogic.InvokeAfterTime(1.5f, () =>
        {
            MonoBehaviourSingleton<PlayerLogic>.Instance.Hurt(0, 0, (Mathf.Max(1, partDmg)));
        });
        gameLogic.InvokeAfterTime(2f, () =>
        {
            result = 2;
        });
        // With TURNS_DELAY 1 this is 2, so two OnEndTurn calls are needed before turnsLeft is 0
        // again.
        turnsLeft = TURNS_DELAY + 1;
        bossBeh.curState = BossState.UsingSkill;
    }

    public override void OnUpdateLogic()
    {
        if (result == 2)
        {
            bossBeh.curState = BossState.UsingSkillDone;
        }
    }

    public override void OnExitLogic()
    { 
    }

    public override float PickChance()
    {
        // CopyStats does not copy Active, so it keeps this instance's own value, false by default.
        if (!Active)
            return 0;
        if (turnsLeft > 0)
            return 0;
        Vector2 dist = enemyBeh.GetDistanceToPlayer();
        // Each axis is checked on its own: a gap of 4 on either axis with range 3 gives 0.
        if (dist.x > range || dist.y > range)
            return 0f;
        return 0.5f;
    }

    public override int GetDamage()
    {
        return damage;
    } 
}
