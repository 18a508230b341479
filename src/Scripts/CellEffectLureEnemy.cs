/*
 * Marks a lured enemy's cell. Init stores it in lureEnemyEffect and, when an enemy is there,
 * remembers it and calls SpotPlayerAction(false). Removal also clears the cell's lureTargetEffect
 * link when an enemy was recorded.
 */
using UnityEngine;

public class CellEffectLureEnemy : CellEffect {

	private EnemyBeh enemy = null;
	
	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.lureEnemyEffect = this;
		effectType = CellEffectType.LureEnemy;
		gameObject.SetActive(true);
		if (addOn.enemyBeh != null)
		{
			enemy = addOn.enemyBeh;
			addOn.enemyBeh.SpotPlayerAction(false);
		}
	}
	
	public void RemoveEffect()
	{
		if (addedOnCell)
		{
			// The lure link is cleared before the cell removes the effect, so the link is gone
			// even if the cell never calls Remove.
			if (enemy)
				addedOnCell.lureTargetEffect = null;
			addedOnCell.RemoveEffect(this);
		}
		else
			Remove();
	}
	
	public override void Remove()
	{
		base.Remove();
		if (addedOnCell)
		{
			addedOnCell.lureEnemyEffect = null;
			if (enemy)
				addedOnCell.lureTargetEffect = null;
		}
		PlayRemoveEffect();
	}
	
	public override void PlaAddEffect()
	{
	}
	
	public override void PlayRemoveEffect()
	{
	}
}
