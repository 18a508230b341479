/*
 * Links itself to its cell as philosopherStoneEffect. RemoveEffect goes through the cell when
 * attached, otherwise straight to Remove, which unlinks it and plays the remove effect.
 */
using UnityEngine;

public class CellEffectPhilosopherStone : CellEffect {

	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.philosopherStoneEffect = this;
		effectType = CellEffectType.PhilosopherStone;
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
			addedOnCell.philosopherStoneEffect = null;
		PlayRemoveEffect();
	}
}
