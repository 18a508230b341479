/// <summary>
/// In-app purchase kinds, logged by name in BuyInApp events.
/// </summary>
public enum BuyInAppType
{
	None,
	MediumPack,
	BigPack,
	XXLPack,
	Subscription
}
