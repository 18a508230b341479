/*
 * Ice-ray marker. Init stores it in the cell's iceRayEffect slot and Remove clears it; it has no
 * turn logic or visuals of its own.
 */
using UnityEngine;

public class CellEffectIceRay : CellEffect {

	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.iceRayEffect = this;
		effectType = CellEffectType.IceRay;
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
			addedOnCell.iceRayEffect = null;
		PlayRemoveEffect();
	}
	
	public override void PlaAddEffect()
	{
	}
	
	public override void PlayRemoveEffect()
	{
	}
}
