/*
 * Block marker. Init stores it in the cell's blokEffect slot without activating the object, and
 * Remove clears that slot. It plays no visuals.
 */
using UnityEngine;

public class CellEffectBlock : CellEffect {

	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.blokEffect = this;
		effectType = CellEffectType.Block;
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
			addedOnCell.blokEffect = null;
		PlayRemoveEffect();
	}
	
	public override void PlaAddEffect()
	{
	}
	
	public override void PlayRemoveEffect()
	{
	}
}
