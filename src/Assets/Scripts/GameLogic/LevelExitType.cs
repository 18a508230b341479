/// <summary>
/// Five exit kinds numbered 0 to 4 in listed order; Exit is the default.
/// </summary>
public enum LevelExitType
{
	Exit,
	Restart,
	Dead,
	NoBread,
	Door
}
