/*
 * Represents one NGUI drag-and-drop slot that shows a GameItem child and keeps the slot's
 * decorations in step with it: the rarity frame, level label, new icon, rank-up marker and
 * special-damage sign. UpdateFrame(GameItem) paints these from an item, and ClearFrame resets them
 * for an empty slot. The parameterless UpdateFrame and UpdateFrameSort look up the child GameItem
 * themselves, so callers reparent the item first and refresh afterwards. Only BACKPACK and
 * INVENTORY slots get frames and levels, and logicParent lets BackpackDragAndDropItem decide which
 * screen to save after a drop.
 */
using UnityEngine;

public class BackpackDragAndDropContainer : UIDragDropContainer
{
    /// <summary>
    /// These values are also stored in ItemData.containerType, which the drag item reads to tell
    /// which kind of slot an item came from.
    /// </summary>
    public enum CONTAINER_TYPE
    {
        BACKPACK = 0,
        INVENTORY = 1,
        SHOP = 2,
        BLACKSMITH = 3,
        BLACKSMITH_UPGRADE = 4,
        CHESTS = 5,
        COINS = 6,
        TRASH = 7
    }

    public CONTAINER_TYPE ContainerType;

    /// <summary>
    /// Item type this slot accepts; BackpackDragAndDropItem sends mismatched drops back. INVALID
    /// skips the general type check, but INVENTORY slots still require an exact match and the chest
    /// rules still apply.
    /// </summary>
    public Item.TYPE ValidItemType;

    public UI2DSprite frame;

    public UILabel labelLevel;

    public GameObject newIcon;

    public GameObject rankup;

    public UI2DSprite frameLevel;

    /// <summary>
    /// BackpackDragAndDropItem type-tests this against MageLogic, BlacksmithLogic,
    /// BlacksmithUpgradeLogic and BackpackLogic to choose the magic-equip path and the save routine
    /// after a drop.
    /// </summary>
    [HideInInspector]
    public Object logicParent;

    /// <summary>
    /// When set, a dragged item is moved under this transform for the duration of the drag and
    /// moved back to the slot on release.
    /// </summary>
    public Transform reparentOnDrag;

    /// <summary>
    /// In INVENTORY slots only ids 0, 1, 5, 6, 7 and 8 get rarity frames and levels; -1 means no id
    /// was assigned.
    /// </summary>
    public int slotId = -1;

    public Object customLogicParent;

    private void Awake()
    {
        // The value is replaced only when the custom parent is set, so a logicParent assigned some
        // other way is kept.
        if (customLogicParent != null)
        {
            logicParent = customLogicParent;
        }
    }

    public void SetFrame(Sprite newSpr)
    {
        if (frame)
        {
            frame.sprite2D = newSpr;
        }
    }

    public void ClearFrame()
    {
        // CHESTS has an explicit no-op case and unlisted types fall through the same way; only
        // BACKPACK and INVENTORY reset the frame sprite and level label, while the resets after
        // the switch run for every type.
        switch (ContainerType)
        {
            case CONTAINER_TYPE.CHESTS:
                break;
            case CONTAINER_TYPE.BACKPACK:
                SetFrame(MonoBehaviourSingleton<SpriteKeeper>.Instance.GetItemFrameSprite(Item.TYPE.INVALID));
                if (labelLevel)
                {
                    labelLevel.text = string.Empty;
                }
                break;
            case CONTAINER_TYPE.INVENTORY:
                SetFrame(MonoBehaviourSingleton<SpriteKeeper>.Instance.GetItemFrameSprite(Item.TYPE.INVALID));
                if (labelLevel)
                {
                    labelLevel.text = string.Empty;
                }
                break;
        }
        SetNew(false);
        SetRankUp(false);
        SetRarity(0);
        SetLevelFrame(null);
        // SetLevelFrame(null) only swaps in the blank sprite and leaves the sign's active state
        // alone, so it is hidden explicitly here.
        if (frameLevel)
        {
            frameLevel.cachedGameObject.SetActive(false);
        }
    }

