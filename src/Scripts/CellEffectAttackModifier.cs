/*
 * Attack multiplier bound to the enemy on its cell, and also to the player when the player stands
 * on that cell. Init first cancels any attack modifier the target already holds, so each target
 * keeps at most one. Use spends one of USE_COUNT charges and removes the effect at zero. GetDamage
 * scales a damage value by attackMultiplier. Remove clears only the target references this
 * instance set.
 */
using UnityEngine;

public class CellEffectAttackModifier : CellEffect {
	
	private PlayerLogic player = null;
	private EnemyBeh enemy = null;
	public float attackMultiplier = 1.5f;
	private int useCount = 2;
	public int USE_COUNT = 2;
	
	public override void Init(Cell addOn)
	{
		base.Init(addOn);

		// setup enemy
		enemy = addOn.GetComponent<EnemyBeh>() as EnemyBeh;
		
		if (enemy)
		{
			// already modified => cancel
			if (enemy.attackModifier != null)
			{
				enemy.attackModifier.RemoveEffect();
			}
			enemy.attackModifier = this;
		}
		
		// setup player
		if (PlayerLogic.Instance.playerCell == addedOnCell)
		{
			player = PlayerLogic.Instance as PlayerLogic;
			if (player)
			{
				// already modified => cancel
				if (player.attackModifier != null)
				{
					player.attackModifier.RemoveEffect();
				}
				player.attackModifier = this;
			}
		}
		
		// Init always starts with a full charge count, even for a reused object.
		useCount = USE_COUNT;
	}
	
	public void ResetEffect()
	{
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
		if (player)
			player.attackModifier = null;
		if (enemy)
			enemy.attackModifier = null;
		PlayRemoveEffect ();
	}
	
	public override void PlaAddEffect()
	{
		MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.WebOn, transform.position, 3.0f);
	}
	
	public override void PlayRemoveEffect()
	{
		MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.WebOff, transform.position, 3);
	}
	
	public override void Use()
	{
		base.Use();
		// With USE_COUNT 2, the second Use removes the effect.
		useCount--;
		if (useCount <= 0)
			RemoveEffect();
	}
	
	public int GetDamage(int realDamage)
	{
		// The cast truncates toward zero, so 7 damage at 1.5 gives 10.5, returned as 10.
		return (int)(realDamage*attackMultiplier);
	}
}
