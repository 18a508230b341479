/*
 * Links itself as its cell's telekinesisHeroEffect. RemoveEffect goes through the cell when
 * attached, otherwise straight to Remove, which unlinks it and plays the remove effect.
 */
using UnityEngine;

public class CellEffectTelekinesisHero : CellEffect {

	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.telekinesisHeroEffect = this;
		effectType = CellEffectType.TelekinesisHeroEffect;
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
			addedOnCell.telekinesisHeroEffect = null;
		PlayRemoveEffect();
	}
}
