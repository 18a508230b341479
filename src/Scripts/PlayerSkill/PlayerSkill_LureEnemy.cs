/*
 * Targeted skill that places a lure target on an empty regular cell and marks enemies within
 * lureRange that can be lured, registering each one with the target's effect. Casting sets turns
 * to MAX_TURNS + 1. Every OnTurnEnd counts this down and rescans around the target for newly
 * arrived enemies until the count reaches zero, when ClearLure removes all lure effects.
 * enemiesToLure and lastLureTargetCell hold the state shared by the cast, the per-turn rescan and
 * the cleanup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

#region Spells
[System.Serializable]
public class PlayerSkill_LureEnemy : PlayerSkillBase
{
	public int MAX_TURNS = 3;
	public int lureRange = 5;
	/// <summary>
	/// Runtime-only lure state, not kept when the skill is serialized.
	/// </summary>
	[NonSerialized]
	private Cell						lastLureTargetCell;
	[NonSerialized]
	private List<EnemyBeh>				enemiesToLure = new List<EnemyBeh>();

	public override void Initialize (GameItem gameItem)
	{
		base.Initialize (gameItem);
		isOnCellHit = true;
	}

	public override void CopyStats(PlayerSkillBase preset)
	{
		base.CopyStats (preset);
		lureRange = (preset as PlayerSkill_LureEnemy).lureRange;
		MAX_TURNS = (preset as PlayerSkill_LureEnemy).MAX_TURNS;
	}

	public override bool CanUseSkill ()
	{
		return base.CanUseSkill ();
		
	}
	
	public override void UseSkill()
	{
		result = (int) SkillState.GetReady;
		gameLogic.State = GameLogic.STATE.ST_MAGIC_WORKING;
	}

	public override void OnClickSelect()
	{		
		if(result == (int) SkillState.UsedReady)
		{
			skillButton.UpdateState(turns);
			return;
		}

		if(result == (int) SkillState.GetReady)//get ready
		{
			result = (int) SkillState.Idle;
			skillButton.ShowInUseEffect(false);
			gameLogic.State = GameLogic.STATE.ST_DONOTHING;	
			isSelected = false;
			skillButton.UpdateState(turns);
		
			if(playerCell.lureHeroEffect)
				playerCell.lureHeroEffect.RemoveEffect();				
			return;
		}

		if(CanUseSkill())
		{			
			isSelected = true;
			skillButton.ShowInUseEffect(true);
			UseSkill();
			if(playerCell.lureHeroEffect == null)
				MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.LureHero, playerCell);

			skillButton.UpdateState(turns);
			DeselectOtherSpells();
		}
	}

	public override void ForceDeselect()
	{
		base.ForceDeselect ();
		
		if(playerCell.lureHeroEffect)
			playerCell.lureHeroEffect.RemoveEffect();		
	}

	/// <summary>
	/// Returns the skill to idle and removes lure effects from the lured enemies still present and
	/// from the target cell; null entries are skipped.
	/// </summary>
	public void ClearLure()
	{		
		turns = 0;
				
		skillButton.ShowInUseEffect(false);
		isSelected = false;
		result = (int) SkillState.Idle;
		isActivated = false;
		for(int n = 0 ; n < enemiesToLure.Count ; n++)
		{
			if(enemiesToLure[n] != null && enemiesToLure[n].cell.lureEnemyEffect)
			{					
				enemiesToLure[n].cell.lureEnemyEffect.RemoveEffect();
			}
		}
		enemiesToLure.Clear();
		
		if(lastLureTargetCell && lastLureTargetCell.lureTargetEffect != null)
			lastLureTargetCell.lureTargetEffect.RemoveEffect();
	
	}

	public override void OnTurnEnd ()
	{
		base.OnTurnEnd ();

		// With MAX_TURNS 3, turns starts at 4: the next three turn ends leave 3, 2 and 1 and each
		// rescans, and the fourth reaches 0 and clears the lure.
		if(turns > 0)
		{
			turns --;
			if(turns == 0)
			{			
				ClearLure();
			}
			else
			{
				Vector2 pos = lastLureTargetCell.GetPos();
				gameLogic.GetCellsInRange((int)pos.x, (int)pos.y, lureRange, (Cell c)=>{
					
					// Only enemies not yet listed and without a lure effect are added, so each
					// enemy is marked and registered once per lure.
					if(c && c.enemyBeh != null 
					        && c.Type == Cell.TYPE.T_ENEMY 
					        && c.enemyBeh.CanBeLure() 
					        && c.lureEnemyEffect == null
					        && enemiesToLure.Contains(c.enemyBeh) == false)
					{						
						MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.LureEnemy, c);						
						enemiesToLure.Add(c.enemyBeh);
						lastLureTargetCell.lureTargetEffect.AddEnemyToLure(c.enemyBeh);
						return true;
					}
					return false;	
				});

			}
			
			skillButton.UpdateState(turns);
		}
	}

	public override void OnHitCell(Cell hitCell) {
		base.OnHitCell(hitCell);
		// Casting needs the ready state and an empty regular cell: enemy cells, ghost-locked cells
		// and cells holding an enemy are ignored.
		if (result != (int) SkillState.GetReady || !hitCell ||
		    hitCell.Type == Cell.TYPE.T_ENEMY || hitCell.isGhostLock ||
		    hitCell.enemyBeh != null || !hitCell.IsRegularType()) return;
		ConsumeResources();
		// The scan centre comes from the pointer position at hit time, converted to board
		// coordinates and captured for the delayed callback.
		var worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		worldPos.z = 0;
		var pos = Helpers.WorldToBoardPos(worldPos);
		result = (int) SkillState.UsedReady;
		turns = MAX_TURNS + 1;
		isActivated = true;
		MonoBehaviourSingleton<ParticleManager>.Instance.FireBoss1(playerCell.transform.position,
			hitCell.transform.position, Color.grey, 0.0f,
			() => {
				// When the shot lands, effects from any earlier lure are removed before the new
				// target is set up, so only one lure is active.
				for (var n = 0; n < enemiesToLure.Count; n++) {
					if (enemiesToLure[n] != null && enemiesToLure[n].cell.lureEnemyEffect) {
						enemiesToLure[n].cell.lureEnemyEffect.RemoveEffect();
					}
				}

				enemiesToLure.Clear();

				if (lastLureTargetCell && lastLureTargetCell.lureTargetEffect)
					lastLureTargetCell.lureTargetEffect.RemoveEffect();

				if (hitCell.lureTargetEffect != null)
					hitCell.lureTargetEffect.RemoveEffect();
				MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.LureTarget, hitCell);
				MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Lure_Shot,
					hitCell.transform.position);
				lastLureTargetCell = hitCell;
				gameLogic.GetCellsInRange((int) pos.x, (int) pos.y, lureRange, (Cell c) => {
					if (c && c.enemyBeh != null
					         && c.Type == Cell.TYPE.T_ENEMY
					         && c.enemyBeh.CanBeLure()) {
						if (enemiesToLure.Contains(c.enemyBeh) == false) {
							enemiesToLure.Add(c.enemyBeh);
						}
						skillButton.UpdateState(turns);
						skillButton.SkillClicked();
						return true;
					}
					skillButton.UpdateState(turns);
					skillButton.SkillClicked();
					return false;
				});

				// Each gathered enemy gets a fresh lure effect, shares the target cell's effect
				// and is registered with it.
				for (var n = 0; n < enemiesToLure.Count; n++) {
					if (enemiesToLure[n].cell.lureEnemyEffect) {
						enemiesToLure[n].cell.lureEnemyEffect.RemoveEffect();
					}

					MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.LureEnemy,
						enemiesToLure[n].cell);
					enemiesToLure[n].cell.lureTargetEffect = hitCell.lureTargetEffect;
					lastLureTargetCell.lureTargetEffect.AddEnemyToLure(enemiesToLure[n]);
				}

				MonoBehaviourSingleton<SndManager>.Instance.PlayLure();
				// After one second the skill returns to idle and the game to the blowing state.
				playerLogic.InvokeAfterTime(1, () => {
					result = (int) SkillState.Idle;
					skillButton.ShowInUseEffect(false);
					gameLogic.State = GameLogic.STATE.ST_BLOWING;
					isSelected = false;

					if (playerCell.lureHeroEffect)
						playerCell.lureHeroEffect.RemoveEffect();
				});
			});
		skillButton.UpdateState(turns);
		skillButton.SkillClicked();
	}
}
#endregion
