/*
 * Strips the three backpack magic slots and relocks every magic preset, then walks the player
 * through the mage screen: unlocking a spell, speeding it up, dragging it into a backpack slot,
 * and opening a second spell. Initialize must run before Do_TutorialLogic, because the coroutine's
 * wait on currentMagicUnlockId only blocks while the -1 set there is still in place. The coroutine
 * polls UI state frame by frame and moves forward only when the player does the expected thing.
 * Between waits it turns colliders on and off so one target is clickable, and it swaps the hint
 * frame and pointer hand on the overlay layer. At the end it saves the tutorial as done and
 * restores the colliders, scroll view, locks and bottom buttons.
 */
using System.Collections;
using UnityEngine;

public class Tutorial_Mage : TutorialBase
{
    public override void Initialize()
    {
        base.Initialize();
        // Each lookup passes includeInactive true, so an item in a slot is found even if its
        // object is hidden. Any of the three can be null, which is why each removal below is
        // guarded on its own.
        GameItem defaultMagicSpell = MonoBehaviourSingleton<Holder>.Instance.backpackLogic.GetInventoryMagicSlot_1().GetComponentInChildren<GameItem>(true);
        GameItem defaultMagicSpell1 = MonoBehaviourSingleton<Holder>.Instance.backpackLogic.GetInventoryMagicSlot_2().GetComponentInChildren<GameItem>(true);
        GameItem defaultMagicSpell2 = MonoBehaviourSingleton<Holder>.Instance.backpackLogic.GetInventoryMagicSlot_3().GetComponentInChildren<GameItem>(true);

        if (defaultMagicSpell != null) defaultMagicSpell.RemoveItem();
        if (defaultMagicSpell1 != null) defaultMagicSpell1.RemoveItem();
        if (defaultMagicSpell2 != null) defaultMagicSpell2.RemoveItem();

        System.Collections.Generic.List<ItemPreset> magicSpellPresets =
            ASingleton<GameManager>.Instance.itemsPresetsManager.magicPresets;
        for (int i = 0; i < magicSpellPresets.Count; ++i)
        {
            ItemPreset magicSpellPreset = magicSpellPresets[i];
            // Every magic preset is marked locked, so the mage shop starts with nothing unlocked
            // whatever the save held.
            MonoBehaviourSingleton<PersistenceData>.Instance.SetMagicUnlocked(magicSpellPreset.id, false, false);
        }
        // The coroutine later waits for this value to become non-negative. That wait is how it
        // detects that the player has started an unlock.
        MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.currentMagicUnlockId = -1;

        // Deleting the LockItem object leaves the mage button as the open route into the tutorial.
        if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownMage.GetComponentInChildren<LockItem>() != null)
            Destroy(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownMage.GetComponentInChildren<LockItem>().gameObject);
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.toggleArrowBottom.enabled = false;
    }

    public override IEnumerator Do_TutorialLogic()
    {
        yield return base.Do_TutorialLogic();
        Debug.Log("Start Tutorial " + tuturialName);

        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.containerTown.SetActive(false);
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.SetAllBottomButtons(false);
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownMage.isEnabled = true;
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTown.isEnabled = false;

        // Polls once per frame until the player opens the mage container.
        while (!MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.containerMage.activeSelf)
            yield return null;

        BackpackLogic backpackLogic = MonoBehaviourSingleton<Holder>.Instance.backpackLogic;

        MageContainer mageContainer = MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.containerMage.GetComponent<MageContainer>();
        UIScrollView scrollView = mageContainer.containerMageItems.GetComponentInChildren<UIScrollView>(true);

        // With the talk button hidden and the talk cloud closed, the hand on btnShopGo points at
        // the only way forward.
        mageContainer.btnTalkGo.SetActive(false);
        mageContainer.talkCloud.Close();
        
        FrameInfoText frameTextInfo = Holder.Instance.AddFrameInfoText(Localization.Get("tutorial_28"), Holder.Instance.overlayLayer,
            new Vector3(0, -90, 0), 180, 95);
        GameObject pointer1 = Holder.Instance.AddPointerHand(Holder.Instance.overlayLayer, mageContainer.btnShopGo.transform.position, 0);
        // A negative x scale mirrors the hand horizontally.
        pointer1.transform.localScale = new Vector3(-1, 1, 1);

        while (!mageContainer.containerMageItems.activeSelf)
            yield return null;

        Destroy(frameTextInfo.gameObject);
        Destroy(pointer1);

        // Hiding the close button keeps the player inside the items screen until the tutorial
        // ends.
        mageContainer.btnCloseItemsGo.SetActive(false);

        // This lookup goes by object name along a fixed path. Renaming any of these objects makes
        // Find return null and the next line throw.
        Transform trans = MonoBehaviourSingleton<MainGUI>.Instance.transform.Find("MapMenuContainer").Find("MageContainer").Find("MageItemsContainerNEW");
        UISlider slider = trans.Find("Slider").GetComponent<UISlider>();
        slider.enabled = true;
        slider.value = 0;

        BackpackDragAndDropContainer slot1 = backpackLogic.GetInventoryMagicSlot_1();
        BackpackDragAndDropContainer slot2 = backpackLogic.GetInventoryMagicSlot_2();
        BackpackDragAndDropContainer slot3 = backpackLogic.GetInventoryMagicSlot_3();

        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.menuHudBottom.SetActive(true);
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.SetAllBottomButtons(false);
        // The backpack magic slots are locked here and opened one at a time later, so nothing can
        // be dropped into them early.
        Helpers.SetAllColliders(slot1.gameObject, false);
        Helpers.SetAllColliders(slot2.gameObject, false);
        Helpers.SetAllColliders(slot3.gameObject, false);
        MageLogic mageLogic = mageContainer.containerMageItems.GetComponent<MageLogic>();
        GameObject skillInShop = mageLogic.GetSlotById(30003).gameObject;

        // The scrollbar is set to 1 and one frame is allowed to pass, so the scroll view can apply
        // that position. Only then are the view and the scrollbar disabled, which freezes the
        // target slot in place.
        scrollView.verticalScrollBar.value = 1f;
        yield return null;

        scrollView.enabled = false;
        scrollView.verticalScrollBar.enabled = false;
        scrollView.verticalScrollBar.gameObject.SetActive(false);

        frameTextInfo = Holder.Instance.AddFrameInfoText(Localization.Get("tutorial_29"), Holder.Instance.overlayLayer,
            new Vector3(0, 23, 0), 180, 95);
        // Setting the world position overrides the local offset passed in above. It places the
        // frame 0.4 units above the shop slot.
        frameTextInfo.transform.position = skillInShop.transform.position + new Vector3(0, 0.4f, 0);
        pointer1 = Holder.Instance.AddPointerHand(Holder.Instance.overlayLayer, skillInShop.transform.position, 0);

        // Every shop slot is made unclickable, then slot 30003 is turned back on, so it is the
        // only spell the player can open.
        for (int i = 0; i < mageLogic.ItemSlots.Length; ++i) Helpers.SetAllColliders(mageLogic.ItemSlots[i].gameObject, false);
        Helpers.SetAllColliders(mageLogic.GetSlotById(30003).gameObject, true);

        while (!Holder.Instance.popupItemMagic.gameObject.activeSelf) yield return null;
        // The extra frame lets the popup finish opening before the hints are destroyed.
        yield return null;
        if (frameTextInfo) Destroy(frameTextInfo.gameObject);
        if (pointer1) Destroy(pointer1);

        // Turning off the popup's OnClickNGUI and hiding its close button stops the player from
        // dismissing the popup mid-step.
        Holder.Instance.popupItemMagic.GetComponentInChildren<OnClickNGUI>(true).isEnabled = false;
        GameObject closeBtn = Holder.Instance.popupItemMagic.transform.Find("frame/btnClose").gameObject;
        closeBtn.SetActive(false);

        pointer1 = Holder.Instance.AddPointerHand(Holder.Instance.overlayLayer,
            Holder.Instance.popupItemMagic.inventBtn.transform.position, 0);
        // The delegate captures the variables pointer1 and frameTextInfo, not their current
        // values. It destroys whatever they refer to when the button is clicked, and the null
        // checks cover objects that are already gone.
        Helpers.AddActionToButton(
            Holder.Instance.popupItemMagic.inventBtn.GetComponent<UIButton>(),
            delegate { if (pointer1) Destroy(pointer1); if (frameTextInfo) Destroy(frameTextInfo.gameObject); });

        yield return null;
        while (MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.currentMagicUnlockId < 0) yield return null;

        Holder.Instance.popupItemMagic.labelDiamondValue.text = "FREE";
        // After the label is set to "FREE", every coroutine running on the popup is stopped.
        Holder.Instance.popupItemMagic.StopAllCoroutines();
        yield return null;

        if (pointer1) Destroy(pointer1);
        if (frameTextInfo) Destroy(frameTextInfo.gameObject);

        // The x offset is taken from Helpers.LerpValuesByAspects(180, 162).
        frameTextInfo = Holder.Instance.AddFrameInfoText(Localization.Get("tutorial_30"), Holder.Instance.overlayLayer,
            new Vector3(Helpers.LerpValuesByAspects(180, 162), -130, 0), 180, 95);

        pointer1 = Holder.Instance.AddPointerHand(Holder.Instance.overlayLayer,
            Holder.Instance.popupItemMagic.speedupBtn.transform.position, 0);

        // This tops the diamond balance up to the speedup price. For example, with a cost of 5 and
        // a balance of 2, the balance becomes 5. A balance of 8 is left unchanged.
        int cost = Helpers.GetDiamondPriceByTime(mageLogic.researchTimeLeft);
        if (MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsDiamonds < cost)
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsDiamonds = cost;

        while (Holder.Instance.popupItemMagic.gameObject.activeSelf) yield return null;

        if (frameTextInfo) Destroy(frameTextInfo.gameObject);
        if (pointer1) Destroy(pointer1);
        // The popup has closed, so its click handler and close button are restored before the drag
        // step.
        Holder.Instance.popupItemMagic.GetComponentInChildren<OnClickNGUI>(true).isEnabled = true;
        closeBtn.SetActive(true);

        // Backpack slot 1 is opened alone, as the drop target for the drag.
        Helpers.SetAllColliders(slot1.gameObject, true);
        frameTextInfo = Holder.Instance.AddFrameInfoText(Localization.Get("tutorial_31"), Holder.Instance.overlayLayer,
            new Vector3(-180, -100, 0), 180, 95);

        BackpackDragAndDropContainer itemContainerDestination = backpackLogic.GetInventoryMagicSlot_1();

        pointer1 = Holder.Instance.AddPointerHand(Holder.Instance.overlayLayer,
             mageLogic.GetSlotById(30003).transform.position, 0);
        // Restarts the drag animation on layer 0 from normalized time 0.
        pointer1.GetComponent<Animator>().Play("Anim_PointerHand_drag", 0, 0);

        GameObject pointer2 = Holder.Instance.AddPointerArrow(Holder.Instance.overlayLayer,
            itemContainerDestination.transform.position, 0);
        // Mirrors the arrow and shrinks it to 0.6 of its size.
        pointer2.transform.localScale = new Vector3(-1, 1, 1) * 0.6f;

        // Waits for inventory item 2 to be filled. It closes the spell popup on any frame it
        // reappears, so dragging is the only action left.
        while (backpackLogic.GetInventoryItem(2) == null)
        {
            if (Holder.Instance.popupItemMagic.gameObject.activeSelf) Holder.Instance.popupItemMagic.Close();
            yield return null;
        }

        Destroy(frameTextInfo.gameObject);
        Destroy(pointer1);
        if (backpackLogic.GetInventoryItem(2) != null) Destroy(pointer2);

        while (frameTextInfo) yield return null;

        // The clickable shop slot moves from 30003 to 30001.
        BackpackDragAndDropContainer mageShopSlot1 = mageLogic.GetSlotById(30003);
        Helpers.SetAllColliders(mageShopSlot1.gameObject, false);

        BackpackDragAndDropContainer mageShopSlot2 = mageLogic.GetSlotById(30001);
        Helpers.SetAllColliders(mageShopSlot2.gameObject, true);

        // The open backpack target moves from slot 1 to slot 2.
        Helpers.SetAllColliders(slot1.gameObject, false);
        Helpers.SetAllColliders(slot2.gameObject, true);

        Helpers.SetAllColliders(slot1.gameObject, false);
        Holder.Instance.popupItemMagic.GetComponentInChildren<OnClickNGUI>(true).isEnabled = false;
        closeBtn.SetActive(false);

        // From now on, pressing inventBtn also closes the spell popup.
        Helpers.AddActionToButton(
            Holder.Instance.popupItemMagic.inventBtn.GetComponent<UIButton>(),
            delegate { Holder.Instance.popupItemMagic.Close(); });

        // The scroll view is briefly re-enabled and reset to the top with UpdatePosition. After
        // one frame it is locked again, so the second target slot stays where it was placed.
        scrollView.enabled = true;
        scrollView.verticalScrollBar.enabled = true;
        scrollView.verticalScrollBar.value = 1;
        scrollView.UpdatePosition();
        yield return null;
        scrollView.enabled = false;
        scrollView.verticalScrollBar.enabled = false;

        frameTextInfo = Holder.Instance.AddFrameInfoText(Localization.Get("tutorial_32"), Holder.Instance.overlayLayer,
            new Vector3(150, -100, 0), 180, 95);
        // Places the frame 0.8 world units to the right of the second shop slot.
        frameTextInfo.transform.position = mageShopSlot2.transform.position + new Vector3(0.8f, 0, 0);

        pointer1 = Holder.Instance.AddPointerHand(Holder.Instance.overlayLayer, mageShopSlot2.transform.position, 0);

        while (!Holder.Instance.popupItemMagic.gameObject.activeSelf) yield return null;
        if (frameTextInfo) Destroy(frameTextInfo.gameObject);
        if (pointer1) Destroy(pointer1);
        yield return null;

        // As before, this waits until the destroyed frame is really gone.
        while (frameTextInfo)
            yield return null;

        // Saves the tutorial as completed, then undoes each restriction set above.
        MonoBehaviourSingleton<PersistenceData>.Instance.SaveTutorial(id, true);
        scrollView.verticalScrollBar.gameObject.SetActive(true);
        scrollView.verticalScrollBar.enabled = true;
        scrollView.verticalScrollBar.value = 1;
        // Switching the scroll view off and back on makes Unity run its OnDisable and OnEnable
        // again.
        scrollView.enabled = false;
        scrollView.enabled = true;
        Holder.Instance.popupItemMagic.GetComponentInChildren<OnClickNGUI>(true).isEnabled = true;
        closeBtn.SetActive(true);


        Helpers.SetAllColliders(slot1.gameObject, true);
        Helpers.SetAllColliders(slot2.gameObject, true);
        Helpers.SetAllColliders(slot3.gameObject, true);

        for (int i = 0; i < mageLogic.ItemSlots.Length; ++i) Helpers.SetAllColliders(mageLogic.ItemSlots[i].gameObject, true);
        // Removes every menu lock and turns the bottom buttons and the arrow toggle back on.
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.RemoveAllLocks();
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.SetAllBottomButtons(true);
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.toggleArrowBottom.enabled = true;
    }

    /// <summary>
    /// Completion is left entirely to TutorialBase.
    /// </summary>
    public override bool IsCompleted()
    {
        return base.IsCompleted();
    }
}
