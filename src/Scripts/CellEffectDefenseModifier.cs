/*
 * Defense modifier bound to the enemy on its cell, and to the player when the player stands there.
 * Init cancels any earlier defense modifier on each target, so a target holds only one. Use spends
 * one of USE_COUNT charges and removes the effect at zero. GetDamage scales a damage value by
 * attackMultiplier.
 */
using UnityEngine;

public class CellEffectDefenseModifier : CellEffect {
	
	private PlayerLogic player = null;
	private EnemyBeh enemy = null;
	public float attackMultiplier = 0.5f;
	private int useCount = 2;
	public int USE_COUNT = 2;
	
	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		
		// setup enemy
		enemy = addOn.GetComponent<EnemyBeh>() as EnemyBeh;
		
		if (enemy)
		{
			// already modified => cancel
			if (enemy.defenseModifier != null)
			{
				enemy.defenseModifier.RemoveEffect();
			}
			enemy.defenseModifier = this;
		}
		
		// setup player
		if (PlayerLogic.Instance.playerCell == addedOnCell)
		{
			player = PlayerLogic.Instance as PlayerLogic;
			if (player)
			{
				// already modified => cancel
				if (player.defenseModifier != null)
				{
					player.defenseModifier.RemoveEffect();
				}
				player.defenseModifier = this;
			}
		}
		
		useCount = USE_COUNT;
	}
	
	public void ResetEffect()
	{
		useCount = USE_COUNT;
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
		if (player)
			player.defenseModifier = null;
		if (enemy)
			enemy.defenseModifier = null;
		PlayRemoveEffect ();
	}
	
	public override void PlaAddEffect()
	{
	}
	
	public override void PlayRemoveEffect()
	{
		
	}
	
	public override void Use()
	{
		base.Use();
		useCount--;
		if (useCount <= 0)
			RemoveEffect();
	}
	
	public int GetDamage(int realDamage)
	{
		// The cast truncates, so 7 damage at the default 0.5 gives 3.5, returned as 3.
		return (int)(realDamage*attackMultiplier);
	}
}
