/// <summary>
/// Phases of a boss's round: attack and skill, each with a done step.
/// </summary>
public enum BossState
{
	Idle,
	Attacking,
	AttackDone,
	UsingSkill,
	UsingSkillDone,
	AllLogicDone
}