    public void UpdateFrame(GameItem gameItem)
    {
        // Unity's bool conversion treats a destroyed GameItem like null, so both clear the slot.
        if (gameItem)
        {
            // Reactivates an item that UpdateFrameSort may have hidden.
            gameItem.gameObject.SetActive(true);
            if (ContainerType == CONTAINER_TYPE.BACKPACK)
            {
                // Chests in the backpack get no rarity frame, level or sign, but they still show
                // their new flag below.
                if (!(gameItem.itemData is ChestData))
                {
                    int rarity = Helpers.GetItemRarity(gameItem.preset);
                    SetFrame(MonoBehaviourSingleton<SpriteKeeper>.Instance.GetItemFrameSpriteByRarity(rarity));
                    if (labelLevel)
                    {
                        // Level is stored zero-based and shown one-based: level 0 displays "1".
                        labelLevel.text = (gameItem.itemData.level + 1).ToString();
                    }
                    // The marker appears once the item count reaches the leveling threshold for
                    // the current level; if leveling[2] were 5, an item at level 2 with itemCount
                    // 5 shows it.
                    if (gameItem.itemData.itemCount >= ASingleton<GameManager>.Instance.itemsPresetsManager.leveling[gameItem.itemData.level])
                    {
                        SetRankUp(true);
                    }
                    else
                    {
                        SetRankUp(false);
                    }
                    // Armor shows its special resistances and weapons their special damages; other
                    // items leave the sign as it was.
                    if (gameItem.item is ItemArmor)
                    {
                        System.Collections.Generic.List<DamageTypeInfo> specialDmgRes = gameItem.GetAllSpecialResistances(false);
                        SetLevelFrame(specialDmgRes);
                    }
                    else if (gameItem.item is ItemWeapon)
                    {
                        System.Collections.Generic.List<DamageTypeInfo> specialDamages = gameItem.GetAllSpecialDamages(false);
                        SetLevelFrame(specialDamages);
                    }
                    SetRarity(gameItem.preset.groupId);
                }
                if (gameItem.itemData != null)
                {
                    SetNew(gameItem.itemData.isNew);
                }
            }
            else if (ContainerType == CONTAINER_TYPE.INVENTORY)
            {
                if (slotId == 0 || slotId == 1 || slotId == 5 || slotId == 6 || slotId == 7 || slotId == 8)
                {
                    int rarity2 = Helpers.GetItemRarity(gameItem.preset);
                    SetFrame(MonoBehaviourSingleton<SpriteKeeper>.Instance.GetItemFrameSpriteByRarity(rarity2));
                    if (labelLevel)
                    {
                        labelLevel.text = (gameItem.itemData.level + 1).ToString();
                    }
                    if (gameItem.itemData.itemCount >= ASingleton<GameManager>.Instance.itemsPresetsManager.leveling[gameItem.itemData.level])
                    {
                        SetRankUp(true);
                    }
                    else
                    {
                        SetRankUp(false);
                    }
                    if (gameItem.item is ItemArmor)
                    {
                        System.Collections.Generic.List<DamageTypeInfo> specialDmgRes2 = gameItem.GetAllSpecialResistances(false);
                        SetLevelFrame(specialDmgRes2);
                    }
                    else if (gameItem.item is ItemWeapon)
                    {
                        System.Collections.Generic.List<DamageTypeInfo> specialDamages2 = gameItem.GetAllSpecialDamages(false);
                        SetLevelFrame(specialDamages2);
                    }
                    SetRarity(gameItem.preset.groupId);
                }
                // Equipped items never show the new icon, and isNew is cleared so the icon stays
                // off if the item goes back to the backpack.
                SetNew(false);
                if (gameItem.itemData != null)
                {
                    gameItem.itemData.isNew = false;
                }
            }
            // Lets the item's widget react to having been reparented into this slot.
            gameItem.GetComponent<UIWidget>().ParentHasChanged();
        }
        else
        {
            ClearFrame();
        }
    }

