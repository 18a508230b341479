/*
 * Multiplies an enemy's moves by movementMultiplier for USE_COUNT uses, then removes itself. An
 * enemy holds at most one such effect, and a new one cancels the old.
 */
using UnityEngine;

public class CellEffectMovementModifier : CellEffect {

	private EnemyBeh enemy = null;
	public float movementMultiplier = 2.0f;
	/// <summary>
	/// Uses left; Init resets it from USE_COUNT.
	/// </summary>
	private int useCount = 2;
	public int USE_COUNT = 2;

	public override void Init(Cell addOn)
	{
		base.Init(addOn);

		enemy = addOn.GetComponent<EnemyBeh>() as EnemyBeh;
		if (enemy)
		{
			// already modified => cancel
			if (enemy.movementModifier != null)
			{
				enemy.movementModifier.RemoveEffect();
			}
			enemy.movementModifier = this;
		}

		useCount = USE_COUNT;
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
		if (enemy)
			enemy.movementModifier = null;
		PlayRemoveEffect();
	}

	public override void Use()
	{
		base.Use();
		useCount--;
		if (useCount <= 0)
			RemoveEffect();
	}

	public int GetMovement(int realMoves)
	{
		// The result is truncated; for example, 3 moves × 1.5 gives 4.
		return (int)(realMoves * movementMultiplier);
	}
}
