/*
 * Runs the mage room: each open closes the shop view, puts the character at its base position and
 * shows the talk cloud. Talking slides the character toward the dialog and makes the back button
 * close it; the shop swaps the room buttons for the mage items and backpack slots. Each
 * back-button listener is removed when its view closes and again on disable.
 */
using UnityEngine;

public class MageContainer : TownRoomBaseContainer
{
    public GameObject btnShopGo;
    public GameObject btnTalkGo;
    public GameObject btnCloseItemsGo;
    public GameObject containerMageItems;
    public BackpackMageSlots backpackMageSlots;
    public TweenPosition tweenPos;
    private bool anchorsCleaned;
    public TalkCloud talkCloud;

    private Vector3 baseCharPos = Vector3.zero;

    public override void OpenContainer()
    {
        base.OpenContainer();
        // MageHideShop also plays the tap sound and unregisters its listener, so the shop starts
        // closed on every open.
        MageHideShop();

        // Anchors are cleared once so they stop overriding the position the tween sets.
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
        tweenPos.cachedTransform.localPosition = baseCharPos;

        talkCloud.Open();
    }

    public override void OnShowTalk()
    {
        base.OnShowTalk();

        //Calculate new pos
        float cameraEdge = NGUITools.GetRoot(this.gameObject).GetComponent<UIPanel>()
            .GetSides(transform.parent)[0].x;
        float dialogEdge = dialogBox.transform.Find("Frame")
            .GetComponent<UIWidget>()
            .GetSides(transform.parent)[0].x;
        Vector3 newPos = tweenPos.cachedTransform.localPosition;
        // x sits halfway between the root panel's and the dialog frame's left sides, plus 20:
        // sides at -600 and -200 give -400 + 20 = -380.
        newPos.x = Mathf.Lerp(cameraEdge, dialogEdge, 0.5f) + 20;

        //Play tween 
        tweenPos.from = baseCharPos;
        tweenPos.to = newPos;
        tweenPos.enabled = true;
        tweenPos.PlayForward();

        talkCloud.Close();

        HardwareButtonService.AddListener(OnHideDialog);
    }

    public override void OnHideDialog()
    {
        base.OnHideDialog();
        tweenPos.PlayReverse();
        HardwareButtonService.RemoveListener(OnHideDialog);
    }

    public void MageShowShop()
    {
        MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
        buttonsContainer.SetActive(false);
        backpackMageSlots.gameObject.SetActive(true);
        backpackMageSlots.OnOpen();
        containerMageItems.SetActive(true);
        talkCloud.Close();
        HardwareButtonService.AddListener(MageHideShop);
    }

    public void MageHideShop()
    {
        MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
        buttonsContainer.SetActive(true);
        containerMageItems.SetActive(false);
        backpackMageSlots.gameObject.SetActive(false);
        backpackMageSlots.OnClose();
        HardwareButtonService.RemoveListener(MageHideShop);
    }

    private void OnDisable() {
        talkCloud.Close();
        // The check keeps the service untouched when the object is disabled outside play mode.
        if (Application.isPlaying)
        {
            HardwareButtonService.RemoveListener(MageHideShop);
            HardwareButtonService.RemoveListener(OnHideDialog);
        }
    }
}
