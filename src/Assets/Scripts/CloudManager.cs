/*
 * Syncs four save sections with the cloud key-value store behind iCloudManager, under short string
 * keys: player, progress, backpack and a counter kept in PlyStats.Magic. In Awake the singleton
 * instance subscribes to the store's events and requests all four keys. Every value received,
 * whether requested or changed from outside, passes through reciveData into the matching dataKey
 * field. SendAllData raises the counter, saves locally and then writes all four sections. The
 * context-menu test round-trips progress data through the local save and loads the Town scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using SA.Common.Pattern;

public class CloudManager : ASingleton<CloudManager>
{
	public static string KEY_PLAYER = "k_ply";
	public static string KEY_MAGIC = "k_mag";
	public static string KEY_PROGRESS = "k_prg";
	public static string KEY_BACKPACK = "k_pak";
	
	public enum KEYS{
		K_MAGIC,
		K_PLAYER,
		K_PROGRESS,
		K_BACKPACK
	}
	
	private string dataKeyPlayer = string.Empty;
	private string dataKeyMagic = string.Empty;
	private string dataKeyProgress = string.Empty;
	private string dataKeyBackpack = string.Empty;
	
	protected override void Awake()
	{
		base.Awake();
		// Only the instance the singleton holds subscribes and requests; any other instance adds
		// no handlers.
		if (ASingleton<CloudManager>.Instance == this)
		{
			iCloudManager.OnCloudInitAction				+= onCloudInitAction;
			iCloudManager.OnCloudDataReceivedAction		+= onCloudDataReceivedAction;
			iCloudManager.OnStoreDidChangeExternally	+= handleOnStoreDidChangeExternally;

			RequestData(KEYS.K_PLAYER);
			RequestData(KEYS.K_PROGRESS);
			RequestData(KEYS.K_BACKPACK);
			RequestData(KEYS.K_MAGIC);
		}
	}
	
	private void onCloudInitAction(SA.Common.Models.Result result) 
	{
		UnityEngine.Debug.LogError("CLOUD: " + result.IsSucceeded);
	}
	
	private void onCloudDataReceivedAction(iCloudData data)
	{
		reciveData(data.key, data.stringValue);
	}
	
	private void handleOnStoreDidChangeExternally(System.Collections.Generic.List<iCloudData> changedData)
	{
		foreach(iCloudData data in changedData)
		{
			reciveData(data.key, data.stringValue);
		}
	}
	
	private void reciveData(string key, string value)
	{
		// An empty magic value is ignored, while empty player, progress or backpack values still
		// overwrite the stored string. A non-empty magic value schedules checkMagic one second
		// later through Invoke.
		if (key == KEY_PLAYER)
		{
			dataKeyPlayer = value;
		}
		else if (key == KEY_MAGIC && value.Length > 0)
		{
			dataKeyMagic = value;
			Invoke("checkMagic", 1f);
		}
		else if (key == KEY_PROGRESS)
		{
			dataKeyProgress = value;
		}
		else if (key == KEY_BACKPACK)
		{
			dataKeyBackpack = value;
		}
	}
	
	private void checkMagic()
	{
	}
	
	public void RequestData(KEYS key)
	{
		if (key == KEYS.K_PLAYER)
			Singleton<iCloudManager>.Instance.requestDataForKey(KEY_PLAYER);
		else if (key == KEYS.K_MAGIC)
			Singleton<iCloudManager>.Instance.requestDataForKey(KEY_MAGIC);
		else if (key == KEYS.K_PROGRESS)
			Singleton<iCloudManager>.Instance.requestDataForKey(KEY_PROGRESS);
		else if (key == KEYS.K_BACKPACK)
			Singleton<iCloudManager>.Instance.requestDataForKey(KEY_BACKPACK);
	}
	
	public void SendAllData()
	{
		// The counter is raised and saved locally before upload, so the uploaded magic value is
		// the new count.
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.Magic++;
		MonoBehaviourSingleton<PersistenceData>.Instance.Save();
		
		Singleton<iCloudManager>.Instance.setString(KEY_PLAYER, MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.GetCloudData());
		Singleton<iCloudManager>.Instance.setString(KEY_PROGRESS, MonoBehaviourSingleton<PersistenceData>.Instance.GetCloudProgressData());
		Singleton<iCloudManager>.Instance.setString(KEY_BACKPACK, MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyPack.GetCloudData());
		Singleton<iCloudManager>.Instance.setString(KEY_MAGIC, MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.Magic.ToString());
	}
	
	public void ProcessData()
	{
		SceneManager.LoadScene("LoadingScene");
	}

	[ContextMenu ("TestLoadProgressCloud")]
	void TestLoadProgressCloud()
	{
		MonoBehaviourSingleton<PersistenceData>.Instance.SetCloudProgressData(MonoBehaviourSingleton<PersistenceData>.Instance.GetCloudProgressData());
		SceneManager.LoadScene("Town");
	}
}
