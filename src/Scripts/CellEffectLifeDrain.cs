/*
 * Life-drain marker. Init stores it in the cell's lifeDrainEffect slot and shows the object, and
 * adding it plays the Berserk particle. Remove clears the slot.
 */
using UnityEngine;

public class CellEffectLifeDrain : CellEffect {

	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.lifeDrainEffect = this;
		effectType = CellEffectType.LifeDrain;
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
			addedOnCell.lifeDrainEffect = null;
		PlayRemoveEffect();
	}
	
	public override void PlaAddEffect()
	{
		MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Berserk, transform.position, -1);
	}
	
	public override void PlayRemoveEffect()
	{
	}
}
