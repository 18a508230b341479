/*
 * Serializable bag of a base damage value and four elemental damage values, built empty, from five
 * ints matched by parameter name, or as a field-by-field copy of another instance.
 */
using UnityEngine;

[System.Serializable]
public class DamageInfo
{
	public int damage;

	public int fireDmg;
	public int iceDmg;
	public int poisonDmg;
	public int lightingDmg;

	public DamageInfo()
	{

	}

	public DamageInfo(int damage, int fireDmg, int iceDmg, int poisonDmg, int lightingDmg)
	{
		this.damage = damage;
		this.iceDmg = iceDmg;
		this.fireDmg = fireDmg;
		this.poisonDmg = poisonDmg;
		this.lightingDmg = lightingDmg;
	}

	public DamageInfo(DamageInfo toCopy)
	{
		damage = toCopy.damage;
		fireDmg = toCopy.fireDmg;
		iceDmg = toCopy.iceDmg;
		poisonDmg = toCopy.poisonDmg;
		lightingDmg = toCopy.lightingDmg;
	}
}
