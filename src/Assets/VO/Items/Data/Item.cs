/*
 * Base data shared by every item kind: identity, type, icon, level and set requirements, and the
 * attack and mana costs of using the item. The damage and resistance getters all return 0 here;
 * subclasses such as ItemArmor and ItemMagic override them and scale the values by the level in an
 * ItemData.
 */
using System.Collections.Generic;
using UnityEngine;

public class Item {
    public enum TYPE {
        INVALID = 0,
        WEAPON_CLOSE = 1,
        WEAPON_RANGE = 2,
        HELMET = 3,
        RING = 4,
        ARMOR = 5,
        BOOTS = 6,
        MAGIC = 7,
        SKILL = 8,
        GEM = 9,
        CHEST = 10
    }

    public enum USE_TYPE {
        INVALID = 0,
        ATTACK_RED = 1,
        MANA_BLUE = 2
    }

    public int Id = -1;
    public string Name = string.Empty;

    public TYPE Type = TYPE.INVALID;
    public USE_TYPE UseType = USE_TYPE.INVALID;

    /// <summary>
    /// Set by subclass Init methods and read through the level-scaled getters below.
    /// </summary>
    protected int UseAttackPoints = 0;
    protected int UseManaPoints = 0;

    public string IconName = string.Empty;

    public int levelReq = 0; // minimal level required to have/use item
    public int setId = 0; // 0 - has no set, > 0 - has set


    public Item() {
        Id = -1;
        Name = string.Empty;
    }

    public virtual TYPE GetItemType() {
        return this.Type;
    }

    /// <summary>
    /// A non-positive cost or level returns the base cost. An attack-only item gains one point per
    /// level. When both costs are set, attack gains on the odd levels and mana on the even ones, so
    /// together they gain exactly the level: level 5 adds 3 to attack and 2 to mana.
    /// </summary>
    public int GetUseAttackPoints(int itemLevel) {
        if(UseAttackPoints <= 0 || itemLevel <= 0) {
            return UseAttackPoints;
        }

        if(UseManaPoints <= 0) {
            return UseAttackPoints + itemLevel;
        }

        int rounds = 0;
        for(int i = 1; i <= itemLevel; i++ ) {
            if((i % 2) == 1) {
                rounds++;
            }
        }

        return  UseAttackPoints + rounds;
    }

    public int GetUseManaPoints(int itemLevel) {
        if(UseManaPoints <= 0 || itemLevel <= 0) {
            return UseManaPoints;
        }

        if(UseAttackPoints <= 0) {
            return UseManaPoints + itemLevel;
        }

        int rounds = 0;
        for(int i = 1; i <= itemLevel; i++) {
            if((i % 2) == 0) {
                rounds++;
            }
        }

        return UseManaPoints + rounds;
    }

    public virtual int GetDamage(ItemData itemData = null) {
        return 0;
    }

    public virtual int GetDamageFire(ItemData itemData = null) {
        return 0;
    }

    public virtual int GetDamagePoison(ItemData itemData = null) {
        return 0;
    }

    public virtual int GetDamageIce(ItemData itemData = null) {
        return 0;
    }

    public virtual int GetDamageLighting(ItemData itemData = null) {
        return 0;
    }

    public virtual int GetArmor(ItemData itemData = null) {
        return 0;
    }

    public virtual int GetResFire(ItemData itemData = null) {
        return 0;
    }

    public virtual int GetResPoison(ItemData itemData = null) {
        return 0;
    }

    public virtual int GetResIce(ItemData itemData = null) {
        return 0;
    }

    public virtual int GetResLighting(ItemData itemData = null) {
        return 0;
    }

    public string GetIconName() {
        return IconName;
    }

    /// <summary>
    /// Subclasses override this to add their own stat lines.
    /// </summary>
    public virtual List<string> GetInfoText() {
        List<string> retValues = new List<string>();
        retValues.Add("Name: " + this.Name);

        return retValues;
    }
}
