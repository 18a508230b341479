/*
 * Runs the baker room UI: opening it puts the character at its base position, shows the talk cloud
 * and closes the loaf panel, and the bake and VIP buttons appear only for players without a
 * subscription. Showing a talk slides the character toward the dialog with a TweenPosition, and
 * hiding the dialog plays the slide back. The bake panel and its HardwareButtonService back-button
 * listener are added and removed as a pair, and a one-time social reward grants diamonds and
 * saves.
 */
using UnityEngine;

public class BakerContainer : TownRoomBaseContainer
{
    public LoafsContainer loafContainer;
    public GameObject BtnBake;
    public GameObject BtnVip;
    public TweenPosition tweenPos;
    private bool anchorsCleaned;
    public TalkCloud talkCloud;

    public UILabel fbTxt;

    private Vector3 baseCharPos = Vector3.zero;

    public override void OpenContainer()
    {
        base.OpenContainer();
        // On the first open only, anchors are resolved once and their targets cleared, so NGUI
        // anchoring no longer overrides the position tweenPos writes; anchorsCleaned stops this
        // from repeating.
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

        loafContainer.OnClose();
        talkCloud.Open();

        refreshFB();
        BtnBake.SetActive(!MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.IsSubscribe);
        BtnVip.SetActive(!MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.IsSubscribe);
    }

    void refreshFB() {
        // The reward label reads the diamond amount followed by the localized word for free, and
        // its parent object is hidden once FBPrize is set.
        fbTxt.text = Declarations.FB_PRICE.ToString() + " " + Localization.Get("free");
        fbTxt.transform.parent.gameObject.SetActive(!MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.FBPrize);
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
        // The character's x lands halfway between the left sides of the root panel and the dialog
        // frame, plus 20; sides at -500 and -100 give -300 + 20 = -280. Only x changes, while y
        // and z keep the current position.
        newPos.x = Mathf.Lerp(cameraEdge, dialogEdge, 0.5f) + 20;

        //Play tween 
        tweenPos.from = baseCharPos;
        tweenPos.to = newPos;
        tweenPos.enabled = true;
        tweenPos.PlayForward();

        talkCloud.Close();

    }

    public override void OnHideDialog()
    {
        base.OnHideDialog();
        tweenPos.PlayReverse();
    }

    public void OnVipPack() {
        MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
        MonoBehaviourSingleton<Holder>.Instance.vipPackPopup.Open();
    }

    public void OnShowBake()
    {
        MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();

        if (!loafContainer.gameObject.activeSelf)
        {
            loafContainer.Open();
        }
        buttonsContainer.SetActive(false);
        talkCloud.Close();
        // The back button now closes the bake panel; OnHideBake removes this listener again.
        HardwareButtonService.AddListener(OnHideBake);
    }

    public void OnFBClick () {
        MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
        // FBPrize makes the grant happen once: diamonds and the lifetime total both rise by
        // FB_PRICE, the new total is logged, and the save is written. The label refresh and the
        // external page run on every click.
        if (!MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.FBPrize){
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.FBPrize = true;

            //add diamonds
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsDiamonds += Declarations.FB_PRICE;
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.DiamondsGetTotal += Declarations.FB_PRICE;
            ASingleton<FlurryLogic>.Instance.LogDiamondsGet(DiamondsGetPlaceType.Facebook, Declarations.FB_PRICE, MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.DiamondsGetTotal);

            MonoBehaviourSingleton<PersistenceData>.Instance.Save();
        }
        refreshFB();
        Application.OpenURL("https://www.facebook.com/examplepage/");
    }

    public void OnHideBake()
    {
        MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();

        if (loafContainer.gameObject.activeSelf)
        {
            loafContainer.OnClose();
        }
        buttonsContainer.SetActive(true);
        HardwareButtonService.RemoveListener(OnHideBake);
    }
	private void OnDisable () {
		talkCloud.Close();
        if (Application.isPlaying)
        {
            HardwareButtonService.RemoveListener(OnHideBake);
            HardwareButtonService.RemoveListener(OnHideDialog);
        }
    }

}
