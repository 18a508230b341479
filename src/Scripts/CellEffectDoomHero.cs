/*
 * Hero doom marker. Init stores it in the cell's doomHeroEffect slot and Remove clears it; it has
 * no turn logic or visuals of its own.
 */
using UnityEngine;

public class CellEffectDoomHero : CellEffect {

	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.doomHeroEffect = this;
		effectType = CellEffectType.DoomHero;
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
			addedOnCell.doomHeroEffect = null;
		PlayRemoveEffect();
	}

	public override void PlaAddEffect()
	{
	}
	
	public override void PlayRemoveEffect()
	{
	}
}
