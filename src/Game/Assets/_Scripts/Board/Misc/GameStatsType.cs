// PersistenceData.GameStatistics is indexed by (int)GameStatsType - 1, so the values start at 1.
public enum GameStatsType
{
	GameTime = 1,
	StepsCount = 2,
	KilledEnemies = 3,
	BossesKilled = 4,
	DamageDealt = 5,
	GoldCollected = 6,
	Deaths = 7
}
