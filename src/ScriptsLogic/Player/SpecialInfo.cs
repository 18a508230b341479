/*
 * Holds the special type and damage type a cell carries, defaulting to NONE and None or copying
 * both from a power effect.
 */
using UnityEngine;

public class SpecialInfo
{
    public Cell.SPECIALTYPE type;
    public DamageType dmgType;

    public SpecialInfo()
    {
        type = Cell.SPECIALTYPE.NONE;
        dmgType = DamageType.None;
    }

    public SpecialInfo(CellEffectPower powerEffect)
    {
        type = powerEffect.specialType;
        dmgType = powerEffect.damageType;
    }

    public SpecialInfo(Cell.SPECIALTYPE type, DamageType dmgType)
    {
        this.type = type;
        this.dmgType = dmgType;
    }
}
