/*
 * Armor-up marker on a cell. Init stores it in the cell's armorUpEffect slot and shows the object,
 * and adding it plays an ArmorUp particle. Remove clears the slot.
 */
using UnityEngine;

public class CellEffectArmorUp : CellEffect {

	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.armorUpEffect = this;
		effectType = CellEffectType.ArmorUp;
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
			addedOnCell.armorUpEffect = null;
		PlayRemoveEffect();
	}
	
	public override void PlaAddEffect()
	{
		MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.ArmorUp, transform.position, -1);
	}
	
	public override void PlayRemoveEffect()
	{
	}
}
