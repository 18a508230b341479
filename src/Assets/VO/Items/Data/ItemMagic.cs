/*
 * Mana-using magic item built from an ItemPreset. Init copies the damage, the attack and mana
 * costs, the elemental values and the magic kind, and sets the MAGIC type and MANA_BLUE use type.
 * GetDamage scales Value by an ItemData level in the same way ItemArmor scales its stats, and the
 * info text lists the costs, damage and elemental values.
 */
using System.Collections.Generic;

public class ItemMagic : Item {
    public enum MAGIC_TYPE {
        INVALID = 0,
        WEAPON_DISTANCE = 1,
        CHAIN_LENGTH = 2,
        PROMIEN_SMIERCI = 3,
        DESTROY_ON_TIME = 4,
        SHUFFLE = 5,
        PORTAL = 6,
        WALL_ENEMY = 7,
        CHANGE_COLOR = 8
    }

    public int Value = 0;
    public int DFire = 0;
    public int DIce = 0;
    public int DPoison = 0;
    public int DLighting = 0;

    public MAGIC_TYPE TypeMagic = MAGIC_TYPE.INVALID;

    public ItemMagic() {
        Type = Item.TYPE.MAGIC;
        UseType = Item.USE_TYPE.MANA_BLUE;
    }

    public void Init(ItemPreset preset) {
        this.Id = preset.id;
        this.Name = preset.name;
        this.IconName = preset.icon ? preset.icon.name : string.Empty;

        // Value is the base damage that GetDamage scales and the info text shows.
        this.Value = preset.value;
        UseAttackPoints = preset.useAttackPoints;
        UseManaPoints = preset.useManaPoints;

        this.DFire = preset.fireDmg;
        this.DIce = preset.iceDmg;
        this.DPoison = preset.poisonDmg;
        this.DLighting = preset.lightingDmg;

        this.Type = TYPE.MAGIC;
        this.UseType = USE_TYPE.MANA_BLUE;

        this.TypeMagic = preset.magicType;

        this.levelReq = preset.levelReq;
        this.setId = preset.setId;
    }

    public override List<string> GetInfoText() {
        List<string> retValues = new List<string>();
        retValues.Add("Name: " + this.Name);
        retValues.Add("Use Attack points: " + this.UseAttackPoints.ToString());
        retValues.Add("Use Mana points: " + this.UseManaPoints.ToString());
        retValues.Add("Damage: " + this.Value.ToString());

        // The elemental fields are integers, so a value of 1 is shown as "100%"; lightning gets no
        // line here.
        if(DFire > 0f) {
            retValues.Add("Fire: " + (DFire * 100).ToString() + "%");
        }
        if(DIce > 0f) {
            retValues.Add("Ice: " + (DIce * 100).ToString() + "%");
        }
        if(DPoison > 0f) {
            retValues.Add("Poison: " + (DPoison * 100).ToString() + "%");
        }
        return retValues;
    }

    /// <summary>
    /// Value 20 at level 2 gives 20 + max(2, round(8)) = 28; null itemData or a non-positive Value
    /// returns Value unchanged.
    /// </summary>
    public override int GetDamage(ItemData itemData = null) {
        if(itemData != null && this.Value > 0) {
            return this.Value + UnityEngine.Mathf.Max(itemData.level, UnityEngine.Mathf.RoundToInt(this.Value * itemData.level * 0.2f));
        }
        return this.Value;
    }
}
