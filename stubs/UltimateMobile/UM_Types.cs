// Stands in for Ultimate Mobile's products, settings and results (UM_InAppProduct, UltimateMobileSettings, UM_*Result,
// GooglePurchaseTemplate): no store answers here, so prices stay empty and receipts carry no data.
using System.Collections.Generic;
using UnityEngine;

public enum UM_InAppType { Consumable, NonConsumable }

public class UM_InAppProduct
{
	public string id { get; set; }
	public string AndroidId { get; set; }
	public string DisplayName { get; set; }
	public UM_InAppType Type { get; set; }
	public string LocalizedPrice { get; } = "";
	public string ActualPrice { get; } = "";
	public string CurrencyCode { get; } = "";
}

public class UltimateMobileSettings : ScriptableObject
{
	static UltimateMobileSettings _instance;

	public static UltimateMobileSettings Instance
	{
		get
		{
			if (_instance == null) _instance = CreateInstance<UltimateMobileSettings>();
			return _instance;
		}
	}

	public List<UM_InAppProduct> InAppProducts { get; set; } = new List<UM_InAppProduct>();
}

public class UM_BaseResult
{
	public bool IsSucceeded { get; set; }
}

public class UM_BillingConnectionResult : UM_BaseResult
{
}

public class UM_PurchaseResult : UM_BaseResult
{
	public UM_InAppProduct product { get; set; }
	public GooglePurchaseTemplate Google_PurchaseInfo { get; set; }
}

public class GooglePurchaseTemplate
{
	public string OriginalJson = "";
	public string Signature = "";
}
