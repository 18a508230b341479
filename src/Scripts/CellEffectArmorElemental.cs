/*
 * Elemental-armor marker on a cell. Init stores it in the cell's armorElementalEffect slot and
 * shows the object, and adding it plays an ArmorElemental particle at its position. Remove clears
 * the slot again.
 */
using UnityEngine;

public class CellEffectArmorElemental : CellEffect {

	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.armorElementalEffect = this;
		effectType = CellEffectType.ArmorElemental;
		gameObject.SetActive(true);
	}
	
	public void RemoveEffect()
	{
		// An attached effect is removed through the cell's RemoveEffect; an effect with no cell is
		// removed directly.
		if (addedOnCell)
			addedOnCell.RemoveEffect(this);
		else
			Remove();
	}
	
	public override void Remove()
	{
		base.Remove();
		if (addedOnCell)
			addedOnCell.armorElementalEffect = null;
		PlayRemoveEffect();
	}
	
	public override void PlaAddEffect()
	{
		MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.ArmorElemental, transform.position, -1);
	}
	
	public override void PlayRemoveEffect()
	{
	}
}
