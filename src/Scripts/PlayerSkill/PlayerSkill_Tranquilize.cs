/*
 * A player skill that puts non-boss enemies near a clicked board position to sleep for MAX_TURNS
 * turns. Clicking the skill button toggles a ready state, which shows a hero effect and switches
 * the game to a magic-working state. Clicking a cell while ready gathers the enemies or ghosts
 * within range of the clicked position. If any are found, resources are consumed and the shot
 * plays at the click, then at each target. After 1.5 seconds each surviving target gets a
 * tranquilize effect and the skill returns to idle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

#region Spells
[System.Serializable]
public class PlayerSkill_Tranquilize : PlayerSkillBase
{
	public int MAX_TURNS = 3;
	public int range = 1;

	public override void Initialize (GameItem gameItem)
	{
		base.Initialize (gameItem);
	}
	 
	public override void CopyStats(PlayerSkillBase preset)
	{
		base.CopyStats (preset);
		
		// The preset must be a PlayerSkill_Tranquilize; otherwise the as-cast yields null and this
		// line throws.
		MAX_TURNS = (preset as PlayerSkill_Tranquilize).MAX_TURNS;
		range = (preset as PlayerSkill_Tranquilize).range;
		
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
		// Once the shot has been fired, clicking again only refreshes the button, so the delayed
		// sequence can't be cancelled.
		if(result == (int) SkillState.UsedReady)
		{
			skillButton.UpdateState(0);
			return;
		}
		

		// Clicking while ready cancels the skill: it returns to idle, removes the hero effect and
		// sets the game back to ST_DONOTHING.
		if(result == (int) SkillState.GetReady)//get ready
		{
			result = (int) SkillState.Idle;
			skillButton.ShowInUseEffect(false);
			gameLogic.State = GameLogic.STATE.ST_DONOTHING;	
			isSelected = false;
			skillButton.UpdateState(0);	

			if(playerCell.tranquilizeHeroEffect)
				playerCell.tranquilizeHeroEffect.RemoveEffect();	

			return;
		}
		

		if(CanUseSkill())
		{			
			isSelected = true;
			if(playerCell.tranquilizeHeroEffect == null)
				MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.TranquilizeHero, playerCell);
			
			skillButton.ShowInUseEffect(true);
			UseSkill();
			skillButton.UpdateState(0);
			DeselectOtherSpells();
		}
	}
	
	
	public override void OnHitCell(Cell hitCell)
	{
		base.OnHitCell (hitCell);
		
		if(result == (int) SkillState.GetReady)
		{
			if(hitCell && (hitCell.Type == Cell.TYPE.T_ENEMY || hitCell.IsRegularType()))
			{
				// The area is centred on the mouse position converted to board coordinates, not on
				// hitCell itself.
				Vector3 worldPos = Camera.main.ScreenToWorldPoint( Input.mousePosition );
				worldPos.z = 0;
				Vector2 pos = Helpers.WorldToBoardPos(worldPos);
				List<EnemyBeh> enemiesToTranqulize = new List<EnemyBeh>();
				gameLogic.GetCellsInRange((int)pos.x, (int)pos.y, range, (Cell c)=>{

					if(c != null)
					{


						// Bosses are skipped and Contains prevents duplicates; the ghost is
						// checked only when the cell's enemyBeh is absent, already listed or a
						// boss.
						if (c.enemyBeh && enemiesToTranqulize.Contains(c.enemyBeh) == false && c.enemyBeh.bossBeh == null)
							enemiesToTranqulize.Add(c.enemyBeh);
						else
						if(c.ghost && enemiesToTranqulize.Contains(c.ghost) == false  && c.ghost.bossBeh == null)
							enemiesToTranqulize.Add(c.ghost);

						return true;
					}

					return false;
				});

				if(enemiesToTranqulize.Count > 0)
				{
					result = (int) SkillState.UsedReady;
					ConsumeResources();
					GameObject particle = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Tranquilize_Shot, worldPos);							
					// Scales the area particle to 1 + 2 × range, so range 1 gives a scale of 3.
					particle.transform.GetChild(0).localScale = new Vector3(1 + (range * 2), 1 + (range * 2), 1 + (range * 2));
					playerLogic.InvokeAfterTime(0.5f, () =>{
						foreach(EnemyBeh e in enemiesToTranqulize)
						{
							// Targets that died during the delay are skipped.
							if(e && !e.IsDeath())
								MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Tranquilize_Shot, e.transform.position);
						}
					});
					playerLogic.InvokeAfterTime(1.5f, ()=>{

						foreach(EnemyBeh e in enemiesToTranqulize)
						{
							if(e && !e.IsDeath())
							{
								// An existing tranquilize effect is reused, and Setup resets its
								// turn count.
								if(e.cell.tranqulizeEffect == null)
									MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Tranquilize, e.cell);
								CellEffectTranqulize tranquilize = e.cell.tranqulizeEffect;
								tranquilize.Setup(MAX_TURNS);	
							}
						}
						result = (int) SkillState.Idle;
						skillButton.ShowInUseEffect(false);
						gameLogic.State = GameLogic.STATE.ST_BLOWING;	
						isSelected = false;
						if(playerCell.tranquilizeHeroEffect)
							playerCell.tranquilizeHeroEffect.RemoveEffect();	
					});
				}
				else 
				{
					// With no targets, the state stays GetReady so the player can pick another
					// cell.
					Debug.Log ("Noting to tranqulize");
				}
			}
			
			
			skillButton.UpdateState(0);
		}
		

	}

}
#endregion
