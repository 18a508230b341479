// results of an enemy skill's action, the values of EnemySkillBase.result (1 working, 2 done)
public static class SpecialActionResult
{
	public const int BLOCKED = 1;
	public const int VALID = 2;
}
