using UnityEngine;

/// <summary>
/// Shows the hero's three magic inventory slots in the mage room while its spell list is open,
/// so spells can be dragged onto them; on close they go back to the hero screen.
/// </summary>
public class BackpackMageSlots : MonoBehaviour
{
	public Transform[] slotsParents = new Transform[3];

	public void OnOpen()
	{
		MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.containerHero.GetComponent<HeroContainer>().InitMageSlots();

		BackpackLogic backpackLogic = MonoBehaviourSingleton<Holder>.Instance.backpackLogic;
		BackpackDragAndDropContainer[] mageSlots = { backpackLogic.GetInventoryMagicSlot_1(), backpackLogic.GetInventoryMagicSlot_2(), backpackLogic.GetInventoryMagicSlot_3() };
		HeroContainer.PlaceMageSlots(mageSlots, slotsParents);
	}

	public void OnClose()
	{
		MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.containerHero.GetComponent<HeroContainer>().InitMageSlots();
	}
}
