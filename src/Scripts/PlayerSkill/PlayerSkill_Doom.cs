/*
 * Targeted skill that marks a non-boss enemy with a doom effect set up with MAX_TURNS and
 * damageFactor. The button toggles between idle and ready. A cell hit while ready spends the
 * skill's resources, and after a short delay applies the effect and returns the game to the
 * blowing state. The result field carries this state and holds off further casts while one is in
 * flight.
 */
using UnityEngine;


#region Spells

[System.Serializable]
public class PlayerSkill_Doom : PlayerSkillBase
{
	public int MAX_TURNS = 3;
	public float  damageFactor = 0.3f;	

	public override void Initialize (GameItem gameItem)
	{
		base.Initialize (gameItem);
		isOnCellHit = true;
	}
	
	public override void CopyStats(PlayerSkillBase preset)
	{
		base.CopyStats (preset);
		damageFactor = (preset as PlayerSkill_Doom).damageFactor;
		MAX_TURNS = (preset as PlayerSkill_Doom).MAX_TURNS;
	}

	public override bool CanUseSkill ()
	{
		return base.CanUseSkill ();
	}
	
	public override void UseSkill()
	{
		result = (int) SkillState.GetReady;
	}

	public override void OnClickSelect()
	{		
		// While a cast waits on its delayed callback, clicks only refresh the button.
		if(result == (int) SkillState.UsedReady)
		{
			skillButton.UpdateState(0);
			return;
		}
		

		// A second click while ready cancels the cast and removes the hero effect.
		if(result == (int) SkillState.GetReady)//get ready
		{			
			result = (int) SkillState.Idle;
			skillButton.ShowInUseEffect(false);
			gameLogic.State = GameLogic.STATE.ST_DONOTHING;	
			isSelected = false;
			if(playerCell.doomHeroEffect)
				playerCell.doomHeroEffect.RemoveEffect();	

			skillButton.UpdateState(0);
			return;
		}
		
		if(CanUseSkill())
		{
			if(playerCell.doomHeroEffect == null)
				MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.DoomHero, playerCell);

			isSelected = true;
			skillButton.ShowInUseEffect(true);
			UseSkill();
			skillButton.UpdateState(0);
			DeselectOtherSpells();
		}
	}
	
	
	
	public override void OnHitCell(Cell hitCell)
	{
		base.OnHitCell (hitCell);
		
		// Setting UsedReady before the 0.75 second delay stops another hit from casting again; the
		// callback returns the state to Idle.
		if(result == (int) SkillState.GetReady && hitCell && hitCell.enemyBeh && hitCell.enemyBeh.bossBeh == null)
		{	
			ConsumeResources();
			EnemyBeh enemy = hitCell.enemyBeh;				
			result = (int) SkillState.UsedReady;				
			GameObject go = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Doom_Init, enemy.transform.position);
			go.transform.parent = enemy.transform;
			enemy.SpotPlayerAction(true);
			playerLogic.InvokeAfterTime(0.75f, ()=>{
				
				// An existing doom effect is reused and set up again instead of adding a second
				// one.
				if(enemy.cell.doomEffect == null)
					MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Doom, enemy.cell);
				CellEffectDoom doom = enemy.cell.doomEffect;	
				doom.Setup(MAX_TURNS, damageFactor);
				result = (int) SkillState.Idle;
				gameLogic.State = GameLogic.STATE.ST_BLOWING;
				isSelected = false;
				skillButton.ShowInUseEffect(false);
				if(playerCell.doomHeroEffect)
					playerCell.doomHeroEffect.RemoveEffect();				
			});

			MonoBehaviourSingleton<SndManager>.Instance.PlayDoom();
			skillButton.UpdateState(0);
		}
	}


	public override void ForceDeselect ()
	{
		base.ForceDeselect ();
		if(playerCell.doomHeroEffect)
			playerCell.doomHeroEffect.RemoveEffect();
	}
}
#endregion
