/*
 * Locks the map-menu buttons except the map button, resets the quests of dungeon 0, and freezes
 * map dragging. It then guides the player to open the map, open a level, read the star explanation
 * and press fight. Initialize handles the reset and the locking. Do_TutorialLogic polls once per
 * frame for each UI state, swapping hint frames and pointers between steps. The last step attaches
 * a one-shot click handler to the fight button and then returns, leaving the arrow pointing at it.
 */
using System.Collections;
using UnityEngine;

public class Tutorial_Map : TutorialBase
{
    /// <summary>
    /// These public references are set from outside the script. Initialize uses map and
    /// mapSelectors, and the coroutine uses the other four.
    /// </summary>
    public GameObject map;
    public GameObject mapSelectors;
    public GameObject levelSelectPosition;
    public GameObject containerLevelSelect;
    public GameObject fightButton;
    public GameObject containerStars;

    public override void Initialize()
    {
        base.Initialize();

        // Disabling UIDragScrollView keeps the map from being dragged during the tutorial.
        map.GetComponent<UIDragScrollView>().enabled = false;

        mapSelectors.SetActive(false);
        // Index 0 is used here and for GetDungeon below.
        mapSelectors.GetComponent<MapSelectorsContainer>().UpdateLocationLabel(0, true);
        DungeonSO dungeon = ASingleton<GameManager>.Instance.dungeonsManager.GetDungeon(0);

        // Each quest of dungeon 0 gets its value set to 0 and its status set to false, so the
        // level begins unplayed.
        for (int i = 0; i < dungeon.questIds.Length; ++i)
        {
            int questId = dungeon.questIds[i];
            MonoBehaviourSingleton<PersistenceData>.Instance.SetQuestValue(questId, 0, false);
            MonoBehaviourSingleton<PersistenceData>.Instance.SetQuestStatus(questId, false, false);
        }

        // Each lock is added only when the button has no LockItem yet, so running Initialize again
        // does not stack locks.
        if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnHero.GetComponentInChildren<LockItem>() == null)
            MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnHero.gameObject, 200, 42, 42);

        if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnSettings.GetComponentInChildren<LockItem>() == null)
            MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnSettings.gameObject, 200, 42, 42);

        if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownBaker.GetComponentInChildren<LockItem>() == null)
            MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownBaker.gameObject, 200, 42, 42);

        if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownBlacksmith.GetComponentInChildren<LockItem>() == null)
            MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownBlacksmith.gameObject, 200, 42, 42);

        if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownMage.GetComponentInChildren<LockItem>() == null)
            MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownMage.gameObject, 200, 42, 42);

        if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownShop.GetComponentInChildren<LockItem>() == null)
            MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownShop.gameObject, 200, 42, 42);

        if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownTawern.GetComponentInChildren<LockItem>() == null)
            MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownTawern.gameObject, 200, 42, 42);

        if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTrophy.GetComponentInChildren<LockItem>() == null)
            MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTrophy.gameObject, 200, 42, 42);

        // The map button is handled the other way round: its lock is removed, leaving it as the
        // only open menu button.
        if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnMap.GetComponentInChildren<LockItem>() != null)
            Destroy(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnMap.GetComponentInChildren<LockItem>().gameObject);

        if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnDiamondShop.GetComponentInChildren<LockItem>() == null)
            MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnDiamondShop.gameObject, 200, 42, 42);

        if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnChestShop.GetComponentInChildren<LockItem>() == null)
            MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnChestShop.gameObject, 200, 42, 42);

        if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownKing.GetComponentInChildren<LockItem>() == null)
            MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownKing.gameObject, 200, 42, 42);

        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.toggleArrowBottom.enabled = false;
        // Hides the town and disables its button, so the map is the only path the player can take.
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.containerTown.SetActive(false);
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTown.isEnabled = false;
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnMap.isEnabled = true;
    }

    public override IEnumerator Do_TutorialLogic()
    {
        yield return base.Do_TutorialLogic();

        // Waits until the player opens the map view. The map button is then disabled, so the view
        // cannot be toggled closed.
        while (!MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.viewMap.activeSelf)
            yield return null;

        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnMap.isEnabled = false;

        Debug.Log("Map Opened");

        LevelSelect levelSelect = null;

        // The assignment inside the condition polls each frame until a LevelSelect appears under
        // levelSelectPosition, counting inactive children too.
        while ((levelSelect = levelSelectPosition.GetComponentInChildren<LevelSelect>(true)) == null)
            yield return null;

        // Dragging on the level widget and both selector arrows are disabled, which keeps the map
        // and location fixed while hints point at them.
        levelSelect.GetComponentInChildren<UIDragScrollView>().enabled = false;

        MapSelectorsContainer mapSelectorsContainer = MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.viewMap
            .GetComponentInChildren<MapSelectorsContainer>(true);
        mapSelectorsContainer.arrow_L.GetComponent<UIButton>().enabled = false;
        mapSelectorsContainer.arrow_R.GetComponent<UIButton>().enabled = false;

        FrameInfoText frameTextInfo = Holder.Instance.AddFrameInfoText(Localization.Get("tutorial_3"), levelSelectPosition, new Vector3(0, 63, 0), 152, 71);
        GameObject pointer = Holder.Instance.AddPointerHand(levelSelectPosition, levelSelectPosition.transform.position, 0);


        // Waits until the player opens the level-select container.
        while (!containerLevelSelect.activeSelf)
            yield return null;

        // Disabling the Close and Background colliders removes both ways of dismissing the
        // container.
        containerLevelSelect.transform.Find("Close").GetComponent<Collider>().enabled = false;
        containerLevelSelect.transform.Find("Background").GetComponent<Collider>().enabled = false;

        // The fight button stays hidden until the star explanation has been accepted.
        fightButton.SetActive(false);

        Destroy(frameTextInfo.gameObject);
        Destroy(pointer);

        pointer = Holder.Instance.AddPointerArrow(Holder.Instance.overlayLayer, containerStars.transform.position, -90);
        // The local position replaces the stars' position used at creation, which moves the arrow
        // to a fixed spot on the overlay.
        pointer.transform.localPosition = new Vector3(72, 88, 0);

        frameTextInfo = Holder.Instance.AddFrameInfoText(Localization.Get("tutorial_4"),
            Holder.Instance.overlayLayer, new Vector3(-190.6f, 100, 0), 162, 90);

        // The accept button destroys both the frame and the arrow. The loop below waits until
        // Unity reports the frame as destroyed.
        frameTextInfo.SetOnClickAcceptBtn(true, () =>
        {
            Destroy(frameTextInfo.gameObject);
            Destroy(pointer);
        });

        while (frameTextInfo)
            yield return null;

        fightButton.SetActive(true);
        pointer = Holder.Instance.AddPointerArrow(Holder.Instance.overlayLayer, fightButton.transform.position, -90);
        // With oneShot set, NGUI removes this delegate after its first call, so the first fight
        // click grants exactly one bread.
        EventDelegate del = new EventDelegate(() =>
        {
            Debug.Log("Fight Clicked");
            MonoBehaviourSingleton<PersistenceData>.Instance.AddBread(1, true);
        });
        del.oneShot = true;
        fightButton.GetComponent<UIButton>().onClick.Add(del);
    }
    public override bool IsCompleted()
    {
        return base.IsCompleted();
    }
}
