/*
 * Runs a boss skill that freezes the regular cells around the player when the boss is not close.
 * PickChance fills cellsAroundPlayer around the player's cell to test whether any cell can be
 * frozen. OnEnterLogic then rebuilds the list around the position chosen by getPlayerToFreez.
 * OnUpdateLogic freezes the listed cells and finishes the skill in a single update.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class FreezeBallBoss : BossLogicBase
{
	public int distanceMin = 3;

	/// <summary>
	/// Written by both PickChance and OnEnterLogic, and read by OnUpdateLogic. The copy made on
	/// entry is the one that gets frozen.
	/// </summary>
	private List<Cell> cellsAroundPlayer = new List<Cell>();

	public FreezeBallBoss()
	{
	}

	public override void Initialize(EnemyBeh enemyBeh, BossBeh bossBeh)
	{
		base.Initialize(enemyBeh, bossBeh);
	}

	public override void CopyStats(BossLogicBase preset)
	{
		base.CopyStats(preset);
		distanceMin = (preset as FreezeBallBoss).distanceMin;
	}

	public override void OnEnterLogic()
	{
		bossBeh.curState = BossState.UsingSkill;
		cellsAroundPlayer.Clear();
		Vector2 playeredPos = getPlayerToFreez();
		// Radius 1 around the chosen centre. A cell qualifies when it is regular, not yet frozen
		// and holds no torch.
		cellsAroundPlayer = gameLogic.GetCellsAround((int)playeredPos.x, (int)playeredPos.y, 1, (Cell c) => {
			if(c != null && Cell.IsRegularType(c.Type) && c.freezeEffect == null && gameLogic.torchManager.FindTorchInPosition(c.X, c.Y, true) == null)
				return true;
			else 
				return false;
		});
	}

	/// <summary>
	/// Returns the player's cell if it exists and is not frozen. Otherwise it walks a chain of
	/// neighbours, each step offset from the previous check rather than from the player: (0,+1),
	/// (+1,+1), (+1,0), (+1,-1), (0,-1), (-1,-1), (-1,0). The first existing unfrozen cell in that
	/// order wins.
	/// </summary>
	private Vector2 getPlayerToFreez()
	{
		int checkX = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.X;
		int checkY = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.Y;

		Cell cellToCheck = gameLogic.getCell(checkX, checkY);
		if(cellToCheck != null &&  cellToCheck.freezeEffect == null)
		{
			return new Vector2(checkX, checkY);
		}

		//check top
		checkX = checkX;
		checkY = checkY+1;
		cellToCheck = gameLogic.getCell(checkX, checkY);
		if(cellToCheck != null &&  cellToCheck.freezeEffect == null)
		{
			return new Vector2(checkX, checkY);
		}
		
		//check right-top
		checkX = checkX+1;
		checkY = checkY;
		cellToCheck = gameLogic.getCell(checkX, checkY);
		if(cellToCheck != null &&  cellToCheck.freezeEffect == null)
		{
			return new Vector2(checkX, checkY);
		}
		
		//check right
		checkX = checkX;
		checkY = checkY-1;
		cellToCheck = gameLogic.getCell(checkX, checkY);
		if(cellToCheck != null &&  cellToCheck.freezeEffect == null)
		{
			return new Vector2(checkX, checkY);
		}
		
		//check right-bottom
		checkX = checkX;
		checkY = checkY-1;
		cellToCheck = gameLogic.getCell(checkX, checkY);
		if(cellToCheck != null &&  cellToCheck.freezeEffect == null)
		{
			return new Vector2(checkX, checkY);
		}
		
		checkX = checkX-1;
		checkY = checkY;
		cellToCheck = gameLogic.getCell(checkX, checkY);
		if(cellToCheck != null &&  cellToCheck.freezeEffect == null)
		{
			return new Vector2(checkX, checkY);
		}
		
		checkX = checkX-1;
		checkY = checkY;
		cellToCheck = gameLogic.getCell(checkX, checkY);
		if(cellToCheck != null &&  cellToCheck.freezeEffect == null)
		{
			return new Vector2(checkX, checkY);
		}
		
		checkX = checkX;
		checkY = checkY+1;
		cellToCheck = gameLogic.getCell(checkX, checkY);
		if(cellToCheck != null &&  cellToCheck.freezeEffect == null)
		{
			return new Vector2(checkX, checkY);
		}
		// If nothing along the walk qualifies, it falls back to the player's own position, even
		// when that cell is frozen.
		checkX = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.X;
		checkY = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.Y;
		return new Vector2(checkX, checkY);
	}	

	public override void OnUpdateLogic()
	{
		// All the work happens in this one call, which ends by marking the skill done.
		MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Freeze_Crystals, playerLogic.playerCell.transform.position);
		MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Freeze_Crystals_Aim, enemyBeh.transform.position);

		for(int i = 0; i < cellsAroundPlayer.Count; i++)
		{
			Cell cellToBlock = cellsAroundPlayer[i];
			// Cells frozen since the list was built are skipped. The torch check is repeated
			// because a torch may have arrived since then, and special force is removed even when
			// a torch blocks the freeze.
			if(cellToBlock.freezeEffect != null)
				continue;
			cellToBlock.RemoveSpecialForce();
			if(gameLogic.torchManager.FindTorchInPosition(cellToBlock.X, cellToBlock.Y, true) == null)
			{
				MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Freeze, cellToBlock, true);
			}
		}
		bossBeh.curState = BossState.UsingSkillDone;
	}

	public override void OnExitLogic()
	{

	}

	/// <summary>
	/// Returns 0 when the boss is within distanceMin on both axes. With distanceMin 3, distance
	/// (2,2) gives 0 but (2,5) is allowed.
	/// </summary>
	public override float PickChance()
	{
		Vector2 playerDist = enemyBeh.GetDistanceToPlayer();
		if(playerDist.x < distanceMin && playerDist.y < distanceMin)
		{
			return 0;
		}

		int checkX = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.X;
		int checkY = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.Y;
		cellsAroundPlayer = gameLogic.GetCellsAround(checkX, checkY, 1, (Cell c) => {
			if(c != null && Cell.IsRegularType(c.Type) && c.freezeEffect == null && gameLogic.torchManager.FindTorchInPosition(c.X, c.Y, true) == null)
				return true;
			else 
				return false;
		});
		if(cellsAroundPlayer.Count <= 0)
		{
			return 0;
		}

		// With no path between boss and player, the skill is always picked at weight 1.
		bool isPath = gameLogic.EnemyMan.IsPathBetweenPlayer(enemyBeh);
		if(!isPath)
		{
			return 1;
		}

		// Otherwise the weight depends on the previous skill: 0–0.1 if this skill was last used,
		// 0.1–0.25 if another skill was, and 0.25–1 if none has been used.
		if(bossBeh.previousSkillLogic == (BossLogicBase)this)
		{
			return UnityEngine.Random.Range(0.0f, 0.1f);
		}
		else if (bossBeh.previousSkillLogic != null)
		{
			return UnityEngine.Random.Range(0.1f, 0.25f);
		}
		else
		{
			return UnityEngine.Random.Range(0.25f, 1.0f);
		}
	}

	/// <summary>
	/// This skill deals no direct damage.
	/// </summary>
	public override int GetDamage ()
	{
		return 0;
	}
}
