/*
 * Holds the player's slot arrays, where each entry is an item id and 0 means empty, alongside
 * lists of per-slot records keyed by container type and slot index. The TEMP initializers and
 * Clean methods write ids into the arrays and drop the records for the touched slots, so no
 * leftover level or count data stays attached. GetCloudData flattens everything into one
 * '$'-separated string whose sections SetCloudData reads back by position, so the two methods must
 * change together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlayerBackpack
{
	public bool[] BackpackRows = new bool[8] { true, false, true, true, false, false, false, false };

	public int[] ChestSlots = new int[3];

	public int[] Backpack = new int[24];

	public int[] InventorySlots = new int[9];

	public int[] Blacksmith = new int[99];

	public int[] BlacksmithUpgrade = new int[1];

	public List<ChestData> chestsData = new List<ChestData>();

	public List<ItemData> itemsData = new List<ItemData>();

	/// <summary>
	/// Writes a fixed set of ids into chest, backpack and inventory slots, removing each slot's
	/// record right after its id is set.
	/// </summary>
	public void InitBackpackItemsTEMP()
	{
		ChestSlots[0] = 70000;
		chestsData.RemoveAll((ChestData c) => c.slotId == 0 && c.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.CHESTS);
		Backpack[0] = 10000;
		itemsData.RemoveAll((ItemData c) => c.slotId == 0 && c.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.BACKPACK);
		Backpack[1] = 10020;
		itemsData.RemoveAll((ItemData c) => c.slotId == 1 && c.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.BACKPACK);
		Backpack[2] = 20032;
		itemsData.RemoveAll((ItemData c) => c.slotId == 2 && c.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.BACKPACK);
		Backpack[3] = 20001;
		itemsData.RemoveAll((ItemData c) => c.slotId == 3 && c.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.BACKPACK);
		Backpack[4] = 20063;
		itemsData.RemoveAll((ItemData c) => c.slotId == 4 && c.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.BACKPACK);
		Backpack[5] = 20093;
		itemsData.RemoveAll((ItemData c) => c.slotId == 5 && c.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.BACKPACK);
		InventorySlots[2] = 30000;
		itemsData.RemoveAll((ItemData c) => c.slotId == 2 && c.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY);
		InventorySlots[3] = 30001;
		itemsData.RemoveAll((ItemData c) => c.slotId == 3 && c.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY);
		InventorySlots[4] = 30002;
		itemsData.RemoveAll((ItemData c) => c.slotId == 4 && c.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY);
	}

	/// <summary>
	/// Each vector carries a slot index in x and an item id in y, both truncated to int. A slot
	/// index past ChestSlots' length throws, and null or empty input changes nothing.
	/// </summary>
	public void InitBackpackItemsTEMPChest(Vector2[] chest_slotId_ItemId)
	{
		if (chest_slotId_ItemId == null || chest_slotId_ItemId.Length <= 0)
		{
			return;
		}
		for (int i = 0; i < chest_slotId_ItemId.Length; i++)
		{
			int slotId = (int)chest_slotId_ItemId[i].x;
			int itemId = (int)chest_slotId_ItemId[i].y;
			ChestSlots[slotId] = itemId;
			chestsData.RemoveAll((ChestData c) => c.slotId == slotId && c.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.CHESTS);
		}
	}

	public void InitBackpackItemsTEMPBackpack(Vector2[] backpack_slotId_ItemId)
	{
		if (backpack_slotId_ItemId == null || backpack_slotId_ItemId.Length <= 0)
		{
			return;
		}
		for (int i = 0; i < backpack_slotId_ItemId.Length; i++)
		{
			int slotId = (int)backpack_slotId_ItemId[i].x;
			int itemId = (int)backpack_slotId_ItemId[i].y;
			Backpack[slotId] = itemId;
			itemsData.RemoveAll((ItemData c) => c.slotId == slotId && c.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.BACKPACK);
		}
	}

	/// <summary>
	/// Writes into InventorySlots and INVENTORY records, the same targets as
	/// InitBackpackItemsTEMPInventory.
	/// </summary>
	public void InitBackpackItemsTEMPMagic(Vector2[] magic_slotId_ItemId)
	{
		if (magic_slotId_ItemId == null || magic_slotId_ItemId.Length <= 0)
		{
			return;
		}
		for (int i = 0; i < magic_slotId_ItemId.Length; i++)
		{
			int slotId = (int)magic_slotId_ItemId[i].x;
			int itemId = (int)magic_slotId_ItemId[i].y;
			InventorySlots[slotId] = itemId;
			itemsData.RemoveAll((ItemData c) => c.slotId == slotId && c.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY);
		}
	}

	public void InitBackpackItemsTEMPInventory(Vector2[] inventory_slotId_ItemId)
	{
		if (inventory_slotId_ItemId == null || inventory_slotId_ItemId.Length <= 0)
		{
			return;
		}
		for (int i = 0; i < inventory_slotId_ItemId.Length; i++)
		{
			int slotId = (int)inventory_slotId_ItemId[i].x;
			int itemId = (int)inventory_slotId_ItemId[i].y;
			InventorySlots[slotId] = itemId;
			itemsData.RemoveAll((ItemData c) => c.slotId == slotId && c.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY);
		}
	}

	/// <summary>
	/// Zeroes every backpack slot and its record, then also drops every chest record whose
	/// container type is BACKPACK.
	/// </summary>
	public void CleanBackpack()
	{
		for (int i = 0; i < Backpack.Length; i++)
		{
			Backpack[i] = 0;
			if (itemsData != null)
			{
				// RemoveAll runs before i advances, so the lambda sees the current slot index.
				itemsData.RemoveAll((ItemData it) => it.slotId == i && it.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.BACKPACK);
			}
		}
		if (chestsData != null)
		{
			chestsData.RemoveAll((ChestData c) => c.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.BACKPACK);
		}
	}

	public void CleanChests()
	{
		for (int i = 0; i < ChestSlots.Length; i++)
		{
			ChestSlots[i] = 0;
		}
		// Assigns a new list instead of clearing, so any reference to the old list taken earlier
		// keeps its entries.
		chestsData = new List<ChestData>();
	}

	public void CleanInventory()
	{
		for (int i = 0; i < InventorySlots.Length; i++)
		{
			InventorySlots[i] = 0;
			if (itemsData != null)
			{
				itemsData.RemoveAll((ItemData it) => it.slotId == i && it.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY);
			}
		}
	}

	/// <summary>
	/// Counts occupied slots across chests, backpack and inventory, leaving out Blacksmith. With
	/// the default array sizes the most it can return is 3 + 24 + 9 = 36.
	/// </summary>
	public int GetItemAmount()
	{
		int amount = 0;
		for (int i = 0; i < ChestSlots.Length; i++)
		{
			if (ChestSlots[i] != 0)
			{
				amount++;
			}
		}
		for (int j = 0; j < Backpack.Length; j++)
		{
			if (Backpack[j] != 0)
			{
				amount++;
			}
		}
		for (int k = 0; k < InventorySlots.Length; k++)
		{
			if (InventorySlots[k] != 0)
			{
				amount++;
			}
		}
		return amount;
	}

	public int GetBackpackItemAmount()
	{
		int amount = 0;
		for (int i = 0; i < Backpack.Length; i++)
		{
			if (Backpack[i] != 0)
			{
				amount++;
			}
		}
		return amount;
	}

	/// <summary>
	/// Section layout is 0 item records, 1 backpack ids, 2 chest records, 3 chest slot ids, 4
	/// backpack ids again and 5 inventory ids. A trailing '$' means splitting yields an empty
	/// seventh part.
	/// </summary>
	public string GetCloudData()
	{
		string data = string.Empty;
		for (int i = 0; i < itemsData.Count; i++)
		{
			ItemData item = itemsData[i];
			// Each record ends with a comma, so splitting the section leaves an empty last entry.
			// For example, type 2, id 10020, slot 1, level 0, count 1 gives '2#10020#1#0#1,'.
			data = data + item.GetStringData() + ",";
		}
		data += "$";
		data += Helpers.IntArrToString(Backpack, ",");
		data += "$";
		for (int j = 0; j < chestsData.Count; j++)
		{
			ChestData chest = chestsData[j];
			// The variable is typed ChestData, so the hiding ChestData.GetStringData runs and adds
			// the ticks and the countdown flag as fields 5 and 6.
			data = data + chest.GetStringData() + ",";
		}
		data += "$";
		data += Helpers.IntArrToString(ChestSlots, ",");
		data += "$";
		data += Helpers.IntArrToString(Backpack, ",");
		data += "$";
		data += Helpers.IntArrToString(InventorySlots, ",");
		data += "$";
		return data;
	}

	public void SetCloudData(string data)
	{
		// Sections are read by fixed index, so text with fewer than six '$'-separated parts
		// throws.
		string[] sections = data.Split(new char[] { '$' }, StringSplitOptions.None);
		itemsData.Clear();
		string[] entries = sections[0].Split(new char[] { ',' }, StringSplitOptions.None);
		for (int i = 0; i < entries.Length; i++)
		{
			// A record holds five numbers and four '#', so an entry of two characters or fewer can
			// only be a leftover such as the empty piece after the last comma.
			if (entries[i].Length <= 2)
			{
				continue;
			}
			string[] fields = entries[i].Split(new char[] { '#' }, StringSplitOptions.None);
			ItemData item = new ItemData();
			// Fields are read in the same order GetStringData writes them.
			item.containerType = (BackpackDragAndDropContainer.CONTAINER_TYPE)Convert.ToInt32(fields[0]);
			item.itemId = Convert.ToInt32(fields[1]);
			item.slotId = Convert.ToInt32(fields[2]);
			item.level = Convert.ToInt32(fields[3]);
			item.itemCount = Convert.ToInt32(fields[4]);
			itemsData.Add(item);
		}
		string section = sections[1];
		// This value is replaced below by section 4, which GetCloudData fills from the same array.
		Backpack = Helpers.StringToIntArr(section, ",");
		chestsData.Clear();
		entries = sections[2].Split(new char[] { ',' }, StringSplitOptions.None);
		for (int j = 0; j < entries.Length; j++)
		{
			if (entries[j].Length <= 2)
			{
				continue;
			}
			string[] fields = entries[j].Split(new char[] { '#' }, StringSplitOptions.None);
			ChestData chest = new ChestData();
			chest.containerType = (BackpackDragAndDropContainer.CONTAINER_TYPE)Convert.ToInt32(fields[0]);
			chest.itemId = Convert.ToInt32(fields[1]);
			chest.slotId = Convert.ToInt32(fields[2]);
			chest.level = Convert.ToInt32(fields[3]);
			chest.itemCount = Convert.ToInt32(fields[4]);
			// Rebuilds the due time from the saved tick count. Convert.ToBoolean accepts the
			// 'True'/'False' text that bool.ToString writes.
			chest.futureTime = new DateTime(Convert.ToInt64(fields[5]));
			chest.wasCountdownStarted = Convert.ToBoolean(fields[6]);
			chestsData.Add(chest);
		}
		section = sections[3];
		ChestSlots = Helpers.StringToIntArr(section, ",");
		section = sections[4];
		Backpack = Helpers.StringToIntArr(section, ",");
		section = sections[5];
		InventorySlots = Helpers.StringToIntArr(section, ",");
	}
}
