/*
 * Electric-shock marker. Init stores it in the cell's electricShockEffect slot and Remove clears
 * it; it carries no turn logic or visuals of its own.
 */
using UnityEngine;

public class CellEffectElectricShock : CellEffect {

	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.electricShockEffect = this;
		effectType = CellEffectType.ElectricShock;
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
			addedOnCell.electricShockEffect = null;
		PlayRemoveEffect();
	}
	
	public override void PlaAddEffect()
	{
	}
	
	public override void PlayRemoveEffect()
	{
	}
}
