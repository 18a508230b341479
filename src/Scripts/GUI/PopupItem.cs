/*
 * Shows one item's details in a popup: its stats, how they differ from the item equipped in the
 * matching slot, its upgrade progress, its set bonus, and buttons to sell, rank up, equip or
 * unequip it. Both Show overloads turn their input into a GameItem, and then ViewItemsLogic draws
 * everything. When an item id is not found in the backpack, that GameItem is a temporary inactive
 * object, and ViewItemsLogic destroys it when it is done. curGameItem holds the item that the
 * action handlers (rank up, sell, equip, unequip, prev/next) work on, and SetOpen(false) clears
 * it. While the popup is open, ClickBtn is registered with HardwareButtonService so the hardware
 * back button closes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.SceneManagement;

public class PopupItem : MonoBehaviour
{
    public UILabel labelDamage;
    public UILabel labelArmor;
    public UILabel labelUpgrade;

    public GameObject itemFrame;
    public GameObject rankup;
    public UI2DSprite frameLevel;
    public UI2DSprite[] rarities;
    public UI2DSprite itemIcon;
    public UILabel labelLevel;
    public UILabel labelName;
    public UILabel labelLevelReq;
    public UILabel labelLevelReqValue;
    public UILabel labelInfo;

    public GameObject frameStats;
    public FrameSets frameSets;

    public GameObject apMp;
    public GameObject ap;
    public CompareStatsElem compareAp;
    public UILabel labelApValue;
    public GameObject mp;
    public CompareStatsElem compareMp;
    public UILabel labelMpValue;

    public GameObject armor;
    public UILabel labelArmorValue;

    public GameObject damage;
    public UILabel labelDamageValue;

    public GameObject damageTypes;

    public CompareStatsElem compareDmgArm;

    public GameObject fireElem;
    public GameObject dmgFire;
    public GameObject resFire;
    public UILabel labelFireValue;
    public CompareStatsElem compareFire;

    public GameObject iceElem;
    public GameObject dmgIce;
    public GameObject resIce;
    public UILabel labelIceValue;
    public CompareStatsElem compareIce;

    public GameObject lighElem;
    public GameObject dmgLigh;
    public GameObject resLigh;
    public UILabel labelLighValue;
    public CompareStatsElem compareLigh;

    public GameObject poisElem;
    public GameObject dmgPois;
    public GameObject resPois;
    public UILabel labelPoisValue;
    public CompareStatsElem comparePois;

    public UISlider slider;
    public UILabel labelRankValue;

    public UIGrid gridButtons;

    public GameObject btnRank;
    public UILabel rankLabel;
    public GameObject btnSell;
    public UILabel sellLabel;
    public GameObject btnSellConfirm;
    public UILabel sellConfirmLabel;
    public GameObject btnSellCancel;

    public GameObject btnEquip;
    public GameObject btnUnEquip;

    public GameObject btnCloseGo;
    public GameObject blackBg;

    public GameObject[] nextItemArrows;
    /// <summary>
    /// The item that every action handler works on. Show and ViewItemsLogic set it, SetOpen(false)
    /// clears it, and OnRankUp and OnSellConfirm return at once while it is null.
    /// </summary>
    GameItem curGameItem = null;
   
    [NonSerialized]
    public bool blockShow = false;
    /// <summary>
    /// Marks that first-time setup has run, so Awake and SetOpen can call each other without
    /// looping.
    /// </summary>
    bool wasInit;

    /// <summary>
    /// Store controls attached from outside the popup. Closing destroys whichever of them exist, so
    /// they last only while the popup is open.
    /// </summary>
    [NonSerialized]
    public GameObject btnBuyOneGo;

    [NonSerialized]
    public GameObject btnBuyAllGo;

    [NonSerialized]
    public GameObject inStoreSlider;

    void Awake()
    {
        // The first call hides the popup, so it starts closed whether Unity or SetOpen triggered
        // setup.
        if (!wasInit)
        {
            // Set before SetOpen(false) so that SetOpen's own Awake check sees it and does not
            // recurse.
            wasInit = true;
            SetOpen(false);
        }
    }

    /// <summary>
    /// Shows or hides the popup. Closing also drops the current item, destroys the store controls
    /// and unregisters the back-button handler. Opening registers that handler. The heading labels
    /// are localized again on every call, opening or closing.
    /// </summary>
    public void SetOpen(bool enable)
    {
        if(!wasInit)
        {
            // Unity does not run Awake on an object that starts inactive, so setup is forced here
            // when the popup is opened before it was ever active.
            Awake();
        }

        gameObject.SetActive(enable);

		if (!enable)
        {
            curGameItem = null;
            if (btnBuyAllGo)
                Destroy(btnBuyAllGo);
            if (btnBuyOneGo)
                Destroy(btnBuyOneGo);
            if (inStoreSlider)
                Destroy(inStoreSlider);
			HardwareButtonService.RemoveListener(ClickBtn);
        }
        else
        {
            HardwareButtonService.AddListener(ClickBtn);
        }

        labelDamage.text = Localization.Get("damage") + ":";
        labelArmor.text = Localization.Get("armor") + ":";
        labelUpgrade.text = Localization.Get("inventory_item_upgrade") + ":";
    }

    /// <summary>
    /// Handles both the hardware back button and the close button: it plays the tap sound, then
    /// closes the popup.
    /// </summary>
    public void ClickBtn()
    {
		SndManager.Instance.PlayTapButton ();

		SetOpen (false);
    }

    /// <summary>
    /// Tints every widget under the set frame, including inactive ones: white when enabled, gray
    /// when disabled. Disabling also resets the frame to 0 of 5 points with the localized "none"
    /// label and "0".
    /// </summary>
    void SetFrameSets(bool enabled)
    {
        UIWidget[] widgets = frameSets.GetComponentsInChildren<UIWidget>(true);

        if (enabled)
        {
            for (int i = 0; i < widgets.Length; i++)
            {
                widgets[i].color = Color.white;
            }
        }
        else
        {
            for (int i = 0; i < widgets.Length; i++)
            {
                widgets[i].color = Color.gray;
            }

            frameSets.SetPoints(5, 0);
            frameSets.SetLabels(Localization.Get("none"), "0");
        }
    }

    /// <summary>
    /// Tints every widget under the given object white or gray. ViewItemsLogic grays a stat row
    /// this way when the item's value for it is zero.
    /// </summary>
    void SetItem(GameObject item, bool enabled)
    {
        UIWidget[] widgets = item.GetComponentsInChildren<UIWidget>(true);

        if (enabled)
        {
            for (int i = 0; i < widgets.Length; i++)
            {
                widgets[i].color = Color.white;
            }
        }
        else
        {
            for (int i = 0; i < widgets.Length; i++)
            {
                widgets[i].color = Color.gray;
            }
        }
    }

	/// <summary>
	/// Shows an item that already exists as a GameItem. It clears the item's new flag and stores it
	/// as the current item before checking the id.
	/// </summary>
	public void Show(GameItem gameItem, bool showButtons = true)
    {
        if (blockShow) return;

        if (gameItem == null)
        {
            SetOpen(false);
            Debug.LogError("gameItem == null ");
            return;
        }

        // This runs before the id check, so an item rejected for id -1 still loses its new flag.
        gameItem.itemData.isNew = false;
        Item item = gameItem.item;
        ItemData itemData = gameItem.itemData;
        curGameItem = gameItem;

        int itemId = item.Id;
        if (itemId == -1)
        {
            SetOpen(false);
            Debug.LogError("PopupItem Error wrong id: " + itemId);
            return;
        }

        // gameItem cannot be null here because of the return above, so isFake is false. The item
        // is therefore never destroyed, and the sell and rank buttons can appear.
        ViewItemsLogic(gameItem, itemData, itemId, item, showButtons, gameItem == null);
    }

	/// <summary>
	/// Shows an item by id. If the id is found in the backpack, that GameItem is used. Otherwise
	/// the presets and ItemsLogic supply the data, and a temporary GameItem is built to carry it.
	/// </summary>
	public void Show(int itemId, bool showButtons = true)
    {
        if (blockShow) return;

        GameItem gameItem = Holder.Instance.backpackLogic.GetItemById(itemId);
        curGameItem = null;
        // Chests and magic items found in the backpack are not stored as the current item here.
        // ViewItemsLogic still assigns the shown item when curGameItem is null.
        if(gameItem && gameItem.item.Type != Item.TYPE.CHEST && gameItem.item.Type != Item.TYPE.MAGIC)
        {
            curGameItem = gameItem;
        }
        Item item = null;
        if (gameItem)
            item = gameItem.item;

        ItemData itemData = null;
        if (gameItem)
            itemData = gameItem.itemData;

        ItemPreset itemPreset = null;

        if (gameItem)
        {
            itemPreset = gameItem.preset;
        }
        else
        {
            itemPreset = GameManager.Instance.itemsPresetsManager.GetPreset(itemId);
        }
        
        // The id is checked only after the lookups above, so the backpack and preset lookups also
        // run for -1.
        if (itemId == -1)
        {
            SetOpen(false);
            Debug.LogError("PopupItem Error wrong id: " + itemId);
            return;
        }

        if (itemData == null)
        {
            // Items the player does not own get fresh ItemData in the TRASH container type, so
            // ViewItemsLogic always has a level and a count to read.
            itemData = new ItemData(itemId, -1, 0, BackpackDragAndDropContainer.CONTAINER_TYPE.TRASH);
        }

        if (item == null)
        {
            item = ItemsLogic.Instance.GetItem(itemId);
        }

        bool isFakeItem = false;
        // The temporary object is deactivated before AddComponent, so Unity does not run the new
        // GameItem's Awake. ViewItemsLogic destroys it once isFake is true.
        if (gameItem == null)
        {
            isFakeItem = true;
            GameObject fakeGo = new GameObject();
            fakeGo.SetActive(false);
            gameItem = fakeGo.AddComponent<GameItem>();
            gameItem.item = item;
            gameItem.itemData = itemData;
        }

        gameItem.itemData.isNew = false;
        ViewItemsLogic(gameItem, itemData, itemId, item, showButtons, isFakeItem);
    }

    /// <summary>
    /// Draws the popup for one item. It resets the buttons and frames, opens the popup, fills in
    /// the weapon or armor-like stats and comparisons, sets upgrade progress and prices, destroys a
    /// temporary item and finally decides whether the set frame is visible.
    /// </summary>
    void ViewItemsLogic(GameItem gameItem, ItemData itemData, int itemId, Item item, bool showButtons, bool isFake)
    {
        gameItem.itemData.isNew = false;
        // Every action button and the set frame start hidden or grayed, so nothing carries over
        // from the item shown before. The type branches below turn on only what applies.
        SetFrameSets(false);
        btnSell.SetActive(false);
        btnEquip.SetActive(false);
        btnUnEquip.SetActive(false);
        btnRank.SetActive(false);

        SetOpen(true);

        // Makes sure the action handlers have an item even when the id path left curGameItem null,
        // for example for chests and magic items.
        if (curGameItem == null)
        {
            curGameItem = gameItem;
        }

        SetLevelFrame(null);

        SetRarity(0);

        SetRankUp(false);

        BackpackLogic backpackLogic = Holder.Instance.backpackLogic;

        // The currently equipped item in the slot that matches this item's type: close weapon 0,
        // ranged weapon 1, helmet 5, ring 6, armor 7, boots 8. Any other type leaves it null, and
        // no comparison is made.
        GameItem hwGameItem = null;

        bool isCompare = false;
        if(gameItem != null)
        {
            switch (gameItem.item.Type)
            {
                case Item.TYPE.WEAPON_CLOSE:
                    hwGameItem = backpackLogic.GetInventoryItem(0);
                    break;
                case Item.TYPE.WEAPON_RANGE:
                    hwGameItem = backpackLogic.GetInventoryItem(1);
                    break;
                case Item.TYPE.HELMET:
                    hwGameItem = backpackLogic.GetInventoryItem(5);
                    break;
                case Item.TYPE.RING:
                    hwGameItem = backpackLogic.GetInventoryItem(6);
                    break;
                case Item.TYPE.ARMOR:
                    hwGameItem = backpackLogic.GetInventoryItem(7);
                    break;
                case Item.TYPE.BOOTS:
                    hwGameItem = backpackLogic.GetInventoryItem(8);
                    break;
            }

            // Compares only against a different item. Showing the equipped item itself leaves
            // every delta at zero.
            if (hwGameItem != null && hwGameItem.item.Id != gameItem.item.Id)
            {
                isCompare = true;
            }
        }

        ItemPreset itemPreset = GameManager.Instance.itemsPresetsManager.GetPreset(item.Id);

        int apCompareValue = 0;
        int mpCompareValue = 0;
        int dmgCompareValue = 0;
        int dmgFireCompareValue = 0;
        int dmgIceCompareValue = 0;
        int dmgPoisonCompareValue = 0;
        int dmgLightingCompareValue = 0;
        int armorCompareValue = 0;
        int resFireCompareValue = 0;
        int resIceCompareValue = 0;
        int resPoisonCompareValue = 0;
        int resLightingCompareValue = 0;

        // Each delta is the shown item's value minus the equipped item's value. For example,
        // damage 12 against an equipped 9 gives +3 to compareDmgArm.
        if (isCompare && hwGameItem != null && gameItem != null)
        {
            apCompareValue = gameItem.GetUseAttackPoints() - hwGameItem.GetUseAttackPoints();
            mpCompareValue = gameItem.GetUseManaPoints() - hwGameItem.GetUseManaPoints();
            dmgCompareValue = gameItem.GetDamage() - hwGameItem.GetDamage();
            dmgFireCompareValue = gameItem.GetDamageFire() - hwGameItem.GetDamageFire();
            dmgIceCompareValue = gameItem.GetDamageIce() - hwGameItem.GetDamageIce();
            dmgPoisonCompareValue = gameItem.GetDamagePoison() - hwGameItem.GetDamagePoison();
            dmgLightingCompareValue = gameItem.GetDamageLighting() - hwGameItem.GetDamageLighting();
            armorCompareValue = gameItem.GetArmor() - hwGameItem.GetArmor();
            resFireCompareValue = gameItem.GetResFire() - hwGameItem.GetResFire();
            resIceCompareValue = gameItem.GetResIce() - hwGameItem.GetResIce();
            resPoisonCompareValue = gameItem.GetResPoison() - hwGameItem.GetResPoison();
            resLightingCompareValue = gameItem.GetResLighting() - hwGameItem.GetResLighting();
        }

        // The prev/next arrows appear only when buttons are requested and GetIsInventory is false
        // for the shown item.
        for(int i = 0; i < nextItemArrows.Length; i++)
        {
            nextItemArrows[i].SetActive(!gameItem.GetIsInventory() && showButtons);
        }

        if (Helpers.IsChest(itemId))
        {
        }
        else if (item.Type == Item.TYPE.WEAPON_CLOSE || item.Type == Item.TYPE.WEAPON_RANGE)
        {
            // Weapons send their damage deltas to the shared compare widgets. The armor branch
            // sends armor and resistance deltas to the same widgets.
            compareAp.SetStats(apCompareValue, true);
            compareMp.SetStats(mpCompareValue, true); 
            compareDmgArm.SetStats(dmgCompareValue, false);
            compareFire.SetStats(dmgFireCompareValue, false);
            compareIce.SetStats(dmgIceCompareValue, false);
            comparePois.SetStats(dmgPoisonCompareValue, false);
            compareLigh.SetStats(dmgLightingCompareValue, false);

            SetRarity(itemPreset.groupId);

            // The level frame sprite depends on how many special damage types the weapon has (see
            // SetLevelFrame).
            List<DamageTypeInfo> alls = gameItem.GetAllSpecialDamages(false);
            SetLevelFrame(alls);

            // Each element row holds both a damage icon and a resistance icon. Weapons show only
            // the damage icons.
            resFire.SetActive(false);
            resIce.SetActive(false);
            resLigh.SetActive(false);
            resPois.SetActive(false);

            dmgFire.SetActive(true);
            dmgIce.SetActive(true);
            dmgLigh.SetActive(true);
            dmgPois.SetActive(true);

            if (showButtons)
            {
                // Sell and rank up are offered only for a real item, not for a temporary one built
                // from an id.
                if (curGameItem != null && !isFake && showButtons){
                    btnSell.SetActive(true);
					btnRank.SetActive(true);
                }

                // An item found in the backpack by its id can be equipped. Anything else is
                // treated as equipped and offers Unequip.
                if (curGameItem && backpackLogic.GetBackpackItemById(curGameItem.item.Id))
                {
                    btnEquip.SetActive(true);
                }
                else
                {
                    btnUnEquip.SetActive(true);
                }

            }

            damage.SetActive(true);
            armor.SetActive(false);
            apMp.SetActive(true);

            damageTypes.SetActive(true);

            // The frame style is 0 by default, 1 when groupId is 5 or more, and 2 for any set
            // item, which overrides 1. For example, groupId 6 with setId 3 gives 2.
            int frameType = 0;
            if (gameItem.preset.groupId >= 5)
                frameType = 1; //Epic
            if (gameItem.preset.setId > 0)
            {
                frameType = 2;
            }
            itemFrame.GetComponent<UI2DSprite>().sprite2D = SpriteKeeper.Instance.GetItemFrameSpriteByRarity(frameType);

            itemIcon.sprite2D = itemPreset.icon;
            // Levels and level requirements are stored zero-based and shown one-based, so level 0
            // shows "1".
            labelLevel.text = (itemData.level + 1).ToString();
            labelName.text = Localization.Get("item_name_" + itemId);
            labelInfo.text = Localization.Get("item_desc_" + itemId);
            labelLevelReqValue.text = (itemPreset.levelReq + 1).ToString();

            // Rank up becomes clickable once the copy count reaches leveling[level]. For example,
            // with leveling[0] = 5, a count of 5 enables it and 4 does not. The level must be a
            // valid index into leveling.
            if (itemData.itemCount >= GameManager.Instance.itemsPresetsManager.leveling[itemData.level])
            {
                Helpers.SetButton(btnRank.GetComponent<UIButton>(), true);
                SetRankUp(true);
            }
            else
            {
                Helpers.SetButton(btnRank.GetComponent<UIButton>(), false);
                SetRankUp(false);
            }

            DamageInfo dmgSet = gameItem.GetItemSetBonusDamage();
            ItemsSetInfo gameItemSetInfo = GameManager.Instance.itemsPresetsManager.GetItemSetInfo(itemPreset.setId);
            int activeSetCount = gameItem.GetActiveSetCount();

            // The set frame is filled only when the preset belongs to a known set: up to 5 points,
            // with the active piece count lit. The visibility chosen here is replaced at the end
            // of ViewItemsLogic by a check on setId alone.
            if (gameItemSetInfo != null)
            {
                ItemSetBonusInfo setBonus = gameItem.GetItemSetBonusInfo();

                frameSets.gameObject.SetActive(true);
                SetFrameSets(true);
                frameSets.SetPoints(5, activeSetCount);
                if (setBonus != null)
                {
                    // The set bonus damage is shown as a percentage.
                    frameSets.SetLabels(gameItemSetInfo.setName, " +" + setBonus.damage.ToString() + "%");
                }
                else
                {
                    frameSets.SetLabels(gameItemSetInfo.setName, "0");
                }

                if (activeSetCount > 0)
                {
                    frameSets.gameObject.SetActive(true);
                }
                else
                {
                    frameSets.gameObject.SetActive(false);
                }
            }

            // Positive set bonus damage is added to the displayed value. For example, base 10 with
            // a bonus of 4 shows "14".
            labelDamageValue.text = gameItem.GetDamage().ToString();
            if (dmgSet.damage > 0)
            {
                labelDamageValue.text = (gameItem.GetDamage() + dmgSet.damage).ToString();
            }

            int fireValue = gameItem.GetDamageFire();
            int iceValue = gameItem.GetDamageIce();
            int lighValue = gameItem.GetDamageLighting();
            int poisValue = gameItem.GetDamagePoison();

            // The AP row is grayed out and shows "0" when the item needs no attack points.
            SetItem(ap, gameItem.GetUseAttackPoints() > 0);
            if (gameItem.GetUseAttackPoints() > 0)
            {
                ap.SetActive(true);
                labelApValue.text = gameItem.GetUseAttackPoints().ToString();
            }
            else
            {
                labelApValue.text = "0";
            }

            // In this weapon branch, zero mana points show as "--". The armor branch shows "0".
            SetItem(mp, gameItem.GetUseManaPoints() > 0);
            if (gameItem.GetUseManaPoints() > 0)
            {
                mp.SetActive(true);
                labelMpValue.text = gameItem.GetUseManaPoints().ToString();
            }
            else
            {
                labelMpValue.text = "--";
            }

            // The AP/MP grid is laid out again after its rows are toggled, so the visible rows
            // close up.
            apMp.GetComponent<UIGrid>().Reposition();

            // Each element row is grayed when the weapon has no base damage of that element. The
            // set bonus is added only on top of a positive base, so fire 0 with a fire bonus of 5
            // still shows "0".
            SetItem(fireElem, fireValue > 0);
            if (fireValue > 0)
            {
                fireElem.SetActive(true);
                labelFireValue.text = fireValue.ToString();

                if (dmgSet.fireDmg > 0)
                {
                    labelFireValue.text = (fireValue + dmgSet.fireDmg).ToString();
                }
            }
            else
            {
                labelFireValue.text = "0"; 
            }

            SetItem(iceElem, iceValue > 0);
            if (iceValue > 0)
            {
                iceElem.SetActive(true);
                labelIceValue.text = iceValue.ToString();

                if (dmgSet.iceDmg > 0)
                {
                    labelIceValue.text = (iceValue + dmgSet.iceDmg).ToString();
                }
            }
            else
            {
                labelIceValue.text = "0";
            }

            SetItem(lighElem, lighValue > 0);
            if (lighValue > 0)
            {
                lighElem.SetActive(true);
                labelLighValue.text = lighValue.ToString();

                if (dmgSet.lightingDmg > 0)
                {
                    labelLighValue.text = (lighValue + dmgSet.lightingDmg).ToString();
                }
            }
            else
            {
                labelLighValue.text = "0";
            }

            SetItem(poisElem, poisValue > 0);
            if (poisValue > 0)
            {
                poisElem.SetActive(true);
                labelPoisValue.text = poisValue.ToString();

                if (dmgSet.poisonDmg > 0)
                {
                    labelPoisValue.text = (poisValue + dmgSet.poisonDmg).ToString();
                }
            }
            else
            {
                labelPoisValue.text = "0";
            }
        }
        else if (item.Type == Item.TYPE.ARMOR || item.Type == Item.TYPE.BOOTS || item.Type == Item.TYPE.HELMET || item.Type == Item.TYPE.RING)
        {
            // Armor, boots, helmets and rings reuse the weapon layout, with armor in place of
            // damage and resistances in place of elemental damage in the same compare widgets and
            // rows.
            compareAp.SetStats(apCompareValue, true);
            compareMp.SetStats(mpCompareValue, true);           
            compareDmgArm.SetStats(armorCompareValue, false);
            compareFire.SetStats(resFireCompareValue, false);
            compareIce.SetStats(resIceCompareValue, false);
            comparePois.SetStats(resPoisonCompareValue, false);
            compareLigh.SetStats(resLightingCompareValue, false);

            SetRarity(itemPreset.groupId);

            List<DamageTypeInfo> alls = gameItem.GetAllSpecialResistances(false);
            SetLevelFrame(alls);

            // Armor-like items show the resistance icons in the element rows and hide the damage
            // icons.
            resFire.SetActive(true);
            resIce.SetActive(true);
            resLigh.SetActive(true);
            resPois.SetActive(true);

            dmgFire.SetActive(false);
            dmgIce.SetActive(false);
            dmgLigh.SetActive(false);
            dmgPois.SetActive(false);

            if(showButtons)
            {
                if (curGameItem != null && !isFake && showButtons){
                    btnSell.SetActive(true);
					btnRank.SetActive(true);
                }

                // Same equip rule as for weapons: found in the backpack by id means Equip,
                // otherwise Unequip.
                if (curGameItem && backpackLogic.GetBackpackItemById(curGameItem.item.Id))
                {
                    btnEquip.SetActive(true);
                    btnUnEquip.SetActive(false);
                }
                else
                {              
                    btnUnEquip.SetActive(true);
                }
            }
            
            damage.SetActive(false);
            armor.SetActive(true);
            apMp.SetActive(true);
            // Grays the whole AP/MP block first. The ap and mp rows below are then re-tinted one
            // by one by their own values.
            SetItem(apMp, false);
            labelApValue.text = "0";
            labelMpValue.text = "0";

            damageTypes.SetActive(true);

            int frameType = 0;
            if (gameItem.preset.groupId >= 5)
                frameType = 1; //Epic
            if (gameItem.preset.setId > 0)
            {
                frameType = 2;
            }
            itemFrame.GetComponent<UI2DSprite>().sprite2D = SpriteKeeper.Instance.GetItemFrameSpriteByRarity(frameType);

            itemIcon.sprite2D = itemPreset.icon;
            labelLevel.text = (itemData.level + 1).ToString();
            labelName.text = Localization.Get("item_name_" + itemId);
            labelInfo.text = Localization.Get("item_desc_" + itemId);
            labelLevelReqValue.text = (itemPreset.levelReq + 1).ToString();

            if (itemData.itemCount >= GameManager.Instance.itemsPresetsManager.leveling[itemData.level])
            {
                Helpers.SetButton(btnRank.GetComponent<UIButton>(), true);
                SetRankUp(true);
            }
            else
            {
                Helpers.SetButton(btnRank.GetComponent<UIButton>(), false);
                SetRankUp(false);
            }

            ArmorInfo armSet = gameItem.GetItemSetBonusArmor();
            ItemsSetInfo gameItemSetInfo = GameManager.Instance.itemsPresetsManager.GetItemSetInfo(itemPreset.setId);
            int activeSetCount = gameItem.GetActiveSetCount();

            // Unlike the weapon branch, this does not hide the set frame here when no set pieces
            // are active.
            if (gameItemSetInfo != null)
            {
                ItemSetBonusInfo setBonus = gameItem.GetItemSetBonusInfo();

                frameSets.gameObject.SetActive(true);
                SetFrameSets(true);
                frameSets.SetPoints(5, activeSetCount);
                if (setBonus != null)
                {
                    // The set bonus armor is shown as a percentage.
                    frameSets.SetLabels(gameItemSetInfo.setName, "+" + setBonus.armor.ToString() + "%");
                }
                else
                {
                    frameSets.SetLabels(gameItemSetInfo.setName, "0");
                }
            }

            // Positive set bonus armor is added to the displayed armor, in the same way as weapon
            // damage.
            labelArmorValue.text = gameItem.GetArmor().ToString();
            if (armSet.armor > 0)
                labelArmorValue.text = (gameItem.GetArmor() + armSet.armor).ToString();

            int fireValue = gameItem.GetResFire();
            int iceValue = gameItem.GetResIce();
            int lighValue = gameItem.GetResLighting();
            int poisValue = gameItem.GetResPoison();

            SetItem(ap, gameItem.GetUseAttackPoints() > 0);
            if (gameItem.GetUseAttackPoints() > 0)
            {
                ap.SetActive(true);
                labelApValue.text = gameItem.GetUseAttackPoints().ToString();
            }
            else
            {
                labelApValue.text = "0";
            }

            SetItem(mp, gameItem.GetUseManaPoints() > 0);
            if (gameItem.GetUseManaPoints() > 0)
            {
                mp.SetActive(true);
                labelMpValue.text = gameItem.GetUseManaPoints().ToString();
            }
            else
            {
                labelMpValue.text = "0";
            }

            apMp.GetComponent<UIGrid>().Reposition();

            // Resistance rows follow the weapon rule: grayed when the base value is zero, and the
            // set bonus added only on top of a positive base.
            SetItem(fireElem, fireValue > 0);
            if (fireValue > 0)
            {
                fireElem.SetActive(true);
                labelFireValue.text = fireValue.ToString();

                if (armSet.fireRes > 0)
                {
                    labelFireValue.text = (fireValue + armSet.fireRes).ToString();
                }
            }
            else
            {
               labelFireValue.text = "0";
            }

            SetItem(iceElem, iceValue > 0);
            if (iceValue > 0)
            {
                iceElem.SetActive(true);
                labelIceValue.text = iceValue.ToString();

                if (armSet.iceRes > 0)
                {
                    labelIceValue.text = (iceValue + armSet.iceRes).ToString();
                }
            }
            else
            {
                labelIceValue.text = "0";
            }

            SetItem(lighElem, lighValue > 0);
            if (lighValue > 0)
            {
                lighElem.SetActive(true);
                labelLighValue.text = lighValue.ToString();

                if (armSet.lightingRes> 0)
                {
                    labelLighValue.text = (lighValue + armSet.lightingRes).ToString();
                }
            }
            else
            {
                labelLighValue.text = "0";
            }

            SetItem(poisElem, poisValue > 0);
            if (poisValue > 0)
            {
                poisElem.SetActive(true);
                labelPoisValue.text = poisValue.ToString();

                if (armSet.poisonRes > 0)
                {
                    labelPoisValue.text = (poisValue + armSet.poisonRes).ToString();
                }
            }
            else
            {
               labelPoisValue.text = "0";
            }
        }

        // Temporary items show zero progress toward the next rank, whatever count their ItemData
        // carries.
        int itemCount = itemData.itemCount;
        if (isFake)
            itemCount = 0;

        // Progress is shown as count/needed and as a fraction for the slider. For example, 3 of
        // leveling[level] = 5 gives "3/5" and 0.6.
        labelRankValue.text = itemCount.ToString() + "/" + GameManager.Instance.itemsPresetsManager.leveling[itemData.level].ToString();
        slider.value = (float)itemCount / (float)GameManager.Instance.itemsPresetsManager.leveling[itemData.level];

        // Prices are computed only for buttons that were turned on above, so items without sell or
        // rank buttons skip the price calls.
        if (btnSell.activeSelf && itemData != null && itemPreset != null)
        {
            int sellPrice = gameItem.GetSellPrice();
            sellLabel.text = sellPrice.ToString();
            sellConfirmLabel.text = sellPrice.ToString();
        }

        if (btnRank.activeSelf && itemData != null && itemPreset != null)
        {
            int rankUpPrice = gameItem.GetRankUpPrice();
            rankLabel.text = rankUpPrice.ToString();
        }

        // The sell confirm and cancel pair is hidden on every show, so a pending sale does not
        // carry over to the next item.
        btnSellCancel.SetActive(false);
        btnSellConfirm.SetActive(false);

        gridButtons.Reposition();

        // Object.Destroy is deferred until the end of the frame, so gameItem.preset can still be
        // read on the next line.
        if (gameItem && isFake)
        {
            UnityEngine.Object.Destroy(gameItem.gameObject);
        }

        // The set frame ends up visible exactly when the item belongs to a set, whatever the
        // branches above chose.
        int setId = gameItem.preset.setId;
        frameSets.gameObject.SetActive(setId > 0);
    }

    /// <summary>
    /// The rank-up indicator is optional and is only toggled when it is assigned.
    /// </summary>
    public void SetRankUp(bool value)
    {
        if (rankup)
        {
            rankup.SetActive(value);
        }
    }

    /// <summary>
    /// Ranks up the current item. It spends leveling[level] copies and the rank-up price, raises
    /// the level, refreshes skill buttons on the Board scene and the item's container, schedules a
    /// save and redraws the popup. If money is short, it opens the no-money popup with this method
    /// as the retry callback.
    /// </summary>
    public void OnRankUp()
    {
        if (curGameItem == null)
            return;

        ItemData itemData = curGameItem.itemData;
        if (itemData == null)
            return;

        ItemsPresetsManager gameItemsPresetsManager = GameManager.Instance.itemsPresetsManager;

        // The highest level is leveling.Count - 1. With 4 entries, levels 0 to 3 exist, and level
        // 3 stops here.
        if (itemData.level >= gameItemsPresetsManager.leveling.Count - 1)
        {
            Debug.Log("MAX LEVEL ACHIEVED");
            return;
        }

        int money = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsMoney;
        int rankUpPrice = curGameItem.GetRankUpPrice();

        if (money >= rankUpPrice)
        {
            // With enough money but too few copies, nothing happens and no message is given.
            if (itemData.itemCount >= gameItemsPresetsManager.leveling[itemData.level])
            {
                // The copies needed are consumed and the rest carry over. For example, a count of
                // 7 with leveling[1] = 5 leaves 2 at level 2.
                itemData.itemCount -= gameItemsPresetsManager.leveling[itemData.level];
                itemData.level++;                
                MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsMoney -= rankUpPrice;

                // Level index 2 is shown to the player as level 3.
                if(itemData.level >= 2)
                    AchievementsManager.TriggerAchievement(AchivementType.UpgradeItemToLvl3);

                // update skill use points
                if (SceneManager.GetActiveScene().name.Equals("Board"))
                {
                    ContainerPlayer containerPlayer = MonoBehaviourSingleton<PlayerLogic>.Instance.GetPlayerContainer();
                    if (containerPlayer != null)
                    {
                        // Skill buttons are found under Player/Skills of the player container.
                        // Each one recounts its use points, which depend on equipment.
                        Transform trnsformButtons = containerPlayer.transform.Find("Player").Find("Skills");
                        for (int i = 0; i < trnsformButtons.childCount; i++)
                        {
                            SkillButton skillButton = trnsformButtons.GetChild(i).GetComponent<SkillButton>();
                            if (skillButton != null)
                            {
                                skillButton.RefreshUsePoints();
                            }
                        }
                    }
                }

                // The slot holding the item redraws its frame to match the new level.
                BackpackDragAndDropContainer backpackDragAndDropContainer = curGameItem.transform.parent.GetComponent<BackpackDragAndDropContainer>();
                if (backpackDragAndDropContainer)
                {
                    backpackDragAndDropContainer.UpdateFrame();
                }

                // Saving is deferred to the next frame rather than done here.
                PersistenceData.saveOnNextFrame = true;

                // Redraws the popup with the new level, count and price.
                Show(curGameItem);

                SndManager.Instance.PlayForgeSnd();
            }
        }
        else
        {
            Debug.Log("No enough money to rank up");
            // The shortfall is passed to the no-money popup. For example, a price of 300 with 120
            // money asks for 180.
            int fill = rankUpPrice - money;
            Holder.Instance.noMoneyPopup.OpenFill(fill, OnRankUp, "ItemRankUp");
            SndManager.Instance.PlayTapButton();
        }
    }

    /// <summary>
    /// Swaps the normal action buttons for the sell confirm and cancel pair (show true), or back
    /// again (show false). Equip or Unequip is picked by the same backpack-by-id rule as
    /// ViewItemsLogic.
    /// </summary>
    void ShowSellConfirm(bool show = true)
    {
        BackpackLogic backpackLogic = Holder.Instance.backpackLogic;

        if (curGameItem && backpackLogic.GetBackpackItemById(curGameItem.item.Id))
        {
            btnEquip.SetActive(!show);
            btnUnEquip.SetActive(false);
        }
        else
        {
            btnEquip.SetActive(false);
            btnUnEquip.SetActive(!show);
        }

        btnSell.SetActive(!show);

		btnRank.SetActive(!show);

        btnSellCancel.SetActive(show);
        btnSellConfirm.SetActive(show);

        gridButtons.Reposition();
    }

    /// <summary>
    /// The first sell tap only asks for confirmation. OnSellConfirm performs the sale.
    /// </summary>
    public void OnSell()
    {
        SndManager.Instance.PlayTapButton();

        ShowSellConfirm(true);
    }

    public void OnSellCancel()
    {
        SndManager.Instance.PlayTapButton();

        ShowSellConfirm(false);
    }

    /// <summary>
    /// Removes the current item, pays the player for every copy it holds or has consumed through
    /// rank-ups, then closes the popup and schedules a save.
    /// </summary>
    public void OnSellConfirm()
    {
        if (curGameItem == null)
            return;

        ItemData itemData = curGameItem.itemData;
        if (itemData == null)
            return;

        ItemsPresetsManager gameItemsPresetsManager = GameManager.Instance.itemsPresetsManager;

        // The container is read before RemoveItem, so its frame can be refreshed after the item is
        // gone.
        BackpackDragAndDropContainer backpackDragAndDropContainer = curGameItem.transform.parent.GetComponent<BackpackDragAndDropContainer>();

        //remember backpack slider position
        float backpackSliderValue = Holder.Instance.backpackLogic.BackpackSlider.value;

        curGameItem.RemoveItem();

        Holder.Instance.backpackLogic.BackpackSlider.value = backpackSliderValue;

        if (backpackDragAndDropContainer)
        {
            backpackDragAndDropContainer.UpdateFrame();
        }

        // Adds back every copy spent on earlier rank-ups. For example, level 2 with leveling [5,
        // 10] and a count of 3 gives 3 + 5 + 10 = 18 for the sell price.
        ItemPreset itemPreset = gameItemsPresetsManager.GetPreset(itemData.itemId);
        int itemCount = itemData.itemCount;
        for (int i = 0; i < itemData.level; i++)
        {
            itemCount += gameItemsPresetsManager.leveling[i];
        }

        MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsMoney += Helpers.GetItemSellPrice(itemPreset, itemCount, itemData.level);

        SetOpen(false);
        PersistenceData.saveOnNextFrame = true;
        
        SndManager.Instance.PlayMoneySnd();
    }

    /// <summary>
    /// Tries to equip the current item. On success it awards the full-set achievement once 5 set
    /// pieces are active, then closes. The sound and the backpack grid layout run whether or not
    /// the equip worked.
    /// </summary>
    public void OnEquip()
    {
        BackpackLogic backpackLogic = Holder.Instance.backpackLogic;
        if (backpackLogic.TryEquipBackpackItem(curGameItem))
        {
            if (curGameItem.GetActiveSetCount() >= 5)
                AchievementsManager.TriggerAchievement(AchivementType.EquipFullSet);

            SetOpen(false);
        }
        else
        {
            Debug.Log("Equip False");
        }
        SndManager.Instance.PlayEquipment();

        backpackLogic.backpackSlotsGrid.Reposition();
    }

    /// <summary>
    /// Tries to unequip the current item and closes on success. The sound and the grid layout run
    /// in either case.
    /// </summary>
    public void OnUnEquip()
    {
        BackpackLogic backpackLogic = Holder.Instance.backpackLogic;
        if (backpackLogic.TryUnEquipItem(curGameItem))
        {           
            SetOpen(false);
        }
        SndManager.Instance.PlayEquipment();

        backpackLogic.backpackSlotsGrid.Reposition();
    }

    /// <summary>
    /// Turns the close button and the dark background colliders on or off, which controls whether
    /// tapping them can dismiss the popup.
    /// </summary>
    public void SetCloseColliders(bool value)
    {
        btnCloseGo.GetComponent<Collider>().enabled = value;
        blackBg.GetComponent<Collider>().enabled = value;
    }

    /// <summary>
    /// Picks the level frame sprite: blank for null, empty or a single None entry, one color per
    /// single element, and the all-colors sprite for two or more. Null sets the blank sprite
    /// without activating the frame object.
    /// </summary>
    public void SetLevelFrame(List<DamageTypeInfo> specialDmgRes)
    {
        if (frameLevel)
        {
            if (specialDmgRes != null)
            {
                frameLevel.cachedGameObject.SetActive(true);
            }

            if (specialDmgRes == null || specialDmgRes.Count <= 0)
            {
                frameLevel.sprite2D = SpriteKeeper.Instance.GetItemFrameSprite("weapon_sign_blank");
            }
            else if (specialDmgRes.Count == 1)
            {
                switch (specialDmgRes[0].type)
                {
                    case DamageType.None:
                        frameLevel.sprite2D = SpriteKeeper.Instance.GetItemFrameSprite("weapon_sign_blank");
                        break;
                    case DamageType.Ice:
                        frameLevel.sprite2D = SpriteKeeper.Instance.GetItemFrameSprite("weapon_sign_blue");
                        break;
                    case DamageType.Poison:
                        frameLevel.sprite2D = SpriteKeeper.Instance.GetItemFrameSprite("weapon_sign_green");
                        break;
                    case DamageType.Lighting:
                        frameLevel.sprite2D = SpriteKeeper.Instance.GetItemFrameSprite("weapon_sign_yellow");
                        break;
                    case DamageType.Fire:
                        frameLevel.sprite2D = SpriteKeeper.Instance.GetItemFrameSprite("weapon_sign_red");
                        break;
                }
            }
            else
            {
                frameLevel.sprite2D = SpriteKeeper.Instance.GetItemFrameSprite("weapon_sign_allcolors");
            }
        }
    }

    public void OnPrevItemClicked()
    {
        SelectItem(false);
    }

    public void OnNextItemClicked()
    {
        SelectItem(true);
    }

    /// <summary>
    /// Moves to the previous or next item in the backpack slot grid, in grid order, wrapping at
    /// both ends. An item that is not found counts as index 0. For example, with 4 items, next from
    /// index 3 goes to 0 and previous from 0 goes to 3.
    /// </summary>
    void SelectItem(bool next)
    {
        GameItem selectedItem = null;
        List<Transform> children = MonoBehaviourSingleton<Holder>.Instance.backpackLogic.backpackSlotsGrid.GetChildList();
        List<GameItem> gameItems = new List<GameItem>();
        for (int i = 0; i < children.Count; i++)
        {
            GameItem tmpGameItem = children[i].gameObject.GetComponentInChildren<GameItem>();
            if (tmpGameItem)
            {
                gameItems.Add(tmpGameItem);
            }
        }

        int index = 0;
        for (int i = 0; i < gameItems.Count; i++)
        {
            GameItem tmpGameItem = gameItems[i].gameObject.GetComponentInChildren<GameItem>();
            if (tmpGameItem == curGameItem)
            {
                index = i;
                break;
            }
        }

        if (next)
        {
            int newIndex = index + 1 > gameItems.Count - 1 ? 0 : index + 1;
            selectedItem = gameItems[newIndex];
        }
        else
        {
            int newIndex = index - 1 < 0 ? gameItems.Count - 1 : index - 1;
            selectedItem = gameItems[newIndex];
        }

        // Shows the chosen item through the popup instance owned by the active scene. Scenes other
        // than Board and Town show nothing.
        if (SceneManager.GetActiveScene().name == "Board")
        {
            MainGUI tmpMainGUI = MonoBehaviourSingleton<MainGUI>.Instance;
            tmpMainGUI.PopupItem.Show(selectedItem);
        }
        else if (SceneManager.GetActiveScene().name == "Town")
        {
            MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.popupItem.Show(selectedItem);
        }
    }

    void SetRarity(int value)
    {
    }
}
