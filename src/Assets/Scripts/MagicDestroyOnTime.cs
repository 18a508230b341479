/*
 * A mana-paid skill that destroys board cells the player hits. Selecting it while the game is idle
 * starts a session and sets the game state to ST_MAGIC_WORKING. Each hit sorts the cell into an
 * enemy list or a regular-cell list, and each regular cell is destroyed at a cost of consumeMana.
 * Running short of mana deselects the skill. On deselect the game moves to ST_BLOWING if anything
 * was destroyed, and otherwise back to idle.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MagicDestroyOnTime : MagicSkill
{
	private float timer;
	private bool wasSmthDestroyed;
	public float consumeTime = 1f;
	private List<Cell> cellsToBlow = new List<Cell>();
	private List<EnemyBeh> enemiesToHit = new List<EnemyBeh>();

	protected override void Start()
	{
		base.Start();
	}

	public override void Init(SkillButton skillButton, GameItem gameItem)
	{
		base.Init(skillButton, gameItem);

		timer = consumeTime;
		cellsToBlow.Clear();
		enemiesToHit.Clear();
		wasSmthDestroyed = false;
	}

	public override void OnSelect()
	{
		// Selection only acts while the game is idle; in any other state the call does nothing.
		if (gameLogic.State == GameLogic.STATE.ST_DONOTHING)
		{
			if (HasMana())
			{
				StartDestruction();
				gameLogic.currentMagicSkill = this;
				skillButton.ShowInUseEffect(true);
			}
			else
			{
				playerLogic.UnSelectInventoryItem(gameItem);
				skillButton.ShowInUseEffect(false);
				Debug.Log("Cant use");
			}
		}
	}

	public override void OnDeselect ()
	{
		StopDestruction();
		playerLogic.UnSelectInventoryItem(gameItem);
		skillButton.ShowInUseEffect(false);
	}

	public bool HasMana()
	{
		return playerLogic.PlayerStats.StatsMana >= consumeMana;
	}

	public void ConsumeMana()
	{
		playerLogic.PlayerStats.StatsMana -= consumeMana;
		playerLogic.UpdateContainerPlayer();
	}

	public void AddMana(int value)
	{
		playerLogic.PlayerStats.StatsMana += value;
		playerLogic.UpdateContainerPlayer();
	}

	/// <summary>
	/// Each list keeps an entry at most once within a single hit; null cells and non-regular,
	/// non-enemy types are dropped.
	/// </summary>
	private void AddToProperList(Cell c)
	{
		if (c != null)
		{
			if (c.Type == Cell.TYPE.T_ENEMY)
			{
				if (!enemiesToHit.Contains(c.enemyBeh))
				{
					enemiesToHit.Add(c.enemyBeh);
				}
			}
			else
			if (c.IsRegularType())
			{
				if (!cellsToBlow.Contains(c))
				{
					cellsToBlow.Add(c);
				}
			}
		}
	}

	public void StartDestruction()
	{
		// Clear resets both lists and the destroyed flag before the session starts, so nothing
		// from an earlier session carries over.
		Clear();
		timer = consumeTime;
		SetWorking(true);
		gameLogic.State = GameLogic.STATE.ST_MAGIC_WORKING;
	}

	public void StopDestruction()
	{
		SetWorking(false);
		// The destroyed flag is cleared here so the next session starts fresh. When nothing was
		// destroyed, the state returns to idle only if it is still ST_MAGIC_WORKING, so a state
		// set elsewhere is left as it is.
		if (wasSmthDestroyed)
		{
			wasSmthDestroyed = false;
			gameLogic.State = GameLogic.STATE.ST_BLOWING;
		}
		else
		if (gameLogic.State == GameLogic.STATE.ST_MAGIC_WORKING)
		{
			gameLogic.State = GameLogic.STATE.ST_DONOTHING;
		}
	}

	public override void OnHitCell(Cell hitCell)
	{
		// Mana is checked before every hit; with StatsMana 3 and consumeMana 5 the hit deselects
		// the skill instead of destroying anything.
		if (!HasMana())
		{
			OnDeselect();
			return;
		}

		AddToProperList(hitCell);

		Cell c = null;
		// The list is drained from its end. A regular hit adds one cell, so one call normally
		// destroys one cell and charges consumeMana once.
		while (cellsToBlow.Count > 0)
		{
			c = cellsToBlow[cellsToBlow.Count-1];
			if (c != null)
			{
				gameLogic.destroyCell(c);
				ConsumeMana();
				wasSmthDestroyed = true;
			}
			cellsToBlow.RemoveAt(cellsToBlow.Count - 1);
		}

		EnemyBeh eb = null;
		while (enemiesToHit.Count > 0)
		{
            eb = enemiesToHit[enemiesToHit.Count - 1];
            Debug.Log("Hit enemy?");
			enemiesToHit.RemoveAt(enemiesToHit.Count - 1);
		}
	}

	public override bool OnWorking()
	{
		// The mana check also runs while the skill is working, so the skill ends even when no
		// further cell is hit.
		if (!HasMana())
		{
			OnDeselect();
			return false;
		}
		
		return isWorking;
	}

	public override void Clear()
	{
		SetWorking(false);

		timer = consumeTime;
		cellsToBlow.Clear();
		enemiesToHit.Clear();
		wasSmthDestroyed = false;
	}
}
