/*
 * Sits in its cell's poisonBombEffect slot. RemoveEffect goes through the cell when attached,
 * otherwise straight to Remove, which clears the slot and plays the remove effect.
 */
using UnityEngine;

public class CellEffectPoisonBomb : CellEffect {

	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.poisonBombEffect = this;
		effectType = CellEffectType.PoisonBomb;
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
			addedOnCell.poisonBombEffect = null;
		PlayRemoveEffect();
	}
}
