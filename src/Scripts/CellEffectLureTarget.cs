/*
 * Lure target that pulls enemies. AddEnemyToLure records a living enemy, gives its cell a
 * LureEnemy effect if that cell has none, and points the cell's lureTargetEffect here. Remove
 * walks the recorded enemies. For each cell still pointing at this target, it clears the link and
 * removes that cell's LureEnemy effect.
 */
using UnityEngine;
using System.Collections.Generic;

public class CellEffectLureTarget : CellEffect {
	
	private List<EnemyBeh> enemiesToLure = new List<EnemyBeh>();
	
	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.lureTargetEffect = this;
		effectType = CellEffectType.LureTarget;
		gameObject.SetActive(true);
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
		{
			addedOnCell.lureEnemyEffect = null;
			for (int i=0; i<enemiesToLure.Count; ++i)
			{
				// Dead entries and cells already retargeted to another lure are skipped.
				if (enemiesToLure[i] && enemiesToLure[i].cell.lureTargetEffect == this)
				{
					enemiesToLure[i].cell.lureTargetEffect = null;
					
					if (enemiesToLure[i].cell.lureEnemyEffect)
					{
						enemiesToLure[i].cell.lureEnemyEffect.RemoveEffect();
					}
				}
			}
			enemiesToLure.Clear();
		}
		PlayRemoveEffect();
	}

	public void AddEnemyToLure(EnemyBeh enemy)
	{
		if (enemy && !enemy.IsDeath())
		{
			// The Contains check stops a repeated call from listing an enemy twice.
			if (!enemiesToLure.Contains(enemy))
			{
				enemiesToLure.Add(enemy);
			}

			if (enemy.cell.lureEnemyEffect == null)
			{
				MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.LureEnemy, enemy.cell, true, -1);
			}
			enemy.cell.lureTargetEffect = this;
		}
	}
	
	public override void PlaAddEffect()
	{
	}
	
	public override void PlayRemoveEffect()
	{
	}
}
