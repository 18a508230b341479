/*
 * Shows a three-pack diamond shop. Open fills the amount labels and price labels, hooks the
 * hardware back button to OnClose and starts the IAPurchase singleton manually. Each buy button
 * checks the store connection, attaches a one-shot handler to IAPurchase.OnBuyFinished and
 * requests its product. On success the handler credits the pack through BuyDiamonds, which updates
 * player stats, logs to Flurry and AppsFlyer, closes the popup and then runs the callback passed
 * to Open. getProduct maps an IAP_TYPE to its DeclarationsIAP product id, both for showing prices
 * and for reporting revenue.
 */
using UnityEngine;

public class ShopDiamondsPopup : MonoBehaviour
{
	public UILabel labelValue_1;
	public UILabel labelValue_2;
	public UILabel labelValue_3;
	public UILabel labelPrice_1;
	public UILabel labelPrice_2;
	public UILabel labelPrice_3;

	/// <summary>
	/// Set by Open and invoked only after a successful diamond purchase, never on a plain close;
	/// each Open overwrites it, and null means no callback.
	/// </summary>
	public System.Action onCompletedAction;

	/// <summary>
	/// The context menu entry lets Open run from the Inspector, in which case action is null.
	/// </summary>
	[ContextMenu("Open")]
	public void Open(System.Action action = null)
	{
		this.onCompletedAction = action;
		gameObject.SetActive (true);

		this.labelValue_1.text = Declarations.DIAMONDS_1.ToString ();
		this.labelValue_2.text = Declarations.DIAMONDS_2.ToString ();
		this.labelValue_3.text = Declarations.DIAMONDS_3.ToString ();
		// Prices come from the store, so a label whose product lookup returns null keeps its
		// previous text; Refresh is public and can be called again later to fill it.
		Refresh();

		// Paired with RemoveListener in OnClose, so the back button acts on this popup only while
		// it is open.
		HardwareButtonService.AddListener (this.OnClose);

		ASingleton<IAPurchase>.Instance.StartManually ();
	}

	public void OnClickBuy_1()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton ();

		// Without a store connection a message popup opens and no handler is attached or purchase
		// started.
		if (!UM_InAppPurchaseManager.Client.IsConnected) 
		{
			MonoBehaviourSingleton<Holder>.Instance.containerPopupMsg.Open ("NoInternetConnection");
			return;
		}

		// Removing before adding keeps at most one copy of this handler on the event, so repeated
		// taps do not stack duplicate handlers.
		ASingleton<IAPurchase>.Instance.OnBuyFinished -= this.onBuyFinished1;
		ASingleton<IAPurchase>.Instance.OnBuyFinished += this.onBuyFinished1;

