/*
 * Holds a damage value in its cell's trapEffect slot and clears the slot on Remove.
 */
using UnityEngine;

public class CellEffectTrap : CellEffect {

	public int damage;

	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.trapEffect = this;
		effectType = CellEffectType.Trap;
	}

	public override void Remove()
	{
		base.Remove();
		if (addedOnCell)
			addedOnCell.trapEffect = null;
		PlayRemoveEffect();
	}
}
