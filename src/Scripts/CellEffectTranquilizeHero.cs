/*
 * Links itself as its cell's tranquilizeHeroEffect. RemoveEffect goes through the cell when
 * attached, otherwise straight to Remove, which unlinks it and plays the remove effect.
 */
using UnityEngine;

public class CellEffectTranquilizeHero : CellEffect {

	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.tranquilizeHeroEffect = this;
		effectType = CellEffectType.TranquilizeHero;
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
			addedOnCell.tranquilizeHeroEffect = null;
		PlayRemoveEffect();
	}
}
