/*
 * Popup shown when bread runs out, offering bread for a watched ad or for diamonds. Open stores
 * success and fail callbacks. Both paying routes add bread, sync the Board's player stats, mark
 * success and close, so Close fires onFail only when the popup shut without a purchase. The
 * hardware back button closes the popup outside the Board and leaves for the Town scene on the
 * Board.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

public class NoLoafsPopup : MonoBehaviour
{
    public Action onSuccess;
    public Action onFail;
    /// <summary>
    /// Set by either purchase route before Close so the fail callback is skipped; Open resets it.
    /// </summary>
    bool wasSuccess;
    
    public UILabel labelDiamondCost;

    void Start()
    {
        // Removing before adding keeps this handler subscribed at most once.
        AdsManager.Instance.OnAdWatchedLoafsNoMore -= onAdWatchedLoafsNoMore;
        AdsManager.Instance.OnAdWatchedLoafsNoMore += onAdWatchedLoafsNoMore;
        labelDiamondCost.text = Declarations.BREAD_DIAMOND_COST.ToString();
    }

    void onAdWatchedLoafsNoMore()
    {
        // Unity's overloaded equality is true once the component is destroyed, so a late ad event
        // does nothing.
        if (this == null)
            return;

        PersistenceData.Instance.AddBread(Declarations.BREAD_ADD_INGAMEPLAY_COUNT, true);

        if (SceneManager.GetActiveScene().name.Equals("Board"))
        {
            PlayerLogic.Instance.PlayerStats.StatsBread = PersistenceData.Instance.GetBreadCount();
            PlayerLogic.Instance.UpdateContainerPlayer();
        }

        wasSuccess = true;
        Close();

        // onSuccess runs after Close and is cleared so it fires only once.
        if (onSuccess != null)
        {
            onSuccess();
            onSuccess = null;
        }
    }

    [ContextMenu("Open")]
    public void Open(Action onSuccess = null, Action onFail = null)
    {
        this.onSuccess = onSuccess;
        this.onFail = onFail;
        // Clearing the flag here lets a later Close without a purchase report failure.
        wasSuccess = false;

        gameObject.SetActive(true);
        if (SceneManager.GetActiveScene().name.Equals("Board"))
        {
            InputController.Instance.SetBlockFullScreen(true);
            MainGUI.Instance.DaimondMoneyBread.SetActive(true);

            // Which listener is added depends on the scene; Close removes both.
            HardwareButtonService.AddListener(OnBackToTown);
        }
        else
        {
            HardwareButtonService.AddListener(Close);
        }

        labelDiamondCost.text = Declarations.BREAD_DIAMOND_COST.ToString();
    }

    public void Close()
    {
        if (gameObject == null)
            return;

        gameObject.SetActive(false);
        if (SceneManager.GetActiveScene().name.Equals("Board"))
        {
            InputController.Instance.SetBlockFullScreen(false);
            MainGUI.Instance.DaimondMoneyBread.SetActive(false);
        }
        
        // onFail fires only when neither purchase route succeeded, and it is cleared after one
        // call.
        if (!wasSuccess && onFail != null)
        {
            onFail();
            onFail = null;
        }

        HardwareButtonService.RemoveListener(Close);
        HardwareButtonService.RemoveListener(OnBackToTown);
    }

    public void OnWatchAd()
    {
        // Nothing happens when bread is already at MAX_BREAD_COUNT. The reward for a finished ad
        // arrives through onAdWatchedLoafsNoMore, not here.
        if (PersistenceData.Instance.GetBreadCount() >= Declarations.MAX_BREAD_COUNT)
            return;

        if (!iOSBasicPlugin.IsInternet())
        {
            Holder.Instance.containerPopupMsg.Open("NoInternetConnection");
        }
        else
        {
            // Show returns false when no ad could be opened, which leads to the no-ads message.
            bool isOpen = AdsManager.Instance.Show(AdsManager.ADS_TYPE.AT_LOAFS_NOMORE);
            if (!isOpen)
            {
                Holder.Instance.containerPopupMsg.Open("NoAdsAvailable");
            }
        }
    }

    public void OnUseDiamonds()
    {
        if (PersistenceData.Instance.GetBreadCount() >= Declarations.MAX_BREAD_COUNT)
            return;

        int hAmnt = PersistenceData.Instance.SaveData.PlyStats.StatsDiamonds;
        // With too few diamonds, the diamond shop opens with this method as its callback so the
        // purchase is retried.
        if (hAmnt >= Declarations.BREAD_DIAMOND_COST)
        {
            PersistenceData.Instance.SaveData.PlyStats.StatsDiamonds -= Declarations.BREAD_DIAMOND_COST;
            PersistenceData.Instance.SaveData.PlyStats.DiamondsSpentTotal += Declarations.BREAD_DIAMOND_COST;
            SndManager.Instance.PlayPayDiamonds();
            FlurryLogic.Instance.LogDiamondsSpent(DiamondsSpentPlaceType.BuyBread, Declarations.BREAD_DIAMOND_COST, PersistenceData.Instance.SaveData.PlyStats.DiamondsSpentTotal);

            PersistenceData.Instance.AddBread(Declarations.BREAD_ADD_INGAMEPLAY_COUNT, true);

            if (SceneManager.GetActiveScene().name.Equals("Board"))
            {
                PlayerLogic.Instance.PlayerStats.StatsBread = PersistenceData.Instance.GetBreadCount();
                PlayerLogic.Instance.UpdateContainerPlayer();
            }

            wasSuccess = true;
            Close();

            if (onSuccess != null)
            {
                onSuccess();
                onSuccess = null;
            }
        }
        else
        {
            Holder.Instance.shopDiamondsPopup.Open(OnUseDiamonds);
        }
    }

    /// <summary>
    /// Leaves the level: it removes its own listener and hides the popup without calling Close, so
    /// onFail is not invoked. On the Board it logs the exit as NoBread, then fades to black and
    /// loads Town.
    /// </summary>
    public void OnBackToTown()
    {
        HardwareButtonService.RemoveListener(OnBackToTown);
        gameObject.SetActive(false);
        InputController.Instance.SetBlockFullScreen(false);

        if (SceneManager.GetActiveScene().name.Equals("Board"))
        {
            int dungeonTypeId = GameManager.Instance.GetDungeonId(GameLogic.Instance.dungeon);
            int worldTypeId = GameManager.Instance.GetWorldId(dungeonTypeId);
            FlurryLogic.Instance.LogExitLevel
                (worldTypeId, dungeonTypeId, GameManager.Instance.breadsUsedOnLevel, LevelExitType.NoBread);

            MainGUI.Instance.Fade.FadeOut(() =>
            {
                SceneManager.LoadScene("Town");
            },
            Color.black, 10f);
        }
    }

}
