/*
 * Enemy skill that summons a new enemy with its owner's preset onto a free regular cell within
 * range 3, at a lower level, while fewer than MAX_SPAWNS of its children are alive. CanUseSkill
 * counts the living enemies whose parentEnemy is this owner and requires at least one free cell.
 * UseSkill picks a cell from the half nearest the player, fires a projectile effect, and spawns
 * 1.5 seconds after it lands, setting result 2 only then. If no cell is free at use time, the
 * owner instead falls back to following or attacking and the skill finishes at once.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ESkill_SpawnAlly : EnemySkillBase
{
    /// <summary>
    /// Not saved with the asset. CanUseSkill recomputes it from the live enemy list on every call,
    /// so the increment in UseSkill only lasts until the next check.
    /// </summary>
    [System.NonSerialized]
    public int spawnCount;

    public int MAX_SPAWNS = 2;

    public override void Initialize(EnemyBeh enemyBeh)
    {
        base.Initialize(enemyBeh);
    }

    public override void CopyStats(EnemySkillBase preset)
    {
        base.CopyStats(preset);
        var derived = preset as ESkill_SpawnAlly;
        this.MAX_SPAWNS = derived.MAX_SPAWNS;
    }

    public override bool CanUseSkill()
    {
        var result_ = base.CanUseSkill();
        if (!result_)
            return false;

        var gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;
        // Counting living children rather than trusting spawnCount means a dead child frees a
        // slot. For example, MAX_SPAWNS 2 with one living child still allows one more spawn.
        spawnCount = gameLogic.EnemyMan.GetEnemies().FindAll((e) => { return e.parentEnemy == this.enemyBeh && !e.IsDeath(); }).Count;
        if (this.spawnCount >= this.MAX_SPAWNS)
        {
            return false;
        }

        var cellsToConsider = GetCellsToConsider();

        if (cellsToConsider.Count > 0)
        {
            result_ = true;

        }
        else
        {
            result_ = false;
        }

        return result_;
    }

    public override void UseSkill()
    {
        base.UseSkill();

        Vector2 playerPos = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.GetPos();
        var cellsToConsider = GetCellsToConsider();
        // The free cells can change between CanUseSkill and this call. In that case the owner is
        // queued, at most once, in the manager's close or range list with the matching wait logic.
        if(cellsToConsider.Count <= 0)
        {
            int playerCelX = (int)playerPos.x;
            int playerCellY = (int)playerPos.y;
            if (enemyBeh.SpotPlayer && enemyBeh.Type == EnemyBeh.E_TYPE.CLOSE)
            {
                enemyBeh.CalcDistToPlayer(playerCelX, playerCellY);
                enemyBeh.Logic = EnemyBeh.E_LOGIC.FALLOW_WAIT;

                if (!MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicCloseList.Contains(enemyBeh))
                {
                    MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicCloseList.Add(enemyBeh);
                }
            }
            else if (enemyBeh.SpotPlayer && enemyBeh.Type == EnemyBeh.E_TYPE.RANGE)
            {
                enemyBeh.CalcDistToPlayer(playerCelX, playerCellY);

                Vector2 distToPlayer = enemyBeh.GetDistanceToPlayer();
                int attackRange = enemyBeh.attackRange;

                // Range is checked per axis. With range 3, a distance of (2, 3) attacks and a
                // distance of (4, 1) follows.
                if (attackRange >= (int)distToPlayer.x && attackRange >= (int)distToPlayer.y)
                {
                    enemyBeh.Logic = EnemyBeh.E_LOGIC.ATTACK_WAIT;

                    if (!MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicRangeList.Contains(enemyBeh))
                    {
                        MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicRangeList.Add(enemyBeh);
                    }
                }
                else
                {
                    enemyBeh.Logic = EnemyBeh.E_LOGIC.FALLOW_WAIT;

                    if (!MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicCloseList.Contains(enemyBeh))
                    {
                        MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicCloseList.Add(enemyBeh);
                    }
                }
            }
            this.result = 2;
            return;
        }
        // Sorts by squared distance to the player, nearest first, which is enough for ordering
        // without a square root.
        cellsToConsider.Sort((lhs, rhs) => { return (lhs.GetPos() - playerPos).sqrMagnitude.CompareTo((rhs.GetPos() - playerPos).sqrMagnitude); });
        // The integer Random.Range excludes its upper bound, so only the nearer half is eligible;
        // for example, 6 cells give indices 0 to 2. With a single cell, Range(0, 0) returns 0, so
        // that cell is used.
        var cellToSpawn = cellsToConsider[Random.Range(0, cellsToConsider.Count / 2)];

        MonoBehaviourSingleton<ParticleManager>.Instance.FireBoss1(enemyBeh.transform.position, cellToSpawn.transform.position, Color.white, 0, () =>
        {
            MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Spawn_Enemy, cellToSpawn.transform.position, -1);

            this.enemyBeh.InvokeAfterTime(1.5f, () => {
                var gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;
                // Random.Range(2, 5) yields 2, 3 or 4, so a level 10 parent spawns a child at
                // level 6 to 8. Mathf.Max keeps the level from going below 0.
                var level = Mathf.Max(0, this.enemyBeh.level - Random.Range(2, 5));
                var newEnemy = gameLogic.SpawnEnemy(enemyBeh.enemyPreset, cellToSpawn.X, cellToSpawn.Y, level);
                // The child starts with its skill list cleared and zero moves left, is linked to
                // this owner so CanUseSkill can count it, and is told it has spotted the player.
                newEnemy.skillsInUse.Clear();
                newEnemy.parentEnemy = enemyBeh;
                newEnemy.currentMoves = 0;
                newEnemy.SpotPlayerAction(true);

                this.spawnCount++;
                // The A* data is cleared because the board now has a new enemy on a cell.
                MonoBehaviourSingleton<AStar>.Instance.ClearData();

                this.result = 2;
            });
            });
        MonoBehaviourSingleton<SndManager>.Instance.PlaySummon();
    }
    
    private List<Cell> GetCellsToConsider()
    {
        var gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;
        Vector2 pos = enemyBeh.GetPos();
        var enemyCells = gameLogic.GetCellsInRange((int)pos.x, (int)pos.y, 3
            , CellCheck);
        return enemyCells;
    }

    bool CellCheck(Cell cell)
    {
        // A cell qualifies only if it exists, is of a regular type, holds no enemy and has no cell
        // effects.
        if(cell && Cell.IsRegularType(cell.Type) && cell.enemyBeh == null && cell.cellEffects.Count == 0)
        {
            return true;
        }
        return false;
    }

    public override float GetSkillPriority()
    {
        return Random.value;
    }
}
