// the values of EnemySkillBase.result while a skill works (1) and when it is done (2)
public static class SwitcherState
{
	public const int WORKING = 1;
	public const int FINISHED = 2;
}
