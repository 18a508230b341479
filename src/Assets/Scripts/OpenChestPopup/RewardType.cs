/// <summary>
/// Chest group kinds: Money and Diamond add up as totals, others roll items.
/// </summary>
public enum RewardType
{
	Money,
	Diamond,
	Item
}
