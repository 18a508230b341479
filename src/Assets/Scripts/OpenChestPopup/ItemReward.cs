using System;

[Serializable]
public class ItemReward
{
	public int itemId;		// -1 money, -2 diamonds, otherwise an item id
	public int itemCount;

	public ItemReward(int itemId, int itemCount)
	{
		this.itemId = itemId;
		this.itemCount = itemCount;
	}
}
