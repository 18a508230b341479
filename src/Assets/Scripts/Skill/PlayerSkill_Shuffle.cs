/*
 * An instant skill: one click shuffles the regular, unlocked cells within range of the player
 * among their own positions and turns one random cell into a line special. StartShuffle does the
 * work at once and resets result and state to idle. OnWorking also resets them if result is still
 * 1, either when no shuffled cell is moving or when fewer than two were gathered. The cost is paid
 * only when a shuffle happened.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlayerSkill_Shuffle : PlayerSkillBase {
	private List<Cell> cellsToShuffle = new List<Cell>();

	public int range = 2;

	public override void Initialize(GameItem gameItem)
	{
		base.Initialize(gameItem);
	}

	public override void CopyStats(PlayerSkillBase preset)
	{
		base.CopyStats(preset);

		range = (preset as PlayerSkill_Shuffle).range;
	}

	public override bool CanUseSkill()
	{
		return base.CanUseSkill();
	}

	public override void UseSkill()
	{
		result = 1; //step 1
		gameLogic.State = GameLogic.STATE.ST_MAGIC_WORKING; //this is so that other magics don't work at the same time
		
		// Resources, particles and sound apply only when at least two cells were shuffled.
		if (StartShuffle(playerCell, range))
		{
			MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Shuffle, playerCell.transform.position);
			
			ConsumeResources();
			MonoBehaviourSingleton<SndManager>.Instance.PlaySkillShuffle();
		}

		// update skill blockers
		gameLogic.magicManager.UpdateSkillButtonsStates();
		
		skillButton.SkillClicked();
	}

	private void AddToProperList(Cell c)
	{
		if (c != null && c.IsRegularType() && !c.isGhostLock && !cellsToShuffle.Contains(c))
		{
			cellsToShuffle.Add(c);
		}
	}

	public bool StartShuffle(Cell fromCell, int size)
	{
		cellsToShuffle.Clear();
		gameLogic.GetCellsInRange(fromCell.X, fromCell.Y, size, delegate(Cell c)
		{
			AddToProperList(c);
			skillButton.UpdateState();
			return false;
		});
		// With fewer than two cells there is nothing to swap, so the skill resets and returns
		// false at no cost.
		if (cellsToShuffle.Count > 1)
		{
			gameLogic.State = GameLogic.STATE.ST_MAGIC_WORKING;
			List<Vector2> list = new List<Vector2>();
			foreach (Cell item in cellsToShuffle)
			{
				list.Add(new Vector2(item.X, item.Y));
			}
			// Each position except the last is swapped with a random other index, never itself;
			// with [A,B,C], i=0 picking 2 gives [C,B,A], then i=1 picking 0 gives [B,C,A]. The
			// retry loop ends because the list holds at least two entries.
			for (int i = 0; i < list.Count - 1; i++)
			{
				Vector2 value = list[i];
				int index = UnityEngine.Random.Range(0, list.Count);
				while (index == i)
				{
					index = UnityEngine.Random.Range(0, list.Count);
				}
				Vector2 value2 = list[index];
				list[i] = value2;
				list[index] = value;
			}
			// One random shuffled cell becomes LINE_X or LINE_Y with equal odds, and its damage
			// type follows its colour, with Fire for any other type.
			Cell cell = cellsToShuffle[UnityEngine.Random.Range(0, cellsToShuffle.Count)];
			Cell.SPECIALTYPE sPECIALTYPE = Cell.SPECIALTYPE.LINE_X;
			if (UnityEngine.Random.value > 0.5f)
			{
				sPECIALTYPE = Cell.SPECIALTYPE.LINE_Y;
			}
			DamageType dmgType = DamageType.Fire;
			if (cell.Type == Cell.TYPE.T_HEALTH)
			{
				dmgType = DamageType.Poison;
			}
			else if (cell.Type == Cell.TYPE.T_MANA)
			{
				dmgType = DamageType.Ice;
			}
			else if (cell.Type == Cell.TYPE.T_ATTACK)
			{
				dmgType = DamageType.Fire;
			}
			else if (cell.Type == Cell.TYPE.T_MONEY)
			{
				dmgType = DamageType.Lighting;
			}
			cell.SetSpecial(sPECIALTYPE, dmgType);
			Cell cell2 = null;
			// Cell j moves to the jth shuffled position, and the board array is updated to match.
			for (int j = 0; j < cellsToShuffle.Count; j++)
			{
				cell2 = cellsToShuffle[j];
				Vector2 vector = list[j];
				cell2.ChangePos((int)vector.x, (int)vector.y);
				gameLogic.BoardArr[(int)vector.x, (int)vector.y] = cell2;
			}
			
			// update skill blocker on magic use
			skillButton.UpdateState();
			
			result = 0;
			gameLogic.State = GameLogic.STATE.ST_DONOTHING;
			return true;
		}
		result = 0;
		gameLogic.State = GameLogic.STATE.ST_DONOTHING;
		skillButton.ShowInUseEffect(false);
		isSelected = false;
		
		// update skill blocker after use
		skillButton.UpdateState();
		
		DeselectOtherSpells();
		return false;
	}

	/// <summary>
	/// Releases the board once no shuffled cell is still moving, or at once when fewer than two
	/// were gathered.
	/// </summary>
	public override void OnWorking()
	{
		if (result != 1)
		{
			return;
		}
		if (cellsToShuffle.Count > 1)
		{
			bool flag = true;
			for (int i = 0; i < cellsToShuffle.Count; i++)
			{
				if (cellsToShuffle[i].Move)
				{
					flag = false;
					break;
				}
			}
			if (flag)
			{
				result = 0;
				gameLogic.State = GameLogic.STATE.ST_DONOTHING;
				skillButton.ShowInUseEffect(false);
				isSelected = false;
			}
		}
		else
		{
			result = 0;
			gameLogic.State = GameLogic.STATE.ST_DONOTHING;
			skillButton.ShowInUseEffect(false);
			isSelected = false;
		}
	}

	public override void OnClickSelect()
	{
		if (result == 1)
		{
			// in result == 1 the player is waiting for the skill to finish before getting back control
			skillButton.UpdateState();
		}
		else if (CanUseSkill())
		{
			isSelected = true;
			skillButton.ShowInUseEffect(true);
			UseSkill();
			
			// update skill blocker after skill use
			skillButton.UpdateState();
			
			DeselectOtherSpells();
		}
	}
}
