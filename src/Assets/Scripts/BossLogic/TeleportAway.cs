/*
 * Boss skill that digs down, moves to a random distant free spot and resurfaces. OnEnterLogic
 * collects landing cells at least 4 cell widths away whose size×size block is free. It also pushes
 * every living E_Hive_1 enemy to use ESkill_HiveSpawner and pans the camera to the boss.
 * OnUpdateLogic runs states 1 (dig, then move and hide after 0.5s), 2 (wait 2s, then show sprites
 * after 0.3s) and 3 (wait 1.7s, then done). OnExitLogic resets the state and pans back to the
 * player. PickChance forces the skill when the boss is hit in certain ways and a living E_Hive_1
 * enemy exists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class TeleportAway : BossLogicBase
{
    /// <summary>
    /// 0 idle, 1 start dig, 2 underground wait, 3 resurfacing wait.
    /// </summary>
    int result = 0;
    List<Cell> possibleCells = new List<Cell>();
    float waitTime = 2f;
    /// <summary>
    /// Sprites hidden during the move, kept so state 2 can enable them again.
    /// </summary>
    SpriteRenderer[] srs;
   

    public override void Initialize(EnemyBeh enemyBeh, BossBeh bossBeh)
    { 
        base.Initialize(enemyBeh, bossBeh);
    }

    public override void CopyStats(BossLogicBase preset)
    {
        base.CopyStats(preset);
    }

    public override void OnEnterLogic()
    { 
        bossBeh.curState = BossState.UsingSkill;

        // Squared distances are compared, so minDist is squared too: 4 cell widths.
        float minDist = Declarations.WIDTH_CELL * 4f;
        possibleCells = gameLogic.GetAllGemsOnBoardByCondition((c) => {
            if (c != null && Cell.IsRegularType(c.Type) && !c.isGhostLock && c.enemyBeh == null)
            {
                float dist = (transf.position - c.transform.position).sqrMagnitude;
                if (dist < minDist*minDist)
                    return false;
                int size = (int)enemyBeh.size.x;
                bool isOkay = true;
                // Checks the size×size block that extends +X and +Y from c, including c itself.
                // Size 2 checks (X,Y), (X+1,Y), (X,Y+1) and (X+1,Y+1); any missing, locked,
                // effected or occupied cell rejects c.
                for (int i = 0; i < size; i++)
                {
                    if (!isOkay)
                        break;
                    for (int j = 0; j < size; j++)
                    {
                        int nextX = c.X + i;
                        int nextY = c.Y + j;
                        Cell c2 = gameLogic.getCell(nextX, nextY);
                        if (c2 != null && Cell.IsRegularType(c2.Type) && !c2.isGhostLock && c2.cellEffects.Count <= 0 && c2.enemyBeh == null)
                        {
                            continue;
                        }
                        return false;
                    }
                }
                if (isOkay)
                    return true;
            }
            return false;
        });

        result = 0;
        // With no landing spot the boss returns to Attacking and this skill is dropped.
        if (possibleCells.Count <= 0)
        {
            bossBeh.curState = BossState.Attacking;
            bossBeh.currentSkillLogic = null;
        }
        else
        {
            waitTime = 2f;
            result = 1;
            int playerX = playerLogic.playerCell.X;
            int playerY = playerLogic.playerCell.Y;
            // Every living E_Hive_1 enemy gets HiveSpawner unblocked and picked. The Contains
            // check adds each one to enemyLogicSkillList only once.
            var otherHives = gameLogic.EnemyMan.GetEnemies().FindAll((e) => {
                return e.EnemyType == Cell.ENEMYTYPE.E_Hive_1 && !e.IsDeath();
            });
            for (int i = 0; i < otherHives.Count; i++)
            {
                var e = otherHives[i];
                var skill = e.GetSkill<ESkill_HiveSpawner>();
                skill.blockUse = false;
                e.pickedSkill = skill;
                if (!gameLogic.EnemyMan.enemyLogicSkillList.Contains(e))
                {
                    e.CalcDistToPlayer(playerX, playerY);
                    e.Logic = EnemyBeh.E_LOGIC.ATTACK_WAIT;
                    gameLogic.EnemyMan.enemyLogicSkillList.Add(e);
                }
            }
            MonoBehaviourSingleton<InputController>.Instance.enabled = false;
            MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(enemyBeh.transform.position, 2f, () => { MonoBehaviourSingleton<InputController>.Instance.enabled = true; });
           
        }
    }

    public override void OnUpdateLogic()
    {
        if (result == 1)
        {
            MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Dig, transf.position, -1 );
            MonoBehaviourSingleton<SndManager>.Instance.PlayBossDig();
            // Runs once: result moves to 2 right away while this move is scheduled 0.5s later. So
            // sprites hide at 0.5s, and the camera starts for the new spot at 1.5s.
            gameLogic.InvokeAfterTime(0.5f, () => {
                int x = (int)enemyBeh.GetPos().x;
                int y = (int)enemyBeh.GetPos().y;
                Cell cell = possibleCells[UnityEngine.Random.Range(0, possibleCells.Count)];
                enemyBeh.SetGhosts(false);
                enemyBeh.cell.SetEnemyPos(cell.X, cell.Y);
                // The old position (x, y) is passed so the manager can finish the move from there.
                gameLogic.EnemyMan.EndEnemyMove(enemyBeh, x, y, false);
                srs = bossBeh.GetComponentsInChildren<SpriteRenderer>();
                for (int i = 0; i < srs.Length; i++)
                    srs[i].enabled = false;

                gameLogic.InvokeAfterTime(1f, () => {
                    MonoBehaviourSingleton<InputController>.Instance.enabled = false;
                    MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(enemyBeh.transform.position, 2f, () => { MonoBehaviourSingleton<InputController>.Instance.enabled = true; });
                });
            });
            waitTime = 2.0f;
            result = 2;
        }
        else if (result == 2)
        {
            if (waitTime > 0)
                waitTime -= Time.deltaTime;
            else
            {
                gameLogic.InvokeAfterTime(0.3f, () => {
                    // srs is null only until the first move callback has run.
                    if(srs != null)
                    {
                        for (int i = 0; i < srs.Length; i++)
                        {
                            srs[i].enabled = true;
                        }
                    }
                   
                });
                MonoBehaviourSingleton<SndManager>.Instance.PlayBossDig();
                MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Dig, transf.position, -1);
                // Resurfacing wait of 1.7s before the skill reports done.
                waitTime = 1.7f;
                result = 3;
            }
        }
        else if (result == 3)
        {
            if (waitTime > 0)
                waitTime -= Time.deltaTime;
            else
            {
                bossBeh.curState = BossState.UsingSkillDone;
            }
        }
    }

    public override void OnExitLogic()
    {
        result = 0;
        // forcePick is cleared so a forced pick does not carry over to the next choice.
        forcePick = false;
        MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(playerLogic.playerCell.transform.position, 1f, () => { MonoBehaviourSingleton<InputController>.Instance.enabled = true; });
    }

    public override float PickChance()
    {
        Vector2 dist = enemyBeh.GetDistanceToPlayer();
        // With no recorded hits the skill is never picked.
        if (enemyBeh.HitInfoArry.Count > 0)
        {
            // The player is close when within 1 on both axes.
            bool isClose = dist.x <= 1f && dist.y <= 1f;
            bool hitClose = false;
            bool hitBomb = false;
            for (int i = 0; i < enemyBeh.HitInfoArry.Count; i++)
            {
                if (enemyBeh.HitInfoArry[i].itemType == Item.TYPE.WEAPON_CLOSE)
                {
                    hitClose = true;
                    break;
                }
                // A close-weapon hit or one of these item ids stops the scan.
                if (enemyBeh.HitInfoArry[i].itemId == 30007 || enemyBeh.HitInfoArry[i].itemId == 30008 || enemyBeh.HitInfoArry[i].itemId == 30009 || enemyBeh.HitInfoArry[i].itemId == 30010)
                {
                    hitBomb = true;
                    break;
                }
            }
            if (hitClose || hitBomb || isClose)
            {
                // Searches every living E_Hive_1 enemy; this boss itself is not excluded from the
                // search.
                var otherHive = gameLogic.EnemyMan.GetEnemies().Find((e) => {
                    return e.EnemyType == Cell.ENEMYTYPE.E_Hive_1 && !e.IsDeath();
                });
                if (otherHive != null)
                {
                    // Returns 1 with forcePick set only when another check above passed and such
                    // an enemy exists.
                    forcePick = true;
                    return 1f;
                }
                else
                {
                    forcePick = false;
                    return 0;
                }
            }
            else
            {
                forcePick = false;
                return 0;
            }
        }
        forcePick = false;
        return 0f;
    }

}
