using UnityEngine;

/// <summary>
/// Blacksmith upgrade slot(s): kept in PlayerBackpack.BlacksmithUpgrade (item ids) and itemsData (BLACKSMITH_UPGRADE).
/// </summary>
public class BlacksmithUpgradeLogic : MonoBehaviour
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
		for (int i = 0; i < slots.Length && i < pack.BlacksmithUpgrade.Length; i++)
		{
			if (pack.BlacksmithUpgrade[i] > 0)
			{
				AddItemPrefab(pack.BlacksmithUpgrade[i], i);
			}
		}
	}

	void AddItemPrefab(int itemId, int slotId)
	{
		PlayerBackpack pack = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyPack;
		GameObject itemGO = NGUITools.AddChild(slots[slotId].gameObject, MonoBehaviourSingleton<Holder>.Instance.backpackLogic.BackpackPrefab);
		GameItem gameItem = itemGO.GetComponent<GameItem>();
		gameItem.SetItem(itemId);

		gameItem.itemData = pack.itemsData.Find(it => it.slotId == slotId && it.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.BLACKSMITH_UPGRADE);
		if (gameItem.itemData == null)
		{
			gameItem.itemData = new ItemData(itemId, slotId, 0, BackpackDragAndDropContainer.CONTAINER_TYPE.BLACKSMITH_UPGRADE);
			pack.itemsData.Add(gameItem.itemData);
		}

		slots[slotId].UpdateFrame();
	}

	public GameItem GetGameItem(int slotId)
	{
		Initialize();
		return slots[slotId].GetComponentInChildren<GameItem>(true);
	}

	public void SaveBlacksmithUpgrade()
	{
		Initialize();
		PlayerBackpack pack = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyPack;
		for (int i = 0; i < slots.Length && i < pack.BlacksmithUpgrade.Length; i++)
		{
			GameItem item = slots[i].GetComponentInChildren<GameItem>(true);
			if (item != null)
			{
				pack.BlacksmithUpgrade[i] = item.item.Id;
				if (item.itemData != null)
				{
					item.itemData.containerType = BackpackDragAndDropContainer.CONTAINER_TYPE.BLACKSMITH_UPGRADE;
					item.itemData.slotId = i;
				}
			}
			else
			{
				pack.BlacksmithUpgrade[i] = 0;
			}
		}

		PersistenceData.saveOnNextFrame = true;
	}
}
