// Inventory slot ids of the equipment that counts toward an item set (BackpackLogic.GetInventoryItem)
public enum ItemSlot
{
	LeftRight = 0,	// melee weapon
	Amulet = 1,
	Helmet = 5,
	Ring = 6,
	Armor = 7,
	Pants = 8
}