    public void CearNew()
    {
        // The true argument includes inactive children, so an item hidden by sorting is still
        // found.
        GameItem componentInChildren = GetComponentInChildren<GameItem>(true);
        if (componentInChildren != null && componentInChildren.itemData != null)
        {
            componentInChildren.itemData.isNew = false;
        }
        if (newIcon)
        {
            newIcon.SetActive(false);
        }
    }

    public void SetNew(bool value)
    {
        if (newIcon)
        {
            newIcon.SetActive(value);
        }
    }

    public void SetRankUp(bool value)
    {
        if (rankup)
        {
            rankup.SetActive(value);
        }
    }

    public void SetLevelFrame(System.Collections.Generic.List<DamageTypeInfo> specialDmgRes)
    {
        // A null list sets the blank sprite without changing the sign's visibility, while an empty
        // list shows it blank. One entry picks a colour by damage type, and two or more use the
        // all-colours sprite.
        if (!frameLevel)
        {
            return;
        }
        if (specialDmgRes != null)
        {
            frameLevel.cachedGameObject.SetActive(true);
        }
        if (specialDmgRes == null || specialDmgRes.Count <= 0)
        {
            frameLevel.sprite2D = MonoBehaviourSingleton<SpriteKeeper>.Instance.GetItemFrameSprite("weapon_sign_blank");
        }
        else if (specialDmgRes.Count == 1)
        {
            // A type with no case here leaves the previous sprite in place.
            switch (specialDmgRes[0].type)
            {
                case DamageType.None:
                    frameLevel.sprite2D = MonoBehaviourSingleton<SpriteKeeper>.Instance.GetItemFrameSprite("weapon_sign_blank");
                    break;
                case DamageType.Ice:
                    frameLevel.sprite2D = MonoBehaviourSingleton<SpriteKeeper>.Instance.GetItemFrameSprite("weapon_sign_blue");
                    break;
                case DamageType.Poison:
                    frameLevel.sprite2D = MonoBehaviourSingleton<SpriteKeeper>.Instance.GetItemFrameSprite("weapon_sign_green");
                    break;
                case DamageType.Lighting:
                    frameLevel.sprite2D = MonoBehaviourSingleton<SpriteKeeper>.Instance.GetItemFrameSprite("weapon_sign_yellow");
                    break;
                case DamageType.Fire:
                    frameLevel.sprite2D = MonoBehaviourSingleton<SpriteKeeper>.Instance.GetItemFrameSprite("weapon_sign_red");
                    break;
            }
        }
        else
        {
            frameLevel.sprite2D = MonoBehaviourSingleton<SpriteKeeper>.Instance.GetItemFrameSprite("weapon_sign_allcolors");
        }
    }

    public void SetRarity(int value)
    {
    }

    public void UpdateFrame()
    {
        GameItem componentInChildren = GetComponentInChildren<GameItem>(true);
        UpdateFrame(componentInChildren);
    }

    /// <summary>
    /// Applies the sort filter: an item whose ActiveSort is false is hidden and the slot cleared,
    /// and a matching item is shown again through UpdateFrame.
    /// </summary>
    public void UpdateFrameSort()
    {
        GameItem componentInChildren = GetComponentInChildren<GameItem>(true);
        if (componentInChildren == null)
        {
            ClearFrame();
        }
        else if (componentInChildren.ActiveSort)
        {
            UpdateFrame(componentInChildren);
        }
        else
        {
            ClearFrame();
            componentInChildren.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only sets the flag; UpdateFrameSort has to run afterwards for the item to be shown or
    /// hidden.
    /// </summary>
    public void ShowSortItem(bool e)
    {
        GameItem componentInChildren = GetComponentInChildren<GameItem>(true);
        if (componentInChildren == null)
        {
            return;
        }
        componentInChildren.ActiveSort = e;
    }
}
