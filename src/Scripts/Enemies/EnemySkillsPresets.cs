/*
 * Asset holding one configured instance of each enemy skill class, each edited in the inspector.
 * GetSkill finds an instance either by matching its id or by exact runtime type. Both overloads
 * test the fields in the same fixed order and return the first hit, or null when nothing matches.
 * Callers get the shared asset instance itself, not a copy, so changing its fields changes what
 * every later lookup returns.
 */
using UnityEngine;

[CreateAssetMenu]
public class EnemySkillsPresets : ScriptableObject
{
    /// <summary>
    /// Each field here is reachable only if it also appears in both GetSkill chains below. A new
    /// skill field must be added to both overloads, or lookups will return null for it.
    /// </summary>
    public ESkill_SpawnAlly spawnAlly;
    public ESkill_Ressurection ressurection;
    public ESkill_Levelup levelUp;
    public ESkill_Berserk berserk;
    public ESkill_BlockCells blockCells;

    public ESkill_Heal heal;
    public ESkill_FireBlast fireBlast;
    public ESkill_IceBlast iceBlast;
    public ESkill_PoisonBlast poisonBlast;
    public ESkill_LightingBlast lightingBlast;
    public ESkill_FifthElement fifthElement;

    public ESkill_Kamikaze kamikaze;
    public ESkill_Bite bite;
    public ESkill_ArmorUp armorUp;
    public ESkill_ElementalArmor elementalArmor;
    public ESkill_Steal steal;

    public ESkill_Slime slimeSkill;
    public ESkill_Mines minesSkill;
    public ESkill_MinesTrap minesTrap;
    public ESkill_WebCells webCells;
    public ESkill_HiveSpawner hiveSpawner;
    public ESkill_Charge charge;

    public ESkill_OrbGreen_Heal orbGreenHealSkill;
    public ESkill_OrbGreen_Life orbGreenLifeSkill;
    public ESkill_OrbGreen_UltraHeal orbGreenUltraHealSkill;
    public ESkill_OrbYellowGolemSummon orbYellowGollemSummonSkill;
    public ESkill_OrbYellowUltraSummon orbYellowUltraSummonSkill;
    public ESkill_OrbBlue_Shield orbBlueShieldSkill;
    public ESkill_OrbBlue_UltraShield orbBlueUltraShieldSkill;
    public ESkill_OrbRed_FireBomb orbRedFireBombSkill;
    public ESkill_OrbRed_FireBombUltra orbRedFireBombUltraSkill;

    /// <summary>
    /// Ids are compared here but never checked for uniqueness, so when two fields share an id the
    /// field tested earlier wins; for example, spawnAlly shadows heal. A skill whose id was never
    /// set in the inspector keeps 0, so GetSkill(0) returns the first such field.
    /// </summary>
    public EnemySkillBase GetSkill(int id)
    {
        if (spawnAlly.id == id)
        {
            return spawnAlly;
        }
        if(ressurection.id == id)
        {
            return ressurection;
        }
        if(levelUp.id == id)
        {
            return levelUp;
        }
        if(berserk.id == id)
        {
            return berserk;
        }
        if (blockCells.id == id)
        {
            return blockCells;
        }
        if(heal.id == id)
        {
            return heal;
        }
        if (fireBlast.id == id)
        {
            return fireBlast;
        }
        if (iceBlast.id == id)
        {
            return iceBlast;
        }
        if (poisonBlast.id == id)
        {
            return poisonBlast;
        }
        if (lightingBlast.id == id)
        {
            return lightingBlast;
        }
        if(fifthElement.id == id)
        {
            return fifthElement;
        }
        if(kamikaze.id == id)
        {
            return kamikaze;
        }
        if(bite.id == id)
        {
            return bite;
        }
        if(armorUp.id == id)
        {
            return armorUp;
        }
        if(elementalArmor.id == id)
        {
            return elementalArmor;
        }
        if(steal.id == id)
        {
            return steal;
        }
        if(slimeSkill.id == id)
        {
            return slimeSkill;
        }
        if(minesSkill.id == id)
        {
            return minesSkill;
        }
        if (minesTrap.id == id)
        {
            return minesTrap;
        }
        if (webCells.id == id)
        {
            return webCells;
        }
        if (hiveSpawner.id == id)
        {
            return hiveSpawner;
        }
        if (charge.id == id)
        {
            return charge;
        }
        if (orbGreenHealSkill.id == id)
        {
            return orbGreenHealSkill;
        }
        if (orbGreenLifeSkill.id == id)
        {
            return orbGreenLifeSkill;
        }
        if(orbGreenUltraHealSkill.id == id)
        {
            return orbGreenUltraHealSkill;
        }
        if(orbYellowGollemSummonSkill.id == id)
        {
            return orbYellowGollemSummonSkill;
        }
        if (orbYellowUltraSummonSkill.id == id)
        {
            return orbYellowUltraSummonSkill;
        }
        if (orbBlueShieldSkill.id == id)
        {
            return orbBlueShieldSkill;
        }
        if (orbBlueUltraShieldSkill.id == id)
        {
            return orbBlueUltraShieldSkill;
        }
        if (orbRedFireBombSkill.id == id)
        {
            return orbRedFireBombSkill;
        }
        if (orbRedFireBombUltraSkill.id == id)
        {
            return orbRedFireBombUltraSkill;
        }


        // Reached when no field carries this id, including a skill field that exists above but was
        // left out of this chain.
        return null;
    }

