/*
 * A shield on a cell whose level, from 1 to MAX_LEVEL, sets what share of a hit it absorbs. It is
 * removed through the cell like the other effects.
 */
using UnityEngine;

public class CellEffectShield : CellEffect {

	public int MAX_LEVEL = 4;
	private int level = 1;

	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.shieldEffect = this;
		effectType = CellEffectType.Shield;
	}

	public void SetParams(int level)
	{
		// Out-of-range levels are clamped, so AddLevel at MAX_LEVEL stays there.
		this.level = Mathf.Clamp(level, 1, MAX_LEVEL);
	}

	public void AddLevel()
	{
		SetParams(level + 1);
	}

	public bool IsMaxLevel()
	{
		return level >= MAX_LEVEL;
	}

	// part of a hit that the shield takes away
	public float GetShieldFactor()
	{
		// For example, level 2 of 4 gives 0.5, so Hurt halves the hit; level 4 gives 1, which
		// leaves Hurt's minimum hit of 1.
		return (float)level / (float)MAX_LEVEL;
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
			addedOnCell.shieldEffect = null;
		PlayRemoveEffect();
	}
}
