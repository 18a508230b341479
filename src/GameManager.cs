using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class GameManager : ASingleton<GameManager>
{
	public PlayerSkillsPresets playerSkillsPresets;
	public EnemySkillsPresets enemySkillsPresets;
	public BossSkillsPresets bossSkillsPresets;
	public ItemsPresetsManager itemsPresetsManager;
	public ChestRewardLogic chestRewardLogic;
	public DungeonsManager dungeonsManager;
	public DungeonSO currentDungeon;

	[NonSerialized] public int lastDungeonId = -1;
	[NonSerialized] public int lastStarsCount = 0;
	[NonSerialized] public bool isNewMapUnlocked = false;
	[NonSerialized] public int lastMapUnlocked = -1;
	[NonSerialized] public int lastDungeonState = 0;

	[NonSerialized] public int currentDungeonLevelNumber = -1;
	[NonSerialized] public bool isFirstTimeTownScene = true;
	[NonSerialized] public bool isFirstTimeMapOpen = true;

	public bool forceLanguage = false;
	public string language = "English [EN]";
	public bool disableTutorials = false;
	public bool disableIntro = false;
	[NonSerialized]
	public bool playIntro = false;

	[Header("CHEATS")] 
	public bool cheatsEnabled = false;
	
	
	[NonSerialized]
	public int breadsUsedOnLevel = 0;
	[NonSerialized]
	public int breadsUsedInOneSession = 0;
	[NonSerialized]
	public int watchRewardAdsCount = 0;

	bool m_ListenerRegistered = false;
	AudioFocusListener m_FocusListener;
	
	protected override void Awake()
	{
		base.Awake();

		if (Instance == this)
		{
			//reset bread for whole session
			breadsUsedInOneSession = 0;

			if (enemySkillsPresets == null)
			{
				enemySkillsPresets = Resources.Load<EnemySkillsPresets>("EnemySkillsPresets");
			}
			
			
			if (disableIntro)
			{
				playIntro = false;
				isFirstTimeTownScene = false;
			}
			else
			{
				if (isFirstTimeTownScene)
				{
					playIntro = true;
				}
			}


			if (m_FocusListener == null)
			{
				m_FocusListener = new AudioFocusListener();
			}
#if UNITY_ANDROID && !UNITY_EDITOR
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject audioManager = activity.Call<AndroidJavaObject>("getSystemService", "audio");
			audioManager.Call<int>("requestAudioFocus", m_FocusListener, 3 /* AudioManager.STREAM_MUSIC */, 1 /* AudioManager.AUDIOFOCUS_GAIN */);
#endif

			LanguageSetup();
		}
	}
		
	void Start()
	{
		Screen.fullScreen = true;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
	}

	void LanguageSetup()
	{
		if (!forceLanguage)
		{
			string lang = PlayerPrefs.GetString("Language", string.Empty);
			if (string.IsNullOrEmpty(lang))
			{
				switch (Application.systemLanguage)
				{
				case SystemLanguage.Polish:
					lang = "Polish [PL]";
					break;
				default:
					lang = "English [EN]";
					break;
				}
			}
			language = lang;
		}
		Localization.language = language;
		PlayerPrefs.SetString("Language", language);
		
		Debug.Log("Current Language: " + language);
	}

	public static void SetSound(bool value)
	{
		Debug.Log("TODO:: Set Sounds");
	}

	public static void SetMusic(bool value)
	{
		Debug.Log("TODO:: Set Music");
	}

	public int GetDungeonId(DungeonSO dungeon)
	{
		if (dungeonsManager == null)
		{
			dungeonsManager = Resources.Load<DungeonsManager>("DungeonsManager");
		}
		int id =  dungeonsManager.dungeons.IndexOf(dungeon);
		if (id < 0)
		{
			Debug.LogError("No dungeon in dumgeon manager!!! " + dungeon);
		}
		return id;
	}

	public int GetWorldId(int dungeonId)
	{
		if (dungeonsManager == null)
		{
			dungeonsManager = Resources.Load<DungeonsManager>("DungeonsManager");
		}
		int id =  dungeonsManager.GetWorldId(dungeonId);
		
		return id;
	}

	public int GetWorldId(DungeonSO dungeon)
	{
		int dungeonId = GetDungeonId(dungeon);
		return GetWorldId(dungeonId);
	}
	
	// let's listen for new scene load
	void OnEnable()
	{
		SceneManager.sceneLoaded += OnLevelFinishedLoading;
	}
	
	void OnDisable()
	{
		SceneManager.sceneLoaded -= OnLevelFinishedLoading;
	}

	// called every time a new scene is loaded (even on loading from other scene)
	// so after scene is fully loaded (loaded any resource and init all objects)
	void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
	{
		if (!Application.isPlaying) return;

		if (ASingleton<GameManager>.Instance)
		{
			SetCheats(cheatsEnabled);
		}
	}
	public void SetCheats(bool value)
	{
		
			
		if (SceneManager.GetActiveScene().name.Equals("Board"))
		{
			//INGAME
			Transform to = Holder.Instance.transform.Find("SettingsContainer/HackAddExp");
			if (to)
			{
				to.gameObject.SetActive(value);
			}
			Transform tc = Holder.Instance.transform.Find("SettingsContainer/HackAddChest");
			if (tc)
			{
				tc.gameObject.SetActive(value);
			}
			Transform th = Holder.Instance.transform.Find("SettingsContainer/ButtonsContainer/ToggleImmortal");
			if (th)
			{
				th.gameObject.SetActive(value);
			}
			

		}else if (SceneManager.GetActiveScene().name.Equals("Town"))
		{
			
			//hack dissable tutorial
			Transform t1 = Holder.Instance.transform.Find("HAX_DisableTutorial");
			if (t1)
			{
				t1.gameObject.SetActive(value);
			}
			
			//hack unlock
			Transform t2 = Holder.Instance.transform.Find("MapMenuContainer/MapContainer/Scroll View/MapPage1/HAX_Unlock");
			if (t2)
			{
				t2.gameObject.SetActive(value);
			}
			
			Transform t3 = Holder.Instance.transform.Find("MapMenuContainer/MapContainer/Scroll View/MapPage2/HAX_Unlock (1)");
			if (t3)
			{
				t3.gameObject.SetActive(value);
			}
			
			Transform t4 = Holder.Instance.transform.Find("MapMenuContainer/MapContainer/Scroll View/MapPage3/HAX_Unlock (2)");
			if (t4)
			{
				t4.gameObject.SetActive(value);
			}
			
			
			Transform t5 = Holder.Instance.transform.Find("MapMenuContainer/MapContainer/Scroll View/MapPage4/HAX_Unlock (3)");
			if (t5)
			{
				t5.gameObject.SetActive(value);
			}
			
			Transform t6 = Holder.Instance.transform.Find("MapMenuContainer/MapContainer/Scroll View/MapPage5/HAX_Unlock (4)");
			if (t6)
			{
				t6.gameObject.SetActive(value);
			}
		}
	}

	public bool IsTutorialActive()
	{
		TutorialBase[] tutorials = Holder.Instance.tutorials;
		bool isTutorialActive = false;
		for (int i = 0; i < tutorials.Length; i++)
		{
			if (tutorials[i] && tutorials[i].IsWorking() &&
			    !tutorials[i].IsCompleted())
			{
				isTutorialActive = true;
				break;
			}
		}

		return isTutorialActive;
	}

	public void AddFreeChestFromPush(int chestId)
	{
		if (!IsTutorialActive())
		{
			StartCoroutine("FreeChest_Corutine", chestId);
		}
	}
	
	IEnumerator FreeChest_Corutine(int chestId)
	{
		yield return new WaitForSeconds(1f);

		if (!SceneManager.GetActiveScene().name.Equals("Town"))
		{
			yield return null;
		}
		
		bool isFreeChest = Helpers.IsChest(chestId);
		if (!isFreeChest)
		{
			yield break;
		}

		while (IntroScenesManager.Instance.isIntroOpen)
		{
			yield return null;
		}

		yield return null;

		while (IsTutorialActive())
		{
			yield return null;
		}

		yield return null;

		//make sure no other window is open
		while (Holder.Instance.chestRewardWindow.IsOpen())
		{
			yield return null;
		}
		
		Holder.Instance.chestRewardWindow.OpenWindow(chestId);
	}
	
	public void StartChestCorutine()
	{
		StopCoroutine("Chest_Corutine");
		
		if (!IsTutorialActive())
		{
			StartCoroutine("Chest_Corutine");
		}
	}
	
	
	IEnumerator Chest_Corutine()
	{
		yield return new WaitForSeconds(1f);

		if (!SceneManager.GetActiveScene().name.Equals("Town"))
		{
			yield return null;
		}

		while (IntroScenesManager.Instance.isIntroOpen)
		{
			yield return null;
		}

		yield return null;

		while (IsTutorialActive())
		{
			yield return null;
		}
			
		yield return null;


		while (Holder.Instance.chestRewardWindow != null && Holder.Instance.chestRewardWindow.IsOpen())
		{
			yield return null;
		}
			
		int day = System.DateTime.Now.DayOfYear;

		if (day != PersistenceData.Instance.SaveData.PlyStats.LastDayReward)
		{
			if (SceneManager.GetActiveScene().name.Equals("Town"))
			{
				if (PersistenceData.Instance.GetTutorial(3) &&
				    PersistenceData.Instance.GetTutorial(2)
				)
				{
					if (AdsManager.Instance.IsReady()  || PersistenceData.Instance.SaveData.PlyStats.IsSubscribe)
					{
						PersistenceData.Instance.SaveData.PlyStats.LastDayReward = day;
						PersistenceData.Instance.Save();

						PushChestPopup popup = Holder.Instance.transform.Find("OpenChestPushPopup").gameObject
							.GetComponent<PushChestPopup>();
						popup.Open();
						
						LocalPushNotify.Instance.CancelFreeChest();
						LocalPushNotify.Instance.ScheduleFreeChest();
					}
				}

			}
		}

		StartCoroutine("Chest_Corutine");
	}

	void OnApplicationPause(bool pause) 
	{
		
		Debug.Log("OnApplicationPause");
		
		if (pause) 
		{	
			FlurryLogic.Instance.LogBreadEndSession();  
		}
	}

	void OnApplicationQuit()
	{
		Debug.Log("OnApplicationQuit");
		FlurryLogic.Instance.LogBreadEndSession();
	}

	void FixedUpdate()
	{
		AudioListener.pause = !m_FocusListener.HasAudioFocus;
	}
	class AudioFocusListener : AndroidJavaProxy
	{
		public AudioFocusListener() : base("android.media.AudioManager$OnAudioFocusChangeListener")
		{
		}

		public bool m_HasAudioFocus = true;

		public bool HasAudioFocus
		{
			get { return m_HasAudioFocus; }
		}

		public void onAudioFocusChange(int focus)
		{
			m_HasAudioFocus = focus > 0;
			Debug.Log("m_HasAudioFocus " + m_HasAudioFocus + "focus value:" + focus);
		}

		public string toString()
		{
			return "MyAwesomeAudioListener";
		}
	}
}
