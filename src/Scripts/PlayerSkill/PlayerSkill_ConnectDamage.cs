/*
 * Passive skill that turns the cells of a connected chain into extra elemental damage against an
 * enemy. Each connect, disconnect or end of selection rebuilds a damage list from the selected
 * cells and stores it in damagesSelectedCells. OnAttackEnemy packs that list into a HitInfo and
 * hurts the enemy, and GetSpecialDamage reports its total. The list is emptied only when a new
 * input begins.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


#region Spells
[System.Serializable]
public class PlayerSkill_ConnectDamage : PlayerSkillBase
{	
	private GameObject bonusDmgGo;
	public int damagePerCell = 1;
	/// <summary>
	/// When false, only every third usable cell (positions 0, 3, 6, ...) adds damage.
	/// </summary>
	public bool isBoosted = true;
	private TextAsset textAsset;
	/// <summary>
	/// Damage from the latest selection, read by OnAttackEnemy and GetSpecialDamage.
	/// </summary>
	List<DamageTypeInfo> damagesSelectedCells = new List<DamageTypeInfo>();

	public override void Initialize (GameItem gameItem)
	{		
		base.Initialize (gameItem);
		isPassive = true;
		MonoBehaviourSingleton<PortraitEffectsIcons>.Instance.SetIcon(PortraitIconType.ConnectDamage, true);
	}
	
	public override void CopyStats(PlayerSkillBase preset)
	{
		base.CopyStats (preset);
		damagePerCell = (preset as PlayerSkill_ConnectDamage).damagePerCell;		
	}

	public override bool CanUseSkill ()
	{
		if(IsSkillBlocked())
			return false;
		return true;
	}
	
	public override void UseSkill()
	{
		
	}


	/// <summary>
	/// Frozen cells are dropped, and each remaining cell type maps to one element worth
	/// damagePerCell: attack to fire, mana to ice, health to poison, money to lightning. For
	/// example, with isBoosted false, damagePerCell 2 and seven unfrozen cells, positions 0, 3 and
	/// 6 count; if two of those are attack cells and one is a money cell, the result is fire 4 and
	/// lightning 2.
	/// </summary>
	private System.Collections.Generic.List<DamageTypeInfo> GetDamages(System.Collections.Generic.List<Cell> selectedCells)
	{
		System.Collections.Generic.List<Cell> validCells = new System.Collections.Generic.List<Cell>();
		System.Collections.Generic.List<Cell> _selectedCells = selectedCells.FindAll(c=>{
			return c.freezeEffect == null;
		});

		// A found cell tests as true, so a single cell with a negative effect empties the chain
		// and no damage is produced.
		if(_selectedCells.Find(c=>{
			return c.negativeEffect != null;
		}))
		{
			_selectedCells.Clear();
		}

		for(int n = 0 ; n < _selectedCells.Count ; n ++)
		{
			if(isBoosted || n % 3 == 0)
				validCells.Add(_selectedCells[n]);
		}		

		DamageTypeInfo dmgFire = new DamageTypeInfo(DamageType.Fire, validCells.FindAll(c=>{
			return c.Type == Cell.TYPE.T_ATTACK;
		}).Count * damagePerCell);

		DamageTypeInfo dmgIce = new DamageTypeInfo(DamageType.Ice, validCells.FindAll(c=>{
			return c.Type == Cell.TYPE.T_MANA;
		}).Count * damagePerCell);

		DamageTypeInfo dmgPoison = new DamageTypeInfo(DamageType.Poison, validCells.FindAll(c=>{
			return c.Type == Cell.TYPE.T_HEALTH;
		}).Count * damagePerCell);

		DamageTypeInfo dmgLighting = new DamageTypeInfo(DamageType.Lighting, validCells.FindAll(c=>{
			return c.Type == Cell.TYPE.T_MONEY;
		}).Count * damagePerCell);	


		// Only elements with a positive total are listed, so an empty or fully filtered chain
		// gives an empty list.
		List<DamageTypeInfo> dmgs = new List<DamageTypeInfo>();

		if(dmgFire.value > 0)
			dmgs.Add (dmgFire);
		
		if(dmgIce.value > 0)
			dmgs.Add (dmgIce);
		
		if(dmgPoison.value > 0)
			dmgs.Add (dmgPoison);
		
		if(dmgLighting.value > 0)
			dmgs.Add (dmgLighting);

		return dmgs;
	}

	public override List<DamageTypeInfo> GetSelectedDamages()
	{
		return damagesSelectedCells;
	}

	public override void OnClickSelect()
	{

	}

	public override void OnInputBegin(Cell hitCell)
	{
		damagesSelectedCells.Clear();
	}

	public override void OnConnectSuccess(Cell hitCell, System.Collections.Generic.List<Cell> selectedCells)
	{		
		// Damage is rebuilt only while the chain ends on an enemy cell; otherwise the bonus
		// display is hidden and the stored list is left as it was.
		if(CanUseSkill() && hitCell.Type == Cell.TYPE.T_ENEMY)
		{
			damagesSelectedCells = GetDamages(selectedCells.FindAll(c=>{
				return c.freezeEffect == null;
			}));
		}
		else
		{
			MonoBehaviourSingleton<GameLogic>.Instance.bonusDmgElem.Hide();
		}
	}

	public override void OnDisconnectSuccess(Cell hitCell, System.Collections.Generic.List<Cell> selectedCells)
	{
		if(CanUseSkill() && hitCell.Type == Cell.TYPE.T_ENEMY)
		{
			damagesSelectedCells = GetDamages(selectedCells.FindAll(c=>{
				return c.freezeEffect == null;
			}));
		}
		else
		{
			MonoBehaviourSingleton<GameLogic>.Instance.bonusDmgElem.Hide();
		}
	}

	public override void OnSelectingEnded(System.Collections.Generic.List<Cell> selectedCells)
	{
		if(CanUseSkill())
		{
			damagesSelectedCells = GetDamages(selectedCells.FindAll(c=>{
				return c.freezeEffect == null;
			}));
		}
	}

	/// <summary>
	/// Each listed element fills its own HitInfo field. The hit is credited to the item in use, or
	/// to this skill's id as a magic item when nothing is in use. The bonus display is hidden
	/// whether or not damage was dealt.
	/// </summary>
	public override void OnAttackEnemy(EnemyBeh enemy, bool isClose)
	{
		if(CanUseSkill() && damagesSelectedCells.Count > 0)
		{
			HitInfo hitInfo = new HitInfo();
			for(int n = 0 ; n < damagesSelectedCells.Count ; n ++)
			{
				if(damagesSelectedCells[n].type == DamageType.Physic)
					hitInfo.Damage = damagesSelectedCells[n].value;
				else
				if(damagesSelectedCells[n].type == DamageType.Fire)
					hitInfo.DmgFire = damagesSelectedCells[n].value;
				else
				if(damagesSelectedCells[n].type == DamageType.Ice)
					hitInfo.DmgIce = damagesSelectedCells[n].value;
				else
				if(damagesSelectedCells[n].type == DamageType.Poison)
					hitInfo.DmgPoison = damagesSelectedCells[n].value;
				else
				if(damagesSelectedCells[n].type == DamageType.Lighting)
					hitInfo.DmgLighting = damagesSelectedCells[n].value;
			}
			
			hitInfo.hitBy = playerCell;	
			if(playerLogic == null) playerLogic = MonoBehaviourSingleton<PlayerLogic>.Instance;
			var item = playerLogic.GetInUseItem ();
			if (item != null) {
				hitInfo.itemType = item.Type;
				hitInfo.itemId = item.Id;
			}
			else {
				hitInfo.itemType = Item.TYPE.MAGIC;
				hitInfo.itemId = id;
			}
			enemy.DoHurt(hitInfo, true);
		}

		MonoBehaviourSingleton<GameLogic>.Instance.bonusDmgElem.Hide();
	}

	int GetDmgSum(System.Collections.Generic.List<DamageTypeInfo> dmgs)
	{
		int sum = 0;
		if(dmgs != null)
		{
			for(int n = 0 ; n < dmgs.Count ; n ++)
			{
				sum += dmgs[n].value;
			}
		}

		return sum;
	}

	/// <summary>
	/// Ignores baseDamage and returns the sum of the stored values, or 0 when none are stored.
	/// </summary>
	public override int GetSpecialDamage (int baseDamage = 0)
	{
		int damageBonus = 0;
		damageBonus = GetDmgSum (damagesSelectedCells);
	
		return damageBonus;
	}
}
#endregion
