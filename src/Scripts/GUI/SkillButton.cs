/*
 * A UI button for one magic, close-weapon or ranged-weapon slot: it shows the item icon, the mana
 * and attack costs, and an on, off or turns overlay. For weapon types, Start waits one frame and
 * then binds to the backpack weapon slot. UpdateSlot later re-reads that slot and brings gameItem,
 * isActive and the cost labels back in line with it. OnSelectSkill sends a tap to an attached
 * playerSkill, to magicSkill, or to weapon selection through PlayerLogic, after resetting the
 * other MagicManager buttons that have no playerSkill. A press held longer than half a second
 * opens an item popup and blocks full-screen input until that popup closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SkillButton : MonoBehaviour
{
    public UI2DSprite icon;
    /// <summary>
    /// The active state of glow doubles as the "in use" flag. OnSelectSkill reads glow.activeSelf
    /// to choose between selecting and deselecting.
    /// </summary>
    public GameObject glow;
    public GameObject attack;
    public GameObject mana;

    /// <summary>
    /// Played forward or in reverse according to btnActiveState, which is -1 when collapsed and 1
    /// when expanded.
    /// </summary>
    public TweenPosition tweenBtnActive;

    public GameObject StateBg;
    public GameObject StateOn;
    public GameObject StateOff;
    public GameObject StateTour;
    public UILabel StateTourTxt;

    /// <summary>
    /// Cached from StateBg in Start. It stays null until then, and UpdateUseSkill checks for that.
    /// </summary>
    private Animator animSkillBlink;

    /// <summary>
    /// True while the button shows an item icon. Only SetActive changes it.
    /// </summary>
    public bool isActive = false;

    public MagicSkill magicSkill;
    /// <summary>
    /// When this is set, taps go to it instead of to magicSkill or the weapon logic, and
    /// UpdateState builds the overlay from its flags.
    /// </summary>
    [System.NonSerialized]
    public PlayerSkillBase playerSkill;

    /// <summary>
    /// Weapon types get this in Start from the backpack. UpdateSlot treats a null container as "no
    /// slot" and deactivates the button.
    /// </summary>
    public BackpackDragAndDropContainer slotContainer;
    public GameItem gameItem = null;
    /// <summary>
    /// Picks the branch in Start, OnSelectSkill and UpdateWeaponSkill. For the default MAGIC type,
    /// Start binds no slot.
    /// </summary>
    public Item.TYPE type = Item.TYPE.MAGIC;
    public GameObject lockGo;

    IEnumerator Start()
    {
        animSkillBlink = StateBg.GetComponent<Animator>();

        StateOn.SetActive(false);

        // Everything below runs one frame later, after the other components have had their Start
        // calls for this frame.
        yield return null;

        if (type == Item.TYPE.WEAPON_CLOSE)
        {
            slotContainer = MonoBehaviourSingleton<Holder>.Instance.backpackLogic.GetInventoryWeaponCloseSlot();
            // Passing true also searches inactive children. The result is null when the slot is
            // empty.
            gameItem = slotContainer.GetComponentInChildren<GameItem>(true);
            // Weapon buttons are marked active even when the slot is empty, with a null icon.
            // OnSelectSkill drops that state on the first tap.
            SetActive(true,gameItem?gameItem.GetComponent<UI2DSprite>().sprite2D :null);
            if (gameItem)
            {
                SetResourcesField(gameItem.GetUseManaPoints(), gameItem.GetUseAttackPoints());
            }
            else
            {
                SetResourcesField(0, 0);
            }
        }
        else if (type == Item.TYPE.WEAPON_RANGE)
        {
            slotContainer = MonoBehaviourSingleton<Holder>.Instance.backpackLogic.GetInventoryWeaponRangeSlot();
            gameItem = slotContainer.GetComponentInChildren<GameItem>(true);
            SetActive(true, gameItem ? gameItem.GetComponent<UI2DSprite>().sprite2D : null);
            if (gameItem)
            {
                SetResourcesField(gameItem.GetUseManaPoints(), gameItem.GetUseAttackPoints());
            }
            else
            {
                SetResourcesField(0, 0);
            }
        }

        UpdateState();
    }

    /// <summary>
    /// While locked, the lock overlay is shown and the UIButton is disabled, so taps do not reach
    /// OnSelectSkill.
    /// </summary>
    public void SetLocked(bool value)
    {
        lockGo.SetActive(value);
        GetComponent<UIButton>().isEnabled = !value;
    }

    /// <summary>
    /// A cost above zero gets a white icon and its number. Zero or less gets a gray icon and an
    /// empty label. Example: (3, 0) shows mana "3" in white and a gray, blank attack icon.
    /// </summary>
    public void SetResourcesField(int consumeMana, int consumeAttack)
    {
        UILabel manaText = mana.GetComponentInChildren<UILabel>(true);
        UILabel attackText = attack.GetComponentInChildren<UILabel>(true);

        if (consumeMana > 0)
        {
            mana.GetComponent<UI2DSprite>().color = Color.white;
            manaText.text = consumeMana.ToString();
            manaText.color = Color.white;
        }
        else
        {
            mana.GetComponent<UI2DSprite>().color = Color.gray;
            manaText.text = string.Empty;
        }

        if (consumeAttack > 0)
        {
            attack.GetComponent<UI2DSprite>().color = Color.white;
            attackText.text = consumeAttack.ToString();
            attackText.color = Color.white;
        }
        else
        {
            attack.GetComponent<UI2DSprite>().color = Color.gray;
            attackText.text = string.Empty;
        }
    }

    /// <summary>
    /// Deactivating also calls SetInUse(false), which unselects gameItem in PlayerLogic and hides
    /// the glow. Activating only sets the icon and selects nothing.
    /// </summary>
    public void SetActive(bool value, Sprite iconSP = null)
    {
        if (value == false)
        {
            SetInUse(false);
            icon.sprite2D = null;
        }
        else
        {
            icon.sprite2D = iconSP;
        }
        isActive = value;
    }

    /// <summary>
    /// Passes the current gameItem, which may be null, to PlayerLogic and then updates the visuals
    /// to match.
    /// </summary>
    public void SetInUse(bool value)
    {
        if (value == false)
        {
            MonoBehaviourSingleton<PlayerLogic>.Instance.UnSelectInventoryItem(gameItem);
        }
        else
        {
            MonoBehaviourSingleton<PlayerLogic>.Instance.SelectInventoryItem(gameItem);
        }

        ShowInUseEffect(value);
    }

    /// <summary>
    /// Visual only. For ranged weapons it also toggles StateBg, and turning it on force-deselects
    /// every skill in GameLogic.playerSkillsInUse.
    /// </summary>
    public void ShowInUseEffect(bool value)
    {
        glow.SetActive(value);
        if (type == Item.TYPE.WEAPON_RANGE)
        {
            StateBg.SetActive(value);
            if (value)
            {
                //deselect all skills and weapons
                GameLogic gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;

                for (int i = 0; i < gameLogic.playerSkillsInUse.Count; i++)
                {
                    gameLogic.playerSkillsInUse[i].ForceDeselect();
                }
            }
        }
    }

    /// <summary>
    /// Taps are ignored in an online game when it is not this player's turn. The tap sound at the
    /// end plays only on paths without an early return.
    /// </summary>
    public void OnSelectSkill()
    {
        
        if (MonoBehaviourSingleton<GameLogic>.Instance.IsOnlineGame() && !MonoBehaviourSingleton<GameLogic>.Instance.IsMyTurn())
        {
            return;
        }

        
        if(playerSkill!=null){

            // Skills that hit cells handle the click themselves. Other usable skills toggle the
            // BtnActive tween, with btnActiveState flipping between -1 and 1.
            if(playerSkill.isOnCellHit){
                playerSkill.OnClickSelect();

            }else{

				if (playerSkill.CanUseSkill())
				{

					if (btnActiveState == -1)
					{
						btnActiveState = 1;
						tweenBtnActive.PlayForward();
					}
					else if (btnActiveState == 1)
					{
						btnActiveState = -1;
						tweenBtnActive.PlayReverse();
					}
				}
            }

        }else{
            // deactivate all other magic and weapings skills
            for (int iSkillsButton = 0; iSkillsButton < MonoBehaviourSingleton<MagicManager>.Instance.skillButtons.Count; iSkillsButton++)
            {
                // Skips this button and every button that has a playerSkill. Only the other magic
                // and weapon buttons are unselected, and their magic skills deselected.
                if (MonoBehaviourSingleton<MagicManager>.Instance.skillButtons[iSkillsButton] != this && MonoBehaviourSingleton<MagicManager>.Instance.skillButtons[iSkillsButton].playerSkill == null)
                {
                    MonoBehaviourSingleton<MagicManager>.Instance.skillButtons[iSkillsButton].SetInUse(false);
                    if (MonoBehaviourSingleton<MagicManager>.Instance.skillButtons[iSkillsButton].magicSkill != null)
                    {
                        MonoBehaviourSingleton<MagicManager>.Instance.skillButtons[iSkillsButton].magicSkill.OnDeselect();
                    }
                }
            }
            
				if (type == Item.TYPE.MAGIC)
				{
                    if(magicSkill==null){
                        UnityEngine.Debug.Log("magicSkill == null");
                        return;
                    }

					if (isActive)
					{

						// Glow off means the skill is not selected, so the tap selects it; glow on
						// means the tap deselects it. An inactive magic button ignores the tap but
						// still plays the sound.
						if (glow.activeSelf == false)
						{
							magicSkill.OnSelect();
						}
						else
						{
							magicSkill.OnDeselect();
						}
					}

				}
				else if (type == Item.TYPE.WEAPON_CLOSE || type == Item.TYPE.WEAPON_RANGE)
				{
					// If the slot was emptied since the last update, the active state is dropped
					// first. The tap then returns without doing anything else.
					if (isActive && gameItem == null)
					{
						SetActive(false, null);
					}
					if (isActive == false)
					{
						return;
					}

					if (glow.activeSelf == false)
					{
						// Both current attack and current mana must reach the item's costs.
						// Example: attack 2 against a cost of 3 makes the tap do nothing. Unlike
						// UpdateWeaponSkill, selected cells are not counted here.
						if (MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats.StatsAttack >= gameItem.GetUseAttackPoints())
						{
                            if(MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats.StatsMana >= gameItem.GetUseManaPoints()){
                                SetInUse(true);
                                // SetInUse already selected gameItem. This also calls the
                                // two-argument overload with the item data.
                                MonoBehaviourSingleton<PlayerLogic>.Instance.SelectInventoryItem(gameItem.item,gameItem);
                            }else{
                                
                                //not enought points
                            }
						}
						else
						{
							
							//not enought points
						}
					}
					else
					{
						SetInUse(false);
						MonoBehaviourSingleton<PlayerLogic>.Instance.UnSelectInventoryItem(gameItem);
					}
				}
            
        }

        MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
    }

    /// <summary>
    /// Brings the button in line with whatever GameItem sits in slotContainer now. An emptied slot
    /// clears gameItem and its costs, and deactivates the button unless a playerSkill owns it. A
    /// different item is adopted with its icon and costs. An unchanged item on an inactive button
    /// is shown again.
    /// </summary>
    public void UpdateSlot()
    {
        

        if (slotContainer)
        {
            GameItem gi = slotContainer.GetComponentInChildren<GameItem>(true);
			if (gi == null)
			{
                if (gameItem && type != Item.TYPE.MAGIC)
                {
                    SetResourcesField(0, 0);
                } 
				gameItem = null;
                if (playerSkill == null)
                {
                    SetActive(false, null);
                }
			}
			else if (gameItem != gi)
			{
				// Called before gameItem is replaced, so the unselect goes to the old item.
				SetInUse(false);

				gameItem = gi;
				if (gameItem)
				{
                    if (type != Item.TYPE.MAGIC)
                    {
                        SetResourcesField(gameItem.GetUseManaPoints(), gameItem.GetUseAttackPoints());
                    }
					SetActive(true, gameItem.GetComponent<UI2DSprite>().sprite2D);
				}
				else
				{
                    SetResourcesField(0, 0);
					SetActive(false, null);
				}

			}
			else if(gameItem == null)
			{
				SetInUse(false);
				SetActive(false, null);
			}
			else if (isActive == false)
			{
				// Same item, but the button was deactivated: the icon is restored and, for
				// weapons, the costs too.
				SetActive(true, gameItem.GetComponent<UI2DSprite>().sprite2D);
                if (type != Item.TYPE.MAGIC)
                {
                    SetResourcesField(gameItem.GetUseManaPoints(), gameItem.GetUseAttackPoints());
                }
			}

		   // Runs only when a slot container exists.
		   UpdateState();

        }
        else
        {
             // Also unselects gameItem through SetInUse(false).
             SetActive(false, null);
        }
    }

    /// <summary>
    /// Mirrors the current press state. Releasing clears it, which ends the first loop in
    /// Do_CheckShowInfo.
    /// </summary>
    bool isPress;
    /// <summary>
    /// Starts at float.MaxValue so the elapsed time stays negative until a real press is recorded.
    /// </summary>
    float pressTime = float.MaxValue;
    /// <summary>
    /// Starting the coroutine by name lets StopCoroutine cancel the previous run, so only one check
    /// runs per press.
    /// </summary>
    void OnPress(bool isPress)
    {
        this.isPress = isPress;
        if (isPress)
        {
            pressTime = Time.realtimeSinceStartup;
            
            StopCoroutine("Do_CheckShowInfo");
            StartCoroutine("Do_CheckShowInfo");
        }
    }

    /// <summary>
    /// The first loop polls while the button is held and opens a popup once, after 0.5 s:
    /// popupItemMagic for ItemMagic items and the MainGUI PopupItem for others. After release, the
    /// second loop waits until the opened popup's GameObject is inactive. A short press skips the
    /// second loop.
    /// </summary>
    IEnumerator Do_CheckShowInfo()
    {
        if (gameItem == null)
        {
            yield break;
        }

        bool showInfo = false;
        bool isMagicOpen = false;
        bool isWeaponOpen = false;
        while (isPress)
        {
            // Example: a press at 10.0 s with a current time of 10.6 s gives 0.6 > 0.5, so the
            // popup opens on that frame.
            if (showInfo == false && (Time.realtimeSinceStartup - pressTime) > 0.5f)
            {
                showInfo = true;
                MonoBehaviourSingleton<InputController>.Instance.SetBlockFullScreen(true);
                if (gameItem.item is ItemMagic)
                {
                    MonoBehaviourSingleton<Holder>.Instance.popupItemMagic.Show(gameItem);
                    isMagicOpen = true;
                }
                else
                {
                    MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.Show(gameItem, true);
                    isWeaponOpen = true;
                }
            }
            
            yield return null;
        }

        while (showInfo)
        {
            if (isMagicOpen)
            {
                if (MonoBehaviourSingleton<Holder>.Instance.popupItemMagic.gameObject.activeSelf == false)
                {
                    isMagicOpen = false;
                    showInfo = false;
                }
            }
            else if (isWeaponOpen)
            {
                if (MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.gameObject.activeSelf == false)
                {
                    isWeaponOpen = false;
                    showInfo = false;
                }
            }
            yield return null;
        }

        // The loop above ends only with showInfo false, so input blocking is released both after
        // short presses and after closed popups.
        if (showInfo == false)
        {
            MonoBehaviourSingleton<InputController>.Instance.SetBlockFullScreen(false);
        }
    }

    /// <summary>
    /// Applies to weapon types only. It hides all three overlays and then shows StateOff when
    /// attack or mana, each counted as the current stat plus the selected cells of that type, falls
    /// below the item's cost. Example: attack 1 plus 2 selected attack cells gives 3, which meets a
    /// cost of 3.
    /// </summary>
    public void UpdateWeaponSkill()
    {
        if(type!=Item.TYPE.WEAPON_CLOSE && type!=Item.TYPE.WEAPON_RANGE)
            return;
        
        StateOn.SetActive(false);
        StateOff.SetActive(false);
        StateTour.SetActive(false);

        if(gameItem==null)
            return;

        //jezeli nie ma mozliwosci uzycia bo nie ma attack point lub mana points
        //to wylacza ikone
        int currGameAttackPoints = (int)MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats.StatsAttack + MonoBehaviourSingleton<GameLogic>.Instance.GetSelectedCellCount(Cell.TYPE.T_ATTACK);
        int currGameManaPoints = (int)MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats.StatsMana + MonoBehaviourSingleton<GameLogic>.Instance.GetSelectedCellCount(Cell.TYPE.T_MANA);
        
        // !(mana < cost) is the same as mana >= cost.
        bool canUse = (currGameAttackPoints >= gameItem.GetUseAttackPoints()) && !(currGameManaPoints<gameItem.GetUseManaPoints());
        if(canUse==false){
            StateOff.SetActive(true);
        }else{
            StateOff.SetActive(false);
        }
    }

    /// <summary>
    /// Resets the overlays, then picks one in priority order: with no playerSkill it defers to the
    /// weapon check; a passive skill shows On or Off by HasResources; turns &gt; 0 shows the
    /// countdown; cell-hit skills with result 1 or 2 show On; result 0 shows Off when the skill
    /// cannot be used; everything else falls back to CanUseSkill and isActivated.
    /// </summary>
    public void UpdateState(int turns = 0)
    {
        StateOn.SetActive(false);
        StateOff.SetActive(false);
        StateTour.SetActive(false);


        if(playerSkill==null){ 
            UpdateWeaponSkill();
            return;
        }


        if (playerSkill.isPassive)
        {
            if (playerSkill.HasResources())
            {
                StateOn.SetActive(true);
            }
            else
            {
                StateOff.SetActive(true);
            }

            UIButton uiBtn = GetComponent<UIButton>();
            // Clearing the root button's click handlers keeps taps on a passive skill from doing
            // anything.
            uiBtn.onClick.Clear();
        }


        else if (turns > 0)
        {
            StateTour.SetActive(true);
            StateTourTxt.text = turns.ToString();
        }

        else if (playerSkill.result == 1 && playerSkill.isOnCellHit)
        {
            StateOn.SetActive(true);
        }


        else if (playerSkill.result == 0 && playerSkill.isOnCellHit)
        {
            StateOn.SetActive(false);

            bool stateOn = playerSkill.CanUseSkill();
            if (stateOn == false)
            {
                StateOff.SetActive(true);
            }
            else
            {
                if (playerSkill.isActivated == true)
                {
                    StateOn.SetActive(true);
                }
            }
        }
        else if (playerSkill.result == 2 && playerSkill.isOnCellHit)
        {
            StateOn.SetActive(true);
        }
        else
        {
            bool stateOn = playerSkill.CanUseSkill();;
            if (stateOn == false)
            {

				if (playerSkill.isActivated == true)
				{
					StateOn.SetActive(true);
				}
				else
				{
					StateOff.SetActive(true);
				}
            }
            else
            {
                if (playerSkill.isActivated == true || playerSkill.result == 1)
                {
                    StateOn.SetActive(true);
                }
                else
                {
                    // Needs a child named BtnActive whose first child has a UIButton. The Count
                    // check stops repeated UpdateState calls from registering OnClickSelect more
                    // than once.
                    UIButton uiBtn = transform.Find("BtnActive").GetChild(0).GetComponent<UIButton>();
                    if (uiBtn.onClick.Count == 0)
                    {
                        uiBtn.onClick.Add(new EventDelegate(playerSkill.OnClickSelect));
                    }
                }
            }

        }

        
    }

    /// <summary>
    /// Shared by OnSelectSkill, SkillClicked and HideForce.
    /// </summary>
    private int btnActiveState = -1;
    /// <summary>
    /// Collapses the BtnActive tween only if it is expanded.
    /// </summary>
    public void SkillClicked()
    {
		if (btnActiveState == 1)
		{
			btnActiveState = -1;
			tweenBtnActive.PlayReverse();
		}
        else if(playerSkill != null)
        {
        }
		
    }

    /// <summary>
    /// The same collapse, for callers outside this button.
    /// </summary>
    public void HideForce()
    {
        if (btnActiveState == 1)
        {
            btnActiveState = -1;
            tweenBtnActive.PlayReverse();
        }
    }


    /// <summary>
    /// Re-enables StateBg and its Animator and calls Play on layer 0. Does nothing before Start has
    /// cached the Animator.
    /// </summary>
    public void UpdateUseSkill()
    {
        if (animSkillBlink == null)
        {
            return;
        }

        animSkillBlink.gameObject.SetActive(true);
        animSkillBlink.enabled = true;
        animSkillBlink.Play(0, 0);
    }

    /// <summary>
    /// Re-reads the costs from the item. Skipped when there is no item or no item data.
    /// </summary>
    public void RefreshUsePoints()
    {
        if (gameItem == null || gameItem.item == null)
        {
            return;
        }

        SetResourcesField(gameItem.GetUseManaPoints(), gameItem.GetUseAttackPoints());
    }

}