		// The medium pack is paired with Diamonds_1 in onBuyFinished1; the other buttons follow
		// the same order, big with Diamonds_2 and XXL with Diamonds_3.
		ASingleton<IAPurchase>.Instance.BuyProduct (IAPurchase.IAP_TYPE.IAP_MEDIUMPACK);
	}

	public void OnClickBuy_2()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton ();

		if (!UM_InAppPurchaseManager.Client.IsConnected) 
		{
			MonoBehaviourSingleton<Holder>.Instance.containerPopupMsg.Open ("NoInternetConnection");
			return;
		}

		ASingleton<IAPurchase>.Instance.OnBuyFinished -= this.onBuyFinished2;
		ASingleton<IAPurchase>.Instance.OnBuyFinished += this.onBuyFinished2;

		ASingleton<IAPurchase>.Instance.BuyProduct (IAPurchase.IAP_TYPE.IAP_BIGPACK);
	}

	public void OnClickBuy_3()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton ();

		if (!UM_InAppPurchaseManager.Client.IsConnected) 
		{
			MonoBehaviourSingleton<Holder>.Instance.containerPopupMsg.Open ("NoInternetConnection");
			return;
		}

		ASingleton<IAPurchase>.Instance.OnBuyFinished -= this.onBuyFinished3;
		ASingleton<IAPurchase>.Instance.OnBuyFinished += this.onBuyFinished3;

		ASingleton<IAPurchase>.Instance.BuyProduct (IAPurchase.IAP_TYPE.IAP_XXLPACK);
	}


	// purchase 1
	void onBuyFinished1(bool isSuccess)
	{
		// Unsubscribes first, so the handler runs once per purchase attempt; a failed purchase
		// does nothing else and leaves the popup open.
		ASingleton<IAPurchase>.Instance.OnBuyFinished -= this.onBuyFinished1;

		if (isSuccess) 
		{
			this.BuyDiamonds (Helpers.GetDiamondsAmount (Declarations.DiamondsType.Diamonds_1));
			MonoBehaviourSingleton<PersistenceData>.Instance.Save ();
		}
	}
	// purchase 2
	void onBuyFinished2(bool isSuccess)
	{
		ASingleton<IAPurchase>.Instance.OnBuyFinished -= this.onBuyFinished2;

		if (isSuccess) 
		{
			this.BuyDiamonds (Helpers.GetDiamondsAmount (Declarations.DiamondsType.Diamonds_2));
			MonoBehaviourSingleton<PersistenceData>.Instance.Save ();
		}
	}
	// purchase 3
	void onBuyFinished3(bool isSuccess)
	{
		ASingleton<IAPurchase>.Instance.OnBuyFinished -= this.onBuyFinished3;

		if (isSuccess) 
		{
			this.BuyDiamonds (Helpers.GetDiamondsAmount (Declarations.DiamondsType.Diamonds_3));
			MonoBehaviourSingleton<PersistenceData>.Instance.Save ();
		}
	}

	// события при покупке
	void BuyDiamonds(int diamondsToBuy)
	{
		// Balance, lifetime received and lifetime bought all rise by the same amount, and the
		// in-app count by one; for example, a credit of 50 on a balance of 10 leaves 60.
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsDiamonds += diamondsToBuy;
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.DiamondsGetTotal += diamondsToBuy;
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.DiamondsBuyTotal += diamondsToBuy;
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.InAppBuyTotal++;

		ASingleton<FlurryLogic>.Instance.LogDiamondsGet(DiamondsGetPlaceType.DiamondBag, diamondsToBuy, MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.DiamondsGetTotal);

		BuyInAppType purchaseType = BuyInAppType.None;
		IAPurchase.IAP_TYPE newtype = IAPurchase.IAP_TYPE.IAP_INVALID;
		bool isSubs = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.IsSubscribe;
		// The pack is recovered by matching the credited amount against the DIAMONDS constants; if
		// none match, purchaseType stays None and newtype stays IAP_INVALID, which getProduct maps
		// to no product id.
		if (diamondsToBuy == Declarations.DIAMONDS_1)
		{
			purchaseType = BuyInAppType.MediumPack;
			newtype = IAPurchase.IAP_TYPE.IAP_MEDIUMPACK;
		}
		else if (diamondsToBuy == Declarations.DIAMONDS_2)
		{
			purchaseType = BuyInAppType.BigPack;
			newtype = IAPurchase.IAP_TYPE.IAP_BIGPACK;
		}
		else if (diamondsToBuy == Declarations.DIAMONDS_3)
		{
			purchaseType = BuyInAppType.XXLPack;
			newtype = IAPurchase.IAP_TYPE.IAP_XXLPACK;
		}

		Debug.Log("TriggerEvent EVENT ");
		UM_InAppProduct product = this.getProduct(newtype);
		// The AppsFlyer revenue event is sent only when the store product is found; the Flurry
		// purchase log below is sent either way.
		if(product != null)
		{
			ASingleton<AppsFlyerLogic>.Instance.TriggerEvent(product.ActualPrice, "1", product.CurrencyCode);
		}
		else
		{
			Debug.Log("TriggerEvent EVENT  NULL");
		}
			
		ASingleton<FlurryLogic>.Instance.LogBuyInApp(purchaseType, MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.InAppBuyTotal);

		// Requests a further save on a later frame, in addition to the Save that the onBuyFinished
		// handlers call right after this method.
		PersistenceData.saveOnNextFrame = true;

		// Closing comes before the callback, so the callback runs with the popup inactive and its
		// back-button listener removed; OnClose also plays the tap sound on this path.
		this.OnClose ();

		if (this.onCompletedAction != null) 
		{
			this.onCompletedAction ();
		}
	}

	public void OnClose()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton ();
		gameObject.SetActive (false);
		HardwareButtonService.RemoveListener (this.OnClose);
	}

	public void Refresh()
	{
		UM_InAppProduct product_1 = this.getProduct(IAPurchase.IAP_TYPE.IAP_MEDIUMPACK);
		if (product_1 != null) 
		{
			this.labelPrice_1.text = product_1.LocalizedPrice;
		}

		UM_InAppProduct product_2 = this.getProduct(IAPurchase.IAP_TYPE.IAP_BIGPACK);
		if (product_2 != null) 
		{
			this.labelPrice_2.text = product_2.LocalizedPrice;
		}

		UM_InAppProduct product_3 = this.getProduct(IAPurchase.IAP_TYPE.IAP_XXLPACK);
		if (product_3 != null) 
		{
			this.labelPrice_3.text = product_3.LocalizedPrice;
		}
	}

	// получим продукт
	UM_InAppProduct getProduct(IAPurchase.IAP_TYPE ProductType)
	{
		bool isSubscribe = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.IsSubscribe;
		string productId = string.Empty;

		// Covers the three packs and the subscription; any other type falls through with no id
		// chosen before the lookup.
		if (ProductType == IAPurchase.IAP_TYPE.IAP_BIGPACK)
		{
			productId = DeclarationsIAP.IAP_BIGPACK;
		}
		else if (ProductType == IAPurchase.IAP_TYPE.IAP_MEDIUMPACK)
		{
			productId = DeclarationsIAP.IAP_MEDIUMPACK;
		}
		else if (ProductType == IAPurchase.IAP_TYPE.IAP_XXLPACK)
		{
			productId = DeclarationsIAP.IAP_XXLPACK;
		}
		else if (ProductType == IAPurchase.IAP_TYPE.IAP_SUBSCRIPTION)
		{
			productId = DeclarationsIAP.IAP_SUBSCRIPTION;
		}

		return ASingleton<IAPurchase>.Instance.GetValidProduct (productId);
	}
}
