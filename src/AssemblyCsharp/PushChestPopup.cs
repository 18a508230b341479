/*
 * Offers a free chest from a push notification and lets the player upgrade it by watching an ad
 * before opening it. Open resets the popup to a wooden chest and turns off the colliders of the
 * map and town menu buttons; OnClickOpen turns them back on. A finished ad sets isUpgrade and
 * plays the silver animation. OnClickOpen then grants one of three chest ids, chosen by
 * subscription first and then by the upgrade flag. The particle methods restart individual
 * effects.
 */
using UnityEngine;

public class PushChestPopup : MonoBehaviour
{
    public Animator ChestAnimator;
    public GameObject BtnOpen;
    public GameObject BtnUpgrade;

    public UI2DSprite ChestSprite;
    public Sprite SprChestWood;
    public Sprite SprChestSilver;
    public Sprite SprChestGold;

    /// <summary>
    /// Becomes true only in onAdWatchedChestUpgrade, and is reset by each Open. OnClickOpen reads
    /// it to pick the chest id.
    /// </summary>
    private bool isUpgrade = false;

    public ParticleSystem Paticle1;
    public ParticleSystem Paticle2;
    public ParticleSystem Paticle3;
    public ParticleSystem PaticleBright;

    public void Open()
    {
        isUpgrade = false;
        // Turns off the menu buttons behind the popup so they can't be tapped while it is open.
        // OnClickOpen turns them on again.
        hudButtons(false);

        ChestSprite.sprite2D = SprChestWood;

        this.gameObject.SetActive(true);

        ChestAnimator.Play("Anim_ChestNormal", 0, 0);

        BtnOpen.SetActive(true);
        BtnUpgrade.SetActive(true);

        // With both buttons showing, they sit at x = -65 and x = 65. Whenever only the open button
        // remains, it is moved to x = 0.
        Vector3 localPos = BtnOpen.transform.localPosition;
        localPos.x = -65f;
        BtnOpen.transform.localPosition = localPos;

        localPos = BtnUpgrade.transform.localPosition;
        localPos.x = 65f;
        BtnUpgrade.transform.localPosition = localPos;

        // Without a ready ad the upgrade can't be offered, so only the centred open button is
        // left.
        if (!ASingleton<AdsManager>.Instance.IsReady())
        {
            BtnUpgrade.SetActive(false);
            
            localPos = BtnOpen.transform.localPosition;
            localPos.x = 0f;
            BtnOpen.transform.localPosition = localPos;
        }

        // Subscribers get the gold chest straight away, so the upgrade button is hidden even if an
        // ad is ready.
        if (MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.IsSubscribe)
        {
            ChestSprite.sprite2D = SprChestGold;

            BtnUpgrade.SetActive(false);

            localPos = BtnOpen.transform.localPosition;
            localPos.x = 0f;
            BtnOpen.transform.localPosition = localPos;
        }
    }

    private void hudButtons(bool value)
    {
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnDiamondShop.GetComponent<BoxCollider>().enabled = value;
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnChestShop.GetComponent<BoxCollider>().enabled = value;
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnSettings.GetComponent<BoxCollider>().enabled = value;
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownMage.GetComponent<BoxCollider>().enabled = value;
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTrophy.GetComponent<BoxCollider>().enabled = value;
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnHero.GetComponent<BoxCollider>().enabled = value;
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnMap.GetComponent<BoxCollider>().enabled = value;
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTown.GetComponent<BoxCollider>().enabled = value;
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownBlacksmith.GetComponent<BoxCollider>().enabled = value;
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownShop.GetComponent<BoxCollider>().enabled = value;
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownMage.GetComponent<BoxCollider>().enabled = value;
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownBaker.GetComponent<BoxCollider>().enabled = value;
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownTawern.GetComponent<BoxCollider>().enabled = value;
        MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownKing.GetComponent<BoxCollider>().enabled = value;
    }

    public void OnClickOpen()
    {
        MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();

        this.gameObject.SetActive(false);

        // Unsubscribing here stops a later ad completion from changing this popup after it has
        // closed.
        ASingleton<AdsManager>.Instance.OnAdWatchedChestUpgrade -= onAdWatchedChestUpgrade;
        
        // The subscription check comes first, so a subscriber gets the same id whatever isUpgrade
        // is. Non-subscribers get one id for the plain chest and another after an upgrade.
        if (MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.IsSubscribe)
        {
           ASingleton<GameManager>.Instance.AddFreeChestFromPush(70003);
        }
        else if(isUpgrade == false)
        {
            ASingleton<GameManager>.Instance.AddFreeChestFromPush(70000);
        }
        else
        {
            ASingleton<GameManager>.Instance.AddFreeChestFromPush(70002);
        }

        hudButtons(true);
    }

    public void OnClickUgrade()
    {
        MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
        // Removing the handler before adding it keeps it subscribed once, even after repeated
        // taps.
        ASingleton<AdsManager>.Instance.OnAdWatchedChestUpgrade -= onAdWatchedChestUpgrade;
        ASingleton<AdsManager>.Instance.OnAdWatchedChestUpgrade += onAdWatchedChestUpgrade;
        ASingleton<AdsManager>.Instance.Show(AdsManager.ADS_TYPE.AT_CHEST_UPGRADE);
    }

    public void ChangeChest()
    {
        ChestSprite.sprite2D = SprChestSilver;
    }

    /// <summary>
    /// Runs when the upgrade ad finishes. It marks the chest as upgraded and hides the upgrade
    /// button so it can't be used twice.
    /// </summary>
    private void onAdWatchedChestUpgrade()
    {
        isUpgrade = true;
        ChestAnimator.Play("Anim_ChestToSilver", 0, 0);
        BtnUpgrade.SetActive(false);

        Vector3 localPos = BtnOpen.transform.localPosition;
        localPos.x = 0f;
        BtnOpen.transform.localPosition = localPos;
    }

    public void Change1()
    {
        // Turning the object off and on resets the effect before Play starts it again.
        Paticle1.gameObject.SetActive(false);
        Paticle1.gameObject.SetActive(true);
        Paticle1.Play();
    }

    public void Change2()
    {
        Paticle2.gameObject.SetActive(false);
        Paticle2.gameObject.SetActive(true);
        Paticle2.Play();
    }

    public void Change3()
    {
        // Paticle3 is played before its object is turned off and on. The bright effect is reset
        // first and played after.
        Paticle3.Play();

        Paticle3.gameObject.SetActive(false);
        Paticle3.gameObject.SetActive(true);

        PaticleBright.gameObject.SetActive(false);
        PaticleBright.gameObject.SetActive(true);
        PaticleBright.Play();
    }
}
