/*
 * Fills its cell's tesseraktEffect slot. RemoveEffect goes through the cell when attached,
 * otherwise to Remove, which clears the slot and plays the remove effect.
 */
using UnityEngine;

public class CellEffectTesserakt : CellEffect {

	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.tesseraktEffect = this;
		effectType = CellEffectType.TesseraktEffect;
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
			addedOnCell.tesseraktEffect = null;
		PlayRemoveEffect();
	}
}
