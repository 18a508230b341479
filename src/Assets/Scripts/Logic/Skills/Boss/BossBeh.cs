/*
 * Drives a boss enemy's turn as a small state machine on top of its EnemyBeh. Init picks skill
 * objects by the enemy preset id, copies each one's stats from GameManager's BossSkillsPresets and
 * initializes it against this boss. DoLogic is then called repeatedly, moving curState from Idle
 * through either a chosen skill or a plain attack to AllLogicDone. In the Attacking state the boss
 * is queued at the front of the EnemyManager's ranged or close-combat list. DoRangedAttack fires
 * three green projectiles at the player and hurts the player only when the last one completes.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossBeh : MonoBehaviour
{
    public BossState curState = BossState.Idle;
    public EnemyBeh enemyBeh;
    public List<EnemyBeh> spawnedChildren = new List<EnemyBeh>();
    public List<BossLogicBase> skillsLogics = new List<BossLogicBase>();
    public BossLogicBase currentSkillLogic;
    public BossLogicBase previousSkillLogic;
    public EnemyManager enemyManager;

    /// <summary>
    /// Linear scan that returns the first skill whose runtime type is T or derives from it, cast to
    /// T; returns null when no entry matches.
    /// </summary>
    public T GetSkill<T>() where T : BossLogicBase 
    {
        for (int i =0; i < skillsLogics.Count; i++)
        {
            if (skillsLogics[i] is T)
            {
                return skillsLogics[i] as T;
            }
        }

        return null;

    }


    //called at start
    public virtual void Init(EnemyBeh enemyBeh)
    {
        // Init does not clear skillsLogics, so a second call appends a second set of skills to the
        // first.
        this.enemyBeh = enemyBeh;
        this.enemyManager = enemyBeh.EnemyMan;
        BossSkillsPresets presets = GameManager.Instance.bossSkillsPresets;

        #region DECLARE BOSS SKILLS LOGICS HERE

        // Each branch creates new skill objects and runs CopyStats from the matching preset. An id
        // with no branch here leaves skillsLogics empty, which makes DoLogic skip skill selection
        // and go straight to Attacking.
        if (enemyBeh.enemyPreset.id == Declarations.B_G_GIANT_SPIDER_ID)
        {
            var wc = new WebCellsBoss();
            wc.CopyStats(presets.GetSkill<WebCellsBoss>());

            skillsLogics.Add(wc);
        }
        else if (enemyBeh.enemyPreset.id == Declarations.B_G_GIANT_WASP_ID)
        {
            var wc = new SpawnChildrenBoss();
            wc.CopyStats(presets.GetSkill<SpawnChildrenBoss>());
            skillsLogics.Add(wc);
        }
        else if (enemyBeh.enemyPreset.id == Declarations.B_G_SPIDER_QUEEN_ID)
        {
            var wc = new WebCellsBoss();
            wc.CopyStats(presets.GetSkill<WebCellsBoss>());
            skillsLogics.Add(wc);

            var sc = new SpawnChildrenBoss();
            sc.CopyStats(presets.GetSkill<SpawnChildrenBoss>());
            // Assigned after CopyStats, so these two values take precedence over anything
            // CopyStats set on the same fields.
            sc.minVal = 1;
            sc.maxVal = 2;
            skillsLogics.Add(sc);
        }
        else if (enemyBeh.enemyPreset.id == Declarations.B_D_ANT_QUEEN_ID)
        {
            var jds = new JumpDestroySpecials();
            jds.CopyStats(presets.GetSkill<JumpDestroySpecials>());
            skillsLogics.Add(jds);

            var sc = new TeleportAway();
            sc.CopyStats(presets.GetSkill<TeleportAway>());

            skillsLogics.Add(sc);
        }
        else if (enemyBeh.enemyPreset.id == Declarations.B_D_GIANT_SCORPION_ID)
        {
            var wc = new PoisonBlastBoss();
            wc.CopyStats(presets.GetSkill<PoisonBlastBoss>());
            skillsLogics.Add(wc);

            var sc = new PoisonBombBoss();
            sc.CopyStats(presets.GetSkill<PoisonBombBoss>());
            skillsLogics.Add(sc);
        }
        else if (enemyBeh.enemyPreset.id == Declarations.B_D_WORLD_EATER_ID)
        {
            var wc = new CrystalSucker();
            wc.CopyStats(presets.GetSkill<CrystalSucker>());
            skillsLogics.Add(wc);
        }
        else if (enemyBeh.enemyPreset.id == Declarations.B_I_BLUE_ABOM_ID)
        {
            var wc = new FreezeBallBoss();
            wc.CopyStats(presets.GetSkill<FreezeBallBoss>());
            skillsLogics.Add(wc);

            var sc = new IceCloneBoss();
            sc.CopyStats(presets.GetSkill<IceCloneBoss>());
            skillsLogics.Add(sc);
        }
        else if (enemyBeh.enemyPreset.id == Declarations.B_I_BLUE_ABOM_CLONE_ID)
        {
            // The clone id gets only the freeze ball skill, so a clone never picks IceCloneBoss.
            var wc = new FreezeBallBoss();
            wc.CopyStats(presets.GetSkill<FreezeBallBoss>());
            skillsLogics.Add(wc);
        }
        else if (enemyBeh.enemyPreset.id == Declarations.B_I_JOTUN_KING_ID)
        {
             var wc = new IceSpinBoss();
            wc.CopyStats(presets.GetSkill<IceSpinBoss>());
            skillsLogics.Add(wc);

             var sc = new IceBombBoss();
            sc.CopyStats(presets.GetSkill<IceBombBoss>());
            skillsLogics.Add(sc);
        }
        else if (enemyBeh.enemyPreset.id == Declarations.B_I_LORD_MORNTEETH_ID)
        {
             var wc = new FrostBeamBoss();
            wc.CopyStats(presets.GetSkill<FrostBeamBoss>());
            skillsLogics.Add(wc);

             var sc = new IceBombBoss();
            sc.CopyStats(presets.GetSkill<IceBombBoss>());
            skillsLogics.Add(sc);
        }
        else if (enemyBeh.enemyPreset.id == Declarations.B_R_GIANT_ROCK_GOLEM_ID)
        {
            var wc = new StoneThrowPortalBoss();
            wc.CopyStats(presets.GetSkill<StoneThrowPortalBoss>());
            skillsLogics.Add(wc);

            var jp = new JumpToPlayerBoss();
            jp.CopyStats(presets.GetSkill<JumpToPlayerBoss>());
            skillsLogics.Add(jp);
        }
        else if (enemyBeh.enemyPreset.id == Declarations.B_R_FERAL_OGRE_ID)
        {
            var bt = new StoneBombThrowerBoss();
            bt.CopyStats(presets.GetSkill<StoneBombThrowerBoss>());
            skillsLogics.Add(bt);

            var fj = new FeralOgreJumpBoss();
            fj.CopyStats(presets.GetSkill<FeralOgreJumpBoss>());
            skillsLogics.Add(fj);

            var bb = new BigBiteBoss();
            bb.CopyStats(presets.GetSkill<BigBiteBoss>());
            skillsLogics.Add(bb);
        }
        else if (enemyBeh.enemyPreset.id == Declarations.B_R_VESSEL_WICKED_ID)
        {
            var bt = new Telekinesis();
            bt.CopyStats(presets.GetSkill<Telekinesis>());
            skillsLogics.Add(bt);

            var fj = new PylonChargeBoss();
            fj.CopyStats(presets.GetSkill<PylonChargeBoss>());
            skillsLogics.Add(fj);
        }
        else if (enemyBeh.enemyPreset.id == Declarations.B_D_GOLDEN_DRAGON_ID)
        {
            var bt = new Incirenate();
            bt.CopyStats(presets.GetSkill<Incirenate>());
            skillsLogics.Add(bt);
        }
        else if (enemyBeh.enemyPreset.id == Declarations.B_D_IRON_GIANT_ID)
        {
            var bt = new FireBlastBoss();
            bt.CopyStats(presets.GetSkill<FireBlastBoss>());
            skillsLogics.Add(bt);

            var fj = new VaporizingShieldBoss();
            fj.CopyStats(presets.GetSkill<VaporizingShieldBoss>());
            skillsLogics.Add(fj);


        }
        else if (enemyBeh.enemyPreset.id == Declarations.B_D_DARK_LORD_ID)
        {
            var bt = new FireSpinBoss();
            bt.CopyStats(presets.GetSkill<FireSpinBoss>());
            skillsLogics.Add(bt);
        }
        //-------------------------ENDGAME
        else if (enemyBeh.enemyPreset.id == Declarations.B_R_DIABLO_2_ID)
        {
            var bt = new AnnihilationBoss();
            bt.CopyStats(presets.GetSkill<AnnihilationBoss>());
            skillsLogics.Add(bt);


            var fj = new ArmagedonBoss();
            fj.CopyStats(presets.GetSkill<ArmagedonBoss>());
            skillsLogics.Add(fj);

            var blt = new FireWallBoss();
            blt.CopyStats(presets.GetSkill<FireWallBoss>());
            skillsLogics.Add(blt);
        }


        #endregion
        // Runs only after every skill has been added, so a skill that looks up its siblings
        // through GetSkill during Initialize sees the full list.
        for (int i =0 ; i < skillsLogics.Count; i++)
        {
            skillsLogics[i].Initialize(enemyBeh, this);
        }


    }

    //called on cell landed
    //returns 0 - done all logic. Dont invoke logic
    //1 - not done. Invoke logic
    public virtual int DoLogic()
    {


        // Only a call made while already in AllLogicDone returns 0; the call that moves into
        // AllLogicDone still returns 1. For example, Attacking returns 1 and sets AllLogicDone,
        // and the next call returns 0.
        if (curState == BossState.AllLogicDone)
        {
            return 0;
        }
        // The player position is truncated to integer grid coordinates; it is fetched on every
        // call although only the Attacking branch uses it.
        Vector2 params_ = MonoBehaviourSingleton<GameLogic>.Instance.GetPlayerPos();
        int xPlayer = (int)params_.x;
        int yPlayer = (int)params_.y;


        //IDLE
        if (curState == BossState.Idle)
        {
            // A boss that has not spotted the player ends its turn immediately with no skill and
            // no attack.
            if (enemyBeh.SpotPlayer)
            {
                if (skillsLogics.Count > 0 && curState != BossState.UsingSkill)
                {
                    // Slot 0 is a no-skill entry with weight 0.5 and id -1, and slot i+1 wraps
                    // skill i with its own PickChance(). This way idToSpawn maps straight back to
                    // an index in skillsLogics, or to -1.
                    var ss = new SpawnLogic[skillsLogics.Count + 1];
                    ss[0] = new SpawnLogic(-1, true, 0.5f, "None");
                    for (int i = 0; i < skillsLogics.Count; i++)
                    {
                        ss[i + 1] = new SpawnLogic(i, true, skillsLogics[i].PickChance(), "SpawnElem");
                    }

                    var itemToSpawn = SpawnLogic.GetRandomSpawn(ss);
                    int idx = itemToSpawn.idToSpawn;

                    // A skill with forcePick set overrides the random result. Among several, the
                    // one with the highest lastPickChance wins and ties keep the earliest, because
                    // the comparison is strict. For example, forced skills with 0.3 and 0.6 pick
                    // the 0.6 one.
                    var forced = skillsLogics.FindAll(s => s.forcePick == true);
                    BossLogicBase pick = null;
                    for (int i = 0; i < forced.Count; i++)
                    {
                        if (pick == null || forced[i].lastPickChance > pick.lastPickChance)
                        {
                            pick = forced[i];
                        }
                    }
                    if (pick != null )
                    {
                        idx = skillsLogics.IndexOf(pick);

                    }

                    // -1 means the no-skill entry was drawn and nothing was forced, so the boss
                    // does a plain attack on the next call.
                    if (idx >= 0)
                    {
                        currentSkillLogic = skillsLogics[idx];
                    }
                    else
                    {
                        currentSkillLogic = null;
                        previousSkillLogic = null;
                        curState = BossState.Attacking;
                    }

                    // Choosing a skill only calls OnEnterLogic and curState stays Idle here.
                    // DoLogic itself never sets UsingSkill or UsingSkillDone, so those branches
                    // run only after curState is set to them outside this method.
                    if (currentSkillLogic != null)
                    {
                        currentSkillLogic.OnEnterLogic();
                    }
                }
                else if (skillsLogics.Count <= 0)
                {
                    currentSkillLogic = null;
                    previousSkillLogic = null;
                    curState = BossState.Attacking;
                }
            }
            else
            {
                currentSkillLogic = null;
                previousSkillLogic = null;
                curState = BossState.AllLogicDone;
            }
        }
        //ATTACKING
        else if (curState == BossState.Attacking)
        {
            curState = BossState.AttackDone;
            currentSkillLogic = null;
            previousSkillLogic = null;


            
            // CalcDistToPlayer is given the current player cell before the distance is read back
            // on the next line.
            enemyBeh.CalcDistToPlayer(xPlayer, yPlayer);
            Vector2 pdist = enemyBeh.GetDistanceToPlayer();

            // The ranged path needs a range above 1 and both truncated distance components within
            // it, a square check. With range 3, a distance of (2,3) queues a ranged attack, while
            // (4,1), or any distance with range 1, falls to the close-combat path.
            int attackRange = enemyBeh.attackRange;
            //BOSS has range
            if (attackRange > 1 &&
                attackRange >= (int)pdist.x &&
                attackRange >= (int)pdist.y)
            {
              
                enemyBeh.Logic = EnemyBeh.E_LOGIC.ATTACK_WAIT;
                // Inserting at index 0 puts this boss at the front of the list rather than after
                // enemies already queued.
                enemyManager.enemyLogicRangeList.Insert(0, enemyBeh);
                curState = BossState.AllLogicDone;

            }
            else
            {
                enemyBeh.Logic = EnemyBeh.E_LOGIC.FALLOW_WAIT;
                enemyManager.enemyLogicCloseList.Insert(0, enemyBeh);
                curState = BossState.AllLogicDone;
            }
        }
        //SKILLS
        else if (curState == BossState.UsingSkill)
        {
            // Repeated calls in UsingSkill keep calling OnUpdateLogic and return 1 until curState
            // changes.
            if (currentSkillLogic != null)
            {
                currentSkillLogic.OnUpdateLogic();
            }
        }
        else if (curState == BossState.UsingSkillDone)
        {
            if (currentSkillLogic != null)
            {
                currentSkillLogic.OnExitLogic();
            }
            // The finished skill is remembered as previousSkillLogic; currentSkillLogic is left
            // pointing at it until the next selection.
            previousSkillLogic = currentSkillLogic;
            curState = BossState.AllLogicDone;
        }


        return 1;
    }

    public void DoRangedAttack(int xPlayer, int yPlayer)
    {
        // Three projectiles go from the boss to the player cell, with fourth arguments 0, 0.15 and
        // 0.3. The first two callbacks are empty, so only the completion of the last one damages
        // the player and marks the attack done.
        MonoBehaviourSingleton<ParticleManager>.Instance.FireBoss1(enemyBeh.transform.position,MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position, Color.green,0f, delegate()
        {
            
        });
        MonoBehaviourSingleton<ParticleManager>.Instance.FireBoss1(enemyBeh.transform.position, MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position, Color.green, 0.15f, delegate()
        {

        });
        MonoBehaviourSingleton<ParticleManager>.Instance.FireBoss1(enemyBeh.transform.position, MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position, Color.green, 0.3f, delegate()
        {
            // xPlayer and yPlayer are captured by the closure, so the callback passes the
            // coordinates given to DoRangedAttack, not a position read when it runs.
            enemyBeh.DoHurtPlayer(xPlayer, yPlayer);
            enemyBeh.Logic = EnemyBeh.E_LOGIC.ATTACK_DONE;

        });


    }
}
