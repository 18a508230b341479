/*
 * Counts turns down from Setup and removes itself through the cell when the count runs out. A
 * count of zero never expires by itself.
 */
using UnityEngine;

public class CellEffectTranqulize : CellEffect {

	private int turnsLeft = 0;

	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.tranqulizeEffect = this;
		effectType = CellEffectType.Tranquilize;
	}

	public void Setup(int turns)
	{
		turnsLeft = turns;
	}

	public override void OnEndTurn()
	{
		// When startCheckNextTurn is set, one turn end passes without counting. So Setup(2) then
		// lasts through two later turn ends.
		if (startCheckNextTurn)
		{
			startCheckNextTurn = false;
			return;
		}

		if (turnsLeft > 0)
		{
			turnsLeft--;
			if (turnsLeft <= 0)
				RemoveEffect();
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
			addedOnCell.tranqulizeEffect = null;
		PlayRemoveEffect();
	}
}
