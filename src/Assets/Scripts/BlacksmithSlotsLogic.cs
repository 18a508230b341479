/*
 * Restores blacksmith slots from a saved array of item ids and writes them back; a subclass
 * chooses the array and the container type. Initialize runs from Awake, or earlier from any caller
 * that needs it. It numbers the child slots and adds an item prefab for each positive saved id.
 * Each item is matched to its ItemData by slot and container type, and a new ItemData is created
 * if none matches. SaveSlots copies the items now in each slot back into the array and marks the
 * save for the next frame.
 */
using UnityEngine;

/// <summary>
/// Blacksmith slots (storage or upgrade): kept in a PlayerBackpack array of item ids and in itemsData under their container type.
/// </summary>
public abstract class BlacksmithSlotsLogic : MonoBehaviour
{
	public GameObject slotsContainer;

	protected BackpackDragAndDropContainer[] slots;
	/// <summary>
	/// Guards Initialize so the slot numbering and item prefabs are made only once, even when a
	/// caller reaches it before Awake.
	/// </summary>
	bool wasInit = false;

	protected abstract int[] SavedIds { get; }
	protected abstract BackpackDragAndDropContainer.CONTAINER_TYPE ContainerType { get; }

	void Awake()
	{
		Initialize();
	}

	protected void Initialize()
	{
		if (wasInit)
		{
			return;
		}
		wasInit = true;

		slots = slotsContainer.GetComponentsInChildren<BackpackDragAndDropContainer>(true);
		for (int i = 0; i < slots.Length; i++)
		{
			slots[i].logicParent = this;
			slots[i].slotId = i;
		}

		// Stops at the shorter of the slots and saved ids, so extra slots stay empty and extra ids
		// are ignored.
		for (int i = 0; i < slots.Length && i < SavedIds.Length; i++)
		{
			if (SavedIds[i] > 0)
			{
				AddItemPrefab(SavedIds[i], i);
			}
		}
	}

	void AddItemPrefab(int itemId, int slotId)
	{
		PlayerBackpack pack = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyPack;
		GameObject itemGO = NGUITools.AddChild(slots[slotId].gameObject, MonoBehaviourSingleton<Holder>.Instance.backpackLogic.BackpackPrefab);
		GameItem gameItem = itemGO.GetComponent<GameItem>();
		gameItem.SetItem(itemId);

		gameItem.itemData = pack.itemsData.Find(it => it.slotId == slotId && it.containerType == ContainerType);
		if (gameItem.itemData == null)
		{
			gameItem.itemData = new ItemData(itemId, slotId, 0, ContainerType);
			pack.itemsData.Add(gameItem.itemData);
		}

		slots[slotId].UpdateFrame();
	}

	protected void SaveSlots()
	{
		Initialize();
		for (int i = 0; i < slots.Length && i < SavedIds.Length; i++)
		{
			GameItem item = slots[i].GetComponentInChildren<GameItem>(true);
			if (item != null)
			{
				SavedIds[i] = item.item.Id;
				if (item.itemData != null)
				{
					item.itemData.containerType = ContainerType;
					item.itemData.slotId = i;
				}
			}
			else
			{
				SavedIds[i] = 0;
			}
		}

		PersistenceData.saveOnNextFrame = true;
	}
}
