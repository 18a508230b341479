// PlayerSkillBase.result of the aimed skills: 0 idle, 1 aiming, 2 used and waiting for its effect
public enum SkillState
{
	Idle,
	GetReady,
	UsedReady
}
