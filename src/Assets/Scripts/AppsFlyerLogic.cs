using UnityEngine;
using System.Collections.Generic;

/// <summary>
///  AppsFlyer attribution events: a purchase with its revenue, quantity and currency
/// </summary>
public class AppsFlyerLogic : ASingleton<AppsFlyerLogic>
{
	public void TriggerEvent(string revenue, string quantity, string currency)
	{
		Dictionary<string, string> eventValues = new Dictionary<string, string>();
		eventValues.Add("af_revenue", revenue);
		eventValues.Add("af_quantity", quantity);
		eventValues.Add("af_currency", currency);
		AppsFlyer.trackRichEvent("af_purchase", eventValues);
	}
}
