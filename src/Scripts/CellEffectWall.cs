/*
 * A wall on a cell that fills the cell's wallEffect slot. Its sprite comes from the gem sprite set
 * according to the value given.
 */
using UnityEngine;

public class CellEffectWall : CellEffect {

	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.wallEffect = this;
		effectType = CellEffectType.Wall_Block;
	}

	public void SetSprite(Sprite sprite)
	{
		GetComponentInChildren<SpriteRenderer>(true).sprite = sprite;
	}

	// the wall's strength (1 or 2) picks its sprite
	public override void SetValue(int value)
	{
		// For example, value 2 loads the sprite named stone_lock_v2.
		SetSprite(MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite("stone_lock_v" + value));
	}

	public override void Remove()
	{
		base.Remove();
		if (addedOnCell)
			addedOnCell.wallEffect = null;
		PlayRemoveEffect();
	}
}
