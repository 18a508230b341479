/*
 * A two-phase skill: first place a portal on a free regular cell next to the player, then later
 * teleport the player onto it. result is 0 when idle, 1 while choosing a cell and 2 while the
 * teleport is under way. The first click fills cellsAvailable through GetAvailableCells and
 * highlights those cells. OnHitCell on one of them turns it into a hole, stores it in portalCell,
 * spawns the portal particle and pays the cost. Once portalCell is set, a click on an idle board
 * calls Teleport, which puts the player cell into the portal's board slot and clears the portal.
 * Only placement costs resources.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlayerSkill_Portal : PlayerSkillBase {
	[System.NonSerialized]
	public Cell portalCell;

	private GameObject portalEffect;

	private List<Cell> cellsAvailable = new List<Cell>();

	public override void Initialize(GameItem gameItem)
	{
		base.Initialize(gameItem);

		//request callback to OnHitCell
		isOnCellHit = true;
	}

	public override void CopyStats(PlayerSkillBase preset)
	{
		base.CopyStats(preset);
	}

	/// <summary>
	/// Once a portal exists the skill is always usable, whatever mana and attack remain, because
	/// the teleport itself is free.
	/// </summary>
	public override bool CanUseSkill()
	{
		if (IsSkillBlocked()) return false;
		
		if (portalCell != null)
		{
			return true;
		}
		if (useMana > playerLogic.PlayerStats.StatsMana)
		{
			return false;
		}
		if (useAttack > playerLogic.PlayerStats.StatsAttack)
		{
			return false;
		}
		return result == 0 || result == 1;
	}

	public override void UseSkill()
	{
		result = 1; //step 1
		gameLogic.State = GameLogic.STATE.ST_MAGIC_WORKING; //this is so that other magics don't work at the same time
	}

	public override void OnClickSelect()
	{
		// if state is waits for cooldown
		if (result == 2)
		{
			skillButton.UpdateState();
			skillButton.SkillClicked();
		}
		else if (portalCell == null)
		{
			//we don't have portal added yet
			if (result == 0 && CanUseSkill())
			{
				isActivated = false;

				GetAvailableCells();
				result = 1;
				skillButton.ShowInUseEffect(true);
				isSelected = true;
				gameLogic.State = GameLogic.STATE.ST_MAGIC_WORKING;


				// No candidate cells: everything set above is reverted at once, and no selector
				// starts because the target list stays empty.
				if (cellsAvailable.Count <= 0)
				{
					result = 0;
					skillButton.ShowInUseEffect(false);
					isSelected = false;
					gameLogic.State = GameLogic.STATE.ST_DONOTHING;
				}
				
				skillButton.UpdateState();
				skillButton.SkillClicked();
				
				// Run the Cell Selector
				List<Vector3> targetPositions = new List<Vector3>();
				for (int i = 0; i < cellsAvailable.Count; i++)
				{
					targetPositions.Add(cellsAvailable[i].transform.position);
				}

				if (targetPositions.Count > 0)
				{
					MonoBehaviourSingleton<SelectorManager>.Instance.Select(targetPositions);
				}	
			}
			else if (result == 1)
			{
				//skill was clicked second time to disable it
				result = 0;
				skillButton.ShowInUseEffect(false);
				isSelected = false;
				gameLogic.State = GameLogic.STATE.ST_DONOTHING;
				for (int i = 0; i < cellsAvailable.Count; i++)
				{
					cellsAvailable[i].Select(false);
				}
				cellsAvailable.Clear();
				skillButton.UpdateState();
				skillButton.SkillClicked();
				
				MonoBehaviourSingleton<SelectorManager>.Instance.Unselect();
			}
		}
		else
		{
			// Teleports only while the board is idle; otherwise the click just refreshes the
			// button.
			if (gameLogic.State == GameLogic.STATE.ST_DONOTHING && result == 0)
			{
				Teleport();
				// Overrides the 0 that Teleport leaves at its end, so the skill ends in the
				// waiting state handled by the result 2 branch.
				result = 2; //wait until cells fall
				isActivated = false;
			}
			skillButton.UpdateState();
			skillButton.SkillClicked();
		}
	}

	public override void OnHitCell(Cell hitCell)
	{
		base.OnHitCell(hitCell);
		if (result == 1 && portalCell == null)
		{
			if (hitCell && cellsAvailable.Contains(hitCell))
			{
				MonoBehaviourSingleton<PortraitEffectsIcons>.Instance.SetIcon(PortraitIconType.Portal, true);
				portalCell = hitCell;
				// The chosen cell stays T_HOLE until Teleport restores its RealType.
				portalCell.Type = Cell.TYPE.T_HOLE;
				result = 0;
				skillButton.ShowInUseEffect(false);
				isSelected = false;
				gameLogic.State = GameLogic.STATE.ST_DONOTHING;
				portalEffect = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Portal, portalCell.transform.position);
				ConsumeResources();
				for (int i = 0; i < cellsAvailable.Count; i++)
				{
					cellsAvailable[i].Select(false);
				}
				cellsAvailable.Clear();
				isActivated = true;
				
				skillButton.UpdateState();
				
				MonoBehaviourSingleton<SelectorManager>.Instance.Unselect();
			}
		}
	}

	private void AddToProperList(Cell c)
	{
		// A candidate must be regular, not ghost-locked, free of any cell effect, and not already
		// listed.
		if (c != null && c.IsRegularType() && !c.isGhostLock && c.cellEffects.Count <= 0 && !cellsAvailable.Contains(c))
		{
			cellsAvailable.Add(c);
		}
	}

	private void GetAvailableCells()
	{
		cellsAvailable.Clear();
		Vector2 playerPos = gameLogic.GetPlayerPos();
		var range = 1; // default is 1
		gameLogic.GetCellsInRange((int)playerPos.x, (int)playerPos.y, range, delegate(Cell c)
		{
			AddToProperList(c);
			return false;
		});
		if (cellsAvailable.Count > 0)
		{
			for (int i = 0; i < cellsAvailable.Count; i++)
			{
				cellsAvailable[i].Select(true);
			}
		}
		else
		{
			// With no free neighbour the board goes straight back to idle.
			gameLogic.State = GameLogic.STATE.ST_DONOTHING;
		}
	}

	private void Teleport()
	{
		// result to 2, after setting this to another value this skill can be used
		result = 2;

		MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.ShadowPhase_IN, playerCell.transform.position);
		
		// The target coordinates are saved before portalCell is destroyed and cleared.
		Vector2 pos = new Vector2(portalCell.X, portalCell.Y);
		Cell cell = gameLogic.FindPlayer();
		// The player's old slot is emptied first; then the portal cell regains its real type and
		// is destroyed, and the player is written into that slot.
		gameLogic.BoardArr[cell.X, cell.Y] = null;
		portalCell.Type = portalCell.RealType;
		gameLogic.destroyCell(portalCell);
		cell.ReplacePosition((int)pos.x, (int)pos.y);
		cell.UpdatePosition();
		gameLogic.BoardArr[(int)pos.x, (int)pos.y] = cell;
		gameLogic.centerCameraAction(cell.transform.position, 2f);
		gameLogic.UpdatePlayerFollowPos();
		
		//remove effect and info
		if (portalEffect) GameObject.Destroy(portalEffect);
		portalCell = null;
		cellsAvailable.Clear();

		MonoBehaviourSingleton<SndManager>.Instance.PlaySkillTeleport();
		
		MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.ShadowPhase_OUT, playerCell.transform.position);
		MonoBehaviourSingleton<PortraitEffectsIcons>.Instance.SetIcon(PortraitIconType.Portal, false);
		// The board moves to the blowing state after the teleport.
		gameLogic.State = GameLogic.STATE.ST_BLOWING;
		
		result = 0;
		skillButton.ShowInUseEffect(false);
		isSelected = false;
	}
}
