// Stands in for Ultimate Mobile's UM_InAppPurchaseManager: billing that connects but answers unpaid (nothing owned, purchases
// fail). Test hook: UM_InAppPurchaseManager.TestSetPurchased(id) makes that product owned, so its purchase and restore succeed.
using System;
using System.Collections.Generic;

public class UM_InAppPurchaseManager : SA.Common.Pattern.Singleton<UM_InAppPurchaseManager>
{
	public event Action<UM_BillingConnectionResult> OnServiceConnected;
	public event Action<UM_PurchaseResult> OnPurchaseFinished;
	public event Action<UM_BaseResult> OnRestoreFinished;

	readonly HashSet<string> mOwned = new HashSet<string>();

	public static UM_InAppPurchaseManager Client => Instance;
	public static List<UM_InAppProduct> InAppProducts => UltimateMobileSettings.Instance.InAppProducts;

	// The products live in UltimateMobileSettings only; there are no platform stores to copy them to.
	public static void UpdatePlatfromsInAppSettings() { }

	public static void TestSetPurchased(string id)
	{
		Instance.mOwned.Add(id);
	}

	public bool IsConnected { get; private set; }

	public void Connect()
	{
		IsConnected = true;
		if (OnServiceConnected != null) OnServiceConnected(new UM_BillingConnectionResult { IsSucceeded = true });
	}

	public bool IsProductPurchased(string id) => mOwned.Contains(id);

	public void Purchase(string productId)
	{
		UM_PurchaseResult result = new UM_PurchaseResult
		{
			IsSucceeded = IsConnected && mOwned.Contains(productId),
			product = InAppProducts.Find(p => p.id == productId) ?? new UM_InAppProduct { id = productId },
			Google_PurchaseInfo = new GooglePurchaseTemplate()
		};
		if (OnPurchaseFinished != null) OnPurchaseFinished(result);
	}

	public void RestorePurchases()
	{
		if (OnRestoreFinished != null) OnRestoreFinished(new UM_BaseResult { IsSucceeded = IsConnected && mOwned.Count > 0 });
	}
}
