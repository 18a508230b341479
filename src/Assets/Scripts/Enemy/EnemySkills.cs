/*
 * Implements enemy skills on top of EnemySkillBase, and each one follows the same cycle. CopyStats
 * pulls tunable values from a preset of the same type, CanUseSkill adds skill-specific conditions
 * to the base check, GetSkillPriority returns a ranking value, UseSkill applies the effect and
 * eventually sets result to SwitcherState.FINISHED, and OnTurnEnd counts down timed effects before
 * calling the base. Skills reach the game through singletons: GameLogic for board queries, the
 * enemy manager's close and range logic lists and the shared slime; PlayerLogic for the player's
 * cell and money; and the particle, cell-effect and sound managers for presentation. Some skills
 * finish inside UseSkill, others only from a timer or projectile callback, and the trap skill
 * finishes when OnWorking sees every trap has landed. Area skills that find no target cells hand
 * the enemy back to its ordinary close or ranged logic instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Throws up to fireCount projectiles from the enemy at random free cells within range, and each
/// landing callback puts a negative effect on its cell. The skill is finished when the last thrown
/// projectile lands.
/// </summary>
[System.Serializable]
public class ESkill_FifthElement : EnemySkillBase
{
    /// <summary>
    /// Radius around the enemy's own cell that is passed to GetCellsInRange when collecting target
    /// cells.
    /// </summary>
    public int range = 5;
    /// <summary>
    /// Most projectiles per use, and also the reference count for the odds in CanUseSkill.
    /// </summary>
    public int fireCount = 5;


    public ESkill_FifthElement() : base()
    {

    }

    public override void Initialize(EnemyBeh enemyBeh)
    {
        base.Initialize(enemyBeh);
    }

    public override void CopyStats(EnemySkillBase preset)
    {
        base.CopyStats(preset);
        // The as cast yields null for a preset of another type, so the field copies below require
        // a preset of this same class.
        ESkill_FifthElement preSkill = preset as ESkill_FifthElement;
        this.fireCount = preSkill.fireCount;
        this.range = preSkill.range;
    }

    /// <summary>
    /// Gets its result from the base check, then from the number of valid cells. With fireCount 5,
    /// five or more cells pass half the time, four cells 30% of the time, and one to three cells
    /// 10% of the time; no cells never pass.
    /// </summary>
    public override bool CanUseSkill()
    {
        if (base.CanUseSkill() == false)
            return false;


        // Candidates are recomputed here and again in UseSkill, so the two calls can see different
        // boards.
        List<Cell> t_cells = GetCellsToConsider();
        if (t_cells.Count <= 0)
            return false;

        if (t_cells.Count >= this.fireCount)
        {
            //50%
            if (UnityEngine.Random.value > 0.5f)
                return false;
        }
        //up to one off
        else if (t_cells.Count >= this.fireCount - 1)
        {
            //30%
            if (UnityEngine.Random.value > 0.3f)
                return false;
        }
        //up to two off
        else if (t_cells.Count >= this.fireCount - 2)
        {
            //10%
            if (UnityEngine.Random.value > 0.1f)
                return false;
        }
        //else
        else if (UnityEngine.Random.value > 0.1f)
            return false;


        return true;
    }

    /// <summary>
    /// Fires at a fresh, shuffled list of candidates, or falls back to normal movement and attack
    /// logic when none remain.
    /// </summary>
    public override void UseSkill()
    {
        base.UseSkill();

        // Used only by the fallback below.
        Vector2 playerPos = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.GetPos();

        List<Cell> t_cells = GetCellsToConsider();

        //randomise
        Helpers.Shuffle(t_cells);

        //enemy never made it, fallback
        if (t_cells.Count <= 0)
        {
            // The float position is truncated to whole cell coordinates.
            int playerX = (int)playerPos.x;
            int playerY = (int)playerPos.y;


            // Only an enemy that has spotted the player is requeued. Any other enemy just finishes
            // without its logic state being changed.
            if (enemyBeh.SpotPlayer && enemyBeh.Type == EnemyBeh.E_TYPE.CLOSE)
            {
                enemyBeh.CalcDistToPlayer(playerX, playerY);
                enemyBeh.Logic = EnemyBeh.E_LOGIC.FALLOW_WAIT;

                // The Contains check keeps the enemy in the list at most once, even if it was
                // already queued.
                if (MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicCloseList.Contains(enemyBeh) == false)
                    MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicCloseList.Add(enemyBeh);
            }
            else if (enemyBeh.SpotPlayer && enemyBeh.Type == EnemyBeh.E_TYPE.RANGE)
            {
                enemyBeh.CalcDistToPlayer(playerX, playerY);
                Vector2 distToAttack = enemyBeh.GetDistanceToPlayer();
                int attackRange = enemyBeh.attackRange;

                // The range test is per axis. With attackRange 3, a distance of (2, 3) gives
                // ATTACK_WAIT, while (4, 1) sends the enemy to follow and wait.
                if (attackRange >= (int)distToAttack.x && attackRange >= (int)distToAttack.y)
                {
                    enemyBeh.Logic = EnemyBeh.E_LOGIC.ATTACK_WAIT;

                    if (MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicRangeList.Contains(enemyBeh) == false)
                        MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicRangeList.Add(enemyBeh);
                }
                else
                {
                    enemyBeh.Logic = EnemyBeh.E_LOGIC.FALLOW_WAIT;

                    if (MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicCloseList.Contains(enemyBeh) == false)
                        MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicCloseList.Add(enemyBeh);
                }
            }


            // Finishing here lets the turn continue, since no projectile callback will set the
            // result on this path.
            result = SwitcherState.FINISHED;
            return;
        }



        // Played once per use, not once per projectile.
        if (t_cells.Count > 0)
            MonoBehaviourSingleton<SndManager>.Instance.PlayCellDeactive();


        // Throws min(count, fireCount) projectiles when fireCount is at least 1. With fireCount 5
        // and 8 cells, indices 0 to 3 fire plainly and index 4 fires with the finishing callback;
        // with 3 cells, index 2 is the last cell and finishes.
        for (int i = 0; i < t_cells.Count; i++)
        {
            // cell is declared inside the loop, so each callback captures its own cell rather than
            // the last one.
            Cell cell = t_cells[i];

            // Either test marks the final throw. A fireCount of 0 or less makes index 0 the final
            // and only throw.
            if (i >= this.fireCount - 1 || i == t_cells.Count - 1)
            {
                MonoBehaviourSingleton<ParticleManager>.Instance.FireBoss1
                (
                    enemyBeh.transform.position,
                    cell.transform.position,
                    Color.white,
                    0f,

                    delegate
                    {
                        MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Negative, cell, true);
                        // Only this callback finishes the skill, so an earlier projectile still in
                        // flight applies its effect after the result is already FINISHED.
                        result = SwitcherState.FINISHED;
                    }
                );
                break;
            }
            else
            {
                MonoBehaviourSingleton<ParticleManager>.Instance.FireBoss1
                (
                    enemyBeh.transform.position,
                    cell.transform.position,
                    Color.white,
                    0f,

                    delegate
                    {
                        MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Negative, cell, true);
                    }
                );
            }
        }
    }

    public override float GetSkillPriority()
    {
        // A random value in Unity's 0 to 1 range, so this skill's ranking changes on every query.
        return UnityEngine.Random.value;
    }

    public override void OnTurnEnd()
    {
        base.OnTurnEnd();
    }

    /// <summary>
    /// Collects cells around the enemy's position and filters them with CellCheck.
    /// </summary>
    List<Cell> GetCellsToConsider()
    {
        GameLogic gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;

        Vector2 pos = enemyBeh.GetPos();
        return gameLogic.GetCellsInRange((int)pos.x, (int)pos.y, range,
            CellCheck);
    }

    bool CellCheck(Cell cell)
    {
        // Accepts a live Unity object of a regular cell type with no enemy on it and with neither
        // a negative nor a freeze effect. Unity's implicit bool check rejects null and destroyed
        // cells alike.
        if (cell && Cell.IsRegularType(cell.Type) && cell.enemyBeh == null &&
            cell.negativeEffect == null && cell.freezeEffect == null)
            return true;

        return false;
    }

}


/// <summary>
/// Once the enemy drops below 30% health, this skill rebuilds its damage from base stats and
/// applies dmgMultiplier. It then clears the enemy's canUseSkills flag and queues it toward the
/// player through the logic lists.
/// </summary>
[System.Serializable]
public class ESkill_Kamikaze : EnemySkillBase
{
    /// <summary>
    /// Factor handed to MultiplayDamage after damage is reset to base.
    /// </summary>
    public float dmgMultiplier = 2f;

    public ESkill_Kamikaze() : base()
    {

    }

    public override void Initialize(EnemyBeh enemyBeh)
    {
        base.Initialize(enemyBeh);
        // Clears the one-time flag, so a reinitialized enemy can trigger the skill again.
        this.isActivated = false;
    }

    public override void CopyStats(EnemySkillBase preset)
    {
        base.CopyStats(preset);
        ESkill_Kamikaze preSkill = preset as ESkill_Kamikaze;
        this.dmgMultiplier = preSkill.dmgMultiplier;
    }

    public override bool CanUseSkill()
    {
        // The float casts avoid integer division, which would give 0 for any live below liveMax.
        // With liveMax 100, live 29 passes and live 30 is rejected.
        if ((float)enemyBeh.live / (float)enemyBeh.liveMax >= 0.3f)
            return false;

        // isActivated is reset only in Initialize, so the skill gets one use until then.
        if (isActivated)
            return false;

        return base.CanUseSkill();
    }

    public override void UseSkill()
    {
        base.UseSkill();

        //damage update
        EnemyInfo baseEnemyInfo = new EnemyInfo(enemyBeh.enemyPreset, enemyBeh.level, MonoBehaviourSingleton<GameLogic>.Instance.enemyPresetManager.scaleFactor);
        // Damage is first reset to values rebuilt from the preset, level and scale factor. The
        // multiplier therefore starts from base stats, not from changes left by earlier effects.
        enemyBeh.SetDamage(baseEnemyInfo.Damage, baseEnemyInfo.DmgFire, baseEnemyInfo.DmgPoison, baseEnemyInfo.DmgIce, baseEnemyInfo.DmgLighting);

        enemyBeh.MultiplayDamage(dmgMultiplier);

        enemyBeh.canUseSkills = false;
        isActivated = true;

        Vector2 playerPos = MonoBehaviourSingleton<GameLogic>.Instance.GetPlayerPos();
        int playerX = (int)playerPos.x;
        int playerY = (int)playerPos.y;

        // Unlike the fallback in the area skills, no SpotPlayer check is made here, so the enemy
        // is queued even if it has not spotted the player.
        if (enemyBeh.Type == EnemyBeh.E_TYPE.CLOSE)
        {
            enemyBeh.CalcDistToPlayer(playerX, playerY);
            enemyBeh.Logic = EnemyBeh.E_LOGIC.FALLOW_WAIT;

            // Inserted at index 0, ahead of every enemy already in the list.
            MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicCloseList.Insert(0, enemyBeh);
        }
        else if (enemyBeh.Type == EnemyBeh.E_TYPE.RANGE)
        {
            enemyBeh.CalcDistToPlayer(playerX, playerY);
            Vector2 distToAttack = enemyBeh.GetDistanceToPlayer();
            int attackRange = enemyBeh.attackRange;

            Debug.Log("distToAttack " + distToAttack);

            // Same per-axis test as the area-skill fallback: both distance components must be
            // within attackRange.
            if (attackRange >= (int)distToAttack.x && attackRange >= (int)distToAttack.y)
            {
                enemyBeh.Logic = EnemyBeh.E_LOGIC.ATTACK_WAIT;
                MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicRangeList.Insert(0, enemyBeh);
            }
            else
            {
                enemyBeh.Logic = EnemyBeh.E_LOGIC.FALLOW_WAIT;
                MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicCloseList.Insert(0, enemyBeh);
            }
        }


        result = SwitcherState.FINISHED;
    }

    public override float GetSkillPriority()
    {
        // Matches the CanUseSkill threshold: 0 while health is at or above 30%, otherwise
        // float.MaxValue. That exceeds the Random.value priorities of the other skills here and
        // ties with Bite and Steal.
        if ((float)enemyBeh.live / (float)enemyBeh.liveMax >= 0.3f)
            return 0f;

        return float.MaxValue;
    }

    public override void OnTurnEnd()
    {
        base.OnTurnEnd();
    }

}

/// <summary>
/// Passive skill, used during the enemy's attack, that heals the enemy by a percentage of its
/// maximum health whenever it is below full.
/// </summary>
[System.Serializable]
public class ESkill_Bite : EnemySkillBase 
{
    /// <summary>
    /// Percent of liveMax restored per use.
    /// </summary>
    public int healPercentage = 35;
    EnemyInfo baseEnemyInfo;

    public ESkill_Bite() : base()
    {

    }

    public override void Initialize(EnemyBeh enemyBeh)
    {
        base.Initialize(enemyBeh);

        // Set after base.Initialize, so these flags override whatever the base sets and are not
        // taken from the preset.
        isPassive = true;
        useDuringAttack = true;
    }

    public override void CopyStats(EnemySkillBase preset)
    {
        base.CopyStats(preset);
        ESkill_Bite preSkill = preset as ESkill_Bite;
        this.healPercentage = preSkill.healPercentage;
    }

    public override bool CanUseSkill()
    {
        // At full health no heal happens and the skill is skipped.
        if (enemyBeh.live >= enemyBeh.liveMax)
            return false;

        return base.CanUseSkill();
    }

    public override void UseSkill()
    {
        base.UseSkill();


        // Dividing by 100f keeps the fraction. With liveMax 57 and 35%, the heal is 19.95, which
        // rounds to 20 health.
        enemyBeh.AddHelath(Mathf.RoundToInt(enemyBeh.liveMax * (healPercentage / 100f)));

        // The effect plays on the player's cell, not on the enemy.
        MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle
        (
            ParticleManager.TYPE.Bite,
            MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position
        );


        result = SwitcherState.FINISHED;
        MonoBehaviourSingleton<SndManager>.Instance.PlayVampier();
    }

    public override float GetSkillPriority()
    {
        // Ranks at float.MaxValue whenever it is usable.
        return float.MaxValue;
    }

    public override void OnTurnEnd()
    {
        base.OnTurnEnd();
    }

}


/// <summary>
/// Temporarily raises the enemy's armor by a fraction of its Info armor, then restores base armor
/// after a set number of turn ends.
/// </summary>
[Serializable]
public class ESkill_ArmorUp : EnemySkillBase
{
    /// <summary>
    /// Number of turns the boost lasts; UseSkill adds one to it for the countdown.
    /// </summary>
    public int TURNS_DURATION = 5;
    /// <summary>
    /// Fraction of the Info armor that is added, rounded up.
    /// </summary>
    public float armMultiplierAdd = 0.5f;

    int turnsDuration;
    EnemyInfo baseEnemyInfo;

    public ESkill_ArmorUp() : base()
    {

    }

    public override void Initialize(EnemyBeh enemyBeh)
    {
        base.Initialize(enemyBeh);
    }

    public override void CopyStats(EnemySkillBase preset)
    {
        base.CopyStats(preset);
        ESkill_ArmorUp preSkill = preset as ESkill_ArmorUp;
        this.TURNS_DURATION = preSkill.TURNS_DURATION;
        // The running countdown is copied too, so copying from a skill in use carries over its
        // remaining time.
        this.turnsDuration = preSkill.turnsDuration;
        this.armMultiplierAdd = preSkill.armMultiplierAdd;
    }

    public override bool CanUseSkill()
    {
        if (isActivated)
            return false;

        // Both checks block reuse while the boost runs, since UseSkill sets them together and
        // OnTurnEnd clears them together.
        if (turnsDuration > 0)
            return false;

        return base.CanUseSkill();
    }

    public override void UseSkill()
    {
        base.UseSkill();


        isActivated = true;
        // With TURNS_DURATION 5, the counter starts at 6 and reaches 0 on the sixth OnTurnEnd,
        // where the boost is removed.
        turnsDuration = TURNS_DURATION + 1;


        // Rounded up: armor 7 with multiplier 0.5 gives 3.5, so 4 armor is added.
        int armorAdd = Mathf.CeilToInt(enemyBeh.enemyData.Info.Armor * this.armMultiplierAdd);

        enemyBeh.AddArmors(armorAdd, 0, 0, 0, 0);

        // Visual marker on the enemy's own Cell component; OnTurnEnd removes it through
        // armorUpEffect.
        MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.ArmorUp, enemyBeh.GetComponent<Cell>(), true);

        MonoBehaviourSingleton<SndManager>.Instance.PlayShield();

        // The result is set one second later, so the turn waits that long.
        enemyBeh.InvokeAfterTime(1f, 
            delegate
            {
                result = SwitcherState.FINISHED;
            }
        );
    }

    public override float GetSkillPriority()
    {
        return UnityEngine.Random.value;
    }

    public override void OnTurnEnd()
    {
        // Counts down only while the boost runs; a counter already at 0 is left alone.
        if (turnsDuration > 0)
        {
            turnsDuration--;
            if (turnsDuration <= 0)
            {
                isActivated = false;

                baseEnemyInfo = new EnemyInfo(enemyBeh.enemyPreset, enemyBeh.level, MonoBehaviourSingleton<GameLogic>.Instance.enemyPresetManager.scaleFactor);
                // Armor is reset to values rebuilt from the preset, level and scale factor rather
                // than reduced by armorAdd. Any other armor change made in the meantime is dropped
                // as well.
                enemyBeh.SetArmor(baseEnemyInfo.Armor, baseEnemyInfo.DefFire, baseEnemyInfo.DefPoison, baseEnemyInfo.DefIce, baseEnemyInfo.DefLighting);

                // The effect may already be gone, so it is removed only if present.
                if (enemyBeh.GetComponent<Cell>().armorUpEffect)
                    enemyBeh.GetComponent<Cell>().armorUpEffect.RemoveEffect();
            }
        } 

        base.OnTurnEnd();
    }

}

/// <summary>
/// Adds addResistance to the four elemental defences for a set number of turn ends, then takes the
/// same amount off again.
/// </summary>
[System.Serializable]
public class ESkill_ElementalArmor : EnemySkillBase
{
    public int TURNS_DURATION = 5;
    /// <summary>
    /// Flat amount added to each elemental defence, not a percentage.
    /// </summary>
    public int addResistance = 20;

    int turnsDuration;

    public ESkill_ElementalArmor() : base()
    {

    }

    public override void Initialize(EnemyBeh enemyBeh)
    {
        base.Initialize(enemyBeh);
    }

    public override void CopyStats(EnemySkillBase preset)
    {
        base.CopyStats(preset);
        ESkill_ElementalArmor preSkill = preset as ESkill_ElementalArmor;
        this.TURNS_DURATION = preSkill.TURNS_DURATION;
        this.turnsDuration = preSkill.turnsDuration;
        this.addResistance = preSkill.addResistance;
    }

    public override bool CanUseSkill()
    {
        if (isActivated)
            return false;

        if (turnsDuration > 0)
            return false;

        return base.CanUseSkill();
    }

    public override void UseSkill()
    {
        base.UseSkill();

        isActivated = true;
        // Same countdown as ArmorUp: with TURNS_DURATION 5, removal happens on the sixth
        // OnTurnEnd.
        turnsDuration = TURNS_DURATION + 1;


        // The first argument is plain armor, left at 0; the other four receive the bonus.
        enemyBeh.AddArmors(0, 
            addResistance, 
            addResistance, 
            addResistance, 
            addResistance
        );

        MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(
            CellEffectType.ArmorElemental, 
            enemyBeh.GetComponent<Cell>(), 
            true);

        MonoBehaviourSingleton<SndManager>.Instance.PlayShield();

        enemyBeh.InvokeAfterTime(1f,
            delegate
            {
                result = SwitcherState.FINISHED;
            }
        );
    }

    public override float GetSkillPriority()
    {
        return UnityEngine.Random.value;
    }

    public override void OnTurnEnd()
    {
        if (turnsDuration > 0)
        {
            turnsDuration--;
            if (turnsDuration <= 0)
            {
                isActivated = false;

                // Removal subtracts the current addResistance instead of resetting to base, so the
                // field must still hold the amount that was added.
                enemyBeh.AddArmors(0,
                    -addResistance,
                    -addResistance,
                    -addResistance,
                    -addResistance
                );

                if (enemyBeh.GetComponent<Cell>().armorElementalEffect)
                    enemyBeh.GetComponent<Cell>().armorElementalEffect.RemoveEffect();
            }
        }

        base.OnTurnEnd();
    }

}

/// <summary>
/// Passive skill, used during the enemy's attack, that takes a percentage of the player's saved
/// money.
/// </summary>
[System.Serializable]
public class ESkill_Steal : EnemySkillBase
{
    /// <summary>
    /// Percent of the current money taken, with at least 1 taken per use.
    /// </summary>
    public int stealPercentage = 2;

    EnemyInfo baseEnemyInfo;

    public ESkill_Steal() : base()
    {

    }

    public override void Initialize(EnemyBeh enemyBeh)
    {
        base.Initialize(enemyBeh);

        isPassive = true;
        useDuringAttack = true;
    }

    public override void CopyStats(EnemySkillBase preset)
    {
        base.CopyStats(preset);
        ESkill_Steal preSkill = preset as ESkill_Steal;
        this.stealPercentage = preSkill.stealPercentage;
    }

    public override bool CanUseSkill()
    {
        // Money is read from the persisted save data, and the skill is unusable when it is zero or
        // below.
        int money = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsMoney;
        if (money <= 0)
            return false;


        return base.CanUseSkill();
    }


    public override void UseSkill()
    {
        base.UseSkill();


        int money = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsMoney;

        // Max keeps the theft at 1 or more. For example, 2% of 20 is 0.4, which rounds to 0 and
        // becomes 1, while 2% of 1000 takes 20.
        int toSteal = Mathf.Max(1, Mathf.RoundToInt(money * (stealPercentage / 100f)));
        // The amount is passed to AddMoney as a negative.
        MonoBehaviourSingleton<PlayerLogic>.Instance.AddMoney(-toSteal);

        MonoBehaviourSingleton<SndManager>.Instance.PlayMoneySnd();


        MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle
        (
            ParticleManager.TYPE.Steal_Gold, 
            MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position
        );



        result = SwitcherState.FINISHED;
    }

    public override float GetSkillPriority()
    {
        return float.MaxValue;
    }

    public override void OnTurnEnd()
    {
        base.OnTurnEnd();
    }

}


/// <summary>
/// Opens the shared slime on the player for TURNS_DURATION turns, with this enemy's own cooldown
/// one turn longer.
/// </summary>
[Serializable]
public class ESkill_Slime : EnemySkillBase
{
    public int TURNS_DURATION = 5;

    int turnsDuration;

    public ESkill_Slime() : base()
    {

    }

    public override void Initialize(EnemyBeh enemyBeh)
    {
        base.Initialize(enemyBeh);

    }

    public override void CopyStats(EnemySkillBase preset)
    {
        base.CopyStats(preset);
        ESkill_Slime preSkill = preset as ESkill_Slime;
        this.TURNS_DURATION = preSkill.TURNS_DURATION;
        this.turnsDuration = preSkill.turnsDuration;
    }

    public override bool CanUseSkill()
    {
        // The slime is a single object on GameLogic, so an open slime, or one with turns left,
        // blocks this skill on every enemy that has it.
        if (MonoBehaviourSingleton<GameLogic>.Instance.slime.IsOpen() || 
            MonoBehaviourSingleton<GameLogic>.Instance.slime.turnsDuration > 0)
            return false;

        if (turnsDuration > 0)
            return false;

        return base.CanUseSkill();
    }

    public override void UseSkill()
    {
        base.UseSkill();

        // The enemy's cooldown is TURNS_DURATION + 1, while the slime itself gets TURNS_DURATION.
        turnsDuration = TURNS_DURATION + 1;

        MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle
        (
            ParticleManager.TYPE.Slime,
            MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position
        );


        // Set before the delayed Open call.
        MonoBehaviourSingleton<GameLogic>.Instance.slime.turnsDuration = TURNS_DURATION;

        // The slime opens and the skill finishes a quarter second after the particle starts.
        enemyBeh.InvokeAfterTime(0.25f,
            delegate
            {
                MonoBehaviourSingleton<GameLogic>.Instance.slime.Open();
                result = SwitcherState.FINISHED;
            }
        );

        MonoBehaviourSingleton<SndManager>.Instance.PlaySkillSlime();
    }

    public override float GetSkillPriority()
    {
        return UnityEngine.Random.value;
    }

    public override void OnTurnEnd()
    {
        if (turnsDuration > 0)
        {
            // Only this skill's own cooldown counts down here; the slime's turnsDuration is not
            // touched.
            turnsDuration--;
        }

        base.OnTurnEnd();
    }

}


/// <summary>
/// Throws up to fireCount mines from the enemy onto random empty cells in range, with damage scaled
/// by enemy level. It finishes half a second after the final mine's callback runs.
/// </summary>
[Serializable]
public class ESkill_Mines : EnemySkillBase
{
    public int range = 4;
    public int fireCount = 2;
    /// <summary>
    /// Damage at level 0; UseSkill grows it linearly with level.
    /// </summary>
    public int baseDmg = 10;


    public ESkill_Mines() : base()
    {

    }

    public override void Initialize(EnemyBeh enemyBeh)
    {
        base.Initialize(enemyBeh);
    }

    public override void CopyStats(EnemySkillBase preset)
    {
        base.CopyStats(preset);

        ESkill_Mines preSkill = preset as ESkill_Mines;
        this.fireCount = preSkill.fireCount;
        this.range = preSkill.range;
    }

    public override bool CanUseSkill()
    {
        if (base.CanUseSkill() == false)
            return false;

        List<Cell> t_cells = GetCellsToConsider();
        if (t_cells.Count <= 0)
        {
            return false;
        }


        // With fireCount 2, a single valid cell always passes, while two or more cells pass half
        // the time.
        if (t_cells.Count >= this.fireCount)
        {
            //50%
            if (UnityEngine.Random.value > 0.5f)
                return false;
        }


        return true;
    }

    public override void UseSkill()
    {
        base.UseSkill();

        Vector2 playerPos = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.GetPos();

        List<Cell> t_cells = GetCellsToConsider();

        //randomise
        Helpers.Shuffle(t_cells);

        //enemy never made it, fallback
        if (t_cells.Count <= 0)
        {
            int playerX = (int)playerPos.x;
            int playerY = (int)playerPos.y;


            if (enemyBeh.SpotPlayer && enemyBeh.Type == EnemyBeh.E_TYPE.CLOSE)
            {
                enemyBeh.CalcDistToPlayer(playerX, playerY);
                enemyBeh.Logic = EnemyBeh.E_LOGIC.FALLOW_WAIT;

                if (MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicCloseList.Contains(enemyBeh) == false)
                    MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicCloseList.Add(enemyBeh);
            }
            else if (enemyBeh.SpotPlayer && enemyBeh.Type == EnemyBeh.E_TYPE.RANGE)
            {
                enemyBeh.CalcDistToPlayer(playerX, playerY);
                Vector2 distToAttack = enemyBeh.GetDistanceToPlayer();
                int attackRange = enemyBeh.attackRange;

                if (attackRange >= (int)distToAttack.x && attackRange >= (int)distToAttack.y)
                {
                    enemyBeh.Logic = EnemyBeh.E_LOGIC.ATTACK_WAIT;

                    if (MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicRangeList.Contains(enemyBeh) == false)
                        MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicRangeList.Add(enemyBeh);
                }
                else
                {
                    enemyBeh.Logic = EnemyBeh.E_LOGIC.FALLOW_WAIT;

                    if (MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicCloseList.Contains(enemyBeh) == false)
                        MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicCloseList.Add(enemyBeh);
                }
            }


            result = SwitcherState.FINISHED;
            return;
            }


        bool throwedMine = false;
        // Computed once for all mines. For example, baseDmg 10, level 2 and scale factor 1 give 10
        // + 20 = 30, and CeilToInt rounds any fraction up.
        int mineDmg = Mathf.CeilToInt
        (
            baseDmg + baseDmg * this.enemyBeh.level * MonoBehaviourSingleton<GameLogic>.Instance.enemyPresetManager.scaleFactor
        );


        bool addedOnLast = false;
        for (int i = 0; i < t_cells.Count; i++)
        {
            // The break inside the final branch already ends the loop, so this check only repeats
            // it.
            if (addedOnLast)
                break;

            Cell cell = t_cells[i];

            // Same count rule as FifthElement: min(count, fireCount) mines, with the last one
            // carrying the finishing callback.
            if (i >= this.fireCount - 1 || i == t_cells.Count - 1)
            {
                throwedMine = true;

                MonoBehaviourSingleton<ParticleManager>.Instance.ThrowMine
                (
                    mineDmg,
                    enemyBeh.level,

                    enemyBeh.transform.position,
                    cell,
                    0f,

                    () =>
                    {
                        //delay
                        MonoBehaviourSingleton<GameLogic>.Instance.InvokeAfterTime(0.5f, new Action
                        (
                            delegate
                            {
                                // The result is set 0.5 seconds after the final mine's callback,
                                // through GameLogic's timer rather than the enemy's.
                                result = SwitcherState.FINISHED;
                            }
                        ));
                    }
                );

                addedOnLast = true;
                break;
            }
            else
            {
                throwedMine = true;

                MonoBehaviourSingleton<ParticleManager>.Instance.ThrowMine
                (
                    mineDmg,
                    enemyBeh.level,

                    enemyBeh.transform.position,
                    cell,
                    0f
                );
            }
        }

        // One sound per use, after all mines are thrown.
        if (throwedMine)
            MonoBehaviourSingleton<SndManager>.Instance.PlayBombFire();
    }

    public override float GetSkillPriority()
    {
        return UnityEngine.Random.value;
    }

    public override void OnTurnEnd()
    {
        base.OnTurnEnd();
    }

    /// <summary>
    /// Cells around the enemy, as in FifthElement, but filtered by the stricter CellCheck below.
    /// </summary>
    List<Cell> GetCellsToConsider()
    {
        GameLogic gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;

        Vector2 pos = enemyBeh.GetPos();
        return gameLogic.GetCellsInRange((int)pos.x, (int)pos.y, range,
            CellCheck);
    }

    bool CellCheck(Cell cell)
    {
        // Unlike FifthElement, any cell effect at all disqualifies the cell.
        if (cell && Cell.IsRegularType(cell.Type) && cell.enemyBeh == null &&
            cell.cellEffects.Count <= 0)
            return true;

        return false;
    }
}


/// <summary>
/// Drops between 1 and maxFireCount traps around the player rather than the enemy, each with damage
/// scaled by enemy level. It finishes once every thrown trap has landed.
/// </summary>
[Serializable]
public class ESkill_MinesTrap : EnemySkillBase
{
    /// <summary>
    /// Radius around the player's cell, used both for target cells and for counting existing traps.
    /// </summary>
    public int range = 4;
    /// <summary>
    /// Upper bound of the random trap count per use.
    /// </summary>
    public int maxFireCount = 5;

    /// <summary>
    /// Cap on existing traps near the player; at or above it, the skill is not used.
    /// </summary>
    public int MAX_TRAPS_IN_AREA = 5;

    public int baseDmg = 10;

    /// <summary>
    /// Set by the trap callbacks once all traps of this use have landed, and read by OnWorking.
    /// </summary>
    bool addedOnLast;

    /// <summary>
    /// Positions and effects of the traps placed by the current use; both lists are cleared at the
    /// start of each use.
    /// </summary>
    List<Vector3> trapPositions = new List<Vector3>();
    List<CellEffectTrap> trapsAdded = new List<CellEffectTrap>();


    public ESkill_MinesTrap() : base()
    {

    }

    public override void Initialize(EnemyBeh enemyBeh)
    {
        base.Initialize(enemyBeh);
    }

    public override void CopyStats(EnemySkillBase preset)
    {
        base.CopyStats(preset);

        ESkill_MinesTrap preSkill = preset as ESkill_MinesTrap;
        this.maxFireCount = preSkill.maxFireCount;
        this.range = preSkill.range;
        this.MAX_TRAPS_IN_AREA = preSkill.MAX_TRAPS_IN_AREA;
    }

    public override bool CanUseSkill()
    {
        if (base.CanUseSkill() == false)
            return false;

        List<Cell> t_cells = GetCellsToConsider();
        if (t_cells.Count <= 0)
        {
            return false;
        }


        // Checked before throwing, so one use can still add up to maxFireCount traps beyond the
        // current count.
        List<Cell> t_trappedCells = GetTrappedCellsInPlayerArea();
        if (t_trappedCells.Count >= MAX_TRAPS_IN_AREA)
            return false;


        // With maxFireCount 5 and five or more valid cells, the skill goes ahead when Random.value
        // is at most 0.75, three times in four. Fewer cells always pass.
        if (t_cells.Count >= this.maxFireCount)
        {
            //25%
            if (UnityEngine.Random.value > 0.75f)
                return false;
        }


        return true;
    }

    public override void UseSkill()
    {
        base.UseSkill();
        addedOnLast = false;

        Vector2 playerPos = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.GetPos();

        List<Cell> t_cells = GetCellsToConsider();

        //randomise
        Helpers.Shuffle(t_cells);

        //enemy never made it or we reached the limit of trapped down cells near player, fallback
        List<Cell> t_cellsTrapped = GetTrappedCellsInPlayerArea();
        // The trap cap is checked again here because the board may have changed since CanUseSkill.
        if (t_cells.Count <= 0 || t_cellsTrapped.Count >= MAX_TRAPS_IN_AREA)
        {
            int playerX = (int)playerPos.x;
            int playerY = (int)playerPos.y;


            if (enemyBeh.SpotPlayer && enemyBeh.Type == EnemyBeh.E_TYPE.CLOSE)
            {
                enemyBeh.CalcDistToPlayer(playerX, playerY);
                enemyBeh.Logic = EnemyBeh.E_LOGIC.FALLOW_WAIT;

                if (MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicCloseList.Contains(enemyBeh) == false)
                    MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicCloseList.Add(enemyBeh);
            }
            else if (enemyBeh.SpotPlayer && enemyBeh.Type == EnemyBeh.E_TYPE.RANGE)
            {
                enemyBeh.CalcDistToPlayer(playerX, playerY);
                Vector2 distToAttack = enemyBeh.GetDistanceToPlayer();
                int attackRange = enemyBeh.attackRange;

                if (attackRange >= (int)distToAttack.x && attackRange >= (int)distToAttack.y)
                {
                    enemyBeh.Logic = EnemyBeh.E_LOGIC.ATTACK_WAIT;

                    if (MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicRangeList.Contains(enemyBeh) == false)
                        MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicRangeList.Add(enemyBeh);
                }
                else
                {
                    enemyBeh.Logic = EnemyBeh.E_LOGIC.FALLOW_WAIT;

                    if (MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicCloseList.Contains(enemyBeh) == false)
                        MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicCloseList.Add(enemyBeh);
                }
            }


            result = SwitcherState.FINISHED;
            return;
        }


        trapPositions.Clear();

        // Random.Range with int bounds excludes the upper one, so the roll is 1 to maxFireCount,
        // then capped by the cells available. For example, maxFireCount 5, a roll of 4 and 3 cells
        // give 3 traps.
        int fireCount = Mathf.Min(t_cells.Count, UnityEngine.Random.Range(1, maxFireCount + 1));

        trapsAdded.Clear();
        addedOnLast = false;


        int trapDmg = Mathf.CeilToInt
        (
            baseDmg + baseDmg * this.enemyBeh.level * MonoBehaviourSingleton<GameLogic>.Instance.enemyPresetManager.scaleFactor
        );


        for (int i = 0; i < t_cells.Count; i++)
        {
            Cell cell = t_cells[i];

            // Throws fireCount traps at indices 0 to fireCount - 1. Both branches count landings,
            // so the last trap thrown need not be the last to land.
            if (i >= fireCount - 1 || i == t_cells.Count - 1)
            {
                MonoBehaviourSingleton<ParticleManager>.Instance.FireTrap
                (
                    enemyBeh.transform.position,
                    cell.transform.position,
                    0f,
                    
                    
                    delegate
                    {
                        MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Trap, cell, true);
                        // trapEffect is read right after AddEffect to set the damage, so this
                        // relies on AddEffect having filled it.
                        cell.trapEffect.damage = trapDmg;

                        trapPositions.Add(cell.transform.position);
                        trapsAdded.Add(cell.trapEffect);

                        // Only the final thrown trap moves minesTrapCover onto the player's cell.
                        MonoBehaviourSingleton<GameLogic>.Instance.minesTrapCover.transform.position = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position;

                        // Whichever callback brings trapsAdded up to fireCount raises the flag,
                        // whatever the landing order.
                        if (trapsAdded.Count == fireCount)
                            addedOnLast = true;
                    }
                );

                MonoBehaviourSingleton<SndManager>.Instance.PlaySkillTrap();
                break;
            }
            else
            {
                MonoBehaviourSingleton<ParticleManager>.Instance.FireTrap
                (
                    enemyBeh.transform.position,
                    cell.transform.position,
                    0f,
                    
                    
                    delegate
                    {
                        MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Trap, cell, true);
                        cell.trapEffect.damage = trapDmg;

                        trapPositions.Add(cell.transform.position);
                        trapsAdded.Add(cell.trapEffect);

                        if (trapsAdded.Count == fireCount)
                            addedOnLast = true;
                    }
                );
            }
        }

        
    }


    /// <summary>
    /// Once result is WORKING, finishes the skill as soon as addedOnLast is set, and clears the
    /// flag so a later call does not see it.
    /// </summary>
    public override void OnWorking()
    {
        if (result == SwitcherState.WORKING)
        {
            if (addedOnLast)
            {
                addedOnLast = false;
                result = SwitcherState.FINISHED;    
            }
        }
    }


    public override float GetSkillPriority()
    {
        return UnityEngine.Random.value;
    }

    public override void OnTurnEnd()
    {
        base.OnTurnEnd();
    }

    /// <summary>
    /// Centered on the player, not the enemy.
    /// </summary>
    List<Cell> GetCellsToConsider()
    {
        GameLogic gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;

        Vector2 playerPos = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.GetPos();

        return gameLogic.GetCellsInRange((int)playerPos.x, (int)playerPos.y, range,
            CellCheck);
    }

    List<Cell> GetTrappedCellsInPlayerArea()
    {
        GameLogic gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;

        Vector2 playerPos = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.GetPos();

        return gameLogic.GetCellsInRange((int)playerPos.x, (int)playerPos.y, range,
            CellCheckTrap);
    }

    /// <summary>
    /// Matches any cell that holds a trap, whoever placed it.
    /// </summary>
    bool CellCheckTrap(Cell cell)
    {
        if (cell && cell.trapEffect != null)
            return true;

        return false;
    }

    bool CellCheck(Cell cell)
    {
        // Rejects cells with a block, trap or mine effect, or with an enemy on them, so a new trap
        // never lands on an existing trap or mine.
        if (cell && Cell.IsRegularType(cell.Type) && cell.enemyBeh == null && cell.blokEffect == null &&
            cell.trapEffect == null && cell.mineEffect == null)
            return true;

        return false;
    }

}
