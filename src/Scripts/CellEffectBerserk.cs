/*
 * Berserk effect. CustomApplyEffect multiplies and adds to the damage of the enemy on the cell and
 * starts a turn countdown. OnEndTurn counts the turns down. When they expire, it restores the
 * enemy's preset damage and removes the effect. The end of the turn in which the effect was
 * applied is skipped.
 */
using UnityEngine;

public class CellEffectBerserk : CellEffect {
	
	[System.NonSerialized]
	public int TURNS_DURATION = 0;
	[System.NonSerialized]
	public int turnsDuration = 0;
	
	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		
		addOn.berserkEffect = this;
		effectType = CellEffectType.Berserk;
		gameObject.SetActive(true);
	}
	
	public void RemoveEffect()
	{
		if (addedOnCell)
			addedOnCell.RemoveEffect(this);
		else
			Remove();
	}
	
	public override void Remove()
	{
		base.Remove();
		if (addedOnCell)
			addedOnCell.berserkEffect = null;
		PlayRemoveEffect();
	}
	
	public void CustomApplyEffect(int turns, float dmgMultiplier = 1.0f, int dmgAdd = 0)
	{
		startCheckNextTurn = true;
		// TURNS_DURATION keeps the starting length; a value of 0 or less makes OnEndTurn ignore
		// the countdown entirely.
		TURNS_DURATION = turnsDuration = turns;
		
		if (addedOnCell.enemyBeh)
		{
			addedOnCell.enemyBeh.MultiplayDamage(dmgMultiplier);
			addedOnCell.enemyBeh.AddDamage(dmgAdd, dmgAdd, dmgAdd, dmgAdd, dmgAdd);
		}
	}
	
	public override void OnEndTurn()
	{
		if (TURNS_DURATION <= 0)
			return;
		
		// This skips the first call after applying, so 2 turns means turnsDuration drops to 1 on
		// the second call and the effect is removed on the third.
		if (startCheckNextTurn)
		{
			startCheckNextTurn = false;
			return;
		}
		
		if (turnsDuration > 0)
		{
			turnsDuration--;
			if (turnsDuration <= 0)
			{
				if (addedOnCell.enemyBeh != null)
				{
					// Damage is reset by rebuilding the preset stats for the enemy's level rather
					// than undoing the multiplier, so any other damage changes made meanwhile are
					// replaced too.
					EnemyInfo info = new EnemyInfo(addedOnCell.enemyBeh.enemyPreset, addedOnCell.enemyBeh.level, GameLogic.Instance.enemyPresetManager.scaleFactor);
					addedOnCell.enemyBeh.SetDamage(info.Damage, info.DmgFire, info.DmgPoison, info.DmgIce, info.DmgLighting);
				}
				
				RemoveEffect();
			}
		}
	}
	
	public override void PlaAddEffect()
	{
		if (addedOnCell && addedOnCell.enemyBeh && addedOnCell.enemyBeh.bossBeh)
		{
			// On a boss, the first child visual is swapped for a Boss_Absorb_Red particle parented
			// to this effect.
			Destroy(transform.GetChild(0).gameObject);
			
			GameObject obj = null;
			obj = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Absorb_Red, transform.position, -1);
			obj.transform.parent = transform;
		}
		else
		{
			MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Berserk, transform.position, -1);
		}
	}
	
	public override void PlayRemoveEffect()
	{
	}
}
