/*
 * Drives one in-app purchase button. On click it checks the store connection, attaches a
 * completion handler and asks IAPurchase to buy ProductType. On success, a subscription sets the
 * subscription flag and date, saves at once and refreshes SubToggle, DiamondContainer and any
 * DisplayBread. Any other product credits the diamond amount for diamondsType through BuyAction,
 * which updates running totals, reports to FlurryLogic and AppsFlyerLogic and schedules a save for
 * the next frame. Refresh, also reached through Open, fills the amount and localized price labels,
 * showing "--" when the store returns no valid product.
 */
using UnityEngine;

public class BuyDiamonds : MonoBehaviour
{
    public UILabel labelDiamonds;
    public UILabel labelPrice;
    public GameObject SubToggle;

    public IAPurchase.IAP_TYPE ProductType;
    public Declarations.DiamondsType diamondsType;

    public ShopDiamondContainer DiamondContainer;

	// Use this for initialization
	void Start ()
    {
        // Unity's bool conversion on objects skips the label when it is unassigned, so the amount
        // label is optional.
        if (labelDiamonds)
        {
            labelDiamonds.text = Helpers.GetDiamondsAmount(diamondsType).ToString();
        }  
	}

    public void OnClickBuy()
    {

        // Returning here, before the tap sound, leaves no handler attached and starts no purchase
        // while offline.
        if (!UM_InAppPurchaseManager.Client.IsConnected)
        {
            MonoBehaviourSingleton<Holder>.Instance.containerPopupMsg.Open("NoInternetConnection");
            return;
        }
        MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();


        // Removing before adding keeps at most one copy of the handler attached, so repeated taps
        // do not stack handlers.
        ASingleton<IAPurchase>.Instance.OnBuyFinished -= onBuyFinished;
        ASingleton<IAPurchase>.Instance.OnBuyFinished += onBuyFinished;
        ASingleton<IAPurchase>.Instance.BuyProduct(ProductType);              
    }

    /// <summary>
    /// Adds diamondsToBuy to the balance and to both the received and bought totals, and counts one
    /// more in-app purchase.
    /// </summary>
    private void BuyAction(int diamondsToBuy)
    {
        MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsDiamonds += diamondsToBuy;
        MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.DiamondsGetTotal += diamondsToBuy;
        MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.DiamondsBuyTotal += diamondsToBuy;
        MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.InAppBuyTotal++;

        // The logged total already includes this purchase because the increments above run first.
        ASingleton<FlurryLogic>.Instance.LogDiamondsGet(DiamondsGetPlaceType.DiamondBag, diamondsToBuy, MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.DiamondsGetTotal);

        // The pack is found from the amount by equality with the Declarations constants; an amount
        // equal to DIAMONDS_2 gives BigPack and IAP_BIGPACK. An amount matching none leaves None
        // and IAP_INVALID, and these are still used below.
        BuyInAppType type = BuyInAppType.None;
        IAPurchase.IAP_TYPE IAP_TYPE = IAPurchase.IAP_TYPE.IAP_INVALID;
        if (diamondsToBuy == Declarations.DIAMONDS_1)
        {
            type = BuyInAppType.MediumPack;
            IAP_TYPE = IAPurchase.IAP_TYPE.IAP_MEDIUMPACK;
        }
        else if (diamondsToBuy == Declarations.DIAMONDS_2)
        {
            type = BuyInAppType.BigPack;
            IAP_TYPE = IAPurchase.IAP_TYPE.IAP_BIGPACK;
        }
        else if (diamondsToBuy == Declarations.DIAMONDS_3)
        {
            type = BuyInAppType.XXLPack;
            IAP_TYPE = IAPurchase.IAP_TYPE.IAP_XXLPACK;
        }

        Debug.Log("TriggerEvent EVENT ");
        // The store's price and currency code go to AppsFlyerLogic; without a product only a debug
        // line is written.
        var product = getProduct(IAP_TYPE);
        if (product != null)
        {
            
            ASingleton<AppsFlyerLogic>.Instance.TriggerEvent(product.ActualPrice, "1", product.CurrencyCode);
        }
        else
        {
            Debug.Log("TriggerEvent EVENT  NULL");
            
        }
        ASingleton<FlurryLogic>.Instance.LogBuyInApp(type, MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.InAppBuyTotal);

        // The save is deferred through this static flag, whereas the subscription path calls
        // Save() directly.
        PersistenceData.saveOnNextFrame = true;

        MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
    }

