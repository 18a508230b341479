/*
 * Serializable bag of an armor value and four elemental resistances, built empty, from five ints,
 * or as a field-by-field copy of another instance.
 */
using UnityEngine;

[System.Serializable]
public class ArmorInfo
{
	public int armor;

	public int fireRes;
	public int iceRes;
	public int poisonRes;
	public int lightingRes;

	public ArmorInfo()
	{
		
	}
	
	/// <summary>
	/// The fifth argument, lightingDmg, is stored in lightingRes.
	/// </summary>
	public ArmorInfo(int armor, int fireRes, int iceRes, int poisonRes, int lightingDmg)
	{
		this.armor = armor;
		this.fireRes = fireRes;
		this.iceRes = iceRes;
		this.lightingRes = lightingDmg;
		this.poisonRes = poisonRes;
	}
	
	public ArmorInfo(ArmorInfo toCopy)
	{
		armor = toCopy.armor;
		fireRes = toCopy.fireRes;
		iceRes = toCopy.iceRes;
		poisonRes = toCopy.poisonRes;
		lightingRes = toCopy.lightingRes;
	}
}
