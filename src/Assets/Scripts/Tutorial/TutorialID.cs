/// <summary>
/// Tutorial steps with explicit numbers, so reordering members keeps each value.
/// </summary>
public enum TutorialID
{
	ENTER_MAP = 0,
	ENTER_DUNGEON_WITHOUT_HERO = 1
}
