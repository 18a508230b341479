/*
 * Occupies its cell's stoneEffect slot. Removal goes through the cell when attached, otherwise
 * directly through Remove.
 */
using UnityEngine;

public class CellEffectStone : CellEffect {

	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.stoneEffect = this;
		effectType = CellEffectType.Stone;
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
			addedOnCell.stoneEffect = null;
		PlayRemoveEffect();
	}
}
