/*
 * Links itself as its cell's smokeEffect; unlike its siblings, it assigns no effectType here.
 */
using UnityEngine;

public class CellEffectSmoke : CellEffect {

	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.smokeEffect = this;
	}

	public override void Remove()
	{
		base.Remove();
		if (addedOnCell)
			addedOnCell.smokeEffect = null;
		PlayRemoveEffect();
	}
}
