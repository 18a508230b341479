/*
 * Drives one buff icon in the UI. Initialize uses the serialized type to pick a predicate that
 * inspects player or board state, and Refresh runs that predicate and tints the sprite white when
 * it holds and black when it does not. The predicates read the PlayerLogic and GameLogic
 * singletons captured at initialization, and most of them search GameLogic's list of skills in use
 * for one skill class. Clicking the icon opens the shared buff popup with this icon's sprite and
 * its localized title and description.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class BuffIconElem : MonoBehaviour
{
	/// <summary>
	/// Looked up on this GameObject during Initialize if left unassigned; every tint and the popup
	/// both skip their work while it is missing.
	/// </summary>
	public UI2DSprite spr;
	public BuffType type;

	/// <summary>
	/// Kept out of serialization so each loaded instance starts uninitialized, and the first
	/// Refresh runs Initialize.
	/// </summary>
	[NonSerialized]
	public bool wasInit = false;

	/// <summary>
	/// Predicate chosen in Initialize; it stays null for None and unmatched types, which Refresh
	/// treats as inactive.
	/// </summary>
	private Func<bool> checkFunc = null;

	private PlayerLogic playerLogic = null;
	/// <summary>
	/// Set only in the scene named Board; while it is null, every check that tests it returns
	/// false.
	/// </summary>
	private GameLogic gameLogic = null;

	public void Initialize()
	{
		if (spr == null)
		{
			spr = GetComponent<UI2DSprite>();
		}

		// Singletons are captured once; because wasInit then stays true, later Refresh calls keep
		// using the references taken here.
		playerLogic = PlayerLogic.Instance;

		// Outside Board the GameLogic singleton is never requested, so only Berserker and Silence,
		// which read PlayerLogic alone, can show as active there.
		if (SceneManager.GetActiveScene().name.Equals("Board"))
		{
			gameLogic = GameLogic.Instance;
		}

		// Each BuffType maps to one predicate; a new type needs a case here and matching keys in
		// GetTitleStr and GetInfoStr, or it stays dark and shows empty text.
		switch (type)
		{
			case BuffType.None:
				break;
			case BuffType.Xp:
				checkFunc = IsActive_KnowledgeBringer;
				break;
			case BuffType.AllX2:
				checkFunc = IsActive_CrystalHarvester;
				break;
			case BuffType.GoldX2:
				checkFunc = IsActive_GoldCollector;
				break;
			case BuffType.ManaX2:
				checkFunc = IsActive_ManaCollector;
				break;
			case BuffType.HealthX2:
				checkFunc = IsActive_HealthCollector;
				break;
			case BuffType.AttackX2:
				checkFunc = IsActive_AttackCollector;
				break;
			case BuffType.DiscountSpecial:
				checkFunc = IsActive_MoreForLess;
				break;
			case BuffType.Armor_Magic:
				checkFunc = IsActive_ArmorMagic;
				break;
			case BuffType.Shield_Fire:
				checkFunc = IsActive_FireShell;
				break;
			case BuffType.Shield_Ice:
				checkFunc = IsActive_IceShell;
				break;
			case BuffType.Shield_Poison:
				checkFunc = IsActive_PoisShell;
				break;
			case BuffType.Shield_Lighting:
				checkFunc = IsActive_LighShell;
				break;
			case BuffType.Phoenix_feather:
				checkFunc = IsActive_PhoenixFeather;
				break;
			case BuffType.Smoke:
				checkFunc = IsActive_Smoke;
				break;
			case BuffType.Berserker:
				checkFunc = IsActive_Berserk;
				break;
			case BuffType.ConnectDamage:
				checkFunc = IsActive_ConnectDamage;
				break;
			case BuffType.Silence:
				checkFunc = IsActive_Silence;
				break;
			case BuffType.Slime:
				checkFunc = IsActive_Slime;
				break;
			case BuffType.ChainLength:
				checkFunc = IsActive_ChainLen;
				break;
			case BuffType.LifeDrain:
				checkFunc = IsActive_LifeDrain;
				break;
			default:
				break;
		}

		wasInit = true;
	}

	/// <summary>
	/// Nothing in this class calls Refresh each frame, so the tint changes only when a caller
	/// invokes it.
	/// </summary>
	public void Refresh()
	{
		if (!wasInit)
		{
			Initialize();
		}

		if (checkFunc != null && checkFunc())
		{
			OnActive();
		}
		else
		{
			OnInactive();
		}
	}

	void OnInactive()
	{
		if (spr)
		{
			spr.color = Color.black;
		}
	}

	void OnActive()
	{
		if (spr)
		{
			spr.color = Color.white;
		}
	}

	public bool IsActive_Berserk()
	{
		// Reads PlayerLogic directly, so it works without GameLogic; true only while the berserk
		// skill exists and is activated.
		if (playerLogic.skillBerserk != null && playerLogic.skillBerserk.isActivated)
		{
			return true;
		}

		return false;
	}

	public bool IsActive_ChainLen()
	{
		if (!gameLogic)
		{
			return false;
		}

		// The Count guard only short-circuits, since Find on an empty list returns null. Presence
		// of a chain-length skill is enough here; no activation flag is checked.
		if (gameLogic.playerSkillsInUse.Count > 0)
		{
			if (gameLogic.playerSkillsInUse.Find((sk) => sk is PlayerSkill_ChainLenght) != null)
			{
				return true;
			}
		}

		return false;
	}

	public bool IsActive_LifeDrain()
	{
		if (!gameLogic)
		{
			return false;
		}

		if (gameLogic.playerSkillsInUse.Count > 0)
		{
			// Find returns only the first match, so if several LifeDrain entries exist, only the
			// first one's isActivated flag decides.
			var skill = gameLogic.playerSkillsInUse.Find((sk) => sk is PlayerSkill_LifeDrain) as PlayerSkill_LifeDrain;
			if (skill != null && skill.isActivated)
			{
				return true;
			}
		}

		return false;
	}

	public bool IsActive_Smoke()
	{
		if (!gameLogic)
		{
			return false;
		}

		if (gameLogic.playerSkillsInUse.Count > 0)
		{
			var skill = gameLogic.playerSkillsInUse.Find((sk) => sk is PlayerSkill_BlindGranade) as PlayerSkill_BlindGranade;
			if (skill != null && skill.isActivated)
			{
				return true;
			}
		}

		return false;
	}

	public bool IsActive_CrystalHarvester()
	{
		if (!gameLogic)
		{
			return false;
		}

		if (gameLogic.playerSkillsInUse.Count > 0)
		{
			var skill = gameLogic.playerSkillsInUse.Find((sk) => sk is PlayerSkill_SuperCollector) as PlayerSkill_SuperCollector;
			if (skill != null && skill.isActivated)
			{
				return true;
			}
		}

		return false;
	}

	public bool IsActive_PhoenixFeather()
	{
		if (!gameLogic)
		{
			return false;
		}

		if (gameLogic.playerSkillsInUse.Count > 0)
		{
			var skill = gameLogic.playerSkillsInUse.Find((sk) => sk is PlayerSkill_PhoenixFeather) as PlayerSkill_PhoenixFeather;
			// Unlike its neighbours, this asks the skill whether it can still be used, so the icon
			// goes dark once CanUseSkill reports false, even while the skill is listed.
			if (skill != null && skill.CanUseSkill())
			{
				return true;
			}
		}

		return false;
	}

	public bool IsActive_ArmorMagic()
	{
		if (!gameLogic)
		{
			return false;
		}

		if (gameLogic.playerSkillsInUse.Count > 0)
		{
			var skill = gameLogic.playerSkillsInUse.Find((sk) => sk is PlayerSkill_MagicArmor) as PlayerSkill_MagicArmor;
			if (skill != null && skill.isActivated)
			{
				return true;
			}
		}

		return false;
	}

	public bool IsActive_KnowledgeBringer()
	{
		if (!gameLogic)
		{
			return false;
		}

		if (gameLogic.playerSkillsInUse.Count > 0)
		{
			var skill = gameLogic.playerSkillsInUse.Find((sk) => sk is PlayerSkill_XpMultiply) as PlayerSkill_XpMultiply;
			// This check and the three collector checks below count the buff as active whenever
			// the skill object is in the list, whatever its activation state.
			if (skill != null)
			{
				return true;
			}
		}

		return false;
	}

	public bool IsActive_HealthCollector()
	{
		if (!gameLogic)
		{
			return false;
		}

		if (gameLogic.playerSkillsInUse.Count > 0)
		{
			var skill = gameLogic.playerSkillsInUse.Find((sk) => sk is PlayerSkill_HealthCollector) as PlayerSkill_HealthCollector;
			if (skill != null)
			{
				return true;
			}
		}

		return false;
	}

	public bool IsActive_ManaCollector()
	{
		if (!gameLogic)
		{
			return false;
		}

		if (gameLogic.playerSkillsInUse.Count > 0)
		{
			var skill = gameLogic.playerSkillsInUse.Find((sk) => sk is PlayerSkill_ManaCollector) as PlayerSkill_ManaCollector;
			if (skill != null)
			{
				return true;
			}
		}

		return false;
	}

	public bool IsActive_GoldCollector()
	{
		if (!gameLogic)
		{
			return false;
		}

		if (gameLogic.playerSkillsInUse.Count > 0)
		{
			var skill = gameLogic.playerSkillsInUse.Find((sk) => sk is PlayerSkill_MoneyCollector) as PlayerSkill_MoneyCollector;
			if (skill != null)
			{
				return true;
			}
		}

		return false;
	}

	public bool IsActive_AttackCollector()
	{
		if (!gameLogic)
		{
			return false;
		}

		if (gameLogic.playerSkillsInUse.Count > 0)
		{
			var skill = gameLogic.playerSkillsInUse.Find((sk) => sk is PlayerSkill_AttackCollector) as PlayerSkill_AttackCollector;
			if (skill != null)
			{
				return true;
			}
		}

		return false;
	}

	public bool IsActive_ConnectDamage()
	{
		if (!gameLogic)
		{
			return false;
		}

		if (gameLogic.playerSkillsInUse.Count > 0)
		{
			// Scans every entry instead of using Find, so any ConnectDamage instance with
			// isBoosted set lights the icon, not just the first one.
			for (int i = 0; i < gameLogic.playerSkillsInUse.Count; i++)
			{
				var skill = gameLogic.playerSkillsInUse[i] as PlayerSkill_ConnectDamage;
				if (skill != null && skill.isBoosted)
				{
					return true;
				}
			}
		}

		return false;
	}

	public bool IsActive_FireShell()
	{
		if (!gameLogic)
		{
			return false;
		}

		if (gameLogic.playerSkillsInUse.Count > 0)
		{
			var skill = gameLogic.playerSkillsInUse.Find((sk) => sk is PlayerSkill_FireArmor) as PlayerSkill_FireArmor;
			if (skill != null && skill.isActivated)
			{
				return true;
			}
		}

		return false;
	}

	public bool IsActive_IceShell()
	{
		if (!gameLogic)
		{
			return false;
		}

		if (gameLogic.playerSkillsInUse.Count > 0)
		{
			var skill = gameLogic.playerSkillsInUse.Find((sk) => sk is PlayerSkill_IceArmor) as PlayerSkill_IceArmor;
			if (skill != null && skill.isActivated)
			{
				return true;
			}
		}

		return false;
	}

	public bool IsActive_LighShell()
	{
		if (!gameLogic)
		{
			return false;
		}

		if (gameLogic.playerSkillsInUse.Count > 0)
		{
			var skill = gameLogic.playerSkillsInUse.Find((sk) => sk is PlayerSkill_LightingArmor) as PlayerSkill_LightingArmor;
			if (skill != null && skill.isActivated)
			{
				return true;
			}
		}

		return false;
	}

	public bool IsActive_PoisShell()
	{
		if (!gameLogic)
		{
			return false;
		}

		if (gameLogic.playerSkillsInUse.Count > 0)
		{
			var skill = gameLogic.playerSkillsInUse.Find((sk) => sk is PlayerSkill_PoisonArmor) as PlayerSkill_PoisonArmor;
			if (skill != null && skill.isActivated)
			{
				return true;
			}
		}

		return false;
	}

	public bool IsActive_Silence()
	{
		// Depends on a cell effect rather than a skill: it is true while the player's cell carries
		// Tranquilize. The Unity null test also covers a destroyed cell.
		if (!playerLogic.playerCell)
		{
			return false;
		}

		if (playerLogic.playerCell.HasEffect(CellEffectType.Tranquilize))
		{
			return true;
		}

		return false;
	}

	public bool IsActive_Slime()
	{
		if (!gameLogic)
		{
			return false;
		}

		// activeSelf reads the slime object's own flag and ignores whether its parents are active.
		if (gameLogic.slime.gameObject.activeSelf)
		{
			return true;
		}

		return false;
	}

	public bool IsActive_MoreForLess()
	{
		if (!gameLogic)
		{
			return false;
		}

		if (gameLogic.playerSkillsInUse.Count > 0)
		{
			var fnd = gameLogic.playerSkillsInUse.Find((sk) => sk is PlayerSkill_SpecialDiscount);
			// Like the collectors, the discount buff counts as active on mere presence in the
			// list.
			if (fnd != null)
			{
				return true;
			}
		}

		return false;
	}

	public void OnClickBuff()
	{
		// Both the sprite and the shared popup are required, otherwise the click is ignored; the
		// popup gets the icon's current sprite, so both show the same image.
		if (spr && Holder.Instance.buffPopup)
		{
			Holder.Instance.buffPopup.Open(spr.sprite2D, GetTitleStr(), GetInfoStr());
		}
	}

	public string GetTitleStr()
	{
		// Maps the type to a localization key: Silence and Slime use e_skill_ keys, the rest
		// item_name_ keys. None and unknown values yield an empty string.
		switch (type)
		{
		case BuffType.None:
			break;
		case BuffType.Xp:
			return Localization.Get("item_name_30012");
		case BuffType.AllX2:
			return Localization.Get("item_name_30023");
		case BuffType.GoldX2:
			return Localization.Get("item_name_30021");
		case BuffType.ManaX2:
			return Localization.Get("item_name_30020");
		case BuffType.HealthX2:
			return Localization.Get("item_name_30019");
		case BuffType.AttackX2:
			return Localization.Get("item_name_30022");
		case BuffType.DiscountSpecial:
			return Localization.Get("item_name_30033");
		case BuffType.Armor_Magic:
			return Localization.Get("item_name_30018");
		case BuffType.Shield_Fire:
			return Localization.Get("item_name_30013");
		case BuffType.Shield_Ice:
			return Localization.Get("item_name_30014");
		case BuffType.Shield_Poison:
			return Localization.Get("item_name_30015");
		case BuffType.Shield_Lighting:
			return Localization.Get("item_name_30016");
		case BuffType.Phoenix_feather:
			return Localization.Get("item_name_30034");
		case BuffType.Smoke:
			return Localization.Get("item_name_30028");
		case BuffType.Berserker:
			return Localization.Get("item_name_30017");
		case BuffType.ConnectDamage:
			return Localization.Get("item_name_30032");
		case BuffType.Silence:
			return Localization.Get("e_skill_name_30");
		case BuffType.Slime:
			return Localization.Get("e_skill_name_16");
		case BuffType.ChainLength:
			return Localization.Get("item_name_30000");
		case BuffType.LifeDrain:
			return Localization.Get("item_name_30011");
		default:
			break;
		}

		return string.Empty;
	}

	public string GetInfoStr()
	{
		// Mirrors GetTitleStr case for case with the description keys, so the two switches must be
		// edited together.
		switch (type)
		{
			case BuffType.None:
				break;
			case BuffType.Xp:
				return Localization.Get("item_desc_30012");
			case BuffType.AllX2:
				return Localization.Get("item_desc_30023");
			case BuffType.GoldX2:
				return Localization.Get("item_desc_30021");
			case BuffType.ManaX2:
				return Localization.Get("item_desc_30020");
			case BuffType.HealthX2:
				return Localization.Get("item_desc_30019");
			case BuffType.AttackX2:
				return Localization.Get("item_desc_30022");
			case BuffType.DiscountSpecial:
				return Localization.Get("item_desc_30033");
			case BuffType.Armor_Magic:
				return Localization.Get("item_desc_30018");
			case BuffType.Shield_Fire:
				return Localization.Get("item_desc_30013");
			case BuffType.Shield_Ice:
				return Localization.Get("item_desc_30014");
			case BuffType.Shield_Poison:
				return Localization.Get("item_desc_30015");
			case BuffType.Shield_Lighting:
				return Localization.Get("item_desc_30016");
			case BuffType.Phoenix_feather:
				return Localization.Get("item_desc_30034");
			case BuffType.Smoke:
				return Localization.Get("item_desc_30028");
			case BuffType.Berserker:
				return Localization.Get("item_desc_30017");
			case BuffType.ConnectDamage:
				return Localization.Get("item_desc_30032");
			case BuffType.Silence:
				return Localization.Get("e_skill_desc_30");
			case BuffType.Slime:
				return Localization.Get("e_skill_desc_16");
			case BuffType.ChainLength:
				return Localization.Get("item_desc_30000");
			case BuffType.LifeDrain:
				return Localization.Get("item_desc_30011");
			default:
				break;
		}

		return string.Empty;
	}
}
