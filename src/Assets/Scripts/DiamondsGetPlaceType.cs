/// <summary>
/// Where diamonds were gained, logged by name in DiamondsGet events.
/// </summary>
public enum DiamondsGetPlaceType
{
	OnLevelChest,
	ChestReward,
	DiamondBag,
	Facebook
}
