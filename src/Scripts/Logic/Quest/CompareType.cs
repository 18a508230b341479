/// <summary>
/// Comparison kinds; None is zero and the rest are numbered from one.
/// </summary>
public enum CompareType
{
	None = 0,
	Equal = 1,
	Greater = 2,
	Less = 3,
	Greater_Equal = 4,
	Less_Equal = 5,
	Not_Equal = 6
}
