/*
 * Drives the blacksmith room: opening it rewinds the character tween to the origin and places the
 * backpack and inventory panels at positions picked by screen aspect. Talking hides those panels
 * and the room buttons and slides the character toward the dialog. The storage and upgrade views
 * each show the panels and hide the buttons, and their hide methods restore the buttons and play
 * the slide back. OnUpgrade moves the item in the upgrade slot into a free backpack slot one level
 * higher.
 */
using UnityEngine;

public class BlacksmithContainer : TownRoomBaseContainer
{
    public GameObject containerInventory;
    public GameObject containerBackpack;
    public GameObject blacksmithItems;
    public GameObject blacksmithUpgrade;
    public TweenPosition tweenPos;
    private bool anchorsCleaned;

    public override void OpenContainer()
    {
        base.OpenContainer();

        // Disabling the tween and zeroing its factor rewinds it, so the next PlayForward starts
        // from the origin rather than from a half-played state.
        tweenPos.enabled = false;
        tweenPos.tweenFactor = 0;
        if (!anchorsCleaned)
        {
            UIWidget tweenWidget = tweenPos.GetComponent<UIWidget>();
            tweenWidget.ResetAndUpdateAnchors();
            tweenWidget.leftAnchor.target = null;
            tweenWidget.rightAnchor.target = null;
            tweenWidget.topAnchor.target = null;
            tweenWidget.bottomAnchor.target = null;
            anchorsCleaned = true;
        }
        tweenPos.cachedTransform.localPosition = Vector3.zero;

        // Each panel position is taken between two fixed vectors by Helpers.LerpVectorByAspects;
        // within each pair only x differs.
        Vector3 backpackEndPos = Helpers.LerpVectorByAspects(new Vector3(-26.7f, 19.2f, 0f), new Vector3(-14f, 19.2f, 0f));
        Vector3 invEndPos = Helpers.LerpVectorByAspects(new Vector3(-206f, 17f, 0f), new Vector3(-187f, 17f, 0f));

        containerBackpack.transform.localPosition = backpackEndPos;
        containerInventory.transform.localPosition = invEndPos;
    }

    public override void OnShowTalk()
    {
        base.OnShowTalk();

        containerInventory.SetActive(false);
        containerBackpack.SetActive(false);
        buttonsContainer.SetActive(false);

        //Calculate new pos
        float cameraEdge = NGUITools.GetRoot(this.gameObject).GetComponent<UIPanel>()
            .GetSides(transform.parent)[0].x;
        float dialogEdge = dialogBox.transform.Find("Frame")
            .GetComponent<UIWidget>()
            .GetSides(transform.parent)[0].x;
        Vector3 newPos = tweenPos.cachedTransform.localPosition;
        // Target x is the midpoint of the root panel's and the dialog frame's left sides, plus 70;
        // sides at -400 and 0 give -200 + 70 = -130.
        newPos.x = Mathf.Lerp(cameraEdge, dialogEdge, 0.5f) + 70;

        //Play tween 
        tweenPos.from = new Vector3(0, 0, 0);
        tweenPos.to = newPos;
        tweenPos.enabled = true;
        tweenPos.PlayForward();
    }

    public override void OnHideDialog()
    {
        base.OnHideDialog();
        tweenPos.PlayReverse();
    }

    public void OnStoprageOpen()
    {
        containerBackpack.SetActive(true);
        containerInventory.SetActive(true);
        blacksmithItems.SetActive(true);
        buttonsContainer.SetActive(false);
    }

    public void OnStoprageHide()
    {
        containerBackpack.SetActive(false);
        containerInventory.SetActive(false);
        blacksmithItems.SetActive(false);
        buttonsContainer.SetActive(true);
        tweenPos.PlayReverse();
    }

    public void OnUpgradeOpen()
    {
        containerBackpack.SetActive(true);
        containerInventory.SetActive(true);
        blacksmithUpgrade.SetActive(true);
        buttonsContainer.SetActive(false);
    }

    public void OnUpgradeHide()
    {
        containerBackpack.SetActive(false);
        containerInventory.SetActive(false);
        blacksmithUpgrade.SetActive(false);
        buttonsContainer.SetActive(true);
        tweenPos.PlayReverse();
    }

    public void OnUpgrade()
    {
        BlacksmithUpgradeLogic blackSmithUpgrade = MonoBehaviourSingleton<Holder>.Instance.blacksmithUpgradeLogic;
        BackpackLogic backpack = MonoBehaviourSingleton<Holder>.Instance.backpackLogic;

        //fill backpack with new upgraded item
        GameItem resultItem = blackSmithUpgrade.GetGameItem(0);
        if (resultItem != null)
        {
            int slotId = backpack.GetBackbackFreeSlotId_Item();
            // A negative slot id means the backpack has no free slot; the method returns and the
            // item stays in the upgrade slot.
            if (slotId < 0)
            {
                Debug.Log("No slot to add item");
                return;
            }

            Debug.Log("slotId " + slotId);
            // The copy is added one level up (level 2 becomes 3), then the source item is removed
            // and the backpack saved.
            int upgradedLevel = resultItem.itemData.level + 1;
            backpack.AddItemPrefab(resultItem.itemData.itemId, slotId, upgradedLevel);
            resultItem.RemoveItem();
            backpack.SaveBackpack(true);

            Debug.Log("Success Upgraded Item to Level: " + upgradedLevel);
        }
        else
        {
            Debug.Log("Slot is empty ");
        }
    }
}
