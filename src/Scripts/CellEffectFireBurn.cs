/*
 * Burn effect that fades over a set number of turns. SetParams sets the damage and the duration.
 * Every OnEndTurn after the first skipped one lowers the remaining turns, and also the sprite
 * alpha when useAlpha is set, removing the effect at zero. A duration of 0 never expires. Init
 * restores full opacity.
 */
using UnityEngine;

public class CellEffectFireBurn : CellEffect {

	public int MAX_TURNS = 0;
	private int turnsLeft = 0;
	private SpriteRenderer sr;
	public float Damage = 0f;
	private bool useAlpha = true;
	
	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.fireBurnEffect = this;
		effectType = CellEffectType.FireBurn;
		sr = GetComponentInChildren<SpriteRenderer>(true);
		Color c = sr.color;
		c.a = 1.0f;
		sr.color = c; 
		// This keeps the burn sprite drawn above the cell's own sprite.
		if (addOn.SpriteRen && addOn.SpriteRen.sortingOrder>=sr.sortingOrder)
			/*reset sorting order*/sr.sortingOrder = addOn.SpriteRen.sortingOrder+1;
	}

	public void SetParams(float d, int turnsLeft, bool startCheckNextTurn = true, bool useAlpha = true)
	{
		MAX_TURNS = turnsLeft;
		this.turnsLeft = MAX_TURNS;
		this.startCheckNextTurn = startCheckNextTurn;
		this.useAlpha = useAlpha;
		Damage = d;
	}
	
	public override void OnEndTurn()
	{
		if (startCheckNextTurn)
		{
			startCheckNextTurn = false;
			return;
		}
		
		if (MAX_TURNS > 0 && turnsLeft > 0)
		{
			turnsLeft--;
			if (useAlpha)
			{
				Color c = sr.color;
				// Alpha tracks the remaining turns: with 4 turns it goes 0.75, 0.5, 0.25, and then
				// the effect is removed.
				c.a = (float)turnsLeft/(float)MAX_TURNS;
				sr.color = c;
			}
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
			addedOnCell.fireBurnEffect = null;
		PlayRemoveEffect();
	}
	
	public override void PlaAddEffect()
	{
	}
	
	public override void PlayRemoveEffect()
	{
	}
}
