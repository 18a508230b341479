using UnityEngine;

/// <summary>
/// Blacksmith storage: its slots are kept in PlayerBackpack.Blacksmith (item ids) and itemsData (BLACKSMITH).
/// </summary>
public class BlacksmithLogic : MonoBehaviour
{
	public GameObject slotsContainer;

	BackpackDragAndDropContainer[] slots;
	bool wasInit = false;

	void Awake()
	{
		Initialize();
	}

	void Initialize()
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

		PlayerBackpack pack = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyPack;
		for (int i = 0; i < slots.Length && i < pack.Blacksmith.Length; i++)
		{
			if (pack.Blacksmith[i] > 0)
			{
				AddItemPrefab(pack.Blacksmith[i], i);
			}
		}
	}

	void AddItemPrefab(int itemId, int slotId)
	{
		PlayerBackpack pack = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyPack;
		GameObject itemGO = NGUITools.AddChild(slots[slotId].gameObject, MonoBehaviourSingleton<Holder>.Instance.backpackLogic.BackpackPrefab);
		GameItem gameItem = itemGO.GetComponent<GameItem>();
		gameItem.SetItem(itemId);

		gameItem.itemData = pack.itemsData.Find(it => it.slotId == slotId && it.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.BLACKSMITH);
		if (gameItem.itemData == null)
		{
			gameItem.itemData = new ItemData(itemId, slotId, 0, BackpackDragAndDropContainer.CONTAINER_TYPE.BLACKSMITH);
			pack.itemsData.Add(gameItem.itemData);
		}

		slots[slotId].UpdateFrame();
	}

	public void SaveBlacksmith()
	{
		Initialize();
		PlayerBackpack pack = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyPack;
		for (int i = 0; i < slots.Length && i < pack.Blacksmith.Length; i++)
		{
			GameItem item = slots[i].GetComponentInChildren<GameItem>(true);
			if (item != null)
			{
				pack.Blacksmith[i] = item.item.Id;
				if (item.itemData != null)
				{
					item.itemData.containerType = BackpackDragAndDropContainer.CONTAINER_TYPE.BLACKSMITH;
					item.itemData.slotId = i;
				}
			}
			else
			{
				pack.Blacksmith[i] = 0;
			}
		}

		PersistenceData.saveOnNextFrame = true;
	}
}
