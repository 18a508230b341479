/*
 * Serializable data record for one enemy type: identity, environment and size category, attack
 * kind, icon, base and elemental combat stats, movement and sensing ranges, experience, arrow kind
 * and death sound id. It also holds the skills the enemy may pick, each gated by a level, and a
 * level requirement for each skill slot.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EnemyPreset
{
    public enum ARROWTYPE
    {
        BASIC,
        FIRE,
        FORREST,
        ICE,
        SAND,
        ROCK_ARROW,
        ROCK_STONE
    }
    public string cellName;
    public int id;

    public Cell.ENVIROTYPE enviroType;
    public Cell.ENEMYTYPE enemyType;
    public EnemyBeh.E_TYPE attackType;
    public Sprite icon;

    public int health;
    public int damage;
    public int armor;
    public int fireDmg;
    public int iceDmg;
    public int poisonDmg;
    public int lightingDmg;
    public int fireRes;
    public int iceRes;
    public int poisonRes;
    public int lightingRes;
    public int moves;
    public int attackRange;
    public int sight;
    public int chase;
    public int exp;
    public ARROWTYPE ArrowType;
    public int DeathSndId;

    [Header("ENEMY SKILLS")]
    public List<SkillPick> skillsPicks = new List<SkillPick>();
    /// <summary>
    /// Starts empty; the CSV loader replaces it with an array sized to the number of $-separated
    /// entries in its column.
    /// </summary>
    public int[] skillSlotsLvlReq = new int[0];
}

[System.Serializable]
public class SkillPick
{
    public int id;
    public int reqLvl;
    /// <summary>
    /// The constructor and the CSV loader never set this, so presets read from CSV always have it
    /// false.
    /// </summary>
    public bool forcePick;
    public SkillPick(int id, int reqLvl)
    {
        this.id = id;
        this.reqLvl = reqLvl;
    }
}
