/*
 * A passive skill that lets a selection chain go on through cells the normal connect rule rejects,
 * as long as they share one colour and the player can pay for each cell. OnCheckConnectCondition
 * turns a failed connection into success when CheckCondition passes, locks newColor to that first
 * cell and sets result to 1. OnConnectCondition then records the cell in cells, charges resources
 * and marks it with a tesseract effect. Disconnecting refunds one cell at a time, and a failed
 * selection refunds all of them. OnInputBegin and OnSelectingEnded strip the effects, and cells,
 * newColor and result are reset before the next chain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlayerSkill_ChainLenght : PlayerSkillBase {
	[System.NonSerialized]
	public Cell.TYPE newColor = Cell.TYPE.T_INVALID;

	[System.NonSerialized]
	public List<Cell> cells = new List<Cell>();

	/// <summary>
	/// Marks the skill passive after base setup, so OnClickSelect below never has to react to
	/// button clicks.
	/// </summary>
	public override void Initialize(GameItem gameItem)
	{
		base.Initialize(gameItem);

		//this magic is always passive
		isPassive = true;
	}

	public override void CopyStats(PlayerSkillBase preset)
	{
		base.CopyStats(preset);
	}

	/// <summary>
	/// Checked again for every candidate cell through CheckCondition, so the chain can grow only
	/// while the board is selecting and both stats still cover one cell's cost; for example,
	/// useMana 2 with StatsMana 1 returns false.
	/// </summary>
	public override bool CanUseSkill()
	{
		if (IsSkillBlocked()) return false;
		if (gameLogic.State != GameLogic.STATE.ST_SELECTING)
		{
			return false;
		}
		if (useMana > playerLogic.PlayerStats.StatsMana)
		{
			return false;
		}
		if (useAttack > playerLogic.PlayerStats.StatsAttack)
		{
			return false;
		}
		return true;
	}

	public override void UseSkill()
	{
		base.UseSkill();
	}

	public override void OnInputBegin(Cell hitCell)
	{
		base.OnInputBegin(hitCell);
		skillButton.ShowInUseEffect(false);
		// Strips effects left by the previous chain before the list is cleared; the Unity
		// truthiness check skips cells whose objects were destroyed.
		for (int i = 0; i < cells.Count; i++)
		{
			if (cells[i] && cells[i].tesseraktEffect != null)
			{
				cells[i].tesseraktEffect.RemoveEffect();
			}
		}
		cells.Clear();
		newColor = Cell.TYPE.T_INVALID;
		result = 0;
	}

	public override void OnConnectCondition(Cell hitCell)
	{
		base.OnConnectCondition(hitCell);
		// Only cells that AddCell accepts are charged and marked, so a duplicate or a non-resource
		// cell costs nothing.
		if (result == 1 && AddCell(hitCell))
		{
			ConsumeResources();
			if (hitCell.tesseraktEffect == null)
			{
				MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.TesseraktEffect, hitCell, true);
			}
		}
	}

	public override bool OnCheckConnectCondition(Cell hitCell, bool success)
	{
		// Before the skill is engaged it steps in only when the normal rule failed; once result is
		// 1, CheckCondition alone decides each cell and overrides the incoming success.
		if (result != 1)
		{
			if (!success)
			{
				if (CheckCondition(hitCell))
				{
					// The first rescued cell fixes the colour that every later cell must match.
					if (newColor == Cell.TYPE.T_INVALID)
					{
						newColor = hitCell.Type;
					}
					result = 1;
					skillButton.ShowInUseEffect(true);
					success = true;
				}
			}
		}
		else if (result == 1)
		{
			bool flag = CheckCondition(hitCell);
			success = flag;
		}
		return success;
	}

	public override void OnSelectingEnded(List<Cell> selectedCells)
	{
		base.OnSelectingEnded(selectedCells);
		if (result == 1)
		{
			skillButton.ShowInUseEffect(false);
			newColor = Cell.TYPE.T_INVALID;
			result = 0;
		}
		for (int i = 0; i < cells.Count; i++)
		{
			if (cells[i] && cells[i].tesseraktEffect != null)
			{
				cells[i].tesseraktEffect.RemoveEffect();
			}
		}
	}

	public override void OnSelectingEndedFail()
	{
		base.OnSelectingEndedFail();
		RemoveCellsReturnMana();
	}

	public override void OnDisconnectCondition(Cell hitCell, List<Cell> selectedCells)
	{
		base.OnDisconnectCondition(hitCell, selectedCells);
		if (result == 1)
		{
			// The cell removed is the last entry of selectedCells, not hitCell, and a refund is
			// given only if that cell was in cells and still carries its effect.
			Cell cell = selectedCells[selectedCells.Count - 1];
			if (RemoveCell(cell) && cell.tesseraktEffect != null)
			{
				cell.tesseraktEffect.RemoveEffect();
				AddResources();
			}
			// When the last skill cell is gone the skill disengages, so further cells fall back to
			// the normal connect rule.
			if (cells.Count <= 0)
			{
				result = 0;
				newColor = Cell.TYPE.T_INVALID;
				skillButton.ShowInUseEffect(false);
			}
		}
	}

	public override bool CanAddPoints(Cell cell)
	{
		return true;
	}

	public bool AddCell(Cell cell)
	{
		if (cell == null)
		{
			return false;
		}
		// Only the five resource types are kept; any other type returns false and is never
		// charged.
		switch (cell.Type)
		{
		case Cell.TYPE.T_ATTACK:
		case Cell.TYPE.T_HEALTH:
		case Cell.TYPE.T_MANA:
		case Cell.TYPE.T_MONEY:
		case Cell.TYPE.T_EXP:
			if (!cells.Contains(cell))
			{
				cells.Add(cell);
				return true;
			}
			return false;
		default:
			return false;
		}
	}

	public bool RemoveCell(Cell cell)
	{
		return cells.Remove(cell);
	}

	/// <summary>
	/// Pops from the end and refunds one cell's cost per pop, so three cells with useMana 2 give
	/// back 6 mana; returns true only if something was refunded.
	/// </summary>
	public bool RemoveCellsReturnMana()
	{
		bool result = false;
		while (cells.Count > 0)
		{
			Cell cell = cells[cells.Count - 1];
			if (cell && cell.tesseraktEffect != null)
			{
				cell.tesseraktEffect.RemoveEffect();
			}
			cells.RemoveAt(cells.Count - 1);
			AddResources();
			result = true;
		}
		return result;
	}

	public bool CheckCondition(Cell cell)
	{
		// Passes when no colour is locked yet or when the cell's Type equals newColor.
		return CanUseSkill() && ((newColor == Cell.TYPE.T_INVALID || !(cell.Type != newColor)));
	}

	/// <summary>
	/// Gives back one cell's mana and attack cost and refreshes the player display.
	/// </summary>
	public void AddResources()
	{
		playerLogic.PlayerStats.StatsMana += useMana;
		playerLogic.PlayerStats.StatsAttack += useAttack;
		playerLogic.UpdateContainerPlayer();
	}

	public override void OnClickSelect()
	{
		//do nothing, this is only passive power
	}
}
