/// <summary>
/// Two enemy skill kinds, used as plain enum values.
/// </summary>
public enum EnemySkillTypes
{
	WebCells,
	SpawnChildren
}
