/*
 * Hero earth-cage marker. Init stores it in the cell's earthCageHeroEffect slot and Remove clears
 * it; it carries no turn logic or visuals itself.
 */
using UnityEngine;

public class CellEffectEarthCageHero : CellEffect {

	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.earthCageHeroEffect = this;
		effectType = CellEffectType.EarthCageHero;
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
			addedOnCell.earthCageHeroEffect = null;
		PlayRemoveEffect();
	}
	
	public override void PlaAddEffect()
	{
	}
	
	public override void PlayRemoveEffect()
	{
	}
}
