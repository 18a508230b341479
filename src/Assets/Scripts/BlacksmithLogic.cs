/// <summary>
/// Blacksmith storage: its slots are kept in PlayerBackpack.Blacksmith (item ids) and itemsData (BLACKSMITH).
/// </summary>
public class BlacksmithLogic : BlacksmithSlotsLogic
{
	protected override int[] SavedIds => MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyPack.Blacksmith;
	protected override BackpackDragAndDropContainer.CONTAINER_TYPE ContainerType => BackpackDragAndDropContainer.CONTAINER_TYPE.BLACKSMITH;

	public void SaveBlacksmith()
	{
		SaveSlots();
	}
}
