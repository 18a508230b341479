/*
 * Turns a CellEffectType into a component through one type-to-class mapping. Creation takes a copy
 * of the first prefab of exactly that class, or else builds a bare object. AddEffect then attaches
 * the effect to the cell before it applies an optional value and animation. AddPowerEffect always
 * records the special on the cell, but adds a new power effect only when the cell's current one
 * differs in special or damage type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// Puts effects on cells: a copy of the effect's prefab (or a new object with the effect component when the list has
// no prefab for it) is added to the cell (Cell.AddEffect -> CellEffect.Init sets the cell's field).
public class CellEffectManager : MonoBehaviourSingleton<CellEffectManager>
{
	/// <summary>
	/// Matched by exact runtime type, so a prefab whose component is a subclass of the mapped class
	/// is not found. Null entries are skipped, and the first match wins.
	/// </summary>
	public List<CellEffect> effectPrefabs = new List<CellEffect>();

	public void AddEffect(CellEffectType type, Cell cell, bool playAnim = false, int value = -1)
	{
		CellEffect effect = CreateEffect(type);
		// An unmapped type yields no effect, and the call then leaves the cell untouched.
		if (effect == null || cell == null)
			return;
		// Set here so the component carries the requested type whether it came from a prefab or
		// was built bare.
		effect.effectType = type;
		cell.AddEffect(effect);
		// Only a positive value is applied, so the default -1 and 0 both keep the effect's own
		// value; for example, value 3 calls SetValue(3) after the effect is on the cell.
		if (value > 0)
			effect.SetValue(value);
		if (playAnim)
			effect.PlaAddEffect();
	}

	public void AddPowerEffect(Cell.SPECIALTYPE special, DamageType damageType, Cell cell)
	{
		// The cell's special type is updated even when the early return below keeps the existing
		// power effect.
		cell.specialType = special;
		if (cell.powerEffect != null && cell.powerEffect.specialType == special && cell.powerEffect.damageType == damageType)
			return;
		// The cast holds because Power maps to CellEffectPower, so CreateEffect does not return
		// null here.
		CellEffectPower power = CreateEffect(CellEffectType.Power) as CellEffectPower;
		power.effectType = CellEffectType.Power;
		power.specialType = special;
		power.damageType = damageType;
		cell.AddEffect(power);
	}

	private CellEffect CreateEffect(CellEffectType type)
	{
		Type component = GetEffectClass(type);
		if (component == null)
			return null;
		CellEffect prefab = effectPrefabs.Find(p => p != null && p.GetType() == component);
		if (prefab != null)
			return Instantiate(prefab);
		// No prefab exists, so the object is named after the enum value and gets a SpriteRenderer
		// before the effect component, so the renderer already exists when that component is
		// added.
		GameObject go = new GameObject(type.ToString());
		go.AddComponent<SpriteRenderer>();
		return go.AddComponent(component) as CellEffect;
	}

	/// <summary>
	/// A type with no case here returns null, and AddEffect then does nothing, so each new
	/// CellEffectType needs a case.
	/// </summary>
	private static Type GetEffectClass(CellEffectType type)
	{
		switch (type)
		{
			case CellEffectType.Freeze: return typeof(CellEffectFreeze);
			case CellEffectType.Web: return typeof(CellEffectWeb);
			case CellEffectType.Block: return typeof(CellEffectBlock);
			case CellEffectType.Negative: return typeof(CellEffectNegative);
			case CellEffectType.Stone: return typeof(CellEffectStone);
			case CellEffectType.Mine: return typeof(CellEffectMine);
			case CellEffectType.Trap: return typeof(CellEffectTrap);
			case CellEffectType.Shield: return typeof(CellEffectShield);
			case CellEffectType.Wall_Block: return typeof(CellEffectWall);
			case CellEffectType.Power: return typeof(CellEffectPower);
			case CellEffectType.FireBurn: return typeof(CellEffectFireBurn);
			case CellEffectType.Berserk: return typeof(CellEffectBerserk);
			case CellEffectType.Tranquilize: return typeof(CellEffectTranqulize);
			case CellEffectType.TranquilizeHero: return typeof(CellEffectTranquilizeHero);
			case CellEffectType.LureEnemy: return typeof(CellEffectLureEnemy);
			case CellEffectType.LureTarget: return typeof(CellEffectLureTarget);
			case CellEffectType.LureHero: return typeof(CellEffectLureHero);
			case CellEffectType.LifeDrain: return typeof(CellEffectLifeDrain);
			case CellEffectType.IceRay: return typeof(CellEffectIceRay);
			case CellEffectType.Fireball: return typeof(CellEffectFireball);
			case CellEffectType.ElectricShock: return typeof(CellEffectElectricShock);
			case CellEffectType.PoisonBomb: return typeof(CellEffectPoisonBomb);
			case CellEffectType.EarthCageHero: return typeof(CellEffectEarthCageHero);
			case CellEffectType.Doom: return typeof(CellEffectDoom);
			case CellEffectType.DoomHero: return typeof(CellEffectDoomHero);
			case CellEffectType.Blindness: return typeof(CellEffectBlindness);
			case CellEffectType.ArmorUp: return typeof(CellEffectArmorUp);
			case CellEffectType.ArmorElemental: return typeof(CellEffectArmorElemental);
			case CellEffectType.RadarEffect: return typeof(RadarEffect);
			case CellEffectType.TesseraktEffect: return typeof(CellEffectTesserakt);
			case CellEffectType.TelekinesisHeroEffect: return typeof(CellEffectTelekinesisHero);
			case CellEffectType.PhilosopherStone: return typeof(CellEffectPhilosopherStone);
			case CellEffectType.Attack_Modifier_Red: return typeof(CellEffectAttackModifier);
			case CellEffectType.Defense_Modifier_Yellow: return typeof(CellEffectDefenseModifier);
			case CellEffectType.Movement_Modifier_Blue: return typeof(CellEffectMovementModifier);
			case CellEffectType.Heal_Modifier_Green: return typeof(CellEffectHealthModifier);
		}
		return null;
	}
}
