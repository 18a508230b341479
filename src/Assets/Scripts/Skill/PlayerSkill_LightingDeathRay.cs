/*
 * A targeted strike: a click arms the skill (result 1) and puts an electric-shock effect on the
 * player cell, and the next cell hit strikes the area around the pointer. OnHitCell collects cells
 * and enemies within range through AddToProperList. It breaks freeze or stone effects, destroys
 * regular cells, and hurts each enemy with magic damage equal to half of max mana. If anything was
 * hit, resources are paid and result becomes 2. Two seconds later a delayed callback resets the
 * skill and moves the board to the blowing state. Clicking again while armed cancels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlayerSkill_LightingDeathRay : PlayerSkillBase {
	private List<EnemyBeh> enemiesToHit = new List<EnemyBeh>();

	private List<Cell> cellsToBlow = new List<Cell>();

	public int damage = 10;

	/// <summary>
	/// Radius passed to GetCellsInRange around the board position under the pointer.
	/// </summary>
	public int range = 1;

	public override void Initialize(GameItem gameItem)
	{
		base.Initialize(gameItem);

		//request callback to OnHitCell
		isOnCellHit = true;
	}

	public override void CopyStats(PlayerSkillBase preset)
	{
		base.CopyStats(preset);

		damage = (preset as PlayerSkill_LightingDeathRay).damage;
		range = (preset as PlayerSkill_LightingDeathRay).range;
	}

	public override bool CanUseSkill()
	{
		return base.CanUseSkill();
	}

	public override void UseSkill()
	{
		result = 1; //step 1
		gameLogic.State = GameLogic.STATE.ST_MAGIC_WORKING; //this is so that other magics don't work at the same time

		skillButton.UpdateState();
	}

	public int GetDamage()
	{
		// Scales with max mana and truncates; for example, MaxMana 25 gives 12.5, which becomes
		// 12.
		return (int)(MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats.MaxMana * 0.5f);
	}

	public override string GetStringDmg()
	{
		return GetDamage().ToString();
	}

	public override void OnClickSelect()
	{
		// Result 2 lasts until the delayed callback in OnHitCell resets it, so clicks only refresh
		// the button.
		if (result == 2)
		{
			// in result == 2 the player is waiting for the skill to finish before getting back control
			skillButton.UpdateState();
			
			return;
		}
		
		// A second click while armed cancels without cost and hands the board back to the idle
		// state.
		if (result == 1)
		{
			result = 0;
			skillButton.ShowInUseEffect(false);
			gameLogic.State = GameLogic.STATE.ST_DONOTHING;
			isSelected = false;
			
			// disable skill blocker after not using skill
			skillButton.UpdateState();
			
			if (playerCell.electricShockEffect) playerCell.electricShockEffect.RemoveEffect();
		}
		else if (CanUseSkill())
		{
			isSelected = true;
			skillButton.ShowInUseEffect(true);
			UseSkill();
			
			// enable skill blocker during skill use
			skillButton.UpdateState();
			
			if (playerCell.electricShockEffect == null) MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.ElectricShock, playerCell, true);

			DeselectOtherSpells();
		}
	}

	public override void ForceDeselect()
	{
		base.ForceDeselect();

		// remove electric shock effect
		if (playerCell.electricShockEffect) playerCell.electricShockEffect.RemoveEffect();
	}

	public override void OnHitCell(Cell hitCell)
	{
		if (hitCell == null) return;

		base.OnHitCell(hitCell);
		if (result == 1)
		{
			cellsToBlow.Clear();
			enemiesToHit.Clear();
			// && binds tighter than ||, so this passes for an enemy cell or for any regular cell.
			if (hitCell && hitCell.Type == Cell.TYPE.T_ENEMY || hitCell.IsRegularType())
			{
				if (gameLogic.IsOnlineGame()) gameLogic.networkGame.StartTurn();

				// The strike centre comes from the mouse position, not from hitCell's coordinates;
				// z is zeroed before converting to board coordinates.
				Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				position.z = 0f;
				Vector2 vector = Helpers.WorldToBoardPos(position);
				gameLogic.GetCellsInRange((int)vector.x, (int)vector.y, range, delegate(Cell c)
				{
					AddToProperList(c);
					return false;
				});
				bool flag = false;
				foreach (Cell item in cellsToBlow)
				{
					// flag2 stays true only for cells without freeze or stone; such covered cells
					// lose their cover this time instead of being destroyed.
					bool flag2 = true;
					if (item.Type == Cell.TYPE.T_MANA)
					{
						// Hit mana cells are set to add no points, but a frozen one gets
						// canAddPoints back when its freeze is removed.
						item.canAddPoints = false;
					}
					if (item.freezeEffect)
					{
						gameLogic.RemoveFrozenPlace(item.X, item.Y);
						gameLogic.AddQuestValue(QuestType.Q_RemoveEffect, (int)item.freezeEffect.effectType);
						item.freezeEffect.RemoveEffect();
						item.canAddPoints = true;
						flag2 = false;
					}
					if (item.stoneEffect != null)
					{
						item.stoneEffect.RemoveEffect();
						flag2 = false;
					}
					if (item.IsRegularType() && flag2)
					{
						if (gameLogic.IsOnlineGame())
						{
							gameLogic.networkGame.AddCellToDestroy(new Vector2(item.X, item.Y));
						}
						gameLogic.destroyCell(item);
					}
					// Every collected cell counts as a hit, including chests and covered cells
					// that were not destroyed.
					flag = true;
				}
				// destroys enemies && bosses
				foreach (EnemyBeh item2 in enemiesToHit)
				{
					HitInfo hitInfo = new HitInfo();
					// The whole magic damage goes in the last SetDamage slot.
					hitInfo.SetDamage(0, 0, 0, 0, GetDamage());
					hitInfo.itemId = id;
					hitInfo.itemType = Item.TYPE.MAGIC;
					item2.DoHurt(hitInfo, true);
					item2.SpotPlayerAction(true);
					flag = true;
				}
				// If nothing was collected, result stays 1 and no cost is paid, so the skill stays
				// armed for another hit.
				if (flag)
				{
					ConsumeResources();
					result = 2;
					MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.ElectricShock, position);
					playerLogic.InvokeAfterTime(2f, delegate
					{
						result = 0;
						isSelected = false;
						skillButton.ShowInUseEffect(false);
						gameLogic.State = GameLogic.STATE.ST_BLOWING;
						
						if (playerCell.electricShockEffect) playerCell.electricShockEffect.RemoveEffect();
					});
					MonoBehaviourSingleton<SndManager>.Instance.PlayCellElectric();
					if (gameLogic.IsOnlineGame()) gameLogic.networkGame.AddAnimToSpawn(position, 0, "LB", string.Empty);
				}
			}
			skillButton.UpdateState();
		}
	}

	/// <summary>
	/// Enemies are deduplicated by their EnemyBeh, so an enemy covering several cells is hurt once;
	/// a ghost is used when the cell has no EnemyBeh. Other cells are collected if they are
	/// regular, stone-covered or a chest.
	/// </summary>
	private void AddToProperList(Cell c)
	{
		if (c != null)
		{
			if (c.Type == Cell.TYPE.T_ENEMY)
			{
				if (c.enemyBeh != null)
				{
					if (!enemiesToHit.Contains(c.enemyBeh))
					{
						enemiesToHit.Add(c.enemyBeh);
					}
				}
				else if (c.ghost != null && !enemiesToHit.Contains(c.ghost))
				{
					enemiesToHit.Add(c.ghost);
				}
			}
			else if ((c.IsRegularType() || c.stoneEffect != null || c.Type == Cell.TYPE.T_CHEST) && !cellsToBlow.Contains(c))
			{
				cellsToBlow.Add(c);
			}
		}
	}
}
