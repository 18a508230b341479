/*
 * Lets a spider enemy cover cells next to the player with web effects, sending a projectile to
 * each chosen cell. CanUseSkill stores the free neighbouring cells in cellsToConsider, and
 * GetPickChance reads them, so the pick chance depends on CanUseSkill having run first. UseSkill
 * recomputes and shuffles the cells, webs a random number of them up to maxFireCount, and sets
 * result to 2 from the last projectile's callback. With no free cells it falls back to normal
 * follow or attack logic.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Xml.Serialization;

[System.Serializable]
public class ESkill_WebCells : EnemySkillBase
{
	/// <summary>
	/// Upper bound on webs per use; the actual count is rolled from 1 to this value.
	/// </summary>
	public int maxFireCount = 4;
	public int range = 1;
    /// <summary>
    /// Recomputed in CopyStats as (2 × range + 1)² − 1: range 1 gives 8, range 2 gives 24.
    /// </summary>
    int MAX_CELLS = 8; //max cells spider will burn based on given range

    /// <summary>
    /// Cached by CanUseSkill for GetPickChance; UseSkill works on its own fresh list.
    /// </summary>
    List<Cell> cellsToConsider = new List<Cell>();


    public ESkill_WebCells() { }

    public override void Initialize(EnemyBeh enemyBeh)
    {
        base.Initialize(enemyBeh);
    }


    public override void CopyStats(EnemySkillBase preset)
    {
        base.CopyStats(preset);
        var spreset = preset as ESkill_WebCells;
        this.maxFireCount = spreset.maxFireCount;
        this.range = spreset.range;
        var size = this.range * 2 +1; 
        this.MAX_CELLS = (int) (((float)size*(float)size) - 1); //to calc max cells inside range
    }

    public override bool CanUseSkill()
    {
        if (!base.CanUseSkill())
            return false;

        cellsToConsider = GetCellsToConsider();
        if (cellsToConsider.Count <= 0)
            return false;

        return true;
    }


    public override float GetPickChance()
    {
        // Mathf.Lerp clamps, so 5 or more cells give 1 before a random 0 to 0.5 is subtracted; 3
        // cells give 0.6, for a chance between 0.1 and 0.6.
        float r = (float)cellsToConsider.Count / 5f;
        float chance = Mathf.Lerp(0, 1, r) - UnityEngine.Random.Range(0.0f, 0.5f);
        Debug.Log("probability " + chance);
        return chance;
    }


    public override void UseSkill()
    {
        base.UseSkill();
        Vector2 playerPos = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.GetPos();
        var cellsToConsider = GetCellsToConsider();

        // Shuffled so the webbed cells are a random subset.
        Helpers.Shuffle(cellsToConsider);

        // Same fallback as the hive spawner: spotting close enemies follow, and spotting ranged
        // enemies attack within attackRange on both axes or else follow.
        if (cellsToConsider.Count <= 0)
        {
            int playerX = (int)(playerPos.x);
            int playerY = (int)(playerPos.y);

            if (enemyBeh.SpotPlayer == true
                && enemyBeh.Type == EnemyBeh.E_TYPE.CLOSE)
            {
                enemyBeh.CalcDistToPlayer(playerX, playerY);
				enemyBeh.Logic = EnemyBeh.E_LOGIC.FALLOW_WAIT;
                if (MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicCloseList.Contains(enemyBeh) == false)
                    MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicCloseList.Add(enemyBeh);
            }
            else if (enemyBeh.SpotPlayer == true
                && enemyBeh.Type == EnemyBeh.E_TYPE.RANGE)
            {
                enemyBeh.CalcDistToPlayer(playerX, playerY);

                Vector2 dist = enemyBeh.GetDistanceToPlayer();
                int attackRange = enemyBeh.attackRange;
                if (attackRange >= (int)dist.x && attackRange >= (int)dist.y)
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

            result = 2;
            return;
        }

        MonoBehaviourSingleton<SndManager>.Instance.PlayWeb();

        // Random.Range(1, maxFireCount + 1) rolls 1 to maxFireCount inclusive, capped by the
        // number of cells.
        int maxCount = Mathf.Min(cellsToConsider.Count, UnityEngine.Random.Range(1, maxFireCount + 1));
        for (int i = 0; i< cellsToConsider.Count; i++)
        {
            var cell = cellsToConsider[i];
            //create web
            if (i >= maxCount-1 || i == cellsToConsider.Count - 1)
            {
                MonoBehaviourSingleton<ParticleManager>.Instance.FireBoss1(enemyBeh.transform.position, cell.transform.position,
                                                                           UnityEngine.Color.white, 0f, () =>
                                                                               {
                    MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Web, cell, true);
                                                                               
                    result = 2;
                });
                break;
            }
            else
            {

                MonoBehaviourSingleton<ParticleManager>.Instance.FireBoss1(enemyBeh.transform.position, cell.transform.position,
                                                                           UnityEngine.Color.white, 0, () =>
                                                                               {
                    MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Web, cell, true);
                });
            }
        }

    }

    public override float GetSkillPriority()
    {
        return 1;
    }

    public override void OnTurnEnd()
    {
        base.OnTurnEnd();
    }

    /// <summary>
    /// Candidates are cells within range 1 of the player's cell, not the enemy's.
    /// </summary>
    List<Cell> GetCellsToConsider()
    {		
        GameLogic gl = MonoBehaviourSingleton<GameLogic>.Instance;
        Vector2 pos = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.GetPos();
        return gl.GetCellsInRange((int)pos.x, (int)pos.y, 1,
                                  (cell) => CellCheck(cell));
    }

    /// <summary>
    /// Like GetCellsToConsider, but only requires a regular cell type.
    /// </summary>
    List<Cell> GetAllCells()
    {
        GameLogic gl = MonoBehaviourSingleton<GameLogic>.Instance;
        Vector2 pos = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.GetPos();
        return gl.GetCellsInRange((int)pos.x, (int)pos.y, 1,
                                  (cell) => CellCheckAll(cell));
    }

    bool CellCheckAll(Cell cell)
    {
        if (!cell)
            return false;
        if (!Cell.IsRegularType(cell.Type))
            return false;
        return true;
    }

    /// <summary>
    /// Skips missing or non-regular cells, cells holding an enemy, and cells with a block, web or
    /// freeze effect.
    /// </summary>
    bool CellCheck(Cell cell)
    {
        if (!cell)
            return false;
        if (!Cell.IsRegularType(cell.Type))
            return false;
        if (cell.enemyBeh != null)
            return false;
        if (cell.blokEffect != null)
            return false;
        if (cell.webEffect != null)
            return false;
        if (cell.freezeEffect != null)
            return false;
        return true;
    }
}
