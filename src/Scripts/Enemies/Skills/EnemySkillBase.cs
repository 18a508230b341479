/*
 * Base for enemy skills: it holds the owning enemy, a cooldown and a per-turn result state.
 * UseSkill sets result to 1 and the cooldown to NEXT_USE_DELAY + 1, and subclasses set result to 2
 * when they finish. OnTurnEnd resets result to 0 and counts the cooldown down. CanUseSkill needs
 * result 0, an expired cooldown, no doom effect on the owner's cell and blockUse unset.
 */
using UnityEngine;

[System.Serializable]
public class EnemySkillBase
{
    public int id;
    public Sprite icon;

    public int NEXT_USE_DELAY;

    private int waitTurns;

    [System.NonSerialized]
    public bool isPassive;
    [System.NonSerialized]
    public bool useDuringAttack;
    [System.NonSerialized]
    public bool isActivated;
    [System.NonSerialized]
    public bool blockUse;
    [System.NonSerialized]
    public int result;
    [System.NonSerialized]
    public EnemyBeh enemyBeh;

    bool wasInit;
    
    public virtual void Initialize(EnemyBeh enemyBeh)
    {
        this.enemyBeh = enemyBeh;
        wasInit = true;
        waitTurns = 0;
    }

    /// <summary>
    /// Copies only the base fields; subclasses call this and then copy their own tuning values from
    /// the preset cast to their type.
    /// </summary>
    public virtual void CopyStats(EnemySkillBase preset)
    {
        id = preset.id;
        NEXT_USE_DELAY = preset.NEXT_USE_DELAY;
    }

    public virtual bool CanUseSkill()
    {
        if (this.IsSkillBlocked())
        {
            return false;
        }
        if (blockUse)
        {
            return false;
        }
        // For example, with NEXT_USE_DELAY 2, a use on turn 1 sets waitTurns to 3. It reaches 0
        // after three turn ends, so the skill is usable again on turn 4.
        return result == 0 && waitTurns <= 0;
    }

    public virtual bool IsSkillBlocked()
    {
        // A doom effect on the owner's current cell blocks every skill until it is gone. An owner
        // with no cell is never blocked here.
        if(enemyBeh.cell && enemyBeh.cell.doomEffect != null)
        {
            return true;
        }
        return false;
    }

    public virtual void UseSkill()
    {
        this.waitTurns = NEXT_USE_DELAY + 1; //when used force at least one skip
        result = 1;
    }

    public virtual void OnTurnEnd()
    {
        if(waitTurns > 0)
        {
            waitTurns--;
        }
        result = 0;
    }

    public virtual float GetSkillPriority()
    {
        return 1.0f;
    }

    public virtual float GetPickChance()
    {
        return 1.0f;
    }

    public virtual void OnWorking()
    {

    }
}
