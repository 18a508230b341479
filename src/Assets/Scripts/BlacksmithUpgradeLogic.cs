/// <summary>
/// Blacksmith upgrade slot(s): kept in PlayerBackpack.BlacksmithUpgrade (item ids) and itemsData (BLACKSMITH_UPGRADE).
/// </summary>
public class BlacksmithUpgradeLogic : BlacksmithSlotsLogic
{
	protected override int[] SavedIds => MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyPack.BlacksmithUpgrade;
	protected override BackpackDragAndDropContainer.CONTAINER_TYPE ContainerType => BackpackDragAndDropContainer.CONTAINER_TYPE.BLACKSMITH_UPGRADE;

	public GameItem GetGameItem(int slotId)
	{
		Initialize();
		return slots[slotId].GetComponentInChildren<GameItem>(true);
	}

	public void SaveBlacksmithUpgrade()
	{
		SaveSlots();
	}
}
