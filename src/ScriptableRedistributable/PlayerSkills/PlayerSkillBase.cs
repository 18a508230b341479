/*
 * Base for one player skill: serialized settings (id, slot, forcePick, useInMulti) plus runtime
 * links that Initialize binds to the game singletons, to the item preset with the same id, and to
 * a skill button for magic slot 2, 3 or 4. Initialize has to run before the cost checks, UseSkill
 * or the deselect helpers, since they read playerLogic, gameLogic and skillButton. A use moves
 * result through CanUseSkill (not blocked, enough mana and attack, result 0), then UseSkill (pays
 * costs, result 1), then OnTurnEnd or ForceDeselect (back to 0). The other virtual hooks default
 * to no-ops or neutral values, so a subclass overrides only the events it handles.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PlayerSkillBase {
	
	[Tooltip("must be same id as ItemPreset id")]
    public int id;
    
    [System.NonSerialized]
    public int useAttack;
    [System.NonSerialized]
    public int useMana;

	[System.NonSerialized]
	public bool isPassive;
    [System.NonSerialized]
    public bool isActivated;
    [System.NonSerialized]
    public bool isSelected;
    [System.NonSerialized]
    public bool isOnCellHit;

    [System.NonSerialized]
    public int result; // 0 - disable, 1 - using, 2 - await, 3 - Successfully
    /// <summary>
    /// NOT_USED equals the 0 that CanUseSkill requires; CANT_USE equals code 2 in the result
    /// comment above.
    /// </summary>
    public const int NOT_USED = 0;
    public const int CANT_USE = 2;
    [System.NonSerialized]
    public int turns;

    [System.NonSerialized]
	public GameLogic gameLogic;
	[System.NonSerialized]
	public PlayerLogic playerLogic;
    [System.NonSerialized]
    public Cell playerCell;

    [System.NonSerialized]
    public GameItem       gameItem;
    [System.NonSerialized]
    public ItemPreset     itemPreset;
    [System.NonSerialized]
    public SkillButton    skillButton;

	/// <summary>
	/// When true, Initialize takes the slot from the serialized slotId; otherwise it takes the slot
	/// from the item data and overwrites slotId with it.
	/// </summary>
	public bool forcePick;
	public bool useInMulti = true;

	[Tooltip("magic slots: 2,3,4")]
	public int slotId = -1;

    /// <summary>
    /// Binds the skill to a button: slots 2, 3 and 4 pick skillButtons[2], [3] and [4] and magic
    /// slots 1, 2 and 3 respectively. On the item-data path a slot outside 2-4 leaves skillButton
    /// as it was before it is dereferenced, so the data must hold one of those values. With
    /// forcePick, an invalid slotId logs an error and falls back to slot 2.
    /// </summary>
    public virtual void Initialize(GameItem gameItem)
    {
        this.gameItem = gameItem;

		playerLogic = MonoBehaviourSingleton<PlayerLogic>.Instance;
		playerCell = playerLogic.playerCell;
		gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;

		if (!forcePick) {
			slotId = gameItem.itemData.slotId;
			if (gameItem.itemData.slotId == 2) {
				skillButton = MonoBehaviourSingleton<MagicManager>.Instance.skillButtons [2];
				skillButton.slotContainer = MonoBehaviourSingleton<Holder>.Instance.backpackLogic.GetInventoryMagicSlot_1();
			} else if (gameItem.itemData.slotId == 3) {
				skillButton = MonoBehaviourSingleton<MagicManager>.Instance.skillButtons [3];
				skillButton.slotContainer = MonoBehaviourSingleton<Holder>.Instance.backpackLogic.GetInventoryMagicSlot_2();
			} else if (gameItem.itemData.slotId == 4) {
				skillButton = MonoBehaviourSingleton<MagicManager>.Instance.skillButtons [4];
				skillButton.slotContainer = MonoBehaviourSingleton<Holder>.Instance.backpackLogic.GetInventoryMagicSlot_3();
			} 
			skillButton.gameItem = gameItem;
		} else {
			if (slotId == 2) {
				skillButton = MonoBehaviourSingleton<MagicManager>.Instance.skillButtons [2];
				skillButton.slotContainer = MonoBehaviourSingleton<Holder>.Instance.backpackLogic.GetInventoryMagicSlot_1();
			} else if (slotId == 3) {
				skillButton = MonoBehaviourSingleton<MagicManager>.Instance.skillButtons [3];
				skillButton.slotContainer =  MonoBehaviourSingleton<Holder>.Instance.backpackLogic.GetInventoryMagicSlot_2();
			} else if (slotId == 4) {
				skillButton = MonoBehaviourSingleton<MagicManager>.Instance.skillButtons [4];
				skillButton.slotContainer = MonoBehaviourSingleton<Holder>.Instance.backpackLogic.GetInventoryMagicSlot_3();
			} else {
				Debug.LogError ("Wrrong slot id " + slotId + ". Allowed are: 2,3,4.");
				slotId = 2;
				skillButton = MonoBehaviourSingleton<MagicManager>.Instance.skillButtons [2];
				skillButton.slotContainer =  MonoBehaviourSingleton<Holder>.Instance.backpackLogic.GetInventoryMagicSlot_1();
			}
		}



		// A missing preset leaves useAttack and useMana unchanged (0 on a fresh instance) and the
		// button without an icon.
		itemPreset = ASingleton<GameManager>.Instance.itemsPresetsManager.GetPreset(id);

		Sprite icon = null;

		if (itemPreset != null) {
    		useAttack = itemPreset.useAttackPoints;
			useMana = itemPreset.useManaPoints;
			icon = itemPreset.icon;
		}
			
		// The button must have a child named mana; otherwise Find returns null and this line
		// throws.
		skillButton.transform.Find ("mana").gameObject.SetActive (true);

		skillButton.playerSkill = this;
        skillButton.SetActive(true,  icon);
		skillButton.SetResourcesField (useMana, useAttack);



    }

	public virtual void CopyStats(PlayerSkillBase preset){
		id = preset.id;
		forcePick = preset.forcePick;
		slotId = preset.slotId;
		useInMulti = preset.useInMulti;
	}

	/// <summary>
	/// Same cost test as CanUseSkill but without the block or result checks. For example, useMana 3
	/// against 2 mana gives false.
	/// </summary>
	public virtual bool HasResources(){
		if (useMana > playerLogic.PlayerStats.StatsMana)
			return false;
		if (useAttack > playerLogic.PlayerStats.StatsAttack)
			return false;
		return true;
	}
		

    public virtual void OnHitCell(Cell hitCell){
	}

	public virtual void OnInputBegin(Cell hitCell){
	}


	public virtual void OnConnectCondition(Cell hitCell){
		
	}

    /// <summary>
	/// return true when have turns to count, outher false
	/// </summary>
	public virtual bool IsTurnsActive(){
        return false;
    }

	public virtual bool OnCheckConnectCondition(Cell hitCell, bool success) {
		return success;
	}

    public virtual void OnDisconnectCondition(Cell hitCell, List<Cell> selectedCells)
    {

    }

    public virtual void OnConnectSuccess(Cell hitCell, List<Cell> selectedCells)
    {
    	
    }

    public virtual void OnDisconnectSuccess(Cell hitCell, List<Cell> selectedCells)
    {
    	
    }

    public virtual void OnSelectingEnded(List<Cell> selectedCells)
    {
    }

    public virtual void OnSelectingEndedFail()
    {
    }

	/// <summary>
	/// Only a skill in use (result 1) is reset; any other state is left as it is.
	/// </summary>
	public virtual void ForceDeselect(){
		if (result == 1) {
			result = 0;
            skillButton.ShowInUseEffect(false);
                        isSelected = false;
			skillButton.UpdateState(0);
		}
	}

	/// <summary>
	/// Compares by reference, so this skill stays selected while every other entry in
	/// playerSkillsInUse is force-deselected; the bow selection is cleared afterwards.
	/// </summary>
	public virtual void DeselectOtherSpells(){
		for (int i = 0; i < gameLogic.playerSkillsInUse.Count; i++) {
			if (gameLogic.playerSkillsInUse [i] != this) {
				gameLogic.playerSkillsInUse [i].ForceDeselect ();
			}
		}
		MonoBehaviourSingleton<MagicManager>.Instance.UnSelectBow ();
	}

	public virtual void OnClickSelect(){
		skillButton.SkillClicked ();
	}

    public virtual bool OnDie()
    {
		return false;
    }

    /// <summary>
    /// Null by default, so callers must handle a skill that adds no damage types.
    /// </summary>
    public virtual List<DamageTypeInfo> GetSelectedDamages(){
		return null;
	}

	public virtual int GetSpecialDamage(int baseDamage = 0){
		return 0;
	}

	public virtual void OnAttackEnemy(EnemyBeh enemy, bool isClose){

	}

    public virtual void OnKilledEnemy(EnemyBeh enemy){
		
	}
		
	public virtual DamageTypeInfo GetArmor(){
		return new DamageTypeInfo(DamageType.None, 0);
	}

	public virtual bool CanAddPoints(Cell cell){
		return true;
	}

	public virtual void OnCollectCell(Cell cell){

	}



    /// <summary>
    /// Unity's object-to-bool test treats a null or destroyed playerCell as absent, which leaves
    /// the skill unblocked.
    /// </summary>
    public virtual bool IsSkillBlocked()
    {
        // Tranquilize skill block
        if (playerCell && playerCell.tranqulizeEffect != null)
            return true;

        return false;
    }

    /// <summary>
    /// Checks run in order: block, mana, attack, then state. For example, useMana 2 and useAttack 0
    /// with 5 mana still fails while result is 1.
    /// </summary>
    public virtual bool CanUseSkill()
    {
		if (IsSkillBlocked ())
			return false;
		
		if (useMana > playerLogic.PlayerStats.StatsMana)
			return false;
		if (useAttack > playerLogic.PlayerStats.StatsAttack)
			return false;
		return result == 0;
    }

    public virtual void UseSkill()
    {
    	ConsumeResources ();
    	result = 1;
        Debug.Log("Use Skill:" + this);
    }

    /// <summary>
    /// Subtracts without checking the totals, so CanUseSkill has to pass first. The button and the
    /// player container are refreshed around the change.
    /// </summary>
    public void ConsumeResources()
    {
        skillButton.UpdateUseSkill();
		playerLogic.PlayerStats.StatsMana -= useMana;
		playerLogic.PlayerStats.StatsAttack -= useAttack;
		playerLogic.UpdateContainerPlayer();
    }

    /// <summary>
    /// Returning result to 0 is what lets CanUseSkill pass again on the next turn.
    /// </summary>
    public virtual void OnTurnEnd(){
		result = 0;
		if (skillButton!= null) {
			skillButton.UpdateState (0);
		}
    }

	public virtual void OnTurnEndHideButton(){
		if (skillButton != null) {
			skillButton.HideForce ();
		}
	}

	public virtual void OnWorking(){

	}

    public virtual string GetStringDmg()
    {
        return string.Empty;
    }
}
