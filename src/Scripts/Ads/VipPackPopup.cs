/*
 * Offers the subscription as a popup after dungeon victories. TestOpenPopup counts victories in
 * VipPackCounter and, when one of three conditions holds, resets the counter and calls Open, which
 * shows the subscription's localized price and hooks the back button to Close. BuyClick attaches a
 * one-shot OnBuyFinished handler and requests the subscription. On success the handler marks the
 * player subscribed, records the date, saves, logs to AppsFlyer and Flurry and refreshes any
 * DisplayBread in the scene.
 */
using UnityEngine;

public class VipPackPopup : MonoBehaviour 
{
	public UILabel price;

	/// <summary>
	/// Returns true only when it opened the popup; without internet it returns false and leaves the
	/// counter alone, and a non-victory result changes nothing.
	/// </summary>
	public bool TestOpenPopup()
	{
		bool flag = false;

		if (!iOSBasicPlugin.IsInternet()) 
		{
			return false;
		}

		if (ASingleton<GameManager>.Instance.lastDungeonState == (int)Declarations.DungeonState.Victory) 
		{
			MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.VipPackCounter++;

			// && binds tighter than ||, so there are three alternatives: dungeon 1 complete and
			// dungeon 2 not; at least 3 counted victories with fewer than 20 bread; or at least 7
			// counted victories while not subscribed. Example: a counter at 2 becomes 3 on this
			// victory, and with 15 bread the popup opens and the counter drops to 0.
			if (MonoBehaviourSingleton<PersistenceData>.Instance.GetDungeonCompleteValue(1) &&
			   !MonoBehaviourSingleton<PersistenceData>.Instance.GetDungeonCompleteValue(2) ||
			   (MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.VipPackCounter >= 3 && MonoBehaviourSingleton<PersistenceData>.Instance.GetBreadCount() < 20) ||
			   (MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.VipPackCounter >= 7 &&
			   ASingleton<GameManager>.Instance.lastDungeonState == (int)Declarations.DungeonState.Victory &&
			   !MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.IsSubscribe)) 
			{
				flag = true;
				MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.VipPackCounter = 0;

				this.Open ();
			}

			// Saves on every victory, so the raised or reset counter persists whether or not the
			// popup opened.
			MonoBehaviourSingleton<PersistenceData>.Instance.Save ();
		}

		return flag;
	}

	public void Open()
	{
		UM_InAppProduct product = ASingleton<IAPurchase>.Instance.GetValidProduct (DeclarationsIAP.IAP_SUBSCRIPTION);
		if (product != null) 
		{
			this.price.text = product.LocalizedPrice;
		}
		else 
		{
			// Shown when the subscription product is not available from the store.
			this.price.text = "--";
		}

		gameObject.SetActive (true);
		HardwareButtonService.AddListener (this.Close);
	}

	public void BuyClick()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton ();

		if (!UM_InAppPurchaseManager.Client.IsConnected) 
		{
			MonoBehaviourSingleton<Holder>.Instance.containerPopupMsg.Open ("NoInternetConnection");
			return;
		}

		// Removing before adding keeps a single copy of the handler, however often the button is
		// tapped.
		ASingleton<IAPurchase>.Instance.OnBuyFinished -= this.onBuyFinished;
		ASingleton<IAPurchase>.Instance.OnBuyFinished += this.onBuyFinished;

		ASingleton<IAPurchase>.Instance.BuyProduct (IAPurchase.IAP_TYPE.IAP_SUBSCRIPTION);
	}

	// purchase
	void onBuyFinished(bool isSuccess)
	{
		// Runs once per attempt; a failure leaves the subscription state unchanged and the popup
		// open.
		ASingleton<IAPurchase>.Instance.OnBuyFinished -= this.onBuyFinished;

		if (isSuccess) 
		{
			MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.IsSubscribe = true;
			// Subscription start, taken from the device's local clock.
			MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.SubDate = System.DateTime.Now;
			MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.InAppBuyTotal++;

			MonoBehaviourSingleton<PersistenceData>.Instance.Save ();

			UM_InAppProduct product = ASingleton<IAPurchase>.Instance.GetValidProduct (DeclarationsIAP.IAP_SUBSCRIPTION);
			ASingleton<AppsFlyerLogic>.Instance.TriggerEvent(product.ActualPrice, "1", product.CurrencyCode);

			ASingleton<FlurryLogic>.Instance.LogBuyInApp(BuyInAppType.Subscription, MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.InAppBuyTotal);

			// Only a DisplayBread found in the scene is refreshed, so the bread display is redrawn
			// after subscribing; if none exists this step is skipped.
			DisplayBread displayBread = FindObjectOfType<DisplayBread>();
			if (displayBread != null)
			{
				displayBread.ForceRefresh ();
			}
		}
	}

	public void Close()
	{
		gameObject.SetActive (false);
		HardwareButtonService.RemoveListener (this.Close);
	}
}
