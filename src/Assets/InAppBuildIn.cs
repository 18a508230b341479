/*
 * Runs in-app purchases through the UM_InAppPurchaseManager client and sends each finished
 * purchase to AppsFlyer for receipt validation. Awake wires up the billing callbacks and calls
 * StartManually. When the device is online and not yet connected, StartManually rebuilds the
 * product list, connects, and registers this object's validation callbacks by name. A purchase
 * flows from BuyProduct to onPurchaseFlowFinishedAction to AppsFlyer, which answers through
 * didFinishValidateReceipt or didFinishValidateReceiptWithError; only the first of these raises
 * OnBuyFinished. RestoreIAP separately copies the subscription state from the connected client
 * into the saved player stats.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
///  Handles In-App purchases, restore and their Callbacks
/// </summary>
public class IAPurchase : ASingleton<IAPurchase> {

	/// <summary>
	/// Raised with true once AppsFlyer reports a validated receipt; no other shown path invokes it.
	/// </summary>
	public System.Action<bool> OnBuyFinished;

	public GameObject ScreenIndicator;

	public enum IAP_TYPE {
		IAP_INVALID = 0,
		IAP_XXLPACK = 1,
		IAP_BIGPACK = 2,
		IAP_MEDIUMPACK = 3,
		IAP_XXLPACK_VIP = 4,
		IAP_BIGPACK_VIP = 5,
		IAP_MEDIUMPACK_VIP = 6,
		IAP_SUBSCRIPTION = 7
	}


	protected override void Awake(){
		base.Awake();

		// Removing each handler before adding it keeps a single registration per handler if Awake
		// runs again, because removing a handler that was never added does nothing.
		UM_InAppPurchaseManager.Client.OnServiceConnected -= onBillingConnectFinishedAction;
		UM_InAppPurchaseManager.Client.OnPurchaseFinished -= onPurchaseFlowFinishedAction;
		UM_InAppPurchaseManager.Client.OnRestoreFinished -= onPurchasesRestoreFinishedAction;

		UM_InAppPurchaseManager.Client.OnServiceConnected += onBillingConnectFinishedAction;
		UM_InAppPurchaseManager.Client.OnPurchaseFinished += onPurchaseFlowFinishedAction;
		UM_InAppPurchaseManager.Client.OnRestoreFinished += onPurchasesRestoreFinishedAction;
		StartManually();
	}

	public void StartManually() {
		if (UM_InAppPurchaseManager.Client.IsConnected) {
			return;
		}			
		if (!iOSBasicPlugin.IsInternet()) {
			return;
		}				
		// Products are registered and pushed to the platform settings before Connect is called.
		initProducts();
		UM_InAppPurchaseManager.Client.Connect();
		// The object name and the two method-name strings must match this class and its
		// didFinishValidateReceipt and didFinishValidateReceiptWithError methods, which receive
		// the validation result.
		AppsFlyer.createValidateInAppListener ("IAPurchase", "didFinishValidateReceipt", "didFinishValidateReceiptWithError");

	}

	public void BuyProduct(IAP_TYPE iapType) {
		
		if (!iOSBasicPlugin.IsInternet ()) {
			MonoBehaviourSingleton<Holder>.Instance.containerPopupMsg.Open("NoInternetConnection");
			return;
		}
		
		// The VIP values and IAP_INVALID match no branch below, so for them id keeps this initial
		// value.
		string id = string.Empty;

		if (iapType == IAP_TYPE.IAP_XXLPACK) {
			id = DeclarationsIAP.IAP_XXLPACK;
		} else if (iapType == IAP_TYPE.IAP_BIGPACK) {
			id = DeclarationsIAP.IAP_BIGPACK;
		}else if (iapType == IAP_TYPE.IAP_MEDIUMPACK) {
			id = DeclarationsIAP.IAP_MEDIUMPACK;
		} else if (iapType == IAP_TYPE.IAP_SUBSCRIPTION) {
			id = DeclarationsIAP.IAP_SUBSCRIPTION;
		} 
		UM_InAppPurchaseManager.Client.Purchase(id);
	}
	
	/// <summary>
	/// Passing checkInternet as false skips the connectivity check and its popup and calls the
	/// client directly.
	/// </summary>
	public void RestorePurchases(bool checkInternet = true)  {
		if (checkInternet && !iOSBasicPlugin.IsInternet ()) {
			MonoBehaviourSingleton<Holder>.Instance.containerPopupMsg.Open("NoInternetConnection");
			return;
		}
		UM_InAppPurchaseManager.Client.RestorePurchases();
	}

	
	/// <summary>
	/// Reads the Google purchase data and the product's price and currency, then asks AppsFlyer to
	/// validate them; the result arrives later through the listener registered in StartManually.
	/// </summary>
	private void onPurchaseFlowFinishedAction(UM_PurchaseResult result) {
		string public_key = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

		string unified_purchase_data = result.Google_PurchaseInfo.OriginalJson;
		string signature = result.Google_PurchaseInfo.Signature;
		string price = result.product.ActualPrice;
		string currency_code = result.product.CurrencyCode;

		Dictionary<string, string> additional_params = null;

		AppsFlyer.validateReceipt(public_key, unified_purchase_data, signature, price , currency_code, additional_params);
	}

    public void didFinishValidateReceipt(string validateResult){
        Debug.Log ("INAPPS AppsFlyerTrackerCallbacks:: got didFinishValidateReceipt  = " + validateResult);
		if(OnBuyFinished != null) {
			OnBuyFinished(true);
		}
    }
    
    /// <summary>
    /// OnBuyFinished is not raised here, so its subscribers get no call when validation fails.
    /// </summary>
    public void didFinishValidateReceiptWithError(string error){
        Debug.Log ("INAPPS AppsFlyerTrackerCallbacks:: got idFinishValidateReceiptWithError error = " + error);
    }
	
	private void onPurchasesRestoreFinishedAction(UM_BaseResult result) {
		Debug.Log ("onPurchasesRestoreFinishedAction:" + result.ToString ());
	}

	/// <summary>
	/// Linear search of the manager's product list by exact id; returns null when nothing matches.
	/// </summary>
	public UM_InAppProduct GetValidProduct(string id)  {
		for(int i = 0; i < UM_InAppPurchaseManager.InAppProducts.Count; i++) {
			if(UM_InAppPurchaseManager.InAppProducts[i].id.Equals(id)) {
				return UM_InAppPurchaseManager.InAppProducts[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The handler removes itself, so it reacts only to the first connection result until Awake
	/// subscribes it again.
	/// </summary>
	private void onBillingConnectFinishedAction(UM_BillingConnectionResult result) {		
		UM_InAppPurchaseManager.Client.OnServiceConnected -= onBillingConnectFinishedAction;
	}

	private void initProducts() {

			// Clearing first keeps repeated calls from adding the same four products twice.
			UltimateMobileSettings.Instance.InAppProducts.Clear();

		// The subscription is registered as non-consumable and the three packs as consumable.
		UltimateMobileSettings.Instance.InAppProducts.Add(createProduct(DeclarationsIAP.IAP_SUBSCRIPTION, false));
        UltimateMobileSettings.Instance.InAppProducts.Add(createProduct(DeclarationsIAP.IAP_XXLPACK, true));
        UltimateMobileSettings.Instance.InAppProducts.Add(createProduct(DeclarationsIAP.IAP_BIGPACK, true));
        UltimateMobileSettings.Instance.InAppProducts.Add(createProduct(DeclarationsIAP.IAP_MEDIUMPACK, true));
		UM_InAppPurchaseManager.UpdatePlatfromsInAppSettings();
    }

	private UM_InAppProduct createProduct(string id, bool isConsumable) 	{
		UM_InAppProduct product = new UM_InAppProduct();
		// The store id doubles as the display name and the Android id.
		product.DisplayName = id;
		product.id = product.AndroidId = id;
		product.Type = isConsumable ? UM_InAppType.Consumable : UM_InAppType.NonConsumable;
		return product;
	}

	
	public void RestoreIAP()  {

		// Returns without touching saved data when the player is already subscribed, offline, or
		// the client isn't connected yet.
		if(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.IsSubscribe)  {
			return;
		}	
		if (!iOSBasicPlugin.IsInternet ()) {
			return;
		}
		
		if (!UM_InAppPurchaseManager.Client.IsConnected) {
			return;
		}
		bool is_product_purchased = UM_InAppPurchaseManager.Instance.IsProductPurchased(DeclarationsIAP.IAP_SUBSCRIPTION);

        if(is_product_purchased)  {
			MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.IsSubscribe = true;
		} else  {
			MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.IsSubscribe = false;
		}

        // Every pass that gets this far saves the stats, then refreshes any DisplayBread in the
        // scene so it shows the new state.
        MonoBehaviourSingleton<PersistenceData>.Instance.Save();

		DisplayBread bread = GameObject.FindObjectOfType<DisplayBread> ();

		if (bread != null) {
			bread.ForceRefresh ();
		}
    }
}
