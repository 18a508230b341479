/*
 * Chest version of the item record that also stores a due time and whether its countdown has
 * started.
 */
using System;

[Serializable]
public class ChestData : ItemData
{
	public bool OpenByAd;

	public DateTime futureTime;

	public bool wasCountdownStarted;

	public ChestData(int itemId, int slotId, int level, int addSeconds, BackpackDragAndDropContainer.CONTAINER_TYPE containerType)
		: base(itemId, slotId, level, containerType)
	{
		// The due time is local time plus addSeconds. For example, 3600 gives one hour after
		// construction.
		futureTime = DateTime.Now.AddSeconds(addSeconds);
	}

	public ChestData()
	{
	}

	public new string GetStringData()
	{
		return ((int)containerType).ToString() + "#" + itemId.ToString() + "#" + slotId.ToString() + "#" + level.ToString() + "#" + itemCount.ToString() + "#" + futureTime.Ticks.ToString() + "#" + wasCountdownStarted.ToString();
	}
}
