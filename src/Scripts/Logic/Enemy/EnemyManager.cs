/*
 * Keeps the roster of enemies on the board and runs their turn as a step-by-step state machine.
 * StartEnemyLogic first kills any non-boss enemy that the chimera check flags and re-arms special
 * attacks. It then sorts each living enemy into a boss, skill, close or range queue, and orders
 * the boss, close and range queues by DistToPlayer. The DoWork methods and DoSpecialAttacksLogic
 * each handle one step at the head of one queue per call, returning 1 while work remains and 0
 * when their queue is empty; enemies move between queues as their E_LOGIC state changes. Movement
 * uses AStar paths over GameLogic.BoardArr, and the extra cells of a multi-cell enemy are marked
 * as ghosts, released before pathing and claimed again afterwards. EndEnemyMove and
 * EndEnemyTeleport finish a move, while KillEnemy and KillSilently remove an enemy and restore its
 * board cells.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Being a MonoBehaviour lets it run the delayed clean-up coroutines that KillEnemy starts.
/// </summary>
public class EnemyManager : MonoBehaviour
{
    /// <summary>
    /// The live roster: AddEnemy appends to it, and KillEnemy and KillSilently remove from it.
    /// Several loops walk it backwards because KillEnemy removes entries during the loop.
    /// </summary>
    private List<EnemyBeh> enemyList = new List<EnemyBeh>();
    /// <summary>
    /// Special attacks in progress. Null entries are dropped when met, FinishedStep entries go back
    /// to Working in StartEnemyLogic, and DoSpecialAttacksLogic destroys FinishedAll entries.
    /// </summary>
    public List<EnemySpecialAttackBase> specialAttacksList = new List<EnemySpecialAttackBase>();
    /// <summary>
    /// Bosses that StartEnemyLogic queued after setting them to Idle. DoWorkEnemyLogicBoss drops
    /// the head once its DoLogic returns 0.
    /// </summary>
    public List<BossBeh> enemyLogicBossList = new List<BossBeh>();
    /// <summary>
    /// Enemies whose PickSkill succeeded this turn. They are handled in insertion order, since this
    /// queue is not sorted.
    /// </summary>
    public List<EnemyBeh> enemyLogicSkillList = new List<EnemyBeh>();
    /// <summary>
    /// Enemies walking toward the player or a lure target, nearest first. An enemy with attackRange
    /// above 1 can move from here to the front of the range queue once it stops walking.
    /// </summary>
    public List<EnemyBeh> enemyLogicCloseList = new List<EnemyBeh>();
    public List<EnemyBeh> enemyLogicRangeList = new List<EnemyBeh>();

    /// <summary>
    /// Keeps KillEnemy from starting a second clean-up coroutine for the same enemy. KillSilently
    /// removes entries from it.
    /// </summary>
    public List<EnemyBeh> enemyDieingList = new List<EnemyBeh>();

    /// <summary>
    /// KillEnemy adds each enemy here at most once, and this class never removes from it.
    /// </summary>
    public List<EnemyBeh> LastDeathEnemy = new List<EnemyBeh>();

    /// <summary>
    /// Board, player position, quests and flags are read through this reference. A few calls go
    /// through GameLogic.Instance or MonoBehaviourSingleton instead.
    /// </summary>
    public GameLogic GameLogic;
    void Start()
    {
        
    }

    /// <summary>
    /// Returns the list itself, not a copy, so a caller that removes an entry changes the roster;
    /// KillSilently relies on this.
    /// </summary>
    public List<EnemyBeh> GetEnemies()
    {
        return enemyList;
    }

    /// <summary>
    /// Links the enemy back to this manager before adding it. Duplicates are not checked.
    /// </summary>
    public void AddEnemy(EnemyBeh enemy)
    {
        enemy.EnemyMan = this;
        enemyList.Add(enemy);
    }

    
    /// <summary>
    /// Kills every enemy that is not a boss and that stands on a cell the chimera manager's
    /// CheckStep flags. A HitInfo is added to the enemy's HitInfoArry before KillEnemy runs.
    /// </summary>
    public void BeforPlayerTurn()
    {
        var wasDeath = false;

        // Walks backwards because KillEnemy removes the enemy from enemyList; walking forward
        // would skip the entry that slides into the freed slot.
        for (int i = enemyList.Count - 1; i >= 0; i--)
        {
            bool nearChimera = GameLogic.chimeraManager.CheckStep(enemyList[i].cell);

            // Enemies with a BossBeh are never killed by this check.
            if (nearChimera && enemyList[i].bossBeh == null)
            {
                wasDeath = true;
                var hitInfo = new HitInfo(0, 0, 0, 0, 0,
                       null,
                       Item.TYPE.INVALID,
                       100000, Cell.SPECIALTYPE.NONE, CellEffectType.None, -1);
                enemyList[i].HitInfoArry.Add(hitInfo);
                KillEnemy(enemyList[i]);
            }
        }
        // Quests are checked once after the sweep, and only if at least one enemy died.
        if (wasDeath) MonoBehaviourSingleton<GameLogic>.Instance.CheckKillEnemyQuests();

    }

    /// <summary>
    /// Sets up the enemy phase: it repeats the chimera sweep, clears the skill, close and range
    /// queues and AStar data, re-arms special attacks, sorts each living enemy into one queue, and
    /// sorts the queues nearest first. The DoWork methods then consume these queues.
    /// </summary>
    public void StartEnemyLogic()
    {
        var wasDeath = false;

        // Same chimera kill sweep as BeforPlayerTurn, so no enemy flagged by CheckStep is queued
        // for this turn.
        for (int i = enemyList.Count - 1; i >= 0; i--)
        {
            bool nearChimera = GameLogic.chimeraManager.CheckStep(enemyList[i].cell);

            if (nearChimera && enemyList[i].bossBeh == null)
            {
                wasDeath = true;
                var hitInfo = new HitInfo(0, 0, 0, 0, 0,
                       null,
                       Item.TYPE.INVALID,
                       100000, Cell.SPECIALTYPE.NONE, CellEffectType.None, -1);
                enemyList[i].HitInfoArry.Add(hitInfo);
                KillEnemy(enemyList[i]);
            }
        }
        if (wasDeath) MonoBehaviourSingleton<GameLogic>.Instance.CheckKillEnemyQuests();


        GameLogic.wasEnemyLogicStarted = true;

        enemyLogicSkillList.Clear();
        enemyLogicCloseList.Clear();
        enemyLogicRangeList.Clear();

        // Clears AStar's cached path data so this turn's paths start from the current board.
        AStar.Instance.ClearData();

        // RemoveAt followed by i-- keeps the index on the element that slid into the removed slot.
        // With [A, null, B], i=1 removes the null, i drops to 0, and the next pass reaches B at
        // index 1.
        for (int i = 0; i < specialAttacksList.Count; i++)
        {
            if (specialAttacksList[i] == null)
            {
                specialAttacksList.RemoveAt(i);
                i--;
                continue;
            }
            // Attacks that finished a step last turn resume work; attacks in other states keep
            // their state.
            if (specialAttacksList[i].curState == SpecialAttackState.FinishedStep)
            {
                specialAttacksList[i].curState = SpecialAttackState.Working;
            }
        }


        // Each living enemy joins at most one queue, checked in this priority: lured, boss, skill,
        // close, range. An enemy that is neither lured nor a boss joins a queue only when
        // SpotPlayer is set, and a spotting enemy that is neither CLOSE nor RANGE and picks no
        // skill joins none.
        for (int i = 0; i < enemyList.Count; i++)
        {
            if (enemyList[i].IsDeath()) continue;

            var playerPos = GameLogic.GetPlayerPos();
            var xPlayer = (int)playerPos.x;
            var yPlayer = (int)playerPos.y;

            // A lure effect on the enemy's cell comes first, even before the boss check, and sends
            // the enemy to the close queue to walk toward the lure target.
            if (enemyList[i].cell.lureEnemyEffect)
            {
                enemyList[i].CalcDistToPlayer(xPlayer, yPlayer);
                enemyList[i].Logic = EnemyBeh.E_LOGIC.FALLOW_WAIT;
                enemyLogicCloseList.Add(enemyList[i]);
            }

          else  if (enemyList[i].Type == EnemyBeh.E_TYPE.BOSS)
            {
                Debug.Log("BOSS" + enemyList[i]);
                // The boss is set to Idle before it joins the boss queue, where BossBeh.DoLogic
                // drives it.
                enemyList[i].bossBeh.curState = BossState.Idle;
                enemyLogicBossList.Add(enemyList[i].bossBeh);
            }
            else if (enemyList[i].SpotPlayer && enemyList[i].canUseSkills && enemyList[i].cell.tranqulizeEffect == null && enemyList[i].PickSkill())
            {
                enemyList[i].CalcDistToPlayer(xPlayer, yPlayer);
                enemyList[i].Logic = EnemyBeh.E_LOGIC.ATTACK_WAIT;
                enemyLogicSkillList.Add(enemyList[i]);
            }

            else if(enemyList[i].SpotPlayer && enemyList[i].Type == EnemyBeh.E_TYPE.CLOSE)
            {
                enemyList[i].CalcDistToPlayer(xPlayer, yPlayer);
                enemyList[i].Logic = EnemyBeh.E_LOGIC.FALLOW_WAIT;
                enemyLogicCloseList.Add(enemyList[i]);
            }
            else if (enemyList[i].SpotPlayer && enemyList[i].Type == EnemyBeh.E_TYPE.RANGE)
            {
                // A ranged enemy attacks from where it stands only if both truncated axis
                // distances are within attackRange. With attackRange 3, a distance of (2,3) queues
                // an attack, while (4,1) sends the enemy to walk.
                enemyList[i].CalcDistToPlayer(xPlayer, yPlayer);

                var distToAttack = enemyList[i].GetDistanceToPlayer();

                int attackRange = enemyList[i].attackRange;

                Debug.Log("distToAttack " + distToAttack);

                if (attackRange >= (int)distToAttack.x && attackRange >= (int)distToAttack.y)
                {
                    enemyList[i].Logic = EnemyBeh.E_LOGIC.ATTACK_WAIT;
                    enemyLogicRangeList.Add(enemyList[i]);
                }
                else
                {
                    enemyList[i].Logic = EnemyBeh.E_LOGIC.FALLOW_WAIT;
                    enemyLogicCloseList.Add(enemyList[i]);
                }
            }

        }


        // The queues are sorted by DistToPlayer, ascending, so the nearest enemy is at the head
        // and acts first.
        enemyLogicBossList.Sort((BossBeh bose1, BossBeh bose2) =>
        {
            return bose1.enemyBeh.DistToPlayer.CompareTo(bose2.enemyBeh.DistToPlayer);
        }

        );

        enemyLogicCloseList.Sort((EnemyBeh enemy1, EnemyBeh enemy2) =>
        {
            return enemy1.DistToPlayer.CompareTo(enemy2.DistToPlayer);
        }

        );

        enemyLogicRangeList.Sort((EnemyBeh enemy1, EnemyBeh enemy2) =>
        {
            return enemy1.DistToPlayer.CompareTo(enemy2.DistToPlayer);
        }

        );


    }

    /// <summary>
    /// Does one unit of work per call, on the first entry that needs it: it drops a null, exits and
    /// destroys a FinishedAll attack, or updates a Working attack, and returns 1. It returns 0 when
    /// the list is empty or no entry is null, FinishedAll or Working.
    /// </summary>
    public int DoSpecialAttacksLogic()
    {
        if (specialAttacksList.Count == 0) return 0;


        for (int i = 0; i < specialAttacksList.Count; i++)
        {
            if (specialAttacksList[i] == null)
            {
                specialAttacksList.RemoveAt(i);
                i--;
                return 1;
            }

            if (specialAttacksList[i].curState == SpecialAttackState.FinishedAll)
            {
                // OnExitLogic runs while the attack's GameObject still exists; the object is
                // destroyed and the entry removed afterwards.
                specialAttacksList[i].OnExitLogic();
                Destroy(specialAttacksList[i].gameObject);
                specialAttacksList.RemoveAt(i);
                i--;
                return 1;
            }

            if (specialAttacksList[i].curState == SpecialAttackState.Working)
            {
                // Only the first Working attack advances on each call. Later working attacks wait
                // until the earlier one leaves Working.
                specialAttacksList[i].OnUpdateLogic();
                return 1;
            }
        }
        return 0;
    }

    /// <summary>
    /// Runs DoLogic once per call on the head boss. The boss stays at the head while DoLogic
    /// returns nonzero and is removed when it returns 0, so bosses act one after another. The call
    /// that removes a boss still returns 1.
    /// </summary>
    public int DoWorkEnemyLogicBoss()
    {
        
        if (enemyLogicBossList.Count == 0) return 0;

        var boss = enemyLogicBossList[0];
        var result = boss.DoLogic();
        if (result == 0)
        {
            enemyLogicBossList.Remove(boss);
        }
        return 1;
    }

    /// <summary>
    /// Reads pickedSkill.result as a small state machine: 0 calls UseSkill, 1 calls OnWorking, and
    /// 2 removes the enemy from the head. This method never changes result, so the enemy leaves
    /// only once the skill sets it to 2; any other value leaves the enemy in place and returns 1.
    /// </summary>
    public int DoWorkEnemyLogicSkill()
    {
        if (enemyLogicSkillList.Count == 0) return 0;

        EnemyBeh enemy = enemyLogicSkillList[0];
        
        if (enemy.pickedSkill.result == 0)
        {
            enemy.pickedSkill.UseSkill();
            
        }
        else if (enemy.pickedSkill.result == 1)
        {
            enemy.pickedSkill.OnWorking();
        }
        else if (enemy.pickedSkill.result == 2)
        {
            enemyLogicSkillList.RemoveAt(0);
        }
        return 1;
    }

    /// <summary>
    /// Handles the head of the range queue. In ATTACK_WAIT with moves left, it switches to ATTACK
    /// and fires; with no moves left, it goes straight to ATTACK_DONE. A later call that finds
    /// ATTACK_DONE removes it from the queue. While it is in ATTACK, calls return 1 and do nothing.
    /// </summary>
    public int DoWorkEnemyLogicRange()
    {
        if (enemyLogicRangeList.Count == 0) return 0;

        // The arrow callback captures these coordinates, so the hit uses where the player stood
        // when the arrow was fired.
        var playerPos = GameLogic.GetPlayerPos();
        int xPlayer = (int)playerPos.x;
        int yPlayer = (int)playerPos.y;

        EnemyBeh enemy = enemyLogicRangeList[0];
        if (enemy.Logic == EnemyBeh.E_LOGIC.ATTACK_WAIT)
        {

            if (enemy.currentMoves > 0)
            {
                enemy.Logic = EnemyBeh.E_LOGIC.ATTACK;


                if (enemy.bossBeh != null)
                {
                    // For a boss, this method does not set ATTACK_DONE, so the enemy leaves the
                    // queue only after something else changes its Logic.
                    enemy.bossBeh.DoRangedAttack(xPlayer, yPlayer);

                }
                else
                {


                    ParticleManager.Instance.FireArrow(enemy.transform.position,
                            PlayerLogic.Instance.playerCell.transform.position,
                            enemy.enemyPreset.ArrowType,
                            () =>
                            {
                    
                                // The damage and the ATTACK_DONE state both come from the arrow's
                                // completion callback, so the enemy stays at the head while the
                                // arrow is in flight.
                                enemy.DoHurtPlayer(xPlayer, yPlayer);
                                enemy.Logic = EnemyBeh.E_LOGIC.ATTACK_DONE;
                            });
                }
            }
            else
            {
                enemy.Logic = EnemyBeh.E_LOGIC.ATTACK_DONE;
            }
        }

        else if (enemy.Logic == EnemyBeh.E_LOGIC.ATTACK_DONE)
        {
            enemyLogicRangeList.RemoveAt(0);
        }

        return 1;
    }

    /// <summary>
    /// Handles the head of the close queue. FALLOW_DONE or NONE removes it from the queue, and
    /// FALLOW_WAIT plans one walk toward the goal. A sleeping head, or one with live at or below 0,
    /// returns 0 (the same value as an empty queue) and stays at the head. In any other state, such
    /// as FALLOW, the call returns 1 and does nothing.
    /// </summary>
    public int DoWorkEnemyLogicClose()
    {
        if (enemyLogicCloseList.Count == 0) return 0;

        EnemyBeh enemy = enemyLogicCloseList[0];

        if (enemy.Sleeping) return 0;

        if (enemy.live <= 0) return 0;

        if (enemy.Logic == EnemyBeh.E_LOGIC.FALLOW_DONE || enemy.Logic == EnemyBeh.E_LOGIC.NONE)
        {

            enemyLogicCloseList.RemoveAt(0);
        }
        else if (enemy.Logic == EnemyBeh.E_LOGIC.FALLOW_WAIT)
        {
            var startPosEnemy = enemy.GetPos();
            var x = (int)startPosEnemy.x;
            var y = (int)startPosEnemy.y;


            var playerPos = GameLogic.GetPlayerPos();
            var xPlayer = (int)playerPos.x;
            var yPlayer = (int)playerPos.y;

            int countPositions = 0;

            List<Vector3> positions = new List<Vector3>();



            // enemySize is the footprint in cells, and addPos, taken from that footprint, is added
            // to each waypoint's world position.
            var enemySize = Helpers.GetEnemySize(enemy.EnemyType, 0);

            var addPos = Helpers.GetAddPos(enemySize);

            Vector2 distToAttack = Vector2.zero;
            Cell goToCell = null;

            bool canUseAttackSkill = true;

            // The lure applies only when the cell has both a lure effect and a lure target. The
            // enemy then heads for the target's cell, may not attack when it stops, and the
            // player's AStar node is made unwalkable.
            if (enemy.cell.lureEnemyEffect && enemy.cell.lureTargetEffect)
            {
                goToCell = enemy.cell.lureTargetEffect.addedOnCell;

                canUseAttackSkill = false;
                AStar.Instance.Board[xPlayer, yPlayer].IsWalkable = false;

            }
            else
            {
                goToCell = PlayerLogic.Instance.playerCell;
            }
            // From here on, xPlayer and yPlayer hold the goal cell, which is the player's cell or
            // the lure target; DoHurtPlayer below receives these coordinates.
            var goToCellPos = goToCell.GetPos();
            xPlayer = (int)goToCellPos.x;
            yPlayer = (int)goToCellPos.y;

            distToAttack = enemy.GetDistanceTo(xPlayer, yPlayer);

            bool canReachEnemy = false;

            // Against a player or enemy cell, reach means both absolute axis distances are within
            // attackRange. Any other goal counts as reached only when adjacent, diagonals
            // included. With attackRange 1, a distance of (1,-1) is in reach and (2,0) is not.
            if (goToCell.Type == Cell.TYPE.T_PLAYER || goToCell.Type == Cell.TYPE.T_ENEMY)
            {
                if (Mathf.Abs(distToAttack.x) <= enemy.attackRange && Mathf.Abs(distToAttack.y) <= enemy.attackRange)
                    canReachEnemy = true;
                else
                {
                    canReachEnemy = false;
                }
            }
            else
            {
                if (Mathf.Abs(distToAttack.x) > 1 || Mathf.Abs(distToAttack.y) > 1)
                    canReachEnemy = false;
                else
                    canReachEnemy = true;
            }

            // For a multi-cell enemy that must walk, its ghost-locked extra cells are released
            // before CalcPath. The origin cell (k=0, j=0) is its real cell and is skipped. The
            // footprint is claimed again at the destination below.
            if (enemySize.x > 1 && !canReachEnemy)
            {
                for (int k = 0; k < enemySize.x; k++)
                {
                    for (int j = 0; j < enemySize.y; j++)
                    {
                        if (k != 0 || j != 0)
                        {
                            Cell c = GameLogic.BoardArr[x + k, y + j];
                            if (c.isGhostLock) c.SetGhost(false, null);
                        }
                    }
                }
            }

            if (!canReachEnemy)
            {
                // CalcPath receives the footprint width as its size. The loop below walks from the
                // last index down to 0, so the last index is the step next to the enemy and index
                // 0 is the far end.
                var path = AStar.Instance.CalcPath(x, y, xPlayer, yPlayer, (int)enemySize.x);

                int curX = x;
                int curY = y;


                // Cuts the far end so the path fits the remaining moves. A 5-step path with
                // currentMoves 2 loses indices 0 to 2 and keeps the 2 steps nearest the enemy.
                while (path.Count > enemy.currentMoves)
                        path.RemoveAt(0);


                if (path.Count > 0)
                {
                    // Accepts steps nearest first and stops at the first step that holds the
                    // player, an enemy, a lure target or a ghost lock, or that fails the footprint
                    // check. countPositions ends at the index of the last accepted step, which
                    // becomes the destination.
                    for (int i = path.Count - 1; i >= 0; i--)
                    {
                        int cX = path[i].LocX;
                        int cY = path[i].LocY;
                        Cell cell = GameLogic.BoardArr[cX, cY];


                        bool passEnemySize = true;

                        if (enemySize.x > 1)
                        {
                            for (int k = 0; k < enemySize.x; k++)
                            {
                                for (int j = 0; j < enemySize.x; j++)
                                {
                                    if (k != 0 || j != 0)
                                    {
                                        Cell c = GameLogic.BoardArr[cX + k, cY + j];
                                        if (c.Type == Cell.TYPE.T_PLAYER || cell.lureTargetEffect)
                                        {
                                            passEnemySize = false;
                                            break;
                                        }
                                    }

                                }
                                if (!passEnemySize) break;
                            }
                        }

                        if (cell.Type == Cell.TYPE.T_PLAYER || cell.Type == Cell.TYPE.T_ENEMY || cell.lureTargetEffect || cell.isGhostLock || !passEnemySize)
                        {
                            break;
                        }
                        else
                        {
                            curX = cX;
                            curY = cY;

                            countPositions = i;

                            positions.Add(cell.transform.position + addPos);
                            Debug.Log(curX + " " + curY);

                            // A ranged walker (attackRange above 1) stops at the first accepted
                            // step from which the goal is within attackRange on both axes, so it
                            // walks no farther than it needs to attack.
                            if (canUseAttackSkill)
                            {
                                if (enemy.attackRange > 1)
                                {
                                    var dist = enemy.GetDistanceTo(cX, cY, xPlayer, yPlayer);

                                    Debug.Log(dist);

                                    if(enemy.attackRange >= (int)dist.x && enemy.attackRange >= (int)dist.y)
                                    {
                                        Debug.Log("Can attak");
                                        break;
                                    }
                                }



                            }
                        }
                    }

                }

                // Claims the footprint's extra cells around the destination, skipping cells that
                // are already ghost-locked or hold an enemy. Setting isGhostLock makes other
                // walkers this turn stop before them, by the check above.
                if (enemySize.x > 1)
                {
                    for (int k = 0; k < enemySize.x; k++)
                    {
                        for (int j = 0; j < enemySize.x; j++)
                        {
                            if (k != 0 || j != 0)
                            {
                                Cell c = GameLogic.BoardArr[curX + k, curY + j];
                                if (c != null && !c.isGhostLock && c.enemyBeh == null)
                                {
                                    c.SetGhost(true, enemy);
                                    c.isGhostLock = true;
                                }

                            }

                        }
                    }
                }


               



                // One move is spent per accepted step: 3 moves and 2 accepted steps leave 1.
                enemy.currentMoves -= positions.Count;

                if (positions.Count > 0)
                {
                    // path[countPositions] is the destination cell on the grid, passed to
                    // FallowPlayer together with the world waypoints.
                    int newX = path[countPositions].LocX;
                    int newY = path[countPositions].LocY;
                    enemy.Logic = EnemyBeh.E_LOGIC.FALLOW;
                    enemy.FallowPlayer(positions, newX, newY);
                }
                else
                {
                    // No step could be taken, so the walk ends here. If attacking is allowed, the
                    // enemy either jumps to the range queue or hits in melee at once.
                    enemy.Logic = EnemyBeh.E_LOGIC.FALLOW_DONE;
                    if (canUseAttackSkill)
                    {
                        if (enemy.attackRange > 1)
                        {
                            enemy.Logic = EnemyBeh.E_LOGIC.ATTACK_WAIT;
                            // The enemy goes to the front of the range queue so it fires next.
                            // Removing it from the close queue lets the enemy behind it become the
                            // head.
                            enemyLogicRangeList.Insert(0, enemy);
                            enemyLogicCloseList.Remove(enemy);
                        }
                        else
                        {
                            enemy.DoHurtPlayer(xPlayer, yPlayer);

                        }
                    }
                    AStar.Instance.ClearData();
                }

            }
            else
            {
                // Already in reach: the enemy does not move, gets the same attack handling, and
                // its footprint's extra cells are marked as its ghosts at the current position.
                enemy.Logic = EnemyBeh.E_LOGIC.FALLOW_DONE;
                if (canUseAttackSkill)
                {
                    if (enemy.attackRange > 1)
                    {
                        enemy.Logic = EnemyBeh.E_LOGIC.ATTACK_WAIT;
                        enemyLogicRangeList.Insert(0, enemy);
                        enemyLogicCloseList.Remove(enemy);
                    }
                    else
                    {
                        enemy.DoHurtPlayer(xPlayer, yPlayer);
                    }
                }

                if (enemySize.x > 1)
                {
                    startPosEnemy = enemy.GetPos();
                    x = (int)startPosEnemy.x;
                    y = (int)startPosEnemy.y;


                    for (int k = 0; k < enemySize.x; k++)
                    {
                        for (int j = 0; j < enemySize.y; j++)
                        {
                            if (k != 0 || j != 0)
                            {
                                Cell cell = GameLogic.BoardArr[x + k, y + j];
                                if (cell != null) cell.SetGhost(true, enemy);
                            }

                        }
                    }
                }
                AStar.Instance.ClearData();
            }


        }

        return 1;
    }

    /// <summary>
    /// Finishes a teleport by marking the footprint's extra cells as the enemy's ghosts. A special
    /// effect lying on any of those cells hurts the enemy and is removed, except on the level whose
    /// CSV name is compared below. The origin cell is not checked for specials here.
    /// </summary>
    public void EndEnemyTeleport(EnemyBeh enemy)
    {

        var posEnemy = enemy.GetPos();
        var x = (int)posEnemy.x;
        var y = (int)posEnemy.y;

        var enemySize = Helpers.GetEnemySize(enemy.EnemyType, 0);

        var specialType = DamageType.None;

        for (int k = 0; k < enemySize.x; k++)
        {
            for (int j = 0; j < enemySize.x; j++)
            {
                if (k != 0 || j != 0)
                {
                    Cell c = GameLogic.BoardArr[x + k, y + j];

                    if (c != null)
                    {
                        c.SetGhost(true, enemy);

                        if (c.powerEffect != null && c.powerEffect.specialType != Cell.SPECIALTYPE.NONE)
                        {
                            if (ASingleton<GameManager>.Instance.currentDungeon.levels[0].levelInfo.levelCSV.name == "Level_61_boss")
                            {
                                //no block boss on chest ( bug;)
                            }
                            else
                            {
                                specialType = c.powerEffect.damageType;
                                enemy.DoHurdSpecial(c.powerEffect.damageType, c.powerEffect.specialType);
                                c.RemoveSpecial();
                            }                            
                        }
                    }
                }
            }
        }

        // Tells the enemy its final grid position once all footprint cells are settled.
        enemy.OnPositionChanged(x, y);
    }

    /// <summary>
    /// Finishes a walk from (lastX,lastY) to the position GetPos now reports. The enemy's cell
    /// object is moved onto the board, specials under its body are applied, its footprint is
    /// claimed again, and it may attack. Spotting is then refreshed and AStar data cleared.
    /// </summary>
    public void EndEnemyMove(EnemyBeh enemy, int lastX, int lastY,bool allowAttack = true)
    {
        var posEnemy = enemy.GetPos();
        var x = (int)posEnemy.x;
        var y = (int)posEnemy.y;

        // A lured enemy never attacks at the end of a move.
        if (enemy.cell.lureEnemyEffect != null) allowAttack = false;
        
        // The cell at the new position is kept, and the enemy's own cell object moves from
        // (lastX,lastY) to (x,y) and is given its new coordinates. SawpGhost receives the
        // displaced cell.
        var cell = GameLogic.BoardArr[x, y];
        GameLogic.BoardArr[x, y] = GameLogic.BoardArr[lastX, lastY];
        GameLogic.BoardArr[x, y].ReplacePosition(x, y);

        enemy.SawpGhost(cell);

        var lastCell = GameLogic.BoardArr[lastX, lastY];


        // If the old position is still empty after the swap, a pooled regular cell from
        // CellManager is placed there.
        if (lastCell == null)
        {
            Debug.Log("Nie powinno tu juz wejsc - powinno zeswapowac");
            GameLogic.BoardArr[lastX, lastY] = CellManager.Instance.GetCell();
            GameLogic.BoardArr[lastX, lastY].InitRegular(lastX, lastY, false);
        }

        // podanie specjalów :)
        if (cell.powerEffect != null && cell.powerEffect.specialType != Cell.SPECIALTYPE.NONE)
        {
            enemy.DoHurdSpecial(cell.powerEffect.damageType, cell.powerEffect.specialType);
            cell.RemoveSpecial();
        }

        // Specials on the footprint's extra cells also hurt the enemy and are removed, one cell at
        // a time.
        var enemySize = Helpers.GetEnemySize(enemy.EnemyType, 0);

        for (int k = 0; k < enemySize.x; k++)
        {
            for (int j = 0; j < enemySize.y; j++)
            {
                if (k != 0 || j != 0)
                {
                    Cell c = GameLogic.BoardArr[x + k, y + j];

                    if (c != null && c.powerEffect != null && c.powerEffect.specialType != Cell.SPECIALTYPE.NONE)
                    {
                        enemy.DoHurdSpecial(c.powerEffect.damageType, c.powerEffect.specialType);
                        c.RemoveSpecial();
                    }

                }
            }
        }

        // If a special has just killed the enemy, it neither attacks nor claims its footprint
        // cells again.
        if (enemy.IsDeath()) allowAttack = false;
        else
        {

            for (int k = 0; k < enemySize.x; k++)
            {
                for (int j = 0; j < enemySize.y; j++)
                {
                    if (k != 0 || j != 0)
                    {
                        Cell c = GameLogic.BoardArr[x + k, y + j];

                        if (c != null) c.SetGhost(true, enemy);
                    }
                }
            }
        }

        var playerPos = GameLogic.GetPlayerPos();
        var xPlayer = (int)playerPos.x;
        var yPlayer = (int)playerPos.y;

        // Same attack handling as the end of DoWorkEnemyLogicClose: a ranged enemy goes to the
        // front of the range queue, and a melee enemy hits at once.
        if (allowAttack)
        {
            if (enemy.attackRange > 1)
            {
                enemy.Logic = EnemyBeh.E_LOGIC.ATTACK_WAIT;
                enemyLogicRangeList.Insert(0, enemy);
                enemyLogicCloseList.Remove(enemy);
            }
            else
            {
                enemy.DoHurtPlayer(xPlayer, yPlayer);
            }
        }

        enemy.OnPositionChanged(x, y);

        // update spotPlayer 
        enemy.SpotPlayerAction(enemy.CanSpotPlayer());

        // Clears AStar data so the next path sees the board after this move.
        AStar.Instance.ClearData();
    }

    /// <summary>
    /// Checks CanSpotPlayer again for each enemy and passes the result to SpotPlayerAction. Unity's
    /// bool conversion skips null or destroyed entries.
    /// </summary>
    public void SpotPlayerActions()
    {
        for (int i = 0; i < enemyList.Count; i++)
        {
            var enemy = enemyList[i];
            if (enemy)
            {
                enemy.SpotPlayerAction(enemy.CanSpotPlayer());
            }
        }
    }

    /// <summary>
    /// End-of-resolution sweep, walked backwards because KillEnemy removes entries. It uses any
    /// doom effect on the enemy's cell first. A dead enemy is resurrected if its ressurection skill
    /// can be used, otherwise it is killed; a living enemy that can use skills gets OnTurnEnd on
    /// each skill in use. Returns 1 if any enemy was killed, else 0.
    /// </summary>
    public int DoWorkAfterGems()
    {
        int wasDeath = 0;
        bool wasLastBossKilled = false;


        for (int i = enemyList.Count - 1; i >= 0; i--)
        {
            if(enemyList[i].cell.doomEffect != null)
            {
                enemyList[i].cell.doomEffect.Use();
            }

            if (enemyList[i].IsDeath())
            {
                if(enemyList[i].ressurection != null && enemyList[i].ressurection.CanUseSkill())
                {
                    // The resurrection skill becomes pickedSkill before it is used, and the enemy
                    // stays in enemyList.
                    enemyList[i].pickedSkill = enemyList[i].ressurection;
                    enemyList[i].pickedSkill.UseSkill();
                }
                else
                {
                    KillEnemy(enemyList[i]);
                    wasDeath = 1;
                }


            }
            else
            {
                if (enemyList[i].canUseSkills)
                    for (int j = 0; j < enemyList[i].skillsInUse.Count; j++)
                        enemyList[i].skillsInUse[j].OnTurnEnd();


                
            }

            if (wasLastBossKilled)
            {
                wasLastBossKilled = false;
                PersistenceData.Instance.SaveData.Quests = GameLogic.quests;
                PersistenceData.Instance.Save();
            }
        }

        return wasDeath;
    }

  

    /// <summary>
    /// Removes an enemy from play. It releases its footprint and restores its board cell, plays a
    /// death effect by EnemyType with type-specific follow-ups, and schedules its object to be
    /// hidden. It then notifies player skills, awards exp offline, updates statistics and removes
    /// the enemy from enemyList and every queue. When a type check flags a last-boss kill, it also
    /// places a door and possibly a boss chest.
    /// </summary>
    public void KillEnemy(EnemyBeh enemyBeh)
    {



        if (!LastDeathEnemy.Contains(enemyBeh))
        {
            LastDeathEnemy.Add(enemyBeh);
        }

        bool wasLastBossKilled = false;

        var pos = enemyBeh.GetPos();
        var cellBeh = GameLogic.BoardArr[(int)pos.x, (int)pos.y];

        // Releases the ghost cells of a multi-cell enemy, found through the enemy on the cell at
        // its position.
        if (cellBeh.enemyBeh != null)
        {
            var enemySize = Helpers.GetEnemySize(cellBeh.enemyBeh.EnemyType, 0);

            for (int k = 0; k < enemySize.x; k++)
            {
                for (int j = 0; j < enemySize.y; j++)
                {
                    if (k != 0 || j != 0)
                    {
                        Cell c = GameLogic.BoardArr[cellBeh.X + k, cellBeh.Y + j];

                        if (c != null) c.SetGhost(false, null);
                    }
                }
            }
        }



        // An enemy with a ghost gives its position back through SawpGhost(null); otherwise a
        // pooled regular cell replaces it. cellBeh still refers to the old cell, which the
        // particles and Do_CleanAfterTime use below.
        if (enemyBeh.ghost)
        {
            enemyBeh.SawpGhost(null);
        }
        else
        {
            GameLogic.BoardArr[(int)pos.x, (int)pos.y] = null;

            GameLogic.BoardArr[(int)pos.x, (int)pos.y] = CellManager.Instance.GetCell();
            GameLogic.BoardArr[(int)pos.x, (int)pos.y].InitRegular((int)pos.x, (int)pos.y, false);
        }



        // Delay before the dead enemy is hidden, set per type below; E_NONE keeps 0.
        float timeToClean = 0;

        switch (enemyBeh.EnemyType)
        {
            case Cell.ENEMYTYPE.E_NONE:
                break;
            case Cell.ENEMYTYPE.E_1x1:


                if (enemyBeh.IsPvP)
                {
                    ParticleManager.Instance.PlayParticle(ParticleManager.TYPE.Boss_Dead2, cellBeh.SpriteRen.transform.position, -1f);
                    timeToClean = 2f;

                }
                else
                {
                    ParticleManager.Instance.PlayParticle(ParticleManager.TYPE.Enemy_Dead1, cellBeh.SpriteRen.transform.position, 1f);
                    timeToClean = 0.5f;
                }

                break;
            case Cell.ENEMYTYPE.E_Hive_1:
                ParticleManager.Instance.PlayParticle(ParticleManager.TYPE.Enemy_Dead1, cellBeh.SpriteRen.transform.position, 1f);
                timeToClean = 0.5f;
                break;

            case Cell.ENEMYTYPE.E_ORB:
                ParticleManager.Instance.PlayParticle(ParticleManager.TYPE.Enemy_Dead1, cellBeh.SpriteRen.transform.position, 1f);
                timeToClean = 0.5f;

                // Each of these four orb ids fires its matching skill on death, if the enemy has
                // it.
                if (enemyBeh.id == 79)
                {
                    var skillBoom = enemyBeh.GetSkill<ESkill_OrbRed_FireBombUltra>();
                    if (skillBoom != null)
                    { skillBoom.UseSkill(); }
                }
                else if (enemyBeh.id == 80)
                {
                    var skillBoom = enemyBeh.GetSkill<ESkill_OrbGreen_UltraHeal>();
                    if (skillBoom != null)
                    { skillBoom.UseSkill(); }
                }
                else if (enemyBeh.id == 81)
                {
                    var skillBoom = enemyBeh.GetSkill<ESkill_OrbBlue_UltraShield>();
                    if (skillBoom != null)
                    { skillBoom.UseSkill(); }
                }
                else if (enemyBeh.id == 82)
                {
                    var skillBoom = enemyBeh.GetSkill<ESkill_OrbYellowUltraSummon>();
                    if (skillBoom != null)
                    { skillBoom.UseSkill(); }
                }


                // enemyBeh is still in enemyList here, so the last orb is the case where the count
                // is 1 and that one is this enemy. When it dies, the enemy GetBoss(51) returns has
                // its armor set to zero if still alive; the death of any orb refreshes that enemy.
                EnemyBeh bossClone = GetBoss(51);
                List<EnemyBeh> enemies = GetEnemies().FindAll(new Predicate<EnemyBeh>(e => e.EnemyType == Cell.ENEMYTYPE.E_ORB));
                if (enemies.Count <= 0 || (enemies.Count == 1 && enemies[0] == enemyBeh))
                {
                    if(bossClone != null && !bossClone.IsDeath())
                    {
                        bossClone.SetArmor(0, 0, 0, 0, 0);
                    }
                }

                if (bossClone != null && !bossClone.IsDeath())
                {
                    bossClone.Refresh();
                }


                break;

            case Cell.ENEMYTYPE.E_2x2:
                ParticleManager.Instance.PlayParticle(ParticleManager.TYPE.Boss_Dead2, cellBeh.SpriteRen.transform.position, -1f);
                timeToClean = 2f;

                // On the last level, a 2x2 death counts as the last boss when no 3x3 remains and
                // this is the only 2x2 left (it is still counted). Input stays disabled while the
                // camera pans to the body and is enabled again in the move callback.
                if (GameLogic.isLastLevel)
                {
                    var bossesStronger = enemyList.FindAll((e) => e.EnemyType == Cell.ENEMYTYPE.E_3x3).Count;
                    var bossesLeft = enemyList.FindAll((e) => e.EnemyType == Cell.ENEMYTYPE.E_2x2).Count;

                    if (bossesStronger <= 0 && bossesLeft == 1)

                    {

                        wasLastBossKilled = true;
                        GameLogic.isLastBossKilled = true;

                        InputController.Instance.enabled = false;
                        CenterCamera.Instance.CustomMove(enemyBeh.transform.position, 1, () =>
                        {
                            InputController.Instance.enabled = true;
                        });
                    }

                    // Preset id 10 also counts as a last-boss kill and removes every enemy with
                    // preset id 75 through killAllBossClones.
                    if (enemyBeh.enemyPreset.id == 10)
                    {
                        wasLastBossKilled = true;
                        killAllBossClones();
                    }


                }
                break;
            case Cell.ENEMYTYPE.E_3x3:
            case Cell.ENEMYTYPE.E_5x5:

                ParticleManager.Instance.PlayParticle(ParticleManager.TYPE.Boss_Dead3, cellBeh.SpriteRen.transform.position, -1f);
                timeToClean = 2f;
                if (GameLogic.isLastLevel)
                {
                    var bossesStronger = enemyList.FindAll((e) => e.EnemyType == Cell.ENEMYTYPE.E_3x3).Count;
                    var bossesLeft = enemyList.FindAll((e) => e.EnemyType == Cell.ENEMYTYPE.E_2x2).Count;

                    // && binds tighter than ||, so id 78 is a last-boss kill on its own, and
                    // otherwise this must be the only 3x3 left with no 2x2 remaining. The camera
                    // pans without locking input.
                    if (bossesStronger == 1 && bossesLeft <= 0 || enemyBeh.id == 78)
                    {
                        wasLastBossKilled = true;
                        GameLogic.isLastBossKilled = true;
                        CenterCamera.Instance.CustomMove(enemyBeh.transform.position, 1, null);   
                    }
                }

                if (enemyBeh.id == 78)
                {
                    GameLogic.wasLastDiabloKilled = true;
                }

                if (enemyBeh.id == 36)
                {
                    GameLogic.weather.disableTornado = true;
                }

                break;
        }



        // Only the first KillEnemy call for an enemy starts the coroutine that hides it after
        // timeToClean seconds.
        if (!enemyDieingList.Contains(enemyBeh))
        {
            enemyDieingList.Add(enemyBeh);
            StartCoroutine(Do_CleanAfterTime(cellBeh, timeToClean));
        }

        for (int i = 0; i < GameLogic.playerSkillsInUse.Count; i++)
        {
            GameLogic.playerSkillsInUse[i].OnKilledEnemy(enemyBeh);
        }

        // Experience is added only when the game is not online.
        if (GameLogic.Instance.IsOnlineGame())
        {
        }
        else
        {
            PlayerLogic.Instance.AddExp(enemyBeh.exp);
        }


        // The boss-sized types count toward BossesKilled and the first-boss achievement, except id
        // 75.
        if (enemyBeh.EnemyType == Cell.ENEMYTYPE.E_2x2 ||
            enemyBeh.EnemyType == Cell.ENEMYTYPE.E_3x3 ||
            enemyBeh.EnemyType == Cell.ENEMYTYPE.E_5x5)
        {

            if (enemyBeh.id != 75)
            {
                
                PersistenceData.Instance.GameStatisticUpdate(GameStatsType.BossesKilled, 1, false);
                AchievementsManager.TriggerAchievement(AchivementType.KillFirstBoss);

                if (enemyBeh.id == 78) // Diablo KILLED
                {
                    AchievementsManager.TriggerAchievement(AchivementType.KillFinalDiablo);

                }
            }
        }

        PersistenceData.Instance.GameStatisticUpdate(GameStatsType.KilledEnemies, 1, false);
        // The enemy is removed only after the type checks above, which count it among the enemies
        // left.
        enemyList.Remove(enemyBeh);


        if (wasLastBossKilled)
        {
            if (enemyBeh.id == 78)   //DIABLO!
            {
                SndManager.Instance.PlayDiabloDeath();
            }
            else
            {
                SndManager.Instance.PlayBossDeath();
            }


            var chestId = GameLogic.GetBossChestId();

            // The chest spot is the enemy position plus (1,1), which for a 2x2 or larger body lies
            // inside the footprint.
            var commingPos = enemyBeh.GetPos() + Vector2.one;



            var oldPlayerCell = PlayerLogic.Instance.playerCell;

            // The distance is read before the enemy's ghosts are removed and while the enemy is
            // still at its position.
            var distance = enemyBeh.GetDistanceToPlayer();

            AStar.Instance.ClearData();

            // IsPathBetweenPlayer runs AStar from the body to the player, so the data is cleared
            // first.
            bool pathBetweenPlayer = IsPathBetweenPlayer(enemyBeh);

            enemyBeh.SetGhosts(false);

            bool canBeCell = true;

            // Door and chest go on the body if AStar finds a path or the truncated distance
            // magnitude is at most 1. A distance of (1,1) has magnitude about 1.41, which
            // truncates to 1 and still counts as close.
            if (!pathBetweenPlayer && (int)distance.magnitude > 1)
            {
                canBeCell = false;
            }

            if (canBeCell)
            {
                if (Helpers.IsChest(chestId))
                {

                    var cellExist = GameLogic.getCell(((int)commingPos.x), ((int)commingPos.y));

                    var x = (int)commingPos.x;
                    var y = (int)commingPos.y;

                    // Any cell already at the chest spot is destroyed silently before the chest is
                    // added there.
                    if (cellExist) GameLogic.DestroySilentlyCell(cellExist);


                    GameLogic.AddCell(x, y, Cell.TYPE.T_CHEST, chestId);
                }

                // The door replaces the dead boss's own cell.
                GameLogic.AddCell((int)enemyBeh.cell.X, (int)enemyBeh.cell.Y, Cell.TYPE.T_DOOR);
            }
            else
            {
                // kiedy nie ma ścieżki drogi "dosc blisko" i trzeba ja alternatywnie zrobic
                var cellsAround = GameLogic.GetCellsAround((int)oldPlayerCell.X, (int)oldPlayerCell.Y, 1, (Cell c) =>
                {
                    // Candidates are regular cells with no cell effects within radius 1 of the
                    // player's cell.
                    if (c && c.IsRegularType() && c.cellEffects.Count <= 0) return true;
                    else return false;

                });

                if (cellsAround.Count > 0)
                {
                    // A random candidate becomes the door and is removed from the list, so the
                    // chest cannot land on the same cell.
                    Cell door = cellsAround[UnityEngine.Random.Range(0, cellsAround.Count)];
                    cellsAround.Remove(door);
                    GameLogic.AddCell(door.X, door.Y, Cell.TYPE.T_DOOR);
                }
                else
                {
                    // With no free cell next to the player, the door falls back to the boss's
                    // cell.
                    GameLogic.AddCell((int)enemyBeh.cell.X, (int)enemyBeh.cell.Y, Cell.TYPE.T_DOOR);
                }

                // A chest is placed only if another candidate remains and the chest id is a chest.
                if (cellsAround.Count > 0 && Helpers.IsChest(chestId))
                {



                    Cell chest = cellsAround[UnityEngine.Random.Range(0, cellsAround.Count)];
                    GameLogic.AddCell(chest.X, chest.Y, Cell.TYPE.T_CHEST, chestId);
                }
            }

        }

        AStar.Instance.ClearData();

        // Removes the enemy from every work queue so no DoWork call reaches it again; Remove does
        // nothing when the enemy is absent.
        if (enemyBeh && enemyBeh.bossBeh)
            enemyLogicBossList.Remove(enemyBeh.bossBeh);
        enemyLogicSkillList.Remove(enemyBeh);
        enemyLogicCloseList.Remove(enemyBeh);
        enemyLogicRangeList.Remove(enemyBeh);


        SndManager.Instance.PlayDeathEnemy(enemyBeh.enemyPreset.DeathSndId);

    }

    /// <summary>
    /// Removes an enemy with no death effects, statistics, exp or quests. It releases the
    /// footprint, restores its board cell as KillEnemy does, clears its hit info and drops it from
    /// the roster, the dying list and the boss healthbar. The old cell goes back to CellManager at
    /// once if cleanAfterTime is at most 0 (the default -1), otherwise after that many seconds.
    /// </summary>
    public void KillSilently(EnemyBeh enemyBeh, float cleanAfterTime = -1)
    {
        var pos = enemyBeh.GetPos();
        var lastCell = GameLogic.BoardArr[(int)pos.x, (int)pos.y];

        if (lastCell.enemyBeh != null)
        {
            var enemySize = Helpers.GetEnemySize(lastCell.enemyBeh.EnemyType, 0);

            for (int k = 0; k < enemySize.x; k++)
            {
                for (int j = 0; j < enemySize.y; j++)
                {
                    if (k != 0 || j != 0)
                    {
                        Cell c = GameLogic.BoardArr[lastCell.X + k, lastCell.Y + j];

                        if (c != null)
                        {
                            c.SetGhost(false, null);
                        }
                    }
                }
            }
        }



        if (enemyBeh.ghost)
        {
            enemyBeh.SawpGhost(null);
        }
        else
        {
            GameLogic.BoardArr[(int)pos.x, (int)pos.y] = null;
            GameLogic.BoardArr[(int)pos.x, (int)pos.y] = CellManager.Instance.GetCell();
            GameLogic.BoardArr[(int)pos.x, (int)pos.y].InitRegular((int)pos.x, (int)pos.y, false);
        }




        enemyBeh.HitInfoArry.Clear();
        // GetEnemies returns the roster itself, so this removes the enemy from enemyList.
        GetEnemies().Remove(enemyBeh);
        enemyDieingList.RemoveAll(e => e == enemyBeh);

        if (enemyBeh.bossHealthbar)
        {
            HealthbarManager.Instance.RemoveHealthbar(enemyBeh.bossHealthbar);
        }

        if (cleanAfterTime <= 0)
        {
            CellManager.Instance.CleanCell(lastCell);
        }
        else
        {
            // The closure holds lastCell, so the delayed clean-up targets the cell the enemy
            // occupied even if the board changes meanwhile.
            GameLogic.InvokeAfterTime(cleanAfterTime, () =>
            {
                CellManager.Instance.CleanCell(lastCell);
            });
        }

    }

    /// <summary>
    /// Calls OnEndRound on each non-null enemy, then runs the spotting check again on all of them
    /// in a second pass, so spotting reflects every enemy's end-of-round changes.
    /// </summary>
    public void EndRound()
    {
        for (int i = 0; i < enemyList.Count; i++)
        {
            var enemy = enemyList[i];

            if (enemy == null) continue;

            enemy.OnEndRound();
        }

        for (int i = enemyList.Count - 1; i >= 0; i--)
        {
            enemyList[i].SpotPlayerAction(enemyList[i].CanSpotPlayer());
        }



    }

    /// <summary>
    /// The enemy is read from the cell before the wait, so later changes to cell.enemyBeh do not
    /// change which object is hidden. After the delay, the boss healthbar is removed and the object
    /// deactivated; Unity's null check skips an object destroyed meanwhile.
    /// </summary>
    IEnumerator Do_CleanAfterTime(Cell cell, float time)
    {
        var enemy = cell.enemyBeh;

        yield return new WaitForSeconds(time);

        if (enemy && enemy.bossHealthbar)
        {
            HealthbarManager.Instance.RemoveHealthbar(enemy.bossHealthbar);
        }

        if (enemy) enemy.gameObject.SetActive(false);
    }

    /// <summary>
    /// Like Do_CleanAfterTime, but after the delay it returns the enemy's cell to CellManager
    /// instead of deactivating the object. A null enemy ends at once.
    /// </summary>
    IEnumerator Do_CleanAfterTimeBossClone(EnemyBeh enemy, float time)
    {
        if (enemy == null) yield break;

        yield return new WaitForSeconds(time);

        if (enemy && enemy.bossHealthbar)
        {
            HealthbarManager.Instance.RemoveHealthbar(enemy.bossHealthbar);
        }

        if (enemy) CellManager.Instance.CleanCell(enemy.cell);
    }


    /// <summary>
    /// Only switches spotting on: an enemy within currentSight on both truncated axes gets
    /// SpotPlayerAction(true) if it had not spotted yet. With sight 4, a distance of (3,4) spots
    /// and (5,0) does not.
    /// </summary>
    public void CheckSpotPlayer()
    {
        for (int i = 0; i < enemyList.Count; i++)
        {
            var enemy = enemyList[i];
            var distance = enemy.GetDistanceToPlayer();

            if ((int)distance.x <= enemy.currentSight && (int)distance.y <= enemy.currentSight)
            {
                if (!enemy.SpotPlayer)
                {
                    enemy.SpotPlayerAction(true);
                }

            }
        }
    }

    /// <summary>
    /// Shows or hides only the enemies' ghost objects; enemies without a ghost are skipped.
    /// </summary>
    public void SetVisible(bool show)
    {
        for (int i = 0; i < enemyList.Count; i++)
        {
            if (enemyList[i].ghost == null) continue;
            enemyList[i].ghost.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// Releases ghost-locked footprint cells, asks AStar for a path from the enemy's cell to the
    /// player's cell, then marks every extra footprint cell as the enemy's ghost again. Returns
    /// true when the path has at least one step.
    /// </summary>
    public bool IsPathBetweenPlayer(EnemyBeh enemy)
    {
        var pos = enemy.GetPos();
        var x = (int)pos.x;
        var y = (int)pos.y;

        var enemySize = Helpers.GetEnemySize(enemy.EnemyType, 0);


        if (enemySize.x > 1)
        {
            for (int k = 0; k < enemySize.x; k++)
            {
                for (int j = 0; j < enemySize.x; j++)
                {
                    if (k != 0 || j != 0)
                    {
                        Cell c = GameLogic.BoardArr[x + k, y + j];
                        if (c.isGhostLock) c.SetGhost(false, null);
                    }
                }
            }
        }

        int xPlayer = PlayerLogic.Instance.playerCell.X;
        int yPlayer = PlayerLogic.Instance.playerCell.Y;

        var path = AStar.Instance.CalcPath(x, y, xPlayer, yPlayer, (int)enemySize.x);

        if (enemySize.x > 1)
        {
            for (int k = 0; k < enemySize.x; k++)
            {
                for (int j = 0; j < enemySize.x; j++)
                {
                    if (k != 0 || j != 0)
                    {
                        Cell c = GameLogic.BoardArr[x + k, y + j];
                        c.SetGhost(true, enemy);
                    }
                }
            }
        }

        return path.Count > 0;
    }

    /// <summary>
    /// Returns the first enemy whose preset id matches, or null; any enemy type can match.
    /// </summary>
    public EnemyBeh GetBoss(int id)
    {
        if (enemyList.Count == 0) return null;

        for (int i = 0; i < enemyList.Count; i++)
        {
            var enemy = enemyList[i];

            if(enemy.enemyPreset.id == id)
            {
                return enemy;
            }
        }

        return null;
    }

    /// <summary>
    /// Builds a new list of the enemies of type E_Hive_1, so changing it leaves the roster
    /// untouched.
    /// </summary>
    public List<EnemyBeh> GetSpawners()
    {
        List<EnemyBeh> m_spawners = new List<EnemyBeh>();
        for (int i = 0; i < enemyList.Count; i++)
        {
            if (enemyList[i].EnemyType == Cell.ENEMYTYPE.E_Hive_1)
            {
                m_spawners.Add(enemyList[i]);
            }
        }
        return m_spawners;
    }

    /// <summary>
    /// Walks backwards because KillSilently removes each match from enemyList. Each enemy with
    /// preset id 75 plays a death particle and has its cell cleaned after 2 seconds.
    /// </summary>
    private void killAllBossClones()
    {
        for(int i = enemyList.Count - 1; i >= 0; i--)
        {
            if(enemyList[i].enemyPreset.id == 75)
            {
                ParticleManager.Instance.PlayParticle(ParticleManager.TYPE.Boss_Dead2, enemyList[i].transform.position, -1f);
                float timeToClean = 2f;
                KillSilently(enemyList[i], timeToClean);
            }
        }
    }
}
