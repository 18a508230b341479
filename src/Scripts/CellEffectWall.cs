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

	public override void Remove()
	{
		base.Remove();
		if (addedOnCell)
			addedOnCell.wallEffect = null;
		PlayRemoveEffect();
	}
}
