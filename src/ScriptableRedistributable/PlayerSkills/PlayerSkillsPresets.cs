/*
 * Holds one inspector-assigned reference for each player skill in a Unity asset. GetAllSkills
 * gathers those references into a single cached list, built on its first call, and GetSkill
 * searches that list by id. The list itself is not saved with the asset, so it is always rebuilt
 * from the typed fields.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lets this asset be created from Unity's Assets &gt; Create menu.
/// </summary>
[CreateAssetMenu]
public class PlayerSkillsPresets : ScriptableObject {
    /// <summary>
    /// Each slot is typed by its skill class, so the inspector accepts only an asset of that kind
    /// there; all of them are added to the list as PlayerSkillBase.
    /// </summary>
    public PlayerSkill_ChainLenght       chainLength;
    public PlayerSkill_FireDeathRay      fireDeathRay;
	public PlayerSkill_DestroyOnTouch    destroyOnTouch;
	public PlayerSkill_Shuffle           shuffle;
	public PlayerSkill_Portal            portal;
	public PlayerSkill_WallEnemy         wallEnemy;
	public PlayerSkill_ColorChange       changeColor;
	public PlayerSkill_FireGlow          fireGlow;
	public PlayerSkill_IceGlow           iceGlow;
	public PlayerSkill_LightingGlow      lightingGlow;
	public PlayerSkill_PoisonGlow        poisonGlow;
    public PlayerSkill_LifeDrain         lifeDrain;
    public PlayerSkill_XpMultiply        xpMultiply;
	public PlayerSkill_FireArmor         fireArmor; 
	public PlayerSkill_IceArmor          iceArmor;  
	public PlayerSkill_PoisonArmor       poisonArmor;
	public PlayerSkill_LightingArmor     lightingArmor;
    public PlayerSkill_Berserk           berserk;
	public PlayerSkill_MagicArmor        magicArmor;
    public PlayerSkill_HealthCollector   healthCollector;
    public PlayerSkill_ManaCollector     manaCollector;
	public PlayerSkill_MoneyCollector    moneyCollector;
	public PlayerSkill_AttackCollector   attackCollector;
	public PlayerSkill_SuperCollector    superCollector;
	public PlayerSkill_IceDeathRay       iceDeathRay;
	public PlayerSkill_PoisonDeathRay    poisonDeathRay;
	public PlayerSkill_LightingDeathRay  lightingDeathRay;
	public PlayerSkill_Heal              heal;
    public PlayerSkill_BlindGranade      blindGranade;
    public PlayerSkill_LureEnemy         lureEnemy;
    public PlayerSkill_Doom              doom;
    public PlayerSkill_Tranquilize       tranqulize;
    public PlayerSkill_ConnectDamage     connectDamage;
    public PlayerSkill_SpecialDiscount   specialDiscount;
    public PlayerSkill_PhoenixFeather    phoenixFeather;
    public PlayerSkill_ShadowPhase       shadowPhase;
    public PlayerSkill_Radar             radarSkill;

    /// <summary>
    /// Excluded from serialization, so it stays empty until GetAllSkills fills it from the fields.
    /// </summary>
    [System.NonSerialized]
    List<PlayerSkillBase> allSkills = new List<PlayerSkillBase>();

    /// <summary>
    /// Does a linear search of the cached list and returns null when no skill has the id. If two
    /// skills share an id, the one added first wins.
    /// </summary>
    public PlayerSkillBase GetSkill(int id){
		return GetAllSkills ().Find (s => s.id == id);
	}

	/// <summary>
	/// Rebuilds only when the list is null or empty, then returns the same list instance, so a
	/// caller that changes it changes what later calls see.
	/// </summary>
	public List<PlayerSkillBase> GetAllSkills() {
		if (allSkills == null || allSkills.Count <= 0) {
			allSkills = new List<PlayerSkillBase> ();
			// This order follows the field declarations and decides which skill GetSkill returns
			// when ids repeat.
			allSkills.Add (chainLength);
			allSkills.Add (fireDeathRay);
			allSkills.Add (destroyOnTouch);
			allSkills.Add (shuffle);
			allSkills.Add (portal);
			allSkills.Add (wallEnemy);
			allSkills.Add (changeColor);
			allSkills.Add (fireGlow);
			allSkills.Add (iceGlow);
			allSkills.Add (lightingGlow);
			allSkills.Add (poisonGlow);
			allSkills.Add (lifeDrain);
			allSkills.Add (xpMultiply);
			allSkills.Add (fireArmor);
			allSkills.Add (iceArmor);
			allSkills.Add (poisonArmor);
			allSkills.Add (lightingArmor);
			allSkills.Add (berserk);
			allSkills.Add (magicArmor);
			allSkills.Add (healthCollector);
			allSkills.Add (manaCollector);
			allSkills.Add (moneyCollector);
			allSkills.Add (attackCollector);
			allSkills.Add (superCollector);
			allSkills.Add (iceDeathRay);
			allSkills.Add (poisonDeathRay);
			allSkills.Add (lightingDeathRay);
			allSkills.Add (heal);
			allSkills.Add (blindGranade);
			allSkills.Add (lureEnemy);
			allSkills.Add (doom);
			allSkills.Add (tranqulize);
			allSkills.Add (connectDamage);
			allSkills.Add (specialDiscount);
			allSkills.Add (phoenixFeather);
			allSkills.Add (shadowPhase);
			// A new skill field must also be added here, or neither GetAllSkills nor GetSkill will
			// find it.
			allSkills.Add (radarSkill);
		}
		return allSkills;
	}

}
