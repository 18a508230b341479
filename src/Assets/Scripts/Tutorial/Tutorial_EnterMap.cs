/*
 * Runs the first map tutorial in two stages. Initialize clears progress on the first dungeon's
 * quests and marks ENTER_MAP as not completed. It then adds a lock element to each listed map-menu
 * button that lacks one and hides the HUD and the town container. Do_TutorialLogic shows the
 * bottom HUD and displays an intro text that the player dismisses. It then removes the map
 * button's lock, points at that button over a black overlay and waits until the map view opens.
 * After that it starts ENTER_DUNGEON_WITHOUT_HERO, so the two tutorials run back to back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tutorial_EnterMap : TutorialBase
{
    public Tutorial_EnterMap()
        : base()
    {
    }


    #region Initialize
    public override void Initialize()
    {
        base.Initialize();

        //hide all UI
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.HideAllHUD();

        // Reset quest values and status of the first dungeon
        DungeonSO dungeon0 = GameManager.Instance.dungeonsManager.GetDungeon(0);
        // Every quest of dungeon 0 gets value 0 and status false, so earlier progress does not
        // carry into the tutorial.
        for (int i = 0; i < dungeon0.questIds.Length; i++)
        {
            int questId = dungeon0.questIds[i];
            PersistenceData.Instance.SetQuestValue(questId, 0);
            PersistenceData.Instance.SetQuestStatus(questId, false);
        }

        //Start tutorial
        PersistenceData.Instance.SaveTutorial((int)TutorialID.ENTER_MAP, false);

        // A lock is added only if the button has no LockItem among its children, so a repeated
        // Initialize does not stack locks.
        if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnHero.GetComponentInChildren<LockItem>() == null)
        {
            Holder.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnHero.gameObject);
        }
        if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnSettings.GetComponentInChildren<LockItem>() == null)
        {
            Holder.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnSettings.gameObject);
        }

        if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownBaker.GetComponentInChildren<LockItem>() == null)
        {
            Holder.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownBaker.gameObject);
        }
        if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownBlacksmith.GetComponentInChildren<LockItem>() == null)
        {
            Holder.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownBlacksmith.gameObject);
        }
        if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownMage.GetComponentInChildren<LockItem>() == null)
        {
            Holder.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownMage.gameObject);
        }
        if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownShop.GetComponentInChildren<LockItem>() == null)
        {
            Holder.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownShop.gameObject);
        }
        if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownTawern.GetComponentInChildren<LockItem>() == null)
        {
            Holder.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownTawern.gameObject);
        }
        if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTrophy.GetComponentInChildren<LockItem>() == null)
        {
            Holder.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTrophy.gameObject);
        }
        if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnMap.GetComponentInChildren<LockItem>() == null)
        {
            Holder.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnMap.gameObject);
        }

        if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnDiamondShop.GetComponentInChildren<LockItem>() == null)
        {
            Holder.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnDiamondShop.gameObject);
        }
        if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnChestShop.GetComponentInChildren<LockItem>() == null)
        {
            Holder.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnChestShop.gameObject);
        }
        if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownKing.GetComponentInChildren<LockItem>() == null)
        {
            Holder.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownKing.gameObject);
        }


        // The bottom arrow toggle is disabled and the town container hidden, leaving the map as
        // the only path forward.
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.toggleArrowBottom.enabled = false;
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.containerTown.SetActive(false);
    }
    #endregion

    public override IEnumerator Do_TutorialLogic()
    {
        yield return base.Do_TutorialLogic();

        // Waits one second before showing the bottom HUD and enabling the map button.
        yield return new WaitForSeconds(1f);
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.menuHudBottom.SetActive(true);
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnMap.isEnabled = true;

        yield return null;
        // The toggle is disabled again after the HUD has been active for a frame, so it ends up
        // off whatever the activation did.
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.toggleArrowBottom.enabled = false;

        FrameInfoText frameTextInfo = Holder.Instance.AddFrameInfoText(Localization.Get("tutorial_1"), Holder.Instance.overlayLayer,
            Vector3.zero, 170, 110);

        // The background click is switched on, and the accept button's callback destroys the
        // frame, which ends the wait loop below.
        frameTextInfo.SetOnClickBG(true);
        frameTextInfo.SetOnClickAcceptBtn(true, () =>
        {
            GameObject.Destroy(frameTextInfo.gameObject);
        });

        // Disable  button 'Town'
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTown.isEnabled = false;

        // A destroyed Unity object compares false, so this loop exits once the frame is destroyed.
        while (frameTextInfo)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        // Relies on the LockItem that Initialize guarantees; the arrow takes the lock's position
        // before the lock is destroyed.
        LockItem lockItem = MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnMap.GetComponentInChildren<LockItem>();
        GameObject pointerArrow = Holder.Instance.AddPointerArrow(Holder.Instance.overlayLayer, lockItem.transform.position, -90);
        GameObject.Destroy(lockItem.gameObject);
        
        frameTextInfo = Holder.Instance.AddFrameInfoText(Localization.Get("tutorial_2"), Holder.Instance.overlayLayer,
             Vector3.zero);
        // The overlay is shown with an empty callback; it is hidden by the map button's action
        // instead.
        GameObject blackOverlay = Holder.Instance.ShowBlackOverlay(() => { });

        // The lambda captures the frameTextInfo variable, not its value, so it destroys the second
        // frame assigned above, not the already destroyed first one.
        Helpers.AddActionToButton(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnMap, () =>
        {
            GameObject.Destroy(frameTextInfo.gameObject);
            GameObject.Destroy(pointerArrow.gameObject);
            blackOverlay.SetActive(false);
        });

        // Polls each frame until the map view becomes active, whether or not the added button
        // action ran.
        while (!MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.viewMap.activeSelf)
        {
            yield return null;
        }

        Debug.Log("Map Opened");
        // Chains straight into the next tutorial by indexing the tutorials collection with its
        // enum id.
        Holder.Instance.tutorials[(int)TutorialID.ENTER_DUNGEON_WITHOUT_HERO].StartTutorial();
    }
    #region IsCompleted
    public override bool IsCompleted()
    {
        return base.IsCompleted();
    }
    #endregion
}
