/*
 * A two-step teleport skill. The first use, with enough mana, highlights eligible cells next to
 * the player and enters ST_MAGIC_WORKING. Hitting one of them turns it into a portal: its type
 * becomes T_HOLE, a portal particle is spawned, consumeMana is charged, and the game returns to
 * idle. The next use moves the player onto that cell without charging again, destroys the portal
 * cell and its effect, and sets the game state to ST_BLOWING. portalCell carries the phase between
 * these calls.
 */
using UnityEngine;
using System.Collections.Generic;

public class MagicPortal : MagicSkill
{
	public Cell portalCell = null;
	private GameObject portalEffect = null;
	
	private List<Cell> cellsAvailable = new List<Cell>();
	
	protected override void Start()
	{
		base.Start();
	}

	public override void Init(SkillButton skillButton, GameItem gameItem)
	{
		base.Init(skillButton, gameItem);
		cellsAvailable.Clear();
		portalCell = null;
	}

	public override void OnSelect()
	{
		if (gameLogic.State == GameLogic.STATE.ST_DONOTHING)
		{
			// A null portalCell means no portal is placed yet, so this use picks a target.
			// Otherwise this use teleports.
			if (portalCell == null)//portal was not created
			{
				if (HasMana())
				{
					GetAvailableCells();
					gameLogic.currentMagicSkill = this;
					skillButton.SetInUse(true);
				}
				else
				{
					skillButton.SetInUse(false);
					if (gameLogic.currentMagicSkill == this)
					{
						gameLogic.currentMagicSkill = null;
					}
					Debug.Log("Cant use");
				}
			}
			else
			{
				if (HasMana())
				{
					skillButton.SetInUse(true);
					Teleport();
					gameLogic.currentMagicSkill = this;
				}
				else
				{
					skillButton.SetInUse(false);
					Debug.Log("Cant use");
				}
			}
		}
	}

	public override void OnDeselect ()
	{
		skillButton.SetInUse(false);
		if (gameLogic.currentMagicSkill == this)
		{
			gameLogic.currentMagicSkill = null;
		}

		for (int i = 0; i < cellsAvailable.Count; i++)
		{
			cellsAvailable[i].Select(false);
		}
		cellsAvailable.Clear();

		if (gameLogic.State == GameLogic.STATE.ST_MAGIC_WORKING)
		{
			gameLogic.State = GameLogic.STATE.ST_DONOTHING;
		}
	}

	public bool HasMana()
	{
		// Once a portal exists the teleport is free, because the mana was already charged when the
		// portal was placed.
		if (portalCell != null)
			return true;

		return playerLogic.PlayerStats.StatsMana >= consumeMana;
	}

	public void AddMana(int value)
	{
		playerLogic.PlayerStats.StatsMana += value;
		playerLogic.UpdateContainerPlayer();
	}

	private void AddToProperList(Cell c)
	{
		if (c != null)
		{
			if (c.IsRegularType())
			{
				// A cell is eligible only if it is of a regular type, not ghost-locked and has no
				// cell effects.
				if (c.isGhostLock == false && c.cellEffects.Count <= 0)
				{
					if (!cellsAvailable.Contains(c))
					{
						cellsAvailable.Add(c);
					}
				}
			}
		}
	}

	private void GetAvailableCells()
	{
		cellsAvailable.Clear();
		
		Vector2 mapSize = gameLogic.GetPlayerPos();
		// Collects cells within range 1 of the player's board position through the callback.
		gameLogic.GetCellsInRange((int)mapSize.x, (int)mapSize.y, 1,
		delegate(Cell c)
		{
			AddToProperList(c);
			
			return false;
		});
		
		// With no eligible neighbour the skill cancels itself at once and the game stays idle.
		if (cellsAvailable.Count > 0)
		{
			SetWorking(true);
			gameLogic.State = GameLogic.STATE.ST_MAGIC_WORKING;
			
			for (int i = 0; i < cellsAvailable.Count; i++)
			{
				cellsAvailable[i].Select(true);
			}
		}
		else
		{
			SetWorking(false);
			OnDeselect();
			gameLogic.State = GameLogic.STATE.ST_DONOTHING;
		}
	}

	private void Teleport()
	{
		SetWorking(true);
		
		Vector2 mapCell = new Vector2(portalCell.X, portalCell.Y);
		Cell player = gameLogic.FindPlayer();

		// The player's old board slot is emptied first, so the array never holds the player in two
		// places.
		gameLogic.BoardArr[player.X, player.Y] = null;

		// The cell's real type is restored from T_HOLE before it is destroyed.
		portalCell.Type = portalCell.RealType;
		gameLogic.destroyCell(portalCell);

			player.ReplacePosition((int)mapCell.x, (int)mapCell.y);
			player.UpdatePosition();
			
			gameLogic.BoardArr[(int)mapCell.x, (int)mapCell.y] = player;
			
			gameLogic.centerCameraAction(player.transform.position, 2.0f);

		if (portalEffect)
		{
			Destroy(portalEffect);
		}

		portalCell = null;

		cellsAvailable.Clear();
		SetWorking(false);
		OnDeselect();
		if (gameLogic.currentMagicSkill == this)
		{
			gameLogic.currentMagicSkill = null;
		}
		// The state is set after OnDeselect, because OnDeselect only resets ST_MAGIC_WORKING to
		// idle and would not produce ST_BLOWING.
		gameLogic.State = GameLogic.STATE.ST_BLOWING;
	}

	public override void OnHitCell(Cell hitCell)
	{
		if (cellsAvailable.Count > 0)
		{
			// Only a highlighted cell can become the portal. OnDeselect then empties the highlight
			// list, so later hits are ignored until the skill is selected again.
			if (cellsAvailable.Contains(hitCell))
			{
				if (portalCell == null)
				{
					portalCell = hitCell;
					portalCell.Type = Cell.TYPE.T_HOLE;
					
					SetWorking(false);
					OnDeselect();
					gameLogic.State = GameLogic.STATE.ST_DONOTHING;
					
					// The particle handle is kept so Teleport can destroy it.
					portalEffect = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle( ParticleManager.TYPE.Portal, portalCell.transform.position, -1);

					// Charged as a negative addition; with 10 mana and a cost of 4, 6 remains.
					AddMana(-consumeMana);
				}
			}
		}
	}

	public override bool OnWorking()
	{
		return IsWorking();
	}

	/// <summary>
	/// Clear removes highlights but leaves portalCell and its effect in place, so a placed portal
	/// survives Clear.
	/// </summary>
	public override void Clear()
	{
		SetWorking(false);
		for (int i = 0; i < cellsAvailable.Count; i++)
		{
			cellsAvailable[i].Select(false);
		}
		
		cellsAvailable.Clear();
	}
}
