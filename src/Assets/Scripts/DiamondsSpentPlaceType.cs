/// <summary>
/// Where diamonds were spent; the name becomes the place parameter of DiamondsSpent events.
/// </summary>
public enum DiamondsSpentPlaceType
{
	None,
	BuyBread,
	BuyHeroName,
	BuyChestMedium,
	BuyChestLarge,
	BuyChestXXL,
	SpeedUpChest,
	SpellSpeedUp,
	ResetLevelPoints,
	ResetShopOffer,
	GoldExchangeItemRankUp,
	GoldExchangeItemBuyOne,
	GoldExchangeItemBuyAll
}
