/*
 * Walks the player through opening a chest in the backpack as a coroutine that moves on only when
 * the game reaches each expected state. It blocks colliders on the backpack, player HUD, settings
 * and map buttons, leaving the first chest clickable. It waits for that chest's countdown, then
 * for the open-chest popup, sets a fixed reward and waits for the reward window to open and close.
 * Each step destroys the previous hint frame and pointer. At the end it restores the blocked
 * controls, hides the settings button and saves the tutorial as completed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tutorial_ChestFoundBackpack : TutorialBase
{
    public Tutorial_ChestFoundBackpack()
        : base()
    {
    }

    #region Initialize
    public override void Initialize()
    {
        base.Initialize();
    }
    #endregion

    public override IEnumerator Do_TutorialLogic()
    {
        yield return base.Do_TutorialLogic();

        FrameInfoText frameTextInfo = Holder.Instance.AddFrameInfoText(Localization.Get("tutorial_26"), Holder.Instance.overlayLayer,
   new Vector3(0, -40, 0), 180, 95);

        List<GameItem> chestsGameItems = Holder.Instance.backpackLogic.GetChestsGameItems();
        // Takes the first chest; an empty list makes the indexer throw.
        GameItem chestGameItem = chestsGameItems[0];

        GameObject pointer = Holder.Instance.AddPointerHand(Holder.Instance.overlayLayer,
            chestGameItem.transform.position, 0);

        BackpackLogic backpackLogic = Holder.Instance.backpackLogic;
        Helpers.SetAllColliders(backpackLogic.gameObject, false);
        Helpers.SetAllColliders(MainGUI.Instance.playerHUD, false);
        // The chest is enabled after the backpack-wide disable, so it stays clickable even if it
        // sits under the backpack object.
        Helpers.SetAllColliders(chestGameItem.gameObject, true);

        GameObject btnSett = MainGUI.Instance.btnSettings.gameObject;
        GameObject btnMap = MainGUI.Instance.btnMap.gameObject;

        Helpers.SetAllColliders(btnSett, false);
        Helpers.SetAllColliders(btnMap, false);

        // Polls once per frame until the chest's countdown starts.
        while (!chestGameItem.IsCountDownStarted())
        {
            yield return null;
        }

        if (frameTextInfo)
        {
            GameObject.Destroy(frameTextInfo.gameObject);
        }
        if (pointer)
        {
            GameObject.Destroy(pointer);
        }


        frameTextInfo = Holder.Instance.AddFrameInfoText(Localization.Get("tutorial_27"), Holder.Instance.overlayLayer,
  new Vector3(0, -40, 0), 180, 95);

        pointer = Holder.Instance.AddPointerHand(Holder.Instance.overlayLayer,
  chestGameItem.transform.position, 0);

        // The popup's OnClickNGUI (searched including inactive children) is disabled and its close
        // button hidden; both are restored only after the reward window closes.
        Holder.Instance.openChestPopup.GetComponentInChildren<OnClickNGUI>(true).isEnabled = false;
        Holder.Instance.openChestPopup.transform.Find("Frame/btnClose").gameObject.SetActive(false);
        Holder.Instance.openChestPopup.forceFreeOpen = true;
        while (!Holder.Instance.openChestPopup.gameObject.activeSelf)
        {
            yield return null;
        }

        if (frameTextInfo)
        {
            GameObject.Destroy(frameTextInfo.gameObject);
        }
        if (pointer)
        {
            GameObject.Destroy(pointer);
        }

        pointer = Holder.Instance.AddPointerHand(Holder.Instance.overlayLayer,
    Holder.Instance.openChestPopup.btnOpenGo.transform.position, 77);

        Holder.Instance.openChestPopup.SetTutorial(true);

        List<ItemReward> itemRewards = new List<ItemReward>();
        itemRewards.Add(new ItemReward(10009, 1));
        itemRewards.Add(new ItemReward(20000, 1));
        itemRewards.Add(new ItemReward(20062, 1));
        // The reward window receives this fixed list, each item with quantity 1, before it opens.
        Holder.Instance.chestRewardWindow.SetCustomReward(itemRewards);

        while (!Holder.Instance.chestRewardWindow.gameObject.activeSelf)
        {
            yield return null;
        }

        if (frameTextInfo)
        {
            GameObject.Destroy(frameTextInfo.gameObject);
        }
        if (pointer)
        {
            GameObject.Destroy(pointer);
        }

        // Waits for the reward window to close before unlocking the UI.
        while (Holder.Instance.chestRewardWindow.gameObject.activeSelf)
        {
            yield return null;
        }

        Holder.Instance.openChestPopup.GetComponentInChildren<OnClickNGUI>(true).isEnabled = true;
        Holder.Instance.openChestPopup.transform.Find("Frame/btnClose").gameObject.SetActive(true);

        Helpers.SetAllColliders(backpackLogic.gameObject, true);
        Helpers.SetAllColliders(MainGUI.Instance.playerHUD, true);

        Helpers.SetAllColliders(btnSett, true);
        Helpers.SetAllColliders(btnMap, true);

        //Hide Settings button at main location
        MainGUI.Instance.btnSettings.gameObject.SetActive(false);


        // Unity's bool check treats destroyed objects as false, so these guards skip the frame and
        // pointer already removed above.
        if (frameTextInfo)
        {
            GameObject.Destroy(frameTextInfo.gameObject);
        }
        if (pointer)
        {
            GameObject.Destroy(pointer);
        }

        //Complete tutorial
        PersistenceData.Instance.SaveTutorial(this.id, true);
    }

    public override bool IsCompleted()
    {
        return base.IsCompleted();
    }
}
