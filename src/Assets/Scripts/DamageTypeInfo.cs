/*
 * Value-type pair of a damage type and an integer amount; the type property only reads and writes
 * the private field.
 */
using UnityEngine;

public struct DamageTypeInfo
{
	private DamageType type_;
	public int value;

	public DamageTypeInfo(DamageType type, int value)
	{
		this.type_ = type;
		this.value = value;
	}

	public DamageType type
	{
		get { return type_; }
		set { type_ = value; }
	}
}
