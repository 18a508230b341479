/*
 * Passive skill that revives the player up to MAX_USE_COUNT times. When the player dies with
 * health at or below zero, it adds MaxHealth to health. It then disables input for four seconds,
 * and after five seconds refills empty board spots and moves the game to the end of the round.
 */
using UnityEngine;
using System;

#region Spells - Passives
[System.Serializable]
public class PlayerSkill_PhoenixFeather : PlayerSkillBase
{	
	
	public int MAX_USE_COUNT = 1;
	/// <summary>
	/// Uses left, reset to MAX_USE_COUNT by Initialize and CopyStats.
	/// </summary>
	int useCount = 0;


	public override void Initialize (GameItem gameItem)
	{
		base.Initialize (gameItem);
		isPassive = true;
		useCount = MAX_USE_COUNT;
		MonoBehaviourSingleton<PortraitEffectsIcons>.Instance.SetIcon(PortraitIconType.Phoenix_feather, true);
	}
	
	public override void CopyStats(PlayerSkillBase preset)
	{
		base.CopyStats (preset);
		MAX_USE_COUNT = (preset as PlayerSkill_PhoenixFeather).MAX_USE_COUNT;	
		useCount = MAX_USE_COUNT;
	}

	public override bool CanUseSkill ()
	{
		if(IsSkillBlocked())
			return false;

		if(useCount <= 0)
			return false;

		return true;
	}
	
	public override void UseSkill()
	{
		
	}

	public override void OnClickSelect()
	{		
		
	}

	public override bool OnDie ()
	{
		if(CanUseSkill())
		{
			if(playerLogic.PlayerStats.StatsHealth <= 0)
			{
				gameLogic.State = GameLogic.STATE.ST_PHOENIX_FEATHER;
				playerLogic.AddHealth((int)playerLogic.PlayerStats.MaxHealth);
				useCount --;

				GameObject particleGO = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Phoenix_feather, playerCell.transform.position);
				particleGO.transform.parent = playerCell.transform;
				
				// Input is re-enabled only if this code disabled it, so an already disabled
				// controller stays off.
				bool enabled = MonoBehaviourSingleton<InputController>.Instance.enabled;
				if(enabled)	
				{
					MonoBehaviourSingleton<InputController>.Instance.enabled = false;
					gameLogic.InvokeAfterTime(4, ()=>{
						MonoBehaviourSingleton<InputController>.Instance.enabled = true;
					});
				}

				// Once the last use is spent, the icon is hidden and the button is locked.
				if(useCount == 0)
				{
					MonoBehaviourSingleton<PortraitEffectsIcons>.Instance.SetIcon(PortraitIconType.Phoenix_feather, false);
					skillButton.SetLocked (true);
				}

				MonoBehaviourSingleton<SndManager>.Instance.PlaySkillPhoenix();

				gameLogic.InvokeAfterTime(5, ()=>{

					gameLogic.FillEmptyBoardSpots();
					gameLogic.State = GameLogic.STATE.ST_ENDROUND;
				});
				// Returns true only when a revival happened.
				return true;
			}
		}

		return false;
	}
}
#endregion
