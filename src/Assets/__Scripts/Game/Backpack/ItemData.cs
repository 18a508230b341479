/*
 * Per-slot item record giving which container and slot an item sits in, plus its level and count.
 * Its '#'-separated string form is used by the backpack's cloud save.
 */
using System;

[Serializable]
public class ItemData
{
	public BackpackDragAndDropContainer.CONTAINER_TYPE containerType;

	public int itemId;

	public int slotId;

	public int level;

	public bool isNew;

	public int itemCount = 1;

	public ItemData(int itemId, int slotId, int level, BackpackDragAndDropContainer.CONTAINER_TYPE containerType)
	{
		this.itemId = itemId;
		this.slotId = slotId;
		this.level = level;
		this.containerType = containerType;
	}

	public ItemData()
	{
	}

	public string GetStringData()
	{
		return ((int)containerType).ToString() + "#" + itemId.ToString() + "#" + slotId.ToString() + "#" + level.ToString() + "#" + itemCount.ToString();
	}
}