    /// <summary>
    /// Uses exact GetType equality rather than an is-check. Passing typeof(ESkill_Heal) returns
    /// heal, while passing typeof(EnemySkillBase) or another base type matches no field and gives
    /// null.
    /// </summary>
    public EnemySkillBase GetSkill(System.Type skillClassType)
    {
        if(spawnAlly.GetType() == skillClassType)
        {
            return spawnAlly;
        }
        if (ressurection.GetType() == skillClassType)
        {
            return ressurection;
        }
        if (levelUp.GetType() == skillClassType)
        {
            return levelUp;
        }
        if (berserk.GetType() == skillClassType)
        {
            return berserk;
        }
        if (blockCells.GetType() == skillClassType)
        {
            return blockCells;
        }
        if (heal.GetType() == skillClassType)
        {
            return heal;
        }
        if (fireBlast.GetType() == skillClassType)
        {
            return fireBlast;
        }
        if (iceBlast.GetType() == skillClassType)
        {
            return iceBlast;
        }
        if (poisonBlast.GetType() == skillClassType)
        {
            return poisonBlast;
        }
        if (lightingBlast.GetType() == skillClassType)
        {
            return lightingBlast;
        }
        if (fifthElement.GetType() == skillClassType)
        {
            return fifthElement;
        }
        if (kamikaze.GetType() == skillClassType)
        {
            return kamikaze;
        }
        if (bite.GetType() == skillClassType)
        {
            return bite;
        }
        if (armorUp.GetType() == skillClassType)
        {
            return armorUp;
        }
        if (elementalArmor.GetType() == skillClassType)
        {
            return elementalArmor;
        }
        if (steal.GetType() == skillClassType)
        {
            return steal;
        }
        if (slimeSkill.GetType() == skillClassType)
        {
            return slimeSkill;
        }
        if (minesSkill.GetType() == skillClassType)
        {
            return minesSkill;
        }
        if (minesTrap.GetType() == skillClassType)
        {
            return minesTrap;
        }
        if (webCells.GetType() == skillClassType)
        {
            return webCells;
        }
        if (hiveSpawner.GetType() == skillClassType)
        {
            return hiveSpawner;
        }
        if (charge.GetType() == skillClassType)
        {
            return charge;
        }
        if (orbGreenHealSkill.GetType() == skillClassType)
        {
            return orbGreenHealSkill;
        }
        if (orbGreenLifeSkill.GetType() == skillClassType)
        {
            return orbGreenLifeSkill;
        }
        if (orbGreenUltraHealSkill.GetType() == skillClassType)
        {
            return orbGreenUltraHealSkill;
        }
        if (orbYellowGollemSummonSkill.GetType() == skillClassType)
        {
            return orbYellowGollemSummonSkill;
        }
        if (orbYellowUltraSummonSkill.GetType() == skillClassType)
        {
            return orbYellowUltraSummonSkill;
        }
        if (orbBlueShieldSkill.GetType() == skillClassType)
        {
            return orbBlueShieldSkill;
        }
        if (orbBlueUltraShieldSkill.GetType() == skillClassType)
        {
            return orbBlueUltraShieldSkill;
        }
        if (orbRedFireBombSkill.GetType() == skillClassType)
        {
            return orbRedFireBombSkill;
        }
        if (orbRedFireBombUltraSkill.GetType() == skillClassType)
        {
            return orbRedFireBombUltraSkill;
        }

        // Null when no field's runtime type is exactly skillClassType.
        return null;
    }
}
