/*
 * Carries a special type and a damage type in its cell's powerEffect slot. RemoveEffect goes
 * through the cell when attached, otherwise directly to Remove, which clears the slot and plays
 * the remove effect.
 */
using UnityEngine;

public class CellEffectPower : CellEffect {

	public Cell.SPECIALTYPE specialType = Cell.SPECIALTYPE.NONE;
	public DamageType damageType = DamageType.None;

	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.powerEffect = this;
		effectType = CellEffectType.Power;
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
			addedOnCell.powerEffect = null;
		PlayRemoveEffect();
	}
}
