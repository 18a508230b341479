/*
 * Carries one hit's damage, as a base amount plus four elemental amounts, along with the Cell,
 * item and special or effect type that caused it. A hit can be shared out: the copy constructor
 * takes an existing hit and a part count, and gives the new part that hit's damage divided by the
 * count, rounded up. UpdateBySplitDmg does the same division in place, using the stored
 * splitCount. SetDamage and Reset overwrite the values so one instance can be reused.
 */
using UnityEngine;

public class HitInfo {
    public int id = -1;
    public int Damage;
    public int DmgFire;
    public int DmgIce;
    public int DmgPoison;
    public int DmgLighting;

    /// <summary>
    /// Cell that did the hit.
    /// </summary>
    public Cell hitBy;

    /// <summary>
    /// ItemType that caused the hit.
    /// </summary>
    public Item.TYPE itemType;

    /// <summary>
    /// ItemID that caused the hit.
    /// </summary>
    public int itemId;

    public Cell.SPECIALTYPE specialType;

    public CellEffectType effectType;

    // number of parts this hit's damage is split into
    public int splitCount = 1;

    public HitInfo() {
        Reset();
    }

    public HitInfo(HitInfo baseHitInfo, int splitCount) {
        Reset();
        this.splitCount = splitCount;

        id = baseHitInfo.id;
        // Rounding up keeps each part at least 1 when the source value is positive. For example,
        // 10 split 3 ways gives ceil(3.33) = 4 per part, so the parts total 12. Zero or negative
        // damage yields 0.
        Damage = baseHitInfo.Damage > 0 ? Mathf.CeilToInt((float)(baseHitInfo.Damage) / (float)splitCount) : 0;
        DmgFire = baseHitInfo.DmgFire > 0 ? Mathf.CeilToInt((float)(baseHitInfo.DmgFire) / (float)splitCount) : 0;
        DmgIce = baseHitInfo.DmgIce > 0 ? Mathf.CeilToInt((float)(baseHitInfo.DmgIce) / (float)splitCount) : 0;
        DmgPoison = baseHitInfo.DmgPoison > 0 ? Mathf.CeilToInt((float)(baseHitInfo.DmgPoison) / (float)splitCount) : 0;
        DmgLighting = baseHitInfo.DmgLighting > 0 ? Mathf.CeilToInt((float)(baseHitInfo.DmgLighting) / (float)splitCount) : 0;
        hitBy = baseHitInfo.hitBy;
        itemType = baseHitInfo.itemType;
        itemId = baseHitInfo.itemId;
        specialType = baseHitInfo.specialType;
        effectType = baseHitInfo.effectType;
    }

    public HitInfo(int Damage, int DmgFire, int DmgIce, int DmgPoison, int DmgLighting, 
        Cell hitBy, Item.TYPE itemType, int itemId, Cell.SPECIALTYPE specialType, 
        CellEffectType effectType, int id = -1) {
        // Reset is not called here, so splitCount keeps its initial value of 1.
        this.Damage = Damage;
        this.DmgFire = DmgFire;
        this.DmgIce = DmgIce;
        this.DmgLighting = DmgLighting;
        this.DmgPoison = DmgPoison;

        this.hitBy = hitBy;
        this.itemType = itemType;
        this.itemId = itemId;
        this.specialType = specialType;
        this.effectType = effectType;
        this.id = id;
    }

    /// <summary>
    /// Divides each damage value by splitCount, rounding up.
    /// </summary>
    public void UpdateBySplitDmg() {
        // Each call divides the current values again. A hit already built by the splitting
        // constructor is divided twice if this also runs on it.
        Damage = Damage > 0 ? Mathf.CeilToInt((float)(Damage) / (float)splitCount) : 0;
        DmgFire = DmgFire > 0 ? Mathf.CeilToInt((float)(DmgFire) / (float)splitCount) : 0;
        DmgIce = DmgIce > 0 ? Mathf.CeilToInt((float)(DmgIce) / (float)splitCount) : 0;
        DmgPoison = DmgPoison > 0 ? Mathf.CeilToInt((float)(DmgPoison) / (float)splitCount) : 0;
        DmgLighting = DmgLighting > 0 ? Mathf.CeilToInt((float)(DmgLighting) / (float)splitCount) : 0;
    }

    public void SetDamage(int Damage, int DmgFire = 0, int DmgIce = 0, int DmgPoison = 0, int DmgLighting = 0) {
        this.Damage = Damage;
        this.DmgFire = DmgFire;
        this.DmgIce = DmgIce;
        this.DmgLighting = DmgLighting;
        this.DmgPoison = DmgPoison;
    }

    public void Reset() {
        // Leaves splitCount and effectType as they were. id returns to -1, the same default as its
        // field.
        id = -1;
        Damage = 0;
        DmgFire = 0;
        DmgIce = 0;
        DmgPoison = 0;
        DmgLighting = 0;
        hitBy = null;
        itemType = Item.TYPE.INVALID;
        itemId = 0;
        specialType = Cell.SPECIALTYPE.NONE;
    }
}
