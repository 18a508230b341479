/*
 * A scene singleton that sets up the player's magic and passive skills. Awake collects every
 * MagicSkill under this object, including inactive ones, and switches them all off. Start runs as
 * a coroutine and fills GameLogic.playerSkillsInUse in three passes: force-picked presets, then
 * skills matching backpack inventory slots 2 to 4, then a default ConnectDamage if the backpack
 * gave none. AddSkill puts a fresh copy of the preset's concrete type into the list, not the
 * preset object itself. Two small helpers reset ranged-weapon buttons and refresh the turn display
 * on skill buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MagicManager : MonoBehaviourSingleton<MagicManager>
{
	public ItemMagic.MAGIC_TYPE magicSlot_1;
	public bool forceSlot_1;
	
	public ItemMagic.MAGIC_TYPE magicSlot_2;
	public bool forceSlot_2;
	
	public ItemMagic.MAGIC_TYPE magicSlot_3;
	public bool forceSlot_3;
	
	public List<MagicSkill> magicSkills = new List<MagicSkill>();
	public List<SkillButton> skillButtons = new List<SkillButton>();

	void Awake()
	{
		// Passing true includes inactive children, so skills whose GameObjects start disabled are
		// still found.
		MagicSkill[] ms = GetComponentsInChildren<MagicSkill>(true);
		
		// The inspector list is replaced only when its count differs from the components found.
		// With equal counts the inspector list is kept as it is.
		if (magicSkills.Count != ms.Length)
		{
			magicSkills = new List<MagicSkill>(ms);
		}
		
		foreach (MagicSkill ms1 in magicSkills)
		{
			ms1.isActive = false;
			ms1.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// In an online game, a preset not flagged useInMulti is silently skipped. Otherwise the chain
	/// of type tests decides what is added. Because "is" also matches subclasses, the first listed
	/// type that fits wins, and a type matching no branch adds nothing. Each branch builds a new
	/// instance, copies the preset's stats with CopyStats, and binds it to gameItem with
	/// Initialize. gameItem is null for force-picked skills.
	/// </summary>
	private void AddSkill(PlayerSkillBase skillToAdd, GameItem gameItem)
	{
		if (MonoBehaviourSingleton<GameLogic>.Instance.IsOnlineGame())
		{
			if (!skillToAdd.useInMulti)
			{
				return;
			}
		}
		
		if (skillToAdd is PlayerSkill_ChainLenght)
		{
			PlayerSkill_ChainLenght skill = new PlayerSkill_ChainLenght();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
		if (skillToAdd is PlayerSkill_FireDeathRay)
		{
			PlayerSkill_FireDeathRay skill = new PlayerSkill_FireDeathRay();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
		if (skillToAdd is PlayerSkill_IceDeathRay)
		{
			PlayerSkill_IceDeathRay skill = new PlayerSkill_IceDeathRay();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
		if (skillToAdd is PlayerSkill_PoisonDeathRay)
		{
			PlayerSkill_PoisonDeathRay skill = new PlayerSkill_PoisonDeathRay();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
		if (skillToAdd is PlayerSkill_LightingDeathRay)
		{
			PlayerSkill_LightingDeathRay skill = new PlayerSkill_LightingDeathRay();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
		if (skillToAdd is PlayerSkill_DestroyOnTouch)
		{
			PlayerSkill_DestroyOnTouch skill = new PlayerSkill_DestroyOnTouch();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_Shuffle)
		{
			PlayerSkill_Shuffle skill = new PlayerSkill_Shuffle();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_Portal)
		{
			PlayerSkill_Portal skill = new PlayerSkill_Portal();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_WallEnemy)
		{
			PlayerSkill_WallEnemy skill = new PlayerSkill_WallEnemy();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_ColorChange)
		{
			PlayerSkill_ColorChange skill = new PlayerSkill_ColorChange();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_FireGlow)
		{
			PlayerSkill_FireGlow skill = new PlayerSkill_FireGlow();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_IceGlow)
		{
			PlayerSkill_IceGlow skill = new PlayerSkill_IceGlow();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_LightingGlow)
		{
			PlayerSkill_LightingGlow skill = new PlayerSkill_LightingGlow();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_PoisonGlow)
		{
			PlayerSkill_PoisonGlow skill = new PlayerSkill_PoisonGlow();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_LifeDrain)
		{
			PlayerSkill_LifeDrain skill = new PlayerSkill_LifeDrain();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_XpMultiply)
		{
			PlayerSkill_XpMultiply skill = new PlayerSkill_XpMultiply();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_FireArmor)
		{
			PlayerSkill_FireArmor skill = new PlayerSkill_FireArmor();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_IceArmor)
		{
			PlayerSkill_IceArmor skill = new PlayerSkill_IceArmor();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_PoisonArmor)
		{
			PlayerSkill_PoisonArmor skill = new PlayerSkill_PoisonArmor();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_LightingArmor)
		{
			PlayerSkill_LightingArmor skill = new PlayerSkill_LightingArmor();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_Berserk)
		{
			PlayerSkill_Berserk skill = new PlayerSkill_Berserk();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			// Besides joining the in-use list, the Berserk instance is also stored on PlayerLogic
			// so it can be reached directly there.
			MonoBehaviourSingleton<PlayerLogic>.Instance.skillBerserk = skill;
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_MagicArmor)
		{
			PlayerSkill_MagicArmor skill = new PlayerSkill_MagicArmor();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_HealthCollector)
		{
			PlayerSkill_HealthCollector skill = new PlayerSkill_HealthCollector();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_ManaCollector)
		{
			PlayerSkill_ManaCollector skill = new PlayerSkill_ManaCollector();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_MoneyCollector)
		{
			PlayerSkill_MoneyCollector skill = new PlayerSkill_MoneyCollector();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_AttackCollector)
		{
			PlayerSkill_AttackCollector skill = new PlayerSkill_AttackCollector();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_SuperCollector)
		{
			PlayerSkill_SuperCollector skill = new PlayerSkill_SuperCollector();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_Heal)
		{
			PlayerSkill_Heal skill = new PlayerSkill_Heal();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_BlindGranade)
		{
			PlayerSkill_BlindGranade skill = new PlayerSkill_BlindGranade();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_LureEnemy)
		{
			PlayerSkill_LureEnemy skill = new PlayerSkill_LureEnemy();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_Doom)
		{
			PlayerSkill_Doom skill = new PlayerSkill_Doom();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_Tranquilize)
		{
			PlayerSkill_Tranquilize skill = new PlayerSkill_Tranquilize();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_ConnectDamage)
		{
			PlayerSkill_ConnectDamage skill = new PlayerSkill_ConnectDamage();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_SpecialDiscount)
		{
			PlayerSkill_SpecialDiscount skill = new PlayerSkill_SpecialDiscount();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			// SpecialDiscount is also stored on PlayerLogic, like Berserk above.
			MonoBehaviourSingleton<PlayerLogic>.Instance.specialDiscount = skill;
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_PhoenixFeather)
		{
			PlayerSkill_PhoenixFeather skill = new PlayerSkill_PhoenixFeather();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_ShadowPhase)
		{
			PlayerSkill_ShadowPhase skill = new PlayerSkill_ShadowPhase();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
		else
			if (skillToAdd is PlayerSkill_Radar)
		{
			PlayerSkill_Radar skill = new PlayerSkill_Radar();
			skill.CopyStats(skillToAdd);
			skill.Initialize(gameItem);
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(skill);
		}
	}

	IEnumerator Start()
	{
		// Two null yields resume the coroutine two frames later, after other scene objects' Awake
		// and Start have run, before the managers' lists are read.
		yield return null;
		yield return null;

		List<PlayerSkillBase> allSkills = ASingleton<GameManager>.Instance.playerSkillsPresets.GetAllSkills();
		PlayerSkillBase skill = null;
		
		for (int i = 0; i < allSkills.Count; i++)
		{
			skill = allSkills[i];
			
			// The limit of three is checked on each iteration. A preset rejected by AddSkill in an
			// online game does not raise the count, so a later forced preset can still take the
			// place.
			if (skill.forcePick && (MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Count < 3))
			{
				AddSkill(skill, null);
			}
		}
		
		//if left items are active skills then force them
		BackpackLogic bp = MonoBehaviourSingleton<Holder>.Instance.backpackLogic;

		// This flag tracks only skills added from the backpack slots; a force-picked ConnectDamage
		// above does not set it.
		bool passiveConnectDamage = false;
		// The limit is checked once for the whole block, not per slot. With 2 skills in use, all
		// three slots can still add, giving 5.
		if (MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Count < 3)
		{
			GameItem gi = null;
			
			gi = bp.GetInventoryItem(2);
			if (gi != null)
			{
				// A slot is skipped when a skill already in use carries that slotId. The item's Id
				// is then looked up among the presets, and a missing preset (null) adds nothing.
				if (MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Find( delegate(PlayerSkillBase s) { return s.slotId == 2; }) == null)
				{
					skill = ASingleton<GameManager>.Instance.playerSkillsPresets.GetSkill(gi.item.Id);
					if (skill != null)
					{
						AddSkill(skill, gi);
						if (skill is PlayerSkill_ConnectDamage)
							passiveConnectDamage = true;
					}
				}
			}
			
			gi = bp.GetInventoryItem(3);
			if (gi != null)
			{
				if (MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Find( delegate(PlayerSkillBase s) { return s.slotId == 3; }) == null)
				{
					skill = ASingleton<GameManager>.Instance.playerSkillsPresets.GetSkill(gi.item.Id);
					if (skill != null)
					{
						AddSkill(skill, gi);
						if (skill is PlayerSkill_ConnectDamage)
							passiveConnectDamage = true;
					}
				}
			}
			
			gi = bp.GetInventoryItem(4);
			if (gi != null)
			{
				if (MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Find( delegate(PlayerSkillBase s) { return s.slotId == 4; }) == null)
				{
					skill = ASingleton<GameManager>.Instance.playerSkillsPresets.GetSkill(gi.item.Id);
					if (skill != null)
					{
						AddSkill(skill, gi);
						if (skill is PlayerSkill_ConnectDamage)
							passiveConnectDamage = true;
					}
				}
			}
		}
		
		//if none of the skills is connect damage, then add default one
		if (!passiveConnectDamage)
		{
			// The default instance gets neither CopyStats nor Initialize, only isBoosted set to
			// false. It is added regardless of the three-skill limit and bypasses AddSkill's
			// online filter.
			PlayerSkill_ConnectDamage sc = new PlayerSkill_ConnectDamage();
			sc.isBoosted = false;
			MonoBehaviourSingleton<GameLogic>.Instance.playerSkillsInUse.Add(sc);
		}
	}
	
	public void UnSelectBow()
	{
		// Only buttons of type WEAPON_RANGE are reset. Each is marked not in use and then has its
		// weapon skill display refreshed.
		for (int i = 0; i < skillButtons.Count; i++)
		{
			if (skillButtons[i].type == Item.TYPE.WEAPON_RANGE)
			{
				skillButtons[i].SetInUse(false);
				skillButtons[i].UpdateWeaponSkill();
			}
		}
	}
	
	public void UpdateSkillButtonsStates()
	{
		for (int i = 0; i < skillButtons.Count; i++)
		{
			// Buttons without a bound player skill are skipped; the others show the skill's
			// current turns value.
			if (skillButtons[i].playerSkill != null)
			{
				skillButtons[i].UpdateState(skillButtons[i].playerSkill.turns);
			}
		}
	}
}
