/*
 * Holds the player's saved progress and settings and controls its own binary serialization through
 * ISerializable. GetObjectData writes each field under a fixed string key, and the deserializing
 * constructor reads them back by the same keys. Version is read with no fallback, so a save
 * without it fails to load at all. Every other field goes through ReadValue, which keeps the
 * field's initializer value when a key is absent or can't be cast, so saves written before a key
 * existed still load. After reading, null lists are replaced with empty ones and GameStatistics is
 * forced to nine entries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

[Serializable]
public class SaveData : ISerializable {
	
	/* LIST OF VALUE */
	public int					PlayerPortraitId;
	public float 				Version 		= 1f;
	public bool					Sfx 			= true;
	public bool					Music 			= true;
	public PlayerStats 			PlyStats 		= new PlayerStats();
	public PlayerBackpack		PlyPack 		= new PlayerBackpack();
	public bool[] 				DungeonsCompleted 		= new bool[0];
	public int[]				Quests					= new int[0];
	public bool[]				QuestIsCompleted		= new bool[0];
	public bool[]				StarsUnlocked			= new bool[0];
	public bool[]				StarsRewardsCollected	= new bool[0];
	public string 				PlayerName 		= "Player";
	public bool[]				HeroesUnlocked = new bool[0];
	public bool[]				NotesUnlocked = new bool[0];
	public bool[]				MonstersUnlocked = new bool[0];
	public int[]				GameStatistics = new int[0];
	public bool[]				tutorials = new bool[0];
	public bool[]				magicsUnlocked = new bool[0];
	public int					currentMagicUnlockId = -1;
	public DateTime				currentMagicUnlockTime = DateTime.MinValue;

	public List<ItemShopTimeData>	itemsShopTimeDatas = new List<ItemShopTimeData>();
	public DateTime					itemsShopExpirationTime = new DateTime();

	public int breadCount = Declarations.MAX_BREAD_COUNT;
	/// <summary>
	/// BreadTimer subtracts this from DateTime.Now; with MaxValue the elapsed time is negative, so
	/// integer division gives zero breads to add until a real timestamp is stored.
	/// </summary>
	public DateTime timeSinceLastBread = DateTime.MaxValue;
	public List<PushNotificationEntry> RegisteredPushes = new List<PushNotificationEntry>();
	public int[]				DungeonsAttempts		= new int[0];
	/*-----------------------------*/

	public SaveData() {

	}

	// SERIALIZER
	public SaveData(SerializationInfo info, StreamingContext context) {
		/* LIST OF VALUE */		
		Version 			= (float)info.GetValue("m_version", typeof(float));
		// An exception in any step below skips every later assignment. Those fields keep their
		// initializer values, and the error is only logged.
		try {
			PlyStats		= ReadValue(info, "m_ply_stats", PlyStats);
			PlyPack			= ReadValue(info, "m_ply_pack", PlyPack);

			// A stored pack can come back with null lists, so they are replaced with empty ones
			// before other code adds to them.
			if (PlyPack.chestsData == null) {
				PlyPack.chestsData = new List<ChestData>();
			}
			if (PlyPack.itemsData == null) {
				PlyPack.itemsData = new List<ItemData>();
			}


			// Each call passes the field's current initializer value as the fallback. For example,
			// Sfx stays true if "m_sfx" is absent.
			PlayerPortraitId	= ReadValue(info, "m_player_id", PlayerPortraitId);
			HeroesUnlocked		= ReadValue(info, "m_heroes", HeroesUnlocked);
			NotesUnlocked		= ReadValue(info, "m_notes", NotesUnlocked);
			MonstersUnlocked	= ReadValue(info, "m_monsters", MonstersUnlocked);
			Sfx 				= ReadValue(info, "m_sfx", Sfx);
			Music				= ReadValue(info, "m_music", Music);
			DungeonsCompleted	= ReadValue(info, "m_dungs", DungeonsCompleted);
			Quests				= ReadValue(info, "m_quests", Quests);
			QuestIsCompleted	= ReadValue(info, "m_questsCompleted", QuestIsCompleted);
			StarsUnlocked		= ReadValue(info, "m_starsUnlocked", StarsUnlocked);
			StarsRewardsCollected= ReadValue(info, "m_starsRewards", StarsRewardsCollected);
			GameStatistics		= ReadValue(info, "m_gameStats", GameStatistics);
			tutorials			= ReadValue(info, "m_tuts", tutorials);
			magicsUnlocked		= ReadValue(info, "m_mgsUnlk", magicsUnlocked);

			currentMagicUnlockId = ReadValue(info, "m_currMagicId", currentMagicUnlockId);
			currentMagicUnlockTime = ReadValue(info, "m_currMagicTime", currentMagicUnlockTime);

			itemsShopTimeDatas	= ReadValue(info, "m_ishopDatas", itemsShopTimeDatas);
			// ReadValue returns a stored null as null, not the fallback, so reference-typed fields
			// need this extra check.
			if (itemsShopTimeDatas == null) {
				itemsShopTimeDatas = new List<ItemShopTimeData>();
			}
			itemsShopExpirationTime = ReadValue(info, "m_ishopTime", itemsShopExpirationTime);

			// Keeps GameStatistics at exactly nine slots. Null becomes nine zeros. Array.Resize
			// pads shorter arrays with zeros and truncates longer ones: 7 entries gain two zeros,
			// 12 lose their last three.
			if (GameStatistics == null) {
				GameStatistics = new int[9];
			}

			if (GameStatistics.Length != 9) {
				Array.Resize(ref GameStatistics, 9);
			}

			breadCount = ReadValue(info, "m_bCnt", breadCount);
			timeSinceLastBread = ReadValue(info, "m_bTime", timeSinceLastBread);

			RegisteredPushes = ReadValue(info, "m_regPshs", RegisteredPushes);
			if (RegisteredPushes == null) {
				RegisteredPushes = new List<PushNotificationEntry>();
			}

			DungeonsAttempts	= ReadValue(info, "m_dungAts", DungeonsAttempts);

		}catch (Exception) {
			Debug.LogError("Loading Save ERROR");
		}
		
	}

	/// <summary>
	/// Returns the stored value cast to T, or the given fallback if GetValue throws (key missing)
	/// or the cast fails. Either way it logs a warning naming the key.
	/// </summary>
	private static T ReadValue<T>(SerializationInfo info, string key, T fallback) {
		try {
			return (T)info.GetValue(key, typeof(T));
		} catch (Exception) {
			Debug.LogWarning("Loading Save: value not read " + key);
			return fallback;
		}
	}

	/// <summary>
	/// Keys here must match the ones the constructor reads. Values are looked up by name, so order
	/// doesn't matter, but renaming a key makes older saves fall back to the default for that
	/// field.
	/// </summary>
	public void GetObjectData(SerializationInfo info, StreamingContext context) {
		
		info.AddValue("m_version",			Version);
		info.AddValue("m_sfx",				Sfx);
		info.AddValue("m_music",			Music);

		info.AddValue("m_player_id",		PlayerPortraitId);
		info.AddValue("m_heroes",			HeroesUnlocked);
		info.AddValue("m_notes",			NotesUnlocked);
		info.AddValue("m_monsters",			MonstersUnlocked);

		info.AddValue("m_ply_stats",		PlyStats);
		info.AddValue("m_ply_pack",			PlyPack);
		info.AddValue("m_dungs",			DungeonsCompleted);
		info.AddValue("m_quests",			Quests);
		info.AddValue("m_questsCompleted",	QuestIsCompleted);
		info.AddValue("m_starsUnlocked",	StarsUnlocked);
		info.AddValue("m_starsRewards",		StarsRewardsCollected);
		info.AddValue("m_gameStats",		GameStatistics);
		info.AddValue("m_tuts",				tutorials);
		info.AddValue("m_mgsUnlk",			magicsUnlocked);

		info.AddValue("m_ishopDatas",		itemsShopTimeDatas);
		info.AddValue("m_ishopTime", 		itemsShopExpirationTime);

		info.AddValue("m_bCnt",				breadCount);
		info.AddValue("m_bTime", 			timeSinceLastBread);

		info.AddValue("m_currMagicId",		currentMagicUnlockId);
		info.AddValue("m_currMagicTime",	currentMagicUnlockTime);

		info.AddValue("m_regPshs",RegisteredPushes);

		info.AddValue("m_dungAts",			DungeonsAttempts);

	}

	/// <summary>
	/// Reports only the version, not the rest of the save.
	/// </summary>
	public override string ToString() {
		return string.Format ("SaveData: \n-Version: " + Version + "\n");
	}
}
