/*
 * Enemy skill that fires projectiles at free regular cells next to the player and places a block
 * effect on each cell on impact. CanUseSkill caches the candidate cells, and GetPickChance turns
 * their count into a randomized probability. UseSkill recomputes and shuffles the candidates,
 * fires at up to fireCount of them, and sets result only from the last projectile's callback. If
 * no cell is free at use time, it instead picks the enemy's follow or attack logic and registers
 * the enemy in the enemy manager's matching list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class ESkill_BlockCells : EnemySkillBase {
    public int fireCount = 4;

    /// <summary>
    /// Filled by CanUseSkill and read by GetPickChance, so GetPickChance reflects the board as it
    /// was at the last CanUseSkill call.
    /// </summary>
    List<Cell> cellsToConsider = new List<Cell>();

    public ESkill_BlockCells() {

    }

    public override void Initialize(EnemyBeh enemyBeh) {
        base.Initialize(enemyBeh);
    }

    public override void CopyStats(EnemySkillBase preset) {
        base.CopyStats(preset);
        ESkill_BlockCells preset_cast = preset as ESkill_BlockCells;

        fireCount = preset_cast.fireCount;
    }

    public override bool CanUseSkill() {
        if (!base.CanUseSkill()) return false;

        cellsToConsider = GetCellsToConsider();

        if (cellsToConsider.Count <= 0) return false;

        return true;
    }

    public override float GetPickChance() {
        // Example: 4 free cells give value 0.5, and Lerp(0,1,0.5) is 0.5, so the result falls
        // between 0 and 0.5. Lerp clamps value to 0..1, and the subtraction can make the result
        // negative.
        float value = cellsToConsider.Count / 8.0f;
        float probability = Mathf.Lerp(0, 1, value) - UnityEngine.Random.Range(0, 0.5f);
        Debug.Log("probability " + probability);

        return probability;
    }

    public override void UseSkill() {
        base.UseSkill();

        MonoBehaviourSingleton<SndManager>.Instance.PlayWeb();

        Vector2 playerPos = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.GetPos();

        // Recomputed rather than taken from cellsToConsider, since the board may have changed
        // after CanUseSkill. Shuffling makes the choice of blocked cells random.
        List<Cell> toConsider = GetCellsToConsider();
        Helpers.Shuffle(toConsider);

        // No free cell is left. The enemy's next logic is chosen from its type and from whether it
        // has spotted the player, and Contains guards each list against a duplicate entry.
        if (toConsider.Count <= 0) {
            int x = (int)playerPos.x;
            int y = (int)playerPos.y;

            if (enemyBeh.SpotPlayer && enemyBeh.Type == EnemyBeh.E_TYPE.CLOSE) {
                enemyBeh.CalcDistToPlayer(x, y);
                enemyBeh.Logic = EnemyBeh.E_LOGIC.FALLOW_WAIT;
                if (!MonoBehaviourSingleton<GameLogic>.Instance.
                        EnemyMan.enemyLogicCloseList.Contains(enemyBeh))
                    MonoBehaviourSingleton<GameLogic>.Instance.
                        EnemyMan.enemyLogicCloseList.Add(enemyBeh);
            } else if (enemyBeh.SpotPlayer && enemyBeh.Type == EnemyBeh.E_TYPE.RANGE) {
                enemyBeh.CalcDistToPlayer(x, y);
                Vector2 dist = enemyBeh.GetDistanceToPlayer();
                int range = enemyBeh.attackRange;
                // Both axes must be within attackRange. Example: range 2 with distance (2,1) gives
                // ATTACK_WAIT, and distance (3,0) gives FALLOW_WAIT.
                if (range >= (int)dist.x && range >= (int)dist.y) {
                    enemyBeh.Logic = EnemyBeh.E_LOGIC.ATTACK_WAIT;
                    if (!MonoBehaviourSingleton<GameLogic>.Instance.
                            EnemyMan.enemyLogicRangeList.Contains(enemyBeh))
                        MonoBehaviourSingleton<GameLogic>.Instance.
                            EnemyMan.enemyLogicRangeList.Add(enemyBeh);
                } else {
                    enemyBeh.Logic = EnemyBeh.E_LOGIC.FALLOW_WAIT;
                    if (!MonoBehaviourSingleton<GameLogic>.Instance.
                            EnemyMan.enemyLogicCloseList.Contains(enemyBeh))
                        MonoBehaviourSingleton<GameLogic>.Instance.
                            EnemyMan.enemyLogicCloseList.Add(enemyBeh);
                }
            }
            result = 2;
            return;
        }

        for (int i = 0; i < toConsider.Count; i++) {
            Cell cell = toConsider[i];

            // The last shot is at index fireCount-1 or at the last list item, whichever comes
            // first, and only its callback sets result. Example: fireCount 4 with 6 cells fires at
            // indices 0 to 3 and stops. With 2 cells it fires at 0 and 1. With fireCount 1 or
            // less, index 0 already matches, so one cell is still hit.
            if (i >= fireCount - 1 || i == toConsider.Count - 1) {
                MonoBehaviourSingleton<ParticleManager>.Instance.FireBoss1(enemyBeh.transform.position,
                    cell.transform.position, Color.gray, 0, () => {
                        MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Block, cell);
                        result = 2;
                    });
                break;
            } else {
                MonoBehaviourSingleton<ParticleManager>.Instance.FireBoss1(enemyBeh.transform.position,
                    cell.transform.position, Color.gray, 0, () => {
                        MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Block, cell);
                    });
            }
        }
    }

    public override float GetSkillPriority() {
        return UnityEngine.Random.value;
    }

    public override void OnTurnEnd() {
        base.OnTurnEnd();
    }

    List<Cell> GetCellsToConsider() {
        GameLogic gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;
        Vector2 playerPos = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.GetPos();

        List<Cell> cells = gameLogic.GetCellsInRange((int)playerPos.x,
                                                    (int)playerPos.y, 1, CellCheck);
        return cells;
    }

    /// <summary>
    /// Same one-cell neighbourhood of the player as GetCellsToConsider, but filtered by
    /// CellCheckAll, which accepts any regular cell whatever is on it.
    /// </summary>
    List<Cell> GetAllCells() {
        GameLogic gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;
        Vector2 playerPos = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.GetPos();

        List<Cell> cells = gameLogic.GetCellsInRange((int)playerPos.x,
                                                    (int)playerPos.y, 1, CellCheckAll);
        return cells;
    }

    bool CellCheckAll(Cell cell) {
        if (cell && Cell.IsRegularType(cell.Type)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A cell qualifies only if it is regular and carries no enemy and no block, web or freeze
    /// effect, so a blocked cell is never chosen again.
    /// </summary>
    bool CellCheck(Cell cell) {
        if (cell && Cell.IsRegularType(cell.Type)
                && cell.enemyBeh == null
                && cell.blokEffect == null
                && cell.webEffect == null
                && cell.freezeEffect == null) {
            return true;
        }
        return false;
    }

}
