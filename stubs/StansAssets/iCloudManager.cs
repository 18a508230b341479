// Stands in for Stan's Assets' IOS Native iCloudManager and iCloudData: an in-memory key-value store whose requests answer
// with what is stored ("" when nothing). Test hook: iCloudManager.TestChangeExternally(key, value), as if another device wrote.
using System;
using System.Collections.Generic;
using SA.Common.Models;

public class iCloudManager : SA.Common.Pattern.Singleton<iCloudManager>
{
	public static event Action<Result> OnCloudInitAction;
	public static event Action<iCloudData> OnCloudDataReceivedAction;
	public static event Action<List<iCloudData>> OnStoreDidChangeExternally;

	readonly Dictionary<string, string> mStore = new Dictionary<string, string>();

	void Awake()
	{
		if (OnCloudInitAction != null) OnCloudInitAction(new Result(true));
	}

	public void setString(string key, string val)
	{
		mStore[key] = val;
	}

	public void requestDataForKey(string key)
	{
		mStore.TryGetValue(key, out string val);
		if (OnCloudDataReceivedAction != null) OnCloudDataReceivedAction(new iCloudData(key, val ?? ""));
	}

	public static void TestChangeExternally(string key, string val)
	{
		Instance.mStore[key] = val;
		if (OnStoreDidChangeExternally != null) OnStoreDidChangeExternally(new List<iCloudData> { new iCloudData(key, val) });
	}
}

public class iCloudData
{
	public iCloudData(string key, string stringValue)
	{
		this.key = key;
		this.stringValue = stringValue;
	}

	public string key { get; }
	public string stringValue { get; }
}
