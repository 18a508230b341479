/// <summary>
/// Hit kinds; Special takes its value from Declarations.SPECIAL_DMG_ID.
/// </summary>
public enum HitItemType
{
	Special = Declarations.SPECIAL_DMG_ID
}