    /// <summary>
    /// Detaches itself first, so the handler serves only the purchase that attached it; a failed
    /// purchase changes nothing else.
    /// </summary>
    private void onBuyFinished(bool isSuccess)
    {        
        ASingleton<IAPurchase>.Instance.OnBuyFinished -= onBuyFinished;

        if (isSuccess)
        {
            if (ProductType == IAPurchase.IAP_TYPE.IAP_SUBSCRIPTION)
            {
                MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.IsSubscribe = true;
                MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.SubDate = System.DateTime.Now;
                MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.InAppBuyTotal++;
                MonoBehaviourSingleton<PersistenceData>.Instance.Save();

                var product = ASingleton<IAPurchase>.Instance.GetValidProduct(DeclarationsIAP.IAP_SUBSCRIPTION);
                if (product != null)
                {
                    ASingleton<AppsFlyerLogic>.Instance.TriggerEvent(product.ActualPrice, "1", product.CurrencyCode);
                }

                ASingleton<FlurryLogic>.Instance.LogBuyInApp(BuyInAppType.Subscription, MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.InAppBuyTotal);

                if (SubToggle)
                {
                    SubToggle.SetActive(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.IsSubscribe);
                }

                // DiamondContainer is used without a check, so subscription buttons need it
                // assigned.
                DiamondContainer.Open();
                DisplayBread _displayBread = Object.FindObjectOfType<DisplayBread>();

                if (_displayBread != null)
                {
                    _displayBread.ForceRefresh();
                }
            }
            else
            {
                // The credited amount comes from diamondsType, not from ProductType.
                BuyAction(Helpers.GetDiamondsAmount(diamondsType));
            }
        }
    }

    public void Refresh()
    {
        bool isSub = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.IsSubscribe;
        if (labelDiamonds)
        {
            labelDiamonds.text = Helpers.GetDiamondsAmount(diamondsType).ToString();
        }

        string product_id = string.Empty;
        // VIP and base variants share one product id, so both show the base pack's localized
        // price.
        if (ProductType == IAPurchase.IAP_TYPE.IAP_BIGPACK || ProductType == IAPurchase.IAP_TYPE.IAP_BIGPACK_VIP)
        {
            product_id = DeclarationsIAP.IAP_BIGPACK;
        }
        else if (ProductType == IAPurchase.IAP_TYPE.IAP_MEDIUMPACK || ProductType == IAPurchase.IAP_TYPE.IAP_MEDIUMPACK_VIP)
        {
            product_id = DeclarationsIAP.IAP_MEDIUMPACK;
        }
        else if (ProductType == IAPurchase.IAP_TYPE.IAP_XXLPACK || ProductType == IAPurchase.IAP_TYPE.IAP_XXLPACK_VIP)
        {
            product_id = DeclarationsIAP.IAP_XXLPACK;
        }
        else if (ProductType ==IAPurchase.IAP_TYPE.IAP_SUBSCRIPTION)
        {
            product_id = DeclarationsIAP.IAP_SUBSCRIPTION;
            // Only the subscription button shows or hides SubToggle here, following the saved
            // flag.
            SubToggle.SetActive(isSub);
        }

        // A ProductType matching no branch leaves product_id empty.
        var product = ASingleton<IAPurchase>.Instance.GetValidProduct(product_id);

        if (product!=null)
        {
            labelPrice.text = product.LocalizedPrice;
        }
        else
        {
            labelPrice.text = "--";
        }
        
    }

    /// <summary>
    /// Uses the same mapping as Refresh but only for base pack types, so VIP types leave product_id
    /// empty. The parameter hides the field of the same name.
    /// </summary>
    private UM_InAppProduct getProduct(IAPurchase.IAP_TYPE ProductType)
    {
        string product_id = string.Empty;
        if (ProductType == IAPurchase.IAP_TYPE.IAP_BIGPACK)
        {
            product_id = DeclarationsIAP.IAP_BIGPACK;
        }
        else if (ProductType == IAPurchase.IAP_TYPE.IAP_MEDIUMPACK)
        {
            product_id = DeclarationsIAP.IAP_MEDIUMPACK;
        }
        else if (ProductType == IAPurchase.IAP_TYPE.IAP_XXLPACK)
        {
            product_id = DeclarationsIAP.IAP_XXLPACK;
        }
        else if (ProductType == IAPurchase.IAP_TYPE.IAP_SUBSCRIPTION)
        {
            product_id = DeclarationsIAP.IAP_SUBSCRIPTION;
        }

        return ASingleton<IAPurchase>.Instance.GetValidProduct(product_id);
    }

    /// <summary>
    /// Opening only refreshes the amount, price and subscription toggle.
    /// </summary>
    public void Open()
    {
        Refresh();
    }
}
