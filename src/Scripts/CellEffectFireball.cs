/*
 * Fireball marker. Init stores it in the cell's fireballEffect slot and Remove clears it; it has
 * no turn logic or visuals of its own.
 */
using UnityEngine;

public class CellEffectFireball : CellEffect {

	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.fireballEffect = this;
		effectType = CellEffectType.Fireball;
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
			addedOnCell.fireballEffect = null;
		PlayRemoveEffect();
	}
	
	public override void PlaAddEffect()
	{
	}
	
	public override void PlayRemoveEffect()
	{
	}
}
