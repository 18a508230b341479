/*
 * Hero lure marker. Init stores it in the cell's lureHeroEffect slot and Remove clears it; it has
 * no turn logic or visuals of its own.
 */
using UnityEngine;

public class CellEffectLureHero : CellEffect {
	
	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.lureHeroEffect = this;
		effectType = CellEffectType.LureHero;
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
			addedOnCell.lureHeroEffect = null;
		PlayRemoveEffect();
	}
	
	public override void PlaAddEffect()
	{
	}
	
	public override void PlayRemoveEffect()
	{
	}
}
