/*
 * Popup that offers to cover a money shortfall with diamonds. OpenFill shows it, converts the
 * shortfall to a diamond price and registers OnClose with the hardware back button. OnClickRank
 * either spends the diamonds, credits the money, logs the spend and runs the caller's onSuccess
 * callback, or sends the player to the diamond shop with that same callback. OnClose resets the
 * price and callback and removes the back-button listener, so every open should end in OnClose.
 */
using UnityEngine;

public class NoMoneyPopup : MonoBehaviour
{
    public GameObject btnRank;
    public UILabel labelPrice;

    public System.Action onSuccess;

    public int diamondsToSpend;     // Diamonds to spend for the purchase
    public int moneyDifference;     // Money to add for the purchase

    /// <summary>
    /// Starts empty so the Equals checks in OnClickRank have a value even before OpenFill is
    /// called.
    /// </summary>
    private string openFrom = string.Empty;

    public void OpenFill(int moneyDifference, System.Action onSuccess, string openFrom)
    {
        gameObject.SetActive(true);

        this.onSuccess = onSuccess;
        this.moneyDifference = moneyDifference;
        diamondsToSpend = GetDiamonds(moneyDifference);
        labelPrice.text = diamondsToSpend.ToString();
        this.openFrom = openFrom;

        HardwareButtonService.AddListener(OnClose);
    }

    public int GetDiamonds(int money)
    {
        // A product below 0.5 rounds to 0 and is raised to 1, so any shortfall costs at least one
        // diamond.
        return Mathf.Max(1, Mathf.RoundToInt(money * Declarations.MoneyToDiam));
    }

    public void OnClickRank()
    {
        int curUserDiamonds = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsDiamonds;
        // diamondsToSpend is 0 after OnClose, so a click after closing passes this check and
        // changes nothing but the money by the stored difference.
        if (curUserDiamonds >= diamondsToSpend)
        {
            // We have enough diamonds
            MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
            Debug.Log("Success use diamonds");

            // remove diamonds
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsDiamonds -= diamondsToSpend;

            // Flurry
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.DiamondsSpentTotal += diamondsToSpend;

            // add the needed items or money
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsMoney += moneyDifference;

            // Sound
            MonoBehaviourSingleton<SndManager>.Instance.PlayPayDiamonds();

            // Flurry
            if (openFrom.Equals("ItemRankUp"))
            {
                // Any openFrom value other than the three checked here logs nothing, but the spend
                // still happens.
                FlurryLogic.Instance.LogDiamondsSpent(DiamondsSpentPlaceType.GoldExchangeItemRankUp, diamondsToSpend,
                    MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.DiamondsSpentTotal);
            }
            else if (openFrom.Equals("ItemBuyOne"))
            {
                FlurryLogic.Instance.LogDiamondsSpent(DiamondsSpentPlaceType.GoldExchangeItemBuyOne, diamondsToSpend,
                    MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.DiamondsSpentTotal);
            }
            else if (openFrom.Equals("ItemBuyAll"))
            {
                FlurryLogic.Instance.LogDiamondsSpent(DiamondsSpentPlaceType.GoldExchangeItemBuyAll, diamondsToSpend,
                    MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.DiamondsSpentTotal);
            }

            if (onSuccess != null)
            {
                // The callback must run before OnClose, because OnClose sets onSuccess to null.
                onSuccess();
            }
            OnClose();
            // The save is deferred to the next frame through the static flag, not written here.
            PersistenceData.saveOnNextFrame = true;
        }
        else
        {
            // We don't have enough diamonds
            // Open diamonds shop
            MonoBehaviourSingleton<Holder>.Instance.shopDiamondsPopup.Open(onSuccess);
            OnClose();
        }
    }

    public void OnClose()
    {
        MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
        diamondsToSpend = 0;
        onSuccess = null;
        gameObject.SetActive(false);

        HardwareButtonService.RemoveListener(OnClose);
    }
}
