/*
 * Health modifier tied to the enemy on its cell, and to the player when the player stands there.
 * It carries addValue and hitValue, which this class never reads itself. Init cancels any earlier
 * health modifier on each target, so only one stays active. Each Use spends a charge and removes
 * the effect after USE_COUNT uses.
 */
using UnityEngine;

public class CellEffectHealthModifier : CellEffect {

	private PlayerLogic player = null;
	private EnemyBeh enemy = null;
	public int addValue = 15;
	public int hitValue = 5;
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
			if (enemy.healthModifier != null)
			{
				enemy.healthModifier.RemoveEffect();
			}
			enemy.healthModifier = this;
		}
		
		// setup player
		if (PlayerLogic.Instance.playerCell == addedOnCell)
		{
			player = PlayerLogic.Instance as PlayerLogic;
			if (player)
			{
				// already modified => cancel
				if (player.healthModifier != null)
				{
					player.healthModifier.RemoveEffect();
				}
				player.healthModifier = this;
			}
		}
		
		useCount = USE_COUNT;
	}
	
	public void ResetEffect()
	{
		// This refills the charges without changing which targets hold the effect.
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
			player.healthModifier = null;
		if (enemy)
			enemy.healthModifier = null;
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
}
