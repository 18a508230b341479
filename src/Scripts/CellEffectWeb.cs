/*
 * Sits in its cell's webEffect slot. Removal goes through the cell when attached, otherwise
 * straight to Remove.
 */
using UnityEngine;

public class CellEffectWeb : CellEffect {

	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.webEffect = this;
		effectType = CellEffectType.Web;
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
			addedOnCell.webEffect = null;
		PlayRemoveEffect();
	}
}
