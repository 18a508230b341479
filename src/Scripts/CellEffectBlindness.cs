/*
 * Blindness on a cell. Init stores it in the cell's blindnessEffect slot, shows the object and
 * calls SpotPlayerAction(false) on any enemy there. Remove clears the slot; no visuals play.
 */
using UnityEngine;

public class CellEffectBlindness : CellEffect {

	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.blindnessEffect = this;
		effectType = CellEffectType.Blindness;
        gameObject.SetActive(true);

		//block enemy attack
		if (addOn.enemyBeh != null)
		{
			addOn.enemyBeh.SpotPlayerAction(false);
		}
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
			addedOnCell.blindnessEffect = null;
		PlayRemoveEffect();
	}
	
	public override void PlaAddEffect()
	{
	}
	
	public override void PlayRemoveEffect()
	{
	}
}
