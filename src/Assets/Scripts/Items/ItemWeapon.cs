/*
 * Weapon item that copies its stats from an ItemPreset through Init and reports them as info lines
 * and damage values. Each damage getter returns the base value unchanged unless it gets item data
 * and the base is positive; in that case it adds a bonus based on the item's level.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemWeapon : Item
{
	public int	Damage = 0;
	
	public int	DFire = 0;
	public int	DIce = 0;
	public int	DPoison = 0;
	public int	DLighting = 0;

	/// <summary>
	/// The type stays invalid until Init copies the preset's type, while the use type is fixed to
	/// ATTACK_RED from construction.
	/// </summary>
	public ItemWeapon()
	{
        Type = TYPE.INVALID;
        UseType = USE_TYPE.ATTACK_RED;
	}

	public void 	Init(ItemPreset preset)
	{
        Id                  = preset.id;
		Name                = preset.name;
        // The icon name is empty when the preset has no icon assigned.
        IconName            = preset.icon ? preset.icon.name : string.Empty;
		Damage			    = preset.damage;
        UseAttackPoints     = preset.useAttackPoints;
        UseManaPoints       = preset.useManaPoints;

        DFire = preset.fireDmg;
        DIce = preset.iceDmg;
        DPoison = preset.poisonDmg;
        DLighting = preset.lightingDmg;

        Type = preset.type;
        levelReq = preset.levelReq;
        setId = preset.setId;

    }

    public override List<string> GetInfoText()
	{
		List<string>	arry = new List<string>();
		arry.Add("Name: "+Name);
        arry.Add("Use attack points: " + UseAttackPoints);
        arry.Add("Use mana points: " + UseManaPoints);
        arry.Add("Damage: " + Damage);
		// Elemental lines appear only for positive values, while name, cost and base damage lines
		// are always listed.
		if(DFire>0)		arry.Add("Fire: " + DFire);
		if(DIce>0)		arry.Add("Ice: " + DIce);
		if(DPoison>0)	arry.Add("Poison: " + DPoison);
		if(DLighting>0)	arry.Add("Lighting: " + DLighting);
		
		return arry;
	}

	public override int GetDamage(ItemData itemData = null)
	{
		if(itemData != null && Damage > 0) {
			// The bonus is the larger of the level and 20% of base times level, rounded. Base 10
			// at level 3 gives max(3, 6), so 16. Base 2 at level 3 gives max(3, 1), so 5. Level 0
			// leaves the base unchanged.
			return Damage + Mathf.Max(itemData.level, Mathf.RoundToInt(Damage * itemData.level * 0.2f));
		}
		return Damage;
	}

	/// <summary>
	/// This uses the same level bonus rule as GetDamage, applied to fire damage alone.
	/// </summary>
	public override int GetDamageFire(ItemData itemData = null) 
	{
		if(itemData != null && DFire > 0) {
			return DFire + Mathf.Max(itemData.level, Mathf.RoundToInt(DFire * itemData.level * 0.2f));
		}
		return DFire;
	}

	public override int GetDamagePoison(ItemData itemData = null) 
	{
		if(itemData != null && DPoison > 0) {
			return DPoison + Mathf.Max(itemData.level, Mathf.RoundToInt(DPoison * itemData.level * 0.2f));
		}
		return DPoison;
	}

	public override int GetDamageIce(ItemData itemData = null) 
	{
		if(itemData != null && DIce > 0) {
			return DIce + Mathf.Max(itemData.level, Mathf.RoundToInt(DIce * itemData.level * 0.2f));
		}
		return DIce;
	}

	public override int GetDamageLighting(ItemData itemData = null) 
	{
		if(itemData != null && DLighting > 0) {
			return DLighting + Mathf.Max(itemData.level, Mathf.RoundToInt(DLighting * itemData.level * 0.2f));
		}
		return DLighting;
	}
};
