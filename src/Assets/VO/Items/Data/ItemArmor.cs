/*
 * Armor-type item whose defense and four resistances come from an ItemPreset. Init copies the
 * preset, the info text lists defense and any positive resistance, and each getter raises a
 * positive stat by the item level taken from ItemData.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemArmor : Item {
    public int Defense = 0;
    public int DFire = 0;
    public int DIce = 0;
    public int DPoison = 0;
    public int DLighting = 0;

    public ItemArmor() {
        // Init replaces this with the preset's type.
        Type = Item.TYPE.INVALID;
        UseType = Item.USE_TYPE.INVALID;

    }
    public void Init(ItemPreset preset) {
        this.Id = preset.id;
        this.Name = preset.name;
        // Stores the icon's object name, or an empty name when the preset has no icon.
        this.IconName = preset.icon ? preset.icon.name : string.Empty;

        this.Defense = preset.armor;

        this.DFire = preset.fireRes;
        this.DIce = preset.iceRes;
        this.DPoison = preset.poisonRes;
        this.DLighting = preset.lightingRes;

        this.Type = preset.type;

        this.levelReq = preset.levelReq;
        this.setId = preset.setId;
    }

    public override List<string> GetInfoText() {
        List<string> retValues = new List<string>();
        retValues.Add("Name: " + this.Name);

        retValues.Add("Defense: " + this.Defense.ToString());

        // Resistances of zero or less are left out of the list.
        if(DFire > 0) {
            retValues.Add("Fire resistance: " + this.DFire.ToString());
        }
        if(DIce > 0) {
            retValues.Add("Ice resistance: " + this.DIce.ToString());
        }
        if(DPoison > 0) {
            retValues.Add("Poison resistance: " + this.DPoison.ToString());
        }
        if(DLighting > 0) {
            retValues.Add("DLighting resistance: " + this.DLighting.ToString());
        }

        return retValues;
    }
    /// <summary>
    /// Adds the larger of the level and 20% of base times level, rounded, so each level adds at
    /// least one point. Defense 10 at level 3 gives 10 + max(3, 6) = 16, and defense 2 at level 3
    /// gives 2 + max(3, 1) = 5. Null itemData or non-positive defense returns the base value.
    /// </summary>
    public override int GetArmor(ItemData itemData = null) {
        if(itemData != null && this.Defense > 0) {
            return this.Defense + Mathf.Max(itemData.level, Mathf.RoundToInt(this.Defense * itemData.level * 0.2f));
        }
        return this.Defense;
    }

    /// <summary>
    /// Uses the same scaling as GetArmor, applied to fire resistance; the other three resistance
    /// getters follow the same pattern.
    /// </summary>
    public override int GetResFire(ItemData itemData = null) {
        if(itemData != null && this.DFire > 0) {
            return this.DFire + Mathf.Max(itemData.level, Mathf.RoundToInt(this.DFire * itemData.level * 0.2f));
        }
        return this.DFire;
    }

    public override int GetResPoison(ItemData itemData = null) {
        if(itemData != null && this.DPoison > 0) {
            return this.DPoison + Mathf.Max(itemData.level, Mathf.RoundToInt(this.DPoison * itemData.level * 0.2f));
        }
        return this.DPoison;
    }

    public override int GetResIce(ItemData itemData = null) {
        if(itemData != null && this.DIce > 0) {
            return this.DIce + Mathf.Max(itemData.level, Mathf.RoundToInt(this.DIce * itemData.level * 0.2f));
        }
        return this.DIce;
    }

    public override int GetResLighting(ItemData itemData = null) {
        if(itemData != null && this.DLighting > 0) {
            return this.DLighting + Mathf.Max(itemData.level, Mathf.RoundToInt(this.DLighting * itemData.level * 0.2f));
        }
        return this.DLighting;
    }
}
