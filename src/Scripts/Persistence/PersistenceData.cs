/*
 * Keeps the player's whole save in one SaveData object, loads it from a file in the persistent
 * data folder on startup and writes it back on demand. If the main file can't be read, it falls
 * back to a backup file, and failing that it starts a new save. Every Save first copies the
 * current file over the backup, so the backup always holds the save before the latest one. Most
 * accessors index per-id arrays inside SaveData and grow them on demand, so an id past the end
 * reads as false or 0. Changes stay in memory until Save runs, either directly or on the next
 * frame through the static saveOnNextFrame flag. Progress can also be flattened into a
 * '#'-separated string for cloud storage and parsed back by position.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PersistenceData : MonoBehaviourSingleton<PersistenceData>
{
	/// <summary>
	/// Appended straight to Application.persistentDataPath, so it must begin with the path
	/// separator.
	/// </summary>
	public static string PlayerDataPath = "/D10D_SAVE_1.dat";

	// Dont change backup path!
	public static string SaveBackupPath = "/DH_SAVE_BACKUP.dat";

	/// <summary>
	/// The single in-memory copy of all progress; every accessor below reads and mutates this
	/// object, and only Save writes it to disk.
	/// </summary>
	[HideInInspector]
	public SaveData SaveData;

	[HideInInspector]
	public string PreloadScene = string.Empty;

	/// <summary>
	/// Static, so a save request made through any instance is served by the next Update of
	/// whichever instance is running.
	/// </summary>
	static bool _saveOnNextFrame = false;
	public static bool saveOnNextFrame { get { return _saveOnNextFrame; } set { _saveOnNextFrame = value; } }

	/// <summary>
	/// Set at the end of Load and checked in Start, so the play-time counter only starts after a
	/// load has finished.
	/// </summary>
	bool wasLoaded = false;


	/// <summary>
	/// Written to PlayerPrefs under "SaveVersion" on every Load.
	/// </summary>
	private int saveVersion = 30;

	/// <summary>
	/// Load runs here rather than in Start, so SaveData is filled before any other object's Start
	/// asks for it.
	/// </summary>
	void Awake()
	{

		gameObject.name = "PersistenceData";
		// This will allow reflection serializer to work in iOS AOT builds.
		Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");


		// A fresh object is created first because Load's no-file path edits and saves it instead
		// of replacing it.
		SaveData = new SaveData();

		Load();
	}

	/// <summary>
	/// The timer runs only on the singleton instance, and StopCoroutine before StartCoroutine keeps
	/// a second Start from running two timers that would double-count time.
	/// </summary>
	void Start()
	{
		if (Instance == this && wasLoaded)
		{
			StopCoroutine("Do_UpdateTime");
			StartCoroutine("Do_UpdateTime");
		}
	}

	/// <summary>
	/// Adds one second of game time per tick without asking for a save, so accumulated play time
	/// reaches the disk only with the next Save.
	/// </summary>
	IEnumerator Do_UpdateTime()
	{
		while (true)
		{
			yield return new WaitForSeconds(1.0f);
			GameStatisticUpdate(GameStatsType.GameTime, 1, false);
		}
	}

	/// <summary>
	/// List.Find returns the first item matching both slot and container, or the default value when
	/// none matches.
	/// </summary>
	public ItemData GetItemData(int slotId, BackpackDragAndDropContainer.CONTAINER_TYPE containerType)
	{
		return SaveData.PlyPack.itemsData.Find(it => it.slotId == slotId && it.containerType == containerType);
	}

	public ItemData GetItemData(int itemId)
	{
		return SaveData.PlyPack.itemsData.Find(it => it.itemId == itemId);
	}

	/// <summary>
	/// Handling the flag here collapses any number of save requests in one frame into a single file
	/// write.
	/// </summary>
	void Update()
	{
		if (saveOnNextFrame)
		{
			saveOnNextFrame = false;
			Save();
		}
	}
	/// <summary>
	/// Copying before writing means a failed write still leaves the previous save intact as the
	/// backup for Load to fall back on.
	/// </summary>
	public void Save()
	{
		if (File.Exists(Application.persistentDataPath + PlayerDataPath))
		{
			File.Copy(Application.persistentDataPath + PlayerDataPath, Application.persistentDataPath + SaveBackupPath, true);
		}


		EasySerializer.SerializeObjectToFile(SaveData, Application.persistentDataPath + PlayerDataPath);

		// check serialize
		XmlSerializer serializer = new XmlSerializer(SaveData.GetType());
		// The XML output is not kept; this pass only matters through any exception the serializer
		// throws for SaveData.
		using (StringWriter writer = new StringWriter())
		{
			serializer.Serialize(writer, SaveData);
		}
	}

    /// <summary>
    /// The version stored before this run is read into a local, and this build's saveVersion is
    /// then written to PlayerPrefs.
    /// </summary>
    public void Load()
    {
        int saveVersion = PlayerPrefs.GetInt("SaveVersion", -999);
        PlayerPrefs.SetInt("SaveVersion", this.saveVersion);
        PlayerPrefs.Save();

		SaveData loadedData = (SaveData)EasySerializer.DeserializeObjectFromFile(Application.persistentDataPath + PlayerDataPath);
		// A null result is treated as a missing or unreadable main file.
		if (loadedData != null)
        {
            SaveData = loadedData;
        }
        else
        {
            Debug.Log("NO Save Data LOAD FROM BACKUP");
            SaveData backupData = (SaveData)EasySerializer.DeserializeObjectFromFile(Application.persistentDataPath + SaveBackupPath);
            if (backupData != null)
            {
                // The backup is copied back over the main file so the next load reads it directly.
                File.Copy(Application.persistentDataPath + SaveBackupPath, Application.persistentDataPath + PlayerDataPath, true);
                SaveData = backupData;
            }
            else
            {
                Debug.Log("NO Save Data BACKUP - NEW SAVE");
                // A brand-new save starts with a full bread supply and is written at once, so both
                // a main file and, after the next Save, a backup exist.
                SaveData.breadCount = Declarations.MAX_BREAD_COUNT;
                Save();
            }
        }
        wasLoaded = true;
    }

	/// <summary>
	/// Save copies the old file to the backup first, so the previous progress survives one reset as
	/// the backup.
	/// </summary>
	public void Reset()
	{
		SaveData = new SaveData();
		Save();
	}

	/// <summary>
	/// Stat types map to slots by value minus one: type 1 uses slot 0 and type 9 uses slot 8. The
	/// array is padded to nine so older saves with fewer slots don't throw.
	/// </summary>
	public void GameStatisticUpdate(GameStatsType statsType, int addValue, bool saveOnAdd = false)
	{
		if (SaveData.GameStatistics.Length < 9)
		{
			Array.Resize(ref SaveData.GameStatistics, 9);
		}
		SaveData.GameStatistics[(int)statsType - 1] += addValue;		//Hardcode
		if (saveOnAdd)
		{
			saveOnNextFrame = true;
		}
	}

	/// <summary>
	/// Builds sixteen fields joined by '#', with arrays inside a field joined by ','.
	/// SetCloudProgressData reads them back by position, so the two methods must keep exactly the
	/// same field order.
	/// </summary>
	public string GetCloudProgressData()
	{
		string saveString;

		saveString = Helpers.BoolArrToString(SaveData.DungeonsCompleted, ",");
		saveString += "#";

		saveString += Helpers.IntArrToString(SaveData.Quests, ",");
		saveString += "#";
		saveString += Helpers.BoolArrToString(SaveData.QuestIsCompleted, ",");
		saveString += "#";

		saveString += Helpers.BoolArrToString(SaveData.StarsUnlocked, ",");
		saveString += "#";
		saveString += Helpers.BoolArrToString(SaveData.StarsRewardsCollected, ",");
		saveString += "#";

		saveString += SaveData.PlayerPortraitId.ToString();
		saveString += "#";

		saveString += Helpers.BoolArrToString(SaveData.HeroesUnlocked, ",");
		saveString += "#";

		saveString += Helpers.BoolArrToString(SaveData.NotesUnlocked, ",");
		saveString += "#";

		saveString += Helpers.BoolArrToString(SaveData.MonstersUnlocked, ",");
		saveString += "#";

		saveString += Helpers.IntArrToString(SaveData.GameStatistics, ",");
		saveString += "#";

		saveString += Helpers.BoolArrToString(SaveData.tutorials, ",");
		saveString += "#";

		saveString += Helpers.BoolArrToString(SaveData.magicsUnlocked, ",");
		saveString += "#";

		saveString += SaveData.currentMagicUnlockId.ToString();
		saveString += "#";

		saveString += SaveData.currentMagicUnlockTime.ToString();
		saveString += "#";

		saveString += SaveData.breadCount.ToString();
		saveString += "#";

		saveString += SaveData.timeSinceLastBread.ToString();

		return saveString;
	}

	/// <summary>
	/// Fields are read by index, so a string with fewer than sixteen '#' segments throws
	/// IndexOutOfRangeException, and a non-numeric or non-date field throws a format exception.
	/// Fields before the failing one are already assigned by then.
	/// </summary>
	public void SetCloudProgressData(string dataKeyProgress)
	{
		string[] rs = dataKeyProgress.Split(new char[] { '#' });
		SaveData.DungeonsCompleted = Helpers.StringToBoolArr(rs[0], ",");

		SaveData.Quests = Helpers.StringToIntArr(rs[1], ",");
		SaveData.QuestIsCompleted = Helpers.StringToBoolArr(rs[2], ",");

		SaveData.StarsUnlocked = Helpers.StringToBoolArr(rs[3], ",");
		SaveData.StarsRewardsCollected = Helpers.StringToBoolArr(rs[4], ",");

		SaveData.PlayerPortraitId = Convert.ToInt32(rs[5]);

		SaveData.HeroesUnlocked = Helpers.StringToBoolArr(rs[6], ",");
		SaveData.NotesUnlocked = Helpers.StringToBoolArr(rs[7], ",");
		SaveData.MonstersUnlocked = Helpers.StringToBoolArr(rs[8], ",");

		SaveData.GameStatistics = Helpers.StringToIntArr(rs[9], ",");
		SaveData.tutorials = Helpers.StringToBoolArr(rs[10], ",");


		SaveData.magicsUnlocked = Helpers.StringToBoolArr(rs[11], ",");
		SaveData.currentMagicUnlockId = Convert.ToInt32(rs[12]);


		SaveData.currentMagicUnlockTime = DateTime.Parse(rs[13]);

		SaveData.breadCount = Convert.ToInt32(rs[14]);
		SaveData.timeSinceLastBread = DateTime.Parse(rs[15]);
	}

	/// <summary>
	/// Uses the same value-minus-one mapping and nine-slot padding as GameStatisticUpdate.
	/// </summary>
	public int GetStatisticValue(GameStatsType statsType)
	{
		if (SaveData.GameStatistics.Length < 9)
		{
			Array.Resize(ref SaveData.GameStatistics, 9);
		}
		return SaveData.GameStatistics[(int)statsType - 1];		//Hardcode
	}

	/// <summary>
	/// Stars are stored three per dungeon at dungeonId*3+star, so dungeon 2, star 1 is slot 7.
	/// Returns true only when the star changes from locked to unlocked, and saves only in that
	/// case.
	/// </summary>
	public bool UnlockStar(int dungeonId, int star, bool saveOnSuccess)
	{
		if (dungeonId < 0) return false;
		if (star < 0 || star > 2) { Debug.LogError("wrong star id " + star + ". - Only 0,1,2 allowed"); return false; }
		int starArrayId = (dungeonId * 3) + star;
		if (SaveData.StarsUnlocked == null)
		{
			SaveData.StarsUnlocked = new bool[0];
		}
		if (SaveData.StarsUnlocked.Length <= starArrayId)
		{
			Array.Resize(ref SaveData.StarsUnlocked, starArrayId + 1);
		}
		if (SaveData.StarsUnlocked[starArrayId] == false)
		{
			SaveData.StarsUnlocked[starArrayId] = true;
			if (saveOnSuccess)
			{
				Save();
			}
			return true;
		}
		return false;
	}
	/// <summary>
	/// Unlike UnlockStar, this can also clear a star, and it writes and saves only when the stored
	/// value actually changes.
	/// </summary>
	public void SetUnlockStar(int dungeonId, int star, bool value, bool saveOnSuccess)
	{
		if (dungeonId < 0) return;
		if (star < 0 || star > 2) { Debug.LogError("wrong star id " + star + ". - Only 0,1,2 allowed"); return; }
		int starArrayId = (dungeonId * 3) + star;
		if (SaveData.StarsUnlocked == null)
		{
			SaveData.StarsUnlocked = new bool[0];
		}
		if (SaveData.StarsUnlocked.Length <= starArrayId)
		{
			Array.Resize(ref SaveData.StarsUnlocked, starArrayId + 1);
		}
		if (SaveData.StarsUnlocked[starArrayId] != value)
		{
			SaveData.StarsUnlocked[starArrayId] = value;
			if (saveOnSuccess)
			{
				Save();
			}
		}
	}

	/// <summary>
	/// Uses the same three-per-dungeon layout as StarsUnlocked and returns true only on the first
	/// collection of that reward.
	/// </summary>
	public bool CollectStarReward(int dungeonId, int star, bool saveOnSuccess)
	{
		if (dungeonId < 0) return false;
		if (star < 0 || star > 2) { Debug.LogError("wrong star id " + star + ". - Only 0,1,2 allowed"); return false; }
		int starArrayId = (dungeonId * 3) + star;
		if (SaveData.StarsRewardsCollected == null)
		{
			SaveData.StarsRewardsCollected = new bool[0];
		}
		if (SaveData.StarsRewardsCollected.Length <= starArrayId)
		{
			Array.Resize(ref SaveData.StarsRewardsCollected, starArrayId + 1);
		}
		if (SaveData.StarsRewardsCollected[starArrayId] == false)
		{
			SaveData.StarsRewardsCollected[starArrayId] = true;
			if (saveOnSuccess)
			{
				Save();
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Always writes the value and saves when asked, even if it is unchanged.
	/// </summary>
	public void SetStarRewardCollected(int dungeonId, int star, bool value, bool save)
	{
		if (dungeonId < 0) return;

		if (star < 0 || star > 2) { Debug.LogError("wrong star id " + star + ". - Only 0,1,2 allowed"); return; }
		int starArrayId = ( dungeonId * 3) + star;
		if (SaveData.StarsRewardsCollected == null)
		{
			SaveData.StarsRewardsCollected = new bool[0]; 
		}
		if (SaveData.StarsRewardsCollected.Length <= starArrayId)
		{
			Array.Resize(ref SaveData.StarsRewardsCollected, starArrayId + 1);
		}
		SaveData.StarsRewardsCollected[starArrayId] = value;
		if (save)
		{
			Save();
		}
	}

	/// <summary>
	/// Unlike the setters, this never grows the array; a missing array or an index past the end
	/// counts as not collected.
	/// </summary>
	public bool IsRewardCollected(int dungeonId, int star)
	{
		if (dungeonId < 0) return false;

		if (star < 0 || star > 2) { Debug.LogError("wrong star id " + star + ". - Only 0,1,2 allowed"); return false; }
		int starArrayId = (dungeonId * 3) + star;
		if (SaveData.StarsRewardsCollected == null || SaveData.StarsRewardsCollected.Length <= starArrayId)
		{
			return false;
		}
		return SaveData.StarsRewardsCollected[starArrayId];
	}

	/// <summary>
	/// Marks at least the first 100 quests completed and saves. In the Town scene it then forces
	/// every level-select marker under Holder to unlock and rerun its start logic, so the change
	/// shows without reloading.
	/// </summary>
	[ContextMenu("Unlock Stars")]
	void UnlockStars_Hax()
	{
		if (SaveData.QuestIsCompleted == null)
		{
			SaveData.QuestIsCompleted = new bool[100];
		}
		if (SaveData.QuestIsCompleted.Length < 100)
		{
			Array.Resize(ref SaveData.QuestIsCompleted, 100);
		}
		for (int i = 0; i < SaveData.QuestIsCompleted.Length; i++)
		{
			SaveData.QuestIsCompleted[i] = true;
		}

		Save();


		if (Application.isPlaying)
		{

			if (SceneManager.GetActiveScene().name == "Town")
			{
				LevelSelectPosition[] lps = Holder.Instance.GetComponentsInChildren<LevelSelectPosition>(true);
				foreach (LevelSelectPosition lp in lps)
				{
					lp.forceUnlock = true;
					lp.Do_Start();
				}
			}
		}
	}

	/// <summary>
	/// Counts true entries across all dungeons' star slots.
	/// </summary>
	public int CheckUnlockedStarsCount()
	{
		if (SaveData.StarsUnlocked == null)
		{
			return 0;
		}
		int unlockedStarsCount = 0;
		for (int i = 0; i < SaveData.StarsUnlocked.Length; i++)
		{
			if (SaveData.StarsUnlocked[i])
			{
				unlockedStarsCount++;				// Получение количества открытых звезд.
			}
		}
		return unlockedStarsCount;
	}

	/// <summary>
	/// Grows the array so that id is a valid index, then saves immediately on every call.
	/// </summary>
	public void SaveTutorial(int id, bool value)
	{
		if (SaveData.tutorials == null)
		{
			SaveData.tutorials = new bool[0];
		}
		if (SaveData.tutorials.Length - 1 < id)
		{
			Array.Resize(ref SaveData.tutorials, id + 1);
		}
		SaveData.tutorials[id] = value;
		Save();
	}

	/// <summary>
	/// A tutorial id past the end grows the array and reads as false; the growth is not saved here.
	/// </summary>
	public bool GetTutorial(int id)
	{
		if (SaveData.tutorials == null)
		{
			SaveData.tutorials = new bool[0];
		}
		if (SaveData.tutorials.Length - 1 < id)
		{
			Array.Resize(ref SaveData.tutorials, id + 1);
		}
		return SaveData.tutorials[id];
	}


	/// <summary>
	/// Hero 0 is treated as always unlocked; the first query sets its flag and saves, so later
	/// calls return true without writing.
	/// </summary>
	public bool IsHeroUnlocked(int heroId)
	{
		if (SaveData.HeroesUnlocked == null)
		{
			SaveData.HeroesUnlocked = new bool[0];
		}
		if (SaveData.HeroesUnlocked.Length - 1 < heroId)
		{
			Array.Resize(ref SaveData.HeroesUnlocked, heroId + 1);
		}
		if (heroId == 0)
		{
			if (SaveData.HeroesUnlocked[0] == false)
			{
				SaveData.HeroesUnlocked[0] = true;
				Save();
			}
		}
		return SaveData.HeroesUnlocked[heroId];
	}

	public int GetHeroUnlockedCount()
	{
		if (SaveData.HeroesUnlocked == null)
			return 0;

		int sum = 0;
		for (int i = 0; i < SaveData.HeroesUnlocked.Length; i++)
		{
			if (SaveData.HeroesUnlocked[i])
				sum++;
		}

		return sum;
	}

	/// <summary>
	/// Grows the array to fit heroId and saves by default.
	/// </summary>
	public void SetHeroUnlocked(int heroId, bool value, bool save = true)
	{
		if (SaveData.HeroesUnlocked == null)
		{
			SaveData.HeroesUnlocked = new bool[0];
		}
		if (SaveData.HeroesUnlocked.Length - 1 < heroId)
		{
			Array.Resize(ref SaveData.HeroesUnlocked, heroId + 1);
		}
		SaveData.HeroesUnlocked[heroId] = value;
		if (save)
		{
			Save();
		}
	}


	/// <summary>
	/// Reading an unseen id grows the array in memory and returns false.
	/// </summary>
	public bool IsMonsterUnlocked(int ids)
	{
		if (SaveData.MonstersUnlocked == null)
		{
			SaveData.MonstersUnlocked = new bool[0];
		}
		if (SaveData.MonstersUnlocked.Length - 1 < ids)
		{
			Array.Resize(ref SaveData.MonstersUnlocked, ids + 1);
		}
		return SaveData.MonstersUnlocked[ids];
	}
	/// <summary>
	/// Negative ids are ignored, so no slot is created for them.
	/// </summary>
	public void SetMonsterUnlocked(int ids, bool value, bool save = true)
	{
		if (ids < 0)
		{
			return;
		}
		if (SaveData.MonstersUnlocked == null)
		{
			SaveData.MonstersUnlocked = new bool[0];
		}
		if (SaveData.MonstersUnlocked.Length - 1 < ids)
		{
			Array.Resize(ref SaveData.MonstersUnlocked, ids + 1);
		}
		SaveData.MonstersUnlocked[ids] = value;
		if (save)
		{
			Save();
		}
	}

	/// <summary>
	/// Same on-demand growth as the other flag getters; unseen notes read as false.
	/// </summary>
	public bool IsNoteUnlocked(int ids)
	{
		if (SaveData.NotesUnlocked == null)
		{
			SaveData.NotesUnlocked = new bool[0];
		}
		if (SaveData.NotesUnlocked.Length - 1 < ids)
		{
			Array.Resize(ref SaveData.NotesUnlocked, ids + 1);
		}
		return SaveData.NotesUnlocked[ids];
	}

	public int GetNotesUnlockedCount()
	{
		int sum = 0;

		if (SaveData.NotesUnlocked == null)
		{
			return 0;
		}

		for (int i = 0; i < SaveData.NotesUnlocked.Length; i++)
		{
			if (SaveData.NotesUnlocked[i])
				sum++;
		}

		return sum;
	}

	/// <summary>
	/// Saves only when the stored flag actually changes.
	/// </summary>
	public void SetNoteUnlocked(int ids, bool value, bool save = true)
	{
		if (ids < 0)
		{
			return;
		}

		if (SaveData.NotesUnlocked == null)
		{
			SaveData.NotesUnlocked = new bool[0];
		}
		if (SaveData.NotesUnlocked.Length - 1 < ids)
		{
			Array.Resize(ref SaveData.NotesUnlocked, ids + 1);
		}
		if (SaveData.NotesUnlocked[ids] != value)
		{
			SaveData.NotesUnlocked[ids] = value;
			if (save)
			{
				Save();
			}
		}
	}


	/// <summary>
	/// A positive currentMagicUnlockId marks a spell unlock in progress. Its finish time is the
	/// start time plus the preset's price taken as minutes. Once that time has passed, or the spell
	/// is already flagged, the unlock is completed, the id is reset to -1 and the state is saved.
	/// Reaching 33 unlocked spells triggers the all-spells achievement.
	/// </summary>
	public void FixCurrentUnlockSpell()
	{
		if (SaveData.currentMagicUnlockId > 0)
		{

			int offset = SaveData.currentMagicUnlockId;
			ItemsPresetsManager IPM = Resources.Load<ItemsPresetsManager>("ItemsPresetsManager");
			ItemPreset preset = IPM.GetPreset(offset);

			DateTime finishTime = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.currentMagicUnlockTime.AddMinutes(preset.price);
			
			TimeSpan diff = finishTime - DateTime.Now;
			int timeToEnd = (int)diff.TotalSeconds;

			if (timeToEnd <= 0 || IsMagicUnlocked(offset) == true)
			{
				SetMagicUnlocked(offset, true, true);
				SaveData.currentMagicUnlockId = -1;
				Save();

				if (GetMagicUnlockedCount() >= 33)
				{
					AchievementsManager.TriggerAchievement(AchivementType.UnlockAllMagicSpells);
				}

			}
		}
	}

	/// <summary>
	/// Spell ids are offset by 30000 to get the array slot, so id 30005 maps to slot 5.
	/// </summary>
	public bool IsMagicUnlocked(int magicId)
	{
		if (SaveData.magicsUnlocked == null)
		{
			SaveData.magicsUnlocked = new bool[0];
		}
		int ids = magicId - 30000;
		if (SaveData.magicsUnlocked.Length - 1 < ids)
		{
			Array.Resize(ref SaveData.magicsUnlocked, ids + 1);
		}

		return SaveData.magicsUnlocked[ids];
	}

	/// <summary>
	/// Counts true entries in magicsUnlocked, the total FixCurrentUnlockSpell compares with 33.
	/// </summary>
	public int GetMagicUnlockedCount()
	{
		if (SaveData.magicsUnlocked == null)
			return 0;

		int sum = 0;
		for (int i = 0; i < SaveData.magicsUnlocked.Length; i++)
		{
			if (SaveData.magicsUnlocked[i])
				sum++;
		}

		return sum;
	}




	/// <summary>
	/// Uses the same 30000 offset as IsMagicUnlocked and saves by default.
	/// </summary>
	public void SetMagicUnlocked(int magicId, bool value = true, bool save = true)
	{
		if (SaveData.magicsUnlocked == null)
		{
			SaveData.magicsUnlocked = new bool[0];
		}

		int ids = magicId - 30000;
		if (SaveData.magicsUnlocked.Length - 1 < ids)
		{
			Array.Resize(ref SaveData.magicsUnlocked, ids + 1);
		}
		SaveData.magicsUnlocked[ids] = value;
		if (save)
		{
			Save();
		}
	}

	/// <summary>
	/// Grows QuestIsCompleted so questId is a valid index; unseen quests read as not completed.
	/// </summary>
	public bool GetQuestStatus(int questId)
	{
		if (SaveData.QuestIsCompleted == null)
		{
			SaveData.QuestIsCompleted = new bool[0];
		}
		if (SaveData.QuestIsCompleted.Length - 1 < questId)
		{
			Array.Resize(ref SaveData.QuestIsCompleted, questId + 1);
		}
		return SaveData.QuestIsCompleted[questId];
	}

	/// <summary>
	/// Clears both the completion flags and the per-quest values, and saves only if either array
	/// had at least one entry.
	/// </summary>
	[ContextMenu("Reset Quests")]
	void ResetQuests()
	{
		bool save = false;

		if (SaveData.QuestIsCompleted != null)
		{
			for (int i = 0; i < SaveData.QuestIsCompleted.Length; i++)
			{
				SaveData.QuestIsCompleted[i] = false;
				save = true;
			}
		}

		if (SaveData.Quests != null)
		{
			for (int i = 0; i < SaveData.Quests.Length; i++)
			{
				SaveData.Quests[i] = 0;
				save = true;
			}
		}

		if (save)
		{
			Save();
		}
	}

	/// <summary>
	/// After storing the flag, this adds up the quest counts of every dungeon in the
	/// DungeonsManager resource. Completing a quest when the completed total reaches that sum
	/// triggers the collect-all-stars achievement; clearing a flag never triggers it.
	/// </summary>
	public void SetQuestStatus(int questId, bool value, bool save = false)
	{
		if (SaveData.QuestIsCompleted == null)
		{
			SaveData.QuestIsCompleted = new bool[0];
		}
		if (SaveData.QuestIsCompleted.Length - 1 < questId)
		{
			Array.Resize(ref SaveData.QuestIsCompleted, questId + 1);
		}
		SaveData.QuestIsCompleted[questId] = value;
		if (save)
		{
			Save();
		}
		int allStars = 0;
		foreach (DungeonSO dungeon in Resources.Load<DungeonsManager>("DungeonsManager").dungeons)
		{
			allStars += dungeon.GetQuestCount();
		}
		if (value && GetCompletedQuestsCount() >= allStars)
		{
			AchievementsManager.TriggerAchievement(AchivementType.CollectAllStars);
		}
	}
	/// <summary>
	/// Stores a per-quest counter separate from the completion flag; saving is off by default.
	/// </summary>
	public void SetQuestValue(int questId, int value, bool save = false)
	{
		if (SaveData.Quests == null)
		{
			SaveData.Quests = new int[0];
		}
		if (SaveData.Quests.Length - 1 < questId)
		{
			Array.Resize(ref SaveData.Quests, questId + 1);
		}
		SaveData.Quests[questId] = value;
		if (save)
		{
			Save();
		}
	}

	public int GetCompletedQuestsCount()
	{
		if (SaveData.QuestIsCompleted == null)
		{
			return 0;
		}
		int counter = 0;
		for (int i = 0; i < SaveData.QuestIsCompleted.Length; i++)
		{
			if (SaveData.QuestIsCompleted[i])
				counter++;
		}
		return counter;
	}

	/// <summary>
	/// Five experience points per completed quest, so 12 completed quests give 60.
	/// </summary>
	public int GetExpByQuestCompleteCount()
	{
		Helpers.Log("Quests completed: " + GetCompletedQuestsCount() + " | exp "+ GetCompletedQuestsCount()*5, Color.cyan);
		return GetCompletedQuestsCount() * 5;
	}

	/// <summary>
	/// Unseen quests read as 0 after the array grows.
	/// </summary>
	public int GetQuestValue(int questId)
	{
		if (SaveData.Quests == null)
		{
			SaveData.Quests = new int[0];
		}
		if (SaveData.Quests.Length - 1 < questId)
		{
			Array.Resize(ref SaveData.Quests, questId + 1);
		}
		return SaveData.Quests[questId];
	}

	/// <summary>
	/// Indexed directly by dungeonId, unlike stars, which use three slots per dungeon.
	/// </summary>
	public void SetDungeonCompleteValue(int dungeonId, bool value, bool save)
	{
		if (SaveData.DungeonsCompleted == null)
		{
			SaveData.DungeonsCompleted = new bool[0];
		}
		if (SaveData.DungeonsCompleted.Length - 1 < dungeonId)
		{
			Array.Resize(ref SaveData.DungeonsCompleted, dungeonId + 1);
		}
		SaveData.DungeonsCompleted[dungeonId] = value;
		if (save)
		{
			Save();
		}
	}
	public bool GetDungeonCompleteValue(int dungeonId)
	{
		if (SaveData.DungeonsCompleted == null)
		{
			SaveData.DungeonsCompleted = new bool[0];
		}
		if (SaveData.DungeonsCompleted.Length - 1 < dungeonId)
		{
			Array.Resize(ref SaveData.DungeonsCompleted, dungeonId + 1);
		}
		return SaveData.DungeonsCompleted[dungeonId];
	}

	/// <summary>
	/// Adds value to the stored attempt count rather than replacing it, and saves by default.
	/// </summary>
	public void AddDungeonAttempt(int dungeonId, int value, bool save = true)
	{
		if (SaveData.DungeonsAttempts == null)
		{
			SaveData.DungeonsAttempts = new int[0];
		}
		if (SaveData.DungeonsAttempts.Length - 1 < dungeonId)
		{
			Array.Resize(ref SaveData.DungeonsAttempts, dungeonId + 1);
		}
		SaveData.DungeonsAttempts[dungeonId] += value;
		if (save) { Save(); }
	}

	public int GetDungeonAttempts(int dungeonId)
	{
		if (SaveData.DungeonsAttempts == null)
		{
			SaveData.DungeonsAttempts = new int[0];
		}
		if (SaveData.DungeonsAttempts.Length - 1 < dungeonId)
		{
			Array.Resize(ref SaveData.DungeonsAttempts, dungeonId + 1);
		}
		return SaveData.DungeonsAttempts[dungeonId];
	}

	/// <summary>
	/// Recomputes each dungeon's earned stars from the current save and quest presets, and unlocks
	/// stars 0 through count-1 by list position. UnlockStar is called with saving off, so the whole
	/// pass writes at most once at the end, and only if some star was newly unlocked.
	/// </summary>
	public void RefreshSaveStarsUnlocked(DungeonsManager dungeonManager = null, QuestPresetsSO questPresets = null)
	{
		if (dungeonManager == null)
		{
			dungeonManager = Resources.Load<DungeonsManager>("DungeonsManager");
		}
		if (questPresets == null)
		{
			questPresets = Resources.Load<QuestPresetsSO>("QuestPresetsSO");
		}
		bool change = false;
		DungeonSO dungeon;

		for (int i = 0; i < dungeonManager.dungeons.Count; i++)
		{
			dungeon = dungeonManager.dungeons[i];

			int starCount = dungeon.GetStarsCount(SaveData, questPresets);
			for (int starNum = 0; starNum < starCount; starNum++)
			{
				if (UnlockStar(i, starNum, false))
				{
					change = true;
				}
			}
		}

		if (change)
		{
			Save();
		}
	}

	/// <summary>
	/// Returns the stored count without applying regeneration; GetBreadsToAddCount gives the
	/// pending amount.
	/// </summary>
	public int GetBreadCount()
	{
		return SaveData.breadCount;
	}

	/// <summary>
	/// Subscribers are refilled to the maximum before value is applied. Otherwise, gaining bread,
	/// or spending from a full supply, restarts the regeneration clock. The result is then clamped
	/// to 0 through the maximum.
	/// </summary>
	public void AddBread(int value, bool saveNow = false)
	{
		if (SaveData.PlyStats.IsSubscribe)
		{
			SaveData.breadCount = Declarations.MAX_BREAD_COUNT;
		}
		else if (value > 0)
		{
			SaveData.timeSinceLastBread = DateTime.Now;
		}
		else if (SaveData.breadCount >= Declarations.MAX_BREAD_COUNT)
		{
			SaveData.timeSinceLastBread = DateTime.Now;
		}

		SaveData.breadCount = Mathf.Clamp((SaveData.breadCount + value), 0, Declarations.MAX_BREAD_COUNT);
		if (saveNow) Save();

		if (SaveData.breadCount < Declarations.MAX_BREAD_COUNT)
		{
			// The refill notice is scheduled only for the in-town amount. It is set when less than
			// 20% of the maximum is missing; for example, if the maximum is 10 and 9 remain, 1/10
			// is below 0.2, so it fires after one wait period.
			if (value == Declarations.BREAD_ADD_INTOWN_COUNT) // только при ходьбе в городе сразу ставить уведомление. Если стоим сразу по времени
			{
				int needAdd = Declarations.MAX_BREAD_COUNT - SaveData.breadCount;
				if (((float)needAdd / Declarations.MAX_BREAD_COUNT) < 0.2f) // уведомления только если надо быстренько (5-5) хлеба
				{
					LocalPushNotify.Instance.ScheduleBakerMax(Declarations.BREAD_WAIT_TIME * needAdd);
				}
				else
				{
					LocalPushNotify.Instance.CancelBakerMax();
				}
			}
		}
		else
		{
			LocalPushNotify.Instance.CancelBakerMax();
		}
	}

	/// <summary>
	/// Whole regeneration periods elapsed since the last bread timestamp, rounded down: 125 seconds
	/// with a 60-second wait gives 2.
	/// </summary>
	public int GetBreadsToAddCount()
	{
		int val = 0;
        DateTime lastTime = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.timeSinceLastBread;
        TimeSpan diff = DateTime.Now - lastTime;
        int timeToFull = (int)diff.TotalSeconds;
        val = timeToFull / Declarations.BREAD_WAIT_TIME;
        return val;
	}

	//------------------- HAX
	[ContextMenu("HAX_SetBread_0")]
	void HAX_SetBread_0()
	{
		// Each of these goes through AddBread, so bread timestamps and refill notifications update
		// as for a normal change.
		AddBread(-GetBreadCount());
	}

	[ContextMenu("HAX_SetBread_1")]
	void HAX_SetBread_1()
	{
		AddBread(-(GetBreadCount() - 1));
	}

	[ContextMenu("HAX_SetBread_MAX")]
	void HAX_SetBread_MAX()
	{
		AddBread(Declarations.MAX_BREAD_COUNT);
	}
	//---------------------------------

	[ContextMenu("Delete Save")]
    public void DeleteSave()
    {
		// With no main file it returns early, so a leftover backup file is not deleted in that
		// case.
		if(File.Exists(Application.persistentDataPath + PlayerDataPath) == false)
        {
			Debug.Log("NO FILE, cant delete: "+ (Application.persistentDataPath + PlayerDataPath));
            return;
        }
        File.Delete(Application.persistentDataPath + PlayerDataPath);
        File.Delete(Application.persistentDataPath + SaveBackupPath);
        Debug.Log("DELETED: " + (Application.persistentDataPath + PlayerDataPath));
    }

	[ContextMenu("Show Save Path")]
	void ShowSavePath()
	{
		Debug.Log("SAVE PATH: " + (Application.persistentDataPath + PlayerDataPath));
	}

	[ContextMenu("Reset gold")]
	void ResetGold()
	{
		// Changes only the in-memory save; it reaches the disk with the next Save.
		SaveData.PlyStats.StatsMoney = 0;
	}

	[ContextMenu("Reset diamonds")]
	void ResetDiamonds()
	{
		SaveData.PlyStats.StatsDiamonds = 0;
	}
}
