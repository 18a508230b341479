// Stands in for the AppsFlyer Unity SDK: calls are logged; a receipt is never validated, so the listener's failure method is called.
using System.Collections.Generic;
using UnityEngine;

public class AppsFlyer : MonoBehaviour
{
	static string listenerObject;
	static string failedMethod;

	public static void createValidateInAppListener(string aObject, string callbackMethod, string callbackFailedMethod)
	{
		Debug.Log("AppsFlyer: validate listener " + aObject + "." + callbackMethod + " / " + callbackFailedMethod);
		listenerObject = aObject;
		failedMethod = callbackFailedMethod;
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		Debug.Log("AppsFlyer: event " + eventName);
	}

	public static void validateReceipt(string publicKey, string purchaseData, string signature, string price, string currency, Dictionary<string, string> extraParams)
	{
		Debug.Log("AppsFlyer: validateReceipt " + price + " " + currency + ": not validated");
		GameObject listener = listenerObject != null ? GameObject.Find(listenerObject) : null;
		if (listener != null) listener.SendMessage(failedMethod, "receipt not validated");
	}
}
