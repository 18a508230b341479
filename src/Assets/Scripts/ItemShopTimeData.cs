/*
 * Serializable shop offer: the slot id, the item id, and whether it was bought.
 */
using System;

[Serializable]
public class ItemShopTimeData
{
	public int id;			// shop slot
	public int itemId;
	public bool bought;

	public ItemShopTimeData() { }
	public ItemShopTimeData(int id, int itemId)
	{
		this.id = id;
		this.itemId = itemId;
	}
}
