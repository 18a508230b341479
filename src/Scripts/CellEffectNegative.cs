/*
 * Links itself to its cell through negativeEffect and unlinks itself on Remove, playing the remove
 * effect.
 */
using UnityEngine;

public class CellEffectNegative : CellEffect {

	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.negativeEffect = this;
		effectType = CellEffectType.Negative;
	}

	public override void Remove()
	{
		base.Remove();
		if (addedOnCell)
			addedOnCell.negativeEffect = null;
		PlayRemoveEffect();
	}
}
