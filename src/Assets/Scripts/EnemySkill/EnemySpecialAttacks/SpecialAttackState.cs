/// <summary>
/// Four states; None is value 0, the default of an unset field.
/// </summary>
public enum SpecialAttackState
{
	None,
	Working,
	FinishedStep,
	FinishedAll
}
