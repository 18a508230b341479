/*
 * Makes the boss leap onto a free spot near the player. PickChance does the search. It keeps cells
 * from GetCellsAround (radius argument 3) whose whole boss-sized footprint is free and in the
 * player's zone, sorts them nearest first and stores them in landCells. OnEnterLogic reads that
 * list, so PickChance must run first. OnEnterLogic raises the sprite order and starts the jump;
 * its callback lets OnUpdateLogic report completion, and OnExitLogic restores the order and
 * empties the list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class JumpToPlayerBoss : BossLogicBase 
{
	/// <summary>
	/// 0 before the jump, 1 while jumping, 2 once JumpOnCell's callback has run.
	/// </summary>
	int result = 0;
	List<Cell> landCells = new List<Cell>();

	/// <summary>
	/// Original sorting orders of the boss sprite and its Level renderer, saved on entry and
	/// restored by OnExitLogic.
	/// </summary>
	int layerOrder = -1;
	int layerOrder2 = -1;

    public override void Initialize ( EnemyBeh enemyBeh, BossBeh bossBeh ) {
		base.Initialize ( enemyBeh, bossBeh );
	}

    public override void CopyStats(BossLogicBase preset)
    {
        base.CopyStats(preset);
    }

	public override void OnEnterLogic () 
	{
		result = 0;
		forcePick = false;
		layerOrder = enemyBeh.cell.SpriteRen.sortingOrder;
		layerOrder2 = enemyBeh.cell.Level.GetComponent<SpriteRenderer>().sortingOrder;
		// An empty list means no landing spot, so the skill falls back to Attacking and clears
		// both skill slots instead of jumping.
		if (landCells.Count <= 0)
        {
            bossBeh.curState = BossState.Attacking;
            bossBeh.currentSkillLogic = null;
            bossBeh.previousSkillLogic = null;
        }
        else
        {
        	result = 1;
            bossBeh.curState = BossState.UsingSkill;

            Cell cell = landCells[0];

            // Both renderers are lifted by 100 so the boss draws above nearby cells during the
            // jump.
            enemyBeh.cell.SpriteRen.sortingOrder = layerOrder + 100;
            MonoBehaviourSingleton<SndManager>.Instance.PlayBossJump();
            SpriteRenderer levelRen = enemyBeh.cell.Level.GetComponent<SpriteRenderer>();
            levelRen.sortingOrder += 100;
            enemyBeh.JumpOnCell(cell, () => { result = 2; });
        }

	}

	public override void OnUpdateLogic ()
	{
        if ( result == 2 ) { bossBeh.curState = BossState.UsingSkillDone; }
	}

	public override void OnExitLogic ()
	{
		landCells.Clear();
        enemyBeh.cell.SpriteRen.sortingOrder = layerOrder;
        enemyBeh.cell.Level.GetComponent<SpriteRenderer>().sortingOrder = layerOrder2;
	}

	public override float PickChance () 
	{
        if (playerLogic.PlayerStats.StatsHealth <= 0) { return 0; }

		int playerZoneId = gameLogic.generatorManager.FindZoneId(playerLogic.playerCell);
		int enemyZoneId = gameLogic.generatorManager.FindZoneId(enemyBeh.cell);
        // No repeat jump while the boss already shares the player's zone.
        if (bossBeh.previousSkillLogic == this && playerZoneId == enemyZoneId)
        {
            return 0;
        }

        Vector2 playerPos = playerLogic.playerCell.GetPos();
        landCells = gameLogic.GetCellsAround((int)playerPos.x, (int)playerPos.y, 3, IsSpotAvailable);

        // Sort cell list by distance to player
        landCells.Sort((a, b) => 
        {
            return (a.GetPos() - playerPos).sqrMagnitude.CompareTo((b.GetPos() - playerPos).sqrMagnitude); 
        });

        // Too far
		if (landCells.Count <= 0) { return 0; }

		Vector2 d = enemyBeh.GetDistanceToPlayer();
		bool inpath = gameLogic.EnemyMan.IsPathBetweenPlayer(enemyBeh);
        // A certain, forced pick when the player is in another zone, or when there is no path and
        // either distance exceeds 1; e.g. d=(2,0) with no path gives 1.
        if ((!inpath && (d.x > 1 || d.y > 1)) || (playerZoneId != enemyZoneId))
        {
            forcePick = true;
            return 1f;
        }

		// Medium
        if (d.x > 4 || d.y > 4)
        {
            return UnityEngine.Random.Range(0.1f, 0.5f);
        }

		

		return 0;

		
	}

    /// <summary>
    /// Accepts c as the top-left of a size.x by size.y footprint only if every covered cell exists,
    /// is regular, has no cell effects and lies in the player's zone. A null c is rejected.
    /// </summary>
    bool IsSpotAvailable(Cell c)
    {
        if (c == null) return false;

        int playerZoneId = gameLogic.generatorManager.FindZoneId(playerLogic.playerCell);
        for (int i = 0; i < (int)enemyBeh.size.x; i++)
        {
            for (int j = 0; j < (int)enemyBeh.size.y; j++)
            {
                Cell cell = gameLogic.getCell(c.X + i, c.Y + j);
                if (cell == null || !cell.IsRegularType() || cell.cellEffects.Count > 0)
                {
                    return false;
                }
                int cellZoneId = gameLogic.generatorManager.FindZoneId(cell);
                if (playerZoneId != cellZoneId)
                {
                    return false;
                }
            }
        }
        return true;
    }
}
