/// <summary>
/// Achievements; each name, via ToString, is the id passed to UnlockAchievement.
/// </summary>
public enum AchivementType
{
	StartJourney,
	TryMultiplayer,
	FindFirstSecret,
	KillFirstBoss,
	KillFinalDiablo,
	CollectAllStars,
	CollectAllNotes,
	UnlockHero,
	UnlockAllMagicSpells,
	EquipFullSet,
	UpgradeItemToLvl3
}
