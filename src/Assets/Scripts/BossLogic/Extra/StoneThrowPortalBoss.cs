/*
 * Lets the boss throw a stone onto a teleport cell near the player. PickChance fills portalCells
 * with teleport cells in the player's zone that have no stone yet, but only when boss and player
 * share that zone. It sorts them nearest the player first and scores the nearest. OnEnterLogic
 * throws at portalCells[0], and the throw's callback marks completion for OnUpdateLogic.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class StoneThrowPortalBoss : BossLogicBase 
{
	/// <summary>
	/// Set to 2 by ThrowStone's completion callback; OnUpdateLogic then reports UsingSkillDone.
	/// </summary>
	int result = 0;
	List<Cell> portalCells = new List<Cell>();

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
		// PickChance left no portal, so the skill falls back to Attacking and clears both skill
		// slots.
		if (portalCells.Count <= 0)
        {
            bossBeh.curState = BossState.Attacking;
            bossBeh.currentSkillLogic = null;
            bossBeh.previousSkillLogic = null;
        }
        else
        {
            MonoBehaviourSingleton<SndManager>.Instance.PlayBossStone();
            bossBeh.curState = BossState.UsingSkill;
            MonoBehaviourSingleton<ParticleManager>.Instance.ThrowStone(enemyBeh.transform.position, portalCells[0], 0.2f, 
                () => { result = 2; });
        }
	}

	public override void OnUpdateLogic ()
	{
        if ( result == 2 ) { bossBeh.curState = BossState.UsingSkillDone; }
	}

	public override void OnExitLogic () 
	{
		
	}

	public override float PickChance () 
	{
		if (playerLogic.PlayerStats.StatsHealth <= 0) { return 0; }
        // Don't use twice in a row
        if (bossBeh.previousSkillLogic == this) { return 0; }

		portalCells.Clear();
        Vector2 playerPos = playerLogic.playerCell.GetPos();
		int playerZoneId = gameLogic.generatorManager.FindZoneId(playerLogic.playerCell);
		int enemyZoneId = gameLogic.generatorManager.FindZoneId(enemyBeh.cell);
		ZoneInfo z = gameLogic.generatorManager.FindZone(playerLogic.playerCell);
		// A zone mismatch or missing zone leaves portalCells empty, which gives 0 below.
		if (z != null && playerZoneId == enemyZoneId)
		{
			portalCells = gameLogic.GetAllGemsOnBoardByCondition(
				c => { 
					if (c && c.Type == Cell.TYPE.T_TELEPORT && c.stoneEffect == null && c.IsWithinZone(z.topLeft, z.bottomRight))
					{ 
						return true; 
					}
					return false;
				});
		}

        // Sort cell list by distance to player
        portalCells.Sort((a, b) => 
        {
            return (a.GetPos() - playerPos).sqrMagnitude.CompareTo((b.GetPos() - playerPos).sqrMagnitude); 
        });


		// Too far
		if (portalCells.Count <= 0) { return 0; }

		// Let's see how far the portal is from target player
        Cell portal = portalCells[0];
        // The nearest portal is scored by board distance. Both axes within 1 gives 0.5, within 3
        // gives 0.2, within 4 gives 0–0.1, otherwise 0; e.g. (2,1) gives 0.2.
        Vector2 distPlayerPortal = Helpers.GetBoardDistance(playerPos, portal.GetPos());
		// Too close
        if (distPlayerPortal.x <= 1 && distPlayerPortal.y <= 1)
        {
            return 0.5f;
        }

        // Far away
        if (distPlayerPortal.x <= 3 && distPlayerPortal.y <= 3)
        {
            return 0.2f;
        }

		// Medium
		if (distPlayerPortal.x <= 4 && distPlayerPortal.y <= 4)
        {
            return UnityEngine.Random.Range(0.0f, 0.1f);
        }
        
		return 0;
	}

	public override int GetDamage () 
	{
		return 0;
	}
}
