/// <summary>
/// Damage elements; NoType and Physic are aliases of None and Physical.
/// </summary>
public enum DamageType
{
	None = 0,
	NoType = None,
	Ice = 1,
	Poison = 2,
	Lighting = 3,
	Fire = 4,
	Physical = 5,
	Physic = Physical
}
