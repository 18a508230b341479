using System;
using UnityEngine;

public class HeroContainer : TownRoomBaseContainer
{
	[NonSerialized]
	public bool wasInit = false;

	BackpackDragAndDropContainer[] mageSlots;
	Transform[] mageSlotsHomes;

	/// <summary>
	/// The backpack's three magic inventory slots live in the hero screen; the mage room borrows them
	/// (BackpackMageSlots). The first call remembers where they live, every call puts them back there.
	/// </summary>
	public void InitMageSlots()
	{
		if (!wasInit)
		{
			BackpackLogic backpackLogic = MonoBehaviourSingleton<Holder>.Instance.backpackLogic;
			if (!backpackLogic.wasInit)
			{
				backpackLogic.Initialize();
			}

			mageSlots = new BackpackDragAndDropContainer[] { backpackLogic.GetInventoryMagicSlot_1(), backpackLogic.GetInventoryMagicSlot_2(), backpackLogic.GetInventoryMagicSlot_3() };
			mageSlotsHomes = new Transform[mageSlots.Length];
			for (int i = 0; i < mageSlots.Length; i++)
			{
				mageSlotsHomes[i] = mageSlots[i].transform.parent;
			}
			wasInit = true;
		}

		PlaceMageSlots(mageSlots, mageSlotsHomes);
	}

	/// <summary>Puts each magic slot at the origin of its parent (as many as both arrays hold) and refreshes its frame.</summary>
	public static void PlaceMageSlots(BackpackDragAndDropContainer[] slots, Transform[] parents)
	{
		for (int i = 0; i < slots.Length && i < parents.Length; i++)
		{
			slots[i].transform.parent = parents[i];
			slots[i].transform.localPosition = Vector3.zero;
			slots[i].UpdateFrame();
		}
	}
}
