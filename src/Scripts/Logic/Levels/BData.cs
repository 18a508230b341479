/*
 * Serializable record of one cell's content, with optional effects, a secret and an environment
 * choice.
 */
using System.Collections.Generic;

[System.Serializable]
public class BData
{
	public int Type;
	public int Id;
	public float Rotation;
	public int Hp;
	public bool Burn;
	public List<CellEffectType> effects;
	public CellGameItem.SECRETTYPE Secret;
	public bool UseCustomEnviro;
	public int EnviroId;

	public BData()
	{
	}

	/// <summary>
	/// Defaults the secret to ST_NONE.
	/// </summary>
	public BData(int type, int id, int rotation, int hp, bool burn, List<CellEffectType> effects)
		: this(type, id, rotation, hp, burn, effects, CellGameItem.SECRETTYPE.ST_NONE)
	{
	}

	/// <summary>
	/// Neither constructor sets UseCustomEnviro or EnviroId, so both keep their defaults.
	/// </summary>
	public BData(int type, int id, int rotation, int hp, bool burn, List<CellEffectType> effects, CellGameItem.SECRETTYPE secret)
	{
		Type = type;
		Id = id;
		// The int rotation is stored as a float.
		Rotation = rotation;
		Hp = hp;
		Burn = burn;
		// The list is kept by reference, so later changes to it show here.
		this.effects = effects;
		Secret = secret;
	}

	public override string ToString()
	{
		return "BData type:" + Type + " id:" + Id + " rot:" + Rotation + " secret:" + Secret;
	}
}
