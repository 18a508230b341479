/*
 * Drives NGUI dragging for GameItems among backpack, equipment, magic and blacksmith slots.
 * StartDragging records and clears the source slot and can move the item under a drag parent.
 * OnDragDropRelease moves it back, checks the target against item-type and chest rules, snaps
 * rejected items back, and handles swaps, unequips and magic-clone equips. It then saves whichever
 * logic owns the affected slots and refreshes skill buttons and the backpack layout. DropOnSlot
 * places an item into a slot directly, swaps with any occupant and saves.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BackpackDragAndDropItem : UIDragDropItem
{
    /// <summary>
    /// Once true, StartDragging returns at once and the item cannot be dragged. It is set for magic
    /// items placed in INVENTORY slots and after a magic clone is equipped, and nothing in this
    /// class sets it back to false.
    /// </summary>
    private bool blockDrag;

    /// <summary>
    /// The parent container is resolved lazily here so the magic-in-inventory lock can be decided
    /// before the first drag.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        GameItem component = GetComponent<GameItem>();
        if (component)
        {
            if (component.parentContainer == null)
            {
                component.UpdateParentContainer();
            }
            if (component.parentContainer && component.parentContainer.ContainerType == BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY && component.item.Type == Item.TYPE.MAGIC)
            {
                blockDrag = true;
            }
        }
    }

    /// <summary>
    /// A cloning drag leaves the source in place, so its container is not re-read. Returning before
    /// base.StartDragging for a locked magic id means no clone is ever made.
    /// </summary>
    public override void StartDragging()
    {
        if (blockDrag)
        {
            return;
        }
        GameItem component = GetComponent<GameItem>();
        if (component)
        {
            if (!cloneOnDrag)
            {
                // The container is captured before the base drag detaches the item, because
                // release and DropOnSlot depend on knowing where it came from.
                component.UpdateParentContainer();
            }
            else
            {
                bool flag = MonoBehaviourSingleton<PersistenceData>.Instance.IsMagicUnlocked(component.item.Id);
                if (!flag)
                {
                    return;
                }
            }
        }
        base.StartDragging();
        // The source frame is cleared only when the item really leaves; a clone drag keeps the
        // original in its slot.
        if (!cloneOnDrag && component && component.parentContainer)
        {
            component.parentContainer.ClearFrame();
            if (component.parentContainer.reparentOnDrag)
            {
                // OnDragDropRelease moves the item back under parentContainer before any drop
                // rules are applied.
                component.transform.parent = component.parentContainer.reparentOnDrag;
                NGUITools.MarkParentAsChanged(base.gameObject);
            }
        }
    }

    /// <summary>
    /// The clone inherits the original's container so release logic can tell which slot it came
    /// from, for example a slot whose logicParent is MageLogic.
    /// </summary>
    protected override void OnClone(GameObject original)
    {
        base.OnClone(original);
        GameItem component = original.GetComponent<GameItem>();
        if (component != null)
        {
            component.UpdateParentContainer();
            GameItem component2 = GetComponent<GameItem>();
            if (component2)
            {
                component2.parentContainer = component.parentContainer;
                if (component2.parentContainer && component2.parentContainer.reparentOnDrag)
                {
                    component2.transform.parent = component2.parentContainer.reparentOnDrag;
                }
            }
        }
    }

    /// <summary>
    /// Places this item into surface without a pointer drag. An item already in the target is
    /// swapped into this item's current slot, both slots are redrawn with a drop effect, and the
    /// backpack is saved.
    /// </summary>
    public void DropOnSlot(GameObject surface)
    {
        if (!surface)
        {
            return;
        }
        GameItem component = GetComponent<GameItem>();
        component.parentContainer.ClearFrame();
        if (!surface.GetComponent<BackpackDragAndDropContainer>())
        {
            return;
        }

        MonoBehaviourSingleton<SndManager>.Instance.PlayEquipment();
        // The occupant takes this item's current parent, and that parent's frame is redrawn for
        // it.
        GameItem componentInChildren2 = surface.GetComponentInChildren<GameItem>(true);
        if (componentInChildren2)
        {
            componentInChildren2.transform.parent = component.transform.parent;
            componentInChildren2.transform.localPosition = Vector3.zero;
            componentInChildren2.UpdateParentContainer();
            NGUITools.MarkParentAsChanged(componentInChildren2.gameObject);
            componentInChildren2.transform.parent.GetComponent<BackpackDragAndDropContainer>().UpdateFrame(componentInChildren2);
            // Backpack drops use the small effect removed after 1 second and equipment drops the
            // larger one after 2 seconds. Both are also registered to be destroyed when the
            // backpack closes.
            if (componentInChildren2.parentContainer.ContainerType == BackpackDragAndDropContainer.CONTAINER_TYPE.BACKPACK)
            {
                GameObject gameObject = NGUITools.AddChild(componentInChildren2.parentContainer.gameObject, MonoBehaviourSingleton<PlayerLogic>.Instance.prefabDropItemSmallEffect);
                DestroyTime destroyTime = gameObject.AddComponent<DestroyTime>();
                destroyTime.afterTime = 1f;
                BackpackLogic.AddObjectToDestroyOnClose(gameObject);
            }
            else if (componentInChildren2.parentContainer.ContainerType == BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY)
            {
                GameObject gameObject4 = NGUITools.AddChild(componentInChildren2.parentContainer.gameObject, MonoBehaviourSingleton<PlayerLogic>.Instance.prefabDropItemEffect);
                DestroyTime destroyTime2 = gameObject4.AddComponent<DestroyTime>();
                destroyTime2.afterTime = 2f;
                BackpackLogic.AddObjectToDestroyOnClose(gameObject4);
            }
        }
        component.transform.parent = surface.transform;
        component.transform.localPosition = Vector3.zero;
        component.UpdateParentContainer();
        NGUITools.MarkParentAsChanged(component.gameObject);
        surface.GetComponent<BackpackDragAndDropContainer>().UpdateFrame(component);
        if (component.parentContainer.ContainerType == BackpackDragAndDropContainer.CONTAINER_TYPE.BACKPACK)
        {
            GameObject gameObject5 = NGUITools.AddChild(component.parentContainer.gameObject, MonoBehaviourSingleton<PlayerLogic>.Instance.prefabDropItemSmallEffect);
            DestroyTime destroyTime3 = gameObject5.AddComponent<DestroyTime>();
            destroyTime3.afterTime = 1f;
            BackpackLogic.AddObjectToDestroyOnClose(gameObject5);
        }
        else if (component.parentContainer.ContainerType == BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY)
        {
            GameObject gameObject6 = NGUITools.AddChild(component.parentContainer.gameObject, MonoBehaviourSingleton<PlayerLogic>.Instance.prefabDropItemEffect);
            DestroyTime destroyTime4 = gameObject6.AddComponent<DestroyTime>();
            destroyTime4.afterTime = 2f;
            BackpackLogic.AddObjectToDestroyOnClose(gameObject6);
        }
        // Skill buttons exist only on the Board scene, and they reread their slots because
        // equipped magic may have changed.
        if (SceneManager.GetActiveScene().name == "Board")
        {
            for (int num = 0; num < MonoBehaviourSingleton<MagicManager>.Instance.skillButtons.Count; num++)
            {
                MonoBehaviourSingleton<MagicManager>.Instance.skillButtons[num].UpdateSlot();
            }
        }
        // Layout is recalculated before the save so the saved state matches the new arrangement.
        MonoBehaviourSingleton<Holder>.Instance.backpackLogic.RepositionItems();
        MonoBehaviourSingleton<Holder>.Instance.backpackLogic.SaveBackpack(true);
    }

    /// <summary>
    /// Each rejection path calls the base release with a null surface and zeroes the local
    /// position, which snaps the item back. If the origin is an INVENTORY slot it also restores the
    /// in-inventory flag, and most paths redraw the origin slot.
    /// </summary>
    protected override void OnDragDropRelease(GameObject surface)
    {
        // The surface under the pointer may be another item, a slot, both, or nothing.
        UIDragDropItem component = surface != null ? surface.GetComponent<UIDragDropItem>() : null;
        BackpackDragAndDropContainer component2 = surface != null ? surface.GetComponent<BackpackDragAndDropContainer>() : null;
        // Dropping onto another item resolves the target slot from that item's parent.
        if (component2 == null && surface != null && surface.GetComponent<BackpackDragAndDropItem>())
        {
            component2 = surface.transform.parent.GetComponent<BackpackDragAndDropContainer>();
            Debug.Log("otherContainer " + component2);
        }
        Item.TYPE type = Item.TYPE.INVALID;
        GameItem gameItem = base.gameObject.GetComponent<GameItem>();
        // Before any rules run, the item is marked as not new, moved back from the drag parent and
        // flagged as out of the inventory. Its type stays INVALID if there is no GameItem.
        if (gameItem != null)
        {
            if (gameItem.itemData != null)
            {
                gameItem.itemData.isNew = false;
            }
            if (gameItem.parentContainer && gameItem.parentContainer.reparentOnDrag)
            {
                gameItem.transform.parent = gameItem.parentContainer.transform;
                NGUITools.MarkParentAsChanged(base.gameObject);
            }
            gameItem.SetIsInInventory(false);
            type = gameItem.item.Type;
            Debug.Log(gameItem.parentContainer);
        }
        if (component2 != null)
        {
            // When the target is a slot, its current occupant, if any, becomes the swap partner.
            if (component == null)
            {
                component = component2.GetComponentInChildren<UIDragDropItem>(true);
            }
            if (component2.ContainerType == BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY)
            {
                Debug.Log("gameItem.itemData.relLevel " + gameItem.item.levelReq);
                Debug.Log("PlayerLogic.Instance.PlayerStats.Level " + MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats.Level);
                // INVENTORY slots demand an exact type match regardless of INVALID.
                if (component2.ValidItemType != type)
                {
                    base.OnDragDropRelease(null);
                    base.gameObject.transform.localPosition = Vector3.zero;
                    BackpackDragAndDropContainer backpackDragAndDropContainer = gameItem.parentContainer;
                    if (backpackDragAndDropContainer.ContainerType == BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY)
                    {
                        gameItem.SetIsInInventory(true);
                    }
                    backpackDragAndDropContainer.UpdateFrame();
                    return;
                }
                if (type != Item.TYPE.CHEST)
                {
                    MonoBehaviourSingleton<SndManager>.Instance.PlayEquipment();
                }
            }
            // Chests may go only into chest slots, and chest slots accept only chests; both
            // directions are checked.
            if (type == Item.TYPE.CHEST && component2.ValidItemType != Item.TYPE.CHEST)
            {
                base.OnDragDropRelease(null);
                base.gameObject.transform.localPosition = Vector3.zero;
                BackpackDragAndDropContainer backpackDragAndDropContainer2 = gameItem.parentContainer;
                if (backpackDragAndDropContainer2.ContainerType == BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY)
                {
                    gameItem.SetIsInInventory(true);
                }
                return;
            }
            else if (component2.ValidItemType == Item.TYPE.CHEST && type != Item.TYPE.CHEST)
            {
                base.OnDragDropRelease(null);
                base.gameObject.transform.localPosition = Vector3.zero;
                BackpackDragAndDropContainer backpackDragAndDropContainer3 = gameItem.parentContainer;
                if (backpackDragAndDropContainer3.ContainerType == BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY)
                {
                    gameItem.SetIsInInventory(true);
                }
                gameItem.parentContainer.UpdateFrame();
                return;
            }
            else if (component2.ValidItemType != Item.TYPE.INVALID && type != component2.ValidItemType)
            {
                base.OnDragDropRelease(null);
                base.gameObject.transform.localPosition = Vector3.zero;
                BackpackDragAndDropContainer backpackDragAndDropContainer4 = gameItem.parentContainer;
                if (backpackDragAndDropContainer4.ContainerType == BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY)
                {
                    gameItem.SetIsInInventory(true);
                }
                gameItem.parentContainer.UpdateFrame();
                return;
            }
        }
        else if (component == null)
        {
            Debug.Log("otherItem " + component);
            base.OnDragDropRelease(null);
            base.gameObject.transform.localPosition = Vector3.zero;
            BackpackDragAndDropContainer backpackDragAndDropContainer5 = gameItem.parentContainer;
            if (backpackDragAndDropContainer5.ContainerType == BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY)
            {
                gameItem.SetIsInInventory(true);
            }
            gameItem.parentContainer.UpdateFrame();
            Debug.Log("upuscilismy przedmiot niewieadomo gdzie");
            return;
        }
        // A placed, non-clone magic item cannot be moved. If it sits in an INVENTORY slot it is
        // also locked against further drags.
        if (!cloneOnDrag && type == Item.TYPE.MAGIC)
        {
            base.OnDragDropRelease(null);
            base.gameObject.transform.localPosition = Vector3.zero;
            BackpackDragAndDropContainer backpackDragAndDropContainer6 = gameItem.parentContainer;
            if (backpackDragAndDropContainer6.ContainerType == BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY)
            {
                gameItem.SetIsInInventory(true);
                blockDrag = true;
            }
            return;
        }
        else if (component != null)
        {
            // Dropping onto an item that is itself a clone source destroys the dragged object
            // instead of placing it.
            if (component.cloneOnDrag)
            {
                NGUITools.Destroy(base.gameObject);
            }
            else if (!cloneOnDrag)
            {
                // The target slot is re-derived from the target item's parent, and the chest rules
                // are applied against it again.
                component2 = component.gameObject.transform.parent.GetComponent<BackpackDragAndDropContainer>();
                if (type == Item.TYPE.CHEST && component2.ValidItemType != Item.TYPE.CHEST)
                {
                    base.OnDragDropRelease(null);
                    base.gameObject.transform.localPosition = Vector3.zero;
                    return;
                }
                else if (type != Item.TYPE.CHEST && component2.ValidItemType == Item.TYPE.CHEST)
                {
                    base.OnDragDropRelease(null);
                    base.gameObject.transform.localPosition = Vector3.zero;
                    return;
                }
                else
                {
                    GameItem component3 = component.GetComponent<GameItem>();
                    // Dragging from an equipment slot onto a backpack item does not swap the two;
                    // the item returns and is unequipped through BackpackLogic instead.
                    if (gameItem.parentContainer.ContainerType == BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY)
                    {
                        base.OnDragDropRelease(null);
                        base.gameObject.transform.localPosition = Vector3.zero;
                        gameItem.parentContainer.UpdateFrame();
                        MonoBehaviourSingleton<Holder>.Instance.backpackLogic.TryUnEquipItem(gameItem);
                        return;
                    }
                    else
                    {
                        // Swap: the target item moves to this item's original parent (mParent),
                        // then the base release places this item into the target's slot.
                        component.gameObject.transform.parent = mParent;
                        component.gameObject.transform.localPosition = Vector3.zero;
                        if (component3 != null)
                        {
                            component3.SetIsInInventory(false);
                        }
                        base.OnDragDropRelease(component2.gameObject);
                        gameItem.parentContainer.UpdateFrame();
                    }
                }
            }
            else
            {
                // A clone from a slot whose logicParent is MageLogic equips a magic item over an
                // existing one. A locked id destroys the clone. Otherwise, when the ids differ,
                // any copy of the same magic in inventory slots 2 to 4 is removed so it is not
                // equipped twice.
                BackpackDragAndDropContainer parentContainer = gameItem.parentContainer;
                if (parentContainer)
                {
                    MageLogic mageLogic = parentContainer.logicParent as MageLogic;
                    if (mageLogic && cloneOnDrag)
                    {
                        bool flag = MonoBehaviourSingleton<PersistenceData>.Instance.IsMagicUnlocked(gameItem.item.Id);
                        if (!flag)
                        {
                            Debug.Log("Cant Equip - magic locked id: " + gameItem.item.Id);
                            NGUITools.Destroy(base.gameObject);
                            return;
                        }
                        Debug.Log("Equip Magic item " + gameItem.GetItemMagic().TypeMagic);
                        GameItem component4 = component.GetComponent<GameItem>();
                        if (component4.item.Id != gameItem.item.Id)
                        {
                            BackpackLogic backpackLogic = MonoBehaviourSingleton<Holder>.Instance.backpackLogic;
                            GameItem inventoryItem = backpackLogic.GetInventoryItem(2);
                            if (inventoryItem && inventoryItem.item.Id == gameItem.item.Id)
                            {
                                inventoryItem.RemoveItem();
                            }
                            GameItem inventoryItem2 = backpackLogic.GetInventoryItem(3);
                            if (inventoryItem2 && inventoryItem2.item.Id == gameItem.item.Id)
                            {
                                inventoryItem2.RemoveItem();
                            }
                            GameItem inventoryItem3 = backpackLogic.GetInventoryItem(4);
                            if (inventoryItem3 && inventoryItem3.item.Id == gameItem.item.Id)
                            {
                                inventoryItem3.RemoveItem();
                            }
                        }
                        blockDrag = true;
                    }
                }
                // The clone becomes an ordinary placed item, and the item it landed on is
                // destroyed.
                cloneOnDrag = false;
                if (surface)
                {
                    base.OnDragDropRelease(surface);
                }
                if (component)
                {
                    NGUITools.Destroy(component.gameObject);
                }
            }
        }
        else
        {
            // Dropping a clone onto an empty slot owned by BackpackLogic follows the same
            // magic-equip rules but removes duplicates without comparing against an occupant.
            BackpackDragAndDropContainer parentContainer2 = gameItem.parentContainer;
            if (parentContainer2 != null)
            {
                MageLogic mageLogic2 = parentContainer2.logicParent as MageLogic;
                if (cloneOnDrag && mageLogic2 != null && component2.logicParent is BackpackLogic)
                {
                    bool flag2 = MonoBehaviourSingleton<PersistenceData>.Instance.IsMagicUnlocked(gameItem.item.Id);
                    if (!flag2)
                    {
                        Debug.Log("Cant Equip - magic locked id: " + gameItem.item.Id);
                        NGUITools.Destroy(base.gameObject);
                        return;
                    }
                    Debug.Log("Equip Magic item " + gameItem.GetItemMagic().TypeMagic);
                    BackpackLogic backpackLogic2 = MonoBehaviourSingleton<Holder>.Instance.backpackLogic;
                    GameItem inventoryItem4 = backpackLogic2.GetInventoryItem(2);
                    if (inventoryItem4 && inventoryItem4.item.Id == gameItem.item.Id)
                    {
                        inventoryItem4.RemoveItem();
                    }
                    GameItem inventoryItem5 = backpackLogic2.GetInventoryItem(3);
                    if (inventoryItem5 && inventoryItem5.item.Id == gameItem.item.Id)
                    {
                        inventoryItem5.RemoveItem();
                    }
                    GameItem inventoryItem6 = backpackLogic2.GetInventoryItem(4);
                    if (inventoryItem6 && inventoryItem6.item.Id == gameItem.item.Id)
                    {
                        inventoryItem6.RemoveItem();
                    }
                    blockDrag = true;
                }
            }
            cloneOnDrag = false;
            base.OnDragDropRelease(surface);
        }
        // After placement, the new parent slot decides the inventory flag and which saves run.
        // Items arriving at a blacksmith screen from the backpack or inventory also trigger a
        // backpack save.
        if (base.gameObject.transform.parent != null)
        {
            BackpackDragAndDropContainer component5 = base.gameObject.transform.parent.GetComponent<BackpackDragAndDropContainer>();
            Debug.Log("gameObject.transform.parent " + base.gameObject.transform.parent);
            if (component5.ContainerType == BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY && gameItem != null)
            {
                gameItem.SetIsInInventory(true);
            }
            if (component5.logicParent is BlacksmithLogic)
            {
                Debug.Log(" BlacksmithLogic new item");
                BlacksmithLogic blacksmithLogic = component5.logicParent as BlacksmithLogic;
                ItemData itemData = gameItem.itemData;
                if (itemData != null && (itemData.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY || itemData.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.BACKPACK))
                {
                    MonoBehaviourSingleton<Holder>.Instance.backpackLogic.SaveBackpack(true);
                }
                blacksmithLogic.SaveBlacksmith();
                component5.UpdateFrame(gameItem);
            }
            if (component5.logicParent is BlacksmithUpgradeLogic)
            {
                Debug.Log(" BlacksmithUpgradeLogic new item");
                BlacksmithUpgradeLogic blacksmithUpgradeLogic = component5.logicParent as BlacksmithUpgradeLogic;
                ItemData itemData2 = gameItem.itemData;
                if (itemData2 != null && (itemData2.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY || itemData2.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.BACKPACK))
                {
                    MonoBehaviourSingleton<Holder>.Instance.backpackLogic.SaveBackpack(true);
                }
                blacksmithUpgradeLogic.SaveBlacksmithUpgrade();
                component5.UpdateFrame(gameItem);
            }
            if (component5.logicParent is BackpackLogic)
            {
                Debug.Log(" BackpackLogic new item");
                BackpackLogic backpackLogic3 = component5.logicParent as BackpackLogic;
                if (gameItem != null)
                {
                    ItemData itemData3 = gameItem.itemData;
                    if (itemData3 != null)
                    {
                        // Items entering the backpack are added to the persistent lists if absent,
                        // with chests and other items kept in separate lists, so repeated drops
                        // add no duplicates.
                        ChestData chestData = itemData3 as ChestData;
                        PlayerBackpack plyPack = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyPack;
                        if (chestData != null)
                        {
                            if (!plyPack.chestsData.Contains(chestData))
                            {
                                plyPack.chestsData.Add(chestData);
                            }
                        }
                        else if (!plyPack.itemsData.Contains(itemData3))
                        {
                            plyPack.itemsData.Add(itemData3);
                        }
                        // A BLACKSMITH or BLACKSMITH_UPGRADE container type here also makes that
                        // screen save, since the item has left it.
                        if (itemData3.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.BLACKSMITH)
                        {
                            MonoBehaviourSingleton<Holder>.Instance.blacksmithLogic.SaveBlacksmith();
                        }
                        if (itemData3.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.BLACKSMITH_UPGRADE)
                        {
                            MonoBehaviourSingleton<Holder>.Instance.blacksmithUpgradeLogic.SaveBlacksmithUpgrade();
                        }
                    }
                }
                backpackLogic3.SaveBackpack(true);
                component5.UpdateFrame();
            }
        }
        base.gameObject.transform.localPosition = Vector3.zero;
        // The drop-target slot, which on a swap is the partner's original slot, is saved and
        // redrawn. Arrivals in the backpack and inventory get drop effects, and the full-set
        // achievement fires when an equipped item reports at least 5 active set pieces.
        if (component2 != null)
        {
            if (component2.logicParent is BlacksmithLogic)
            {
                Debug.Log(" BlacksmithLogic new item");
                BlacksmithLogic blacksmithLogic2 = component2.logicParent as BlacksmithLogic;
                blacksmithLogic2.SaveBlacksmith();
                component2.UpdateFrame();
            }
            if (component2.logicParent is BlacksmithUpgradeLogic)
            {
                Debug.Log(" BlacksmithUpgradeLogic new item");
                BlacksmithUpgradeLogic blacksmithUpgradeLogic2 = component2.logicParent as BlacksmithUpgradeLogic;
                blacksmithUpgradeLogic2.SaveBlacksmithUpgrade();
                component2.UpdateFrame();
            }
            if (component2.logicParent is BackpackLogic)
            {
                Debug.Log(" BackpackLogic new item");
                BackpackLogic backpackLogic4 = component2.logicParent as BackpackLogic;
                backpackLogic4.SaveBackpack(true);
                component2.UpdateFrame();
                if (component2.ContainerType == BackpackDragAndDropContainer.CONTAINER_TYPE.BACKPACK)
                {
                    GameObject gameObject = NGUITools.AddChild(component2.gameObject, MonoBehaviourSingleton<PlayerLogic>.Instance.prefabDropItemSmallEffect);
                    DestroyTime destroyTime = gameObject.AddComponent<DestroyTime>();
                    destroyTime.afterTime = 1f;
                    BackpackLogic.AddObjectToDestroyOnClose(gameObject);
                }
                else if (component2.ContainerType == BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY)
                {
                    GameObject gameObject2 = NGUITools.AddChild(component2.gameObject, MonoBehaviourSingleton<PlayerLogic>.Instance.prefabDropItemEffect);
                    DestroyTime destroyTime2 = gameObject2.AddComponent<DestroyTime>();
                    destroyTime2.afterTime = 2f;
                    BackpackLogic.AddObjectToDestroyOnClose(gameObject2);
                    if (gameItem.GetActiveSetCount() >= 5)
                    {
                        AchievementsManager.TriggerAchievement(AchivementType.EquipFullSet);
                    }
                }
            }
        }
        if (SceneManager.GetActiveScene().name == "Board")
        {
            for (int i = 0; i < MonoBehaviourSingleton<MagicManager>.Instance.skillButtons.Count; i++)
            {
                MonoBehaviourSingleton<MagicManager>.Instance.skillButtons[i].UpdateSlot();
            }
        }
        // Runs on every path that reaches the end of the method, after the per-container saves.
        MonoBehaviourSingleton<Holder>.Instance.backpackLogic.RepositionItems();
        MonoBehaviourSingleton<Holder>.Instance.backpackLogic.SaveBackpack(true);
    }
}
