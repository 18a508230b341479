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
		try {
			PlyStats		= (PlayerStats)info.GetValue("m_ply_stats", typeof(PlayerStats));	
			PlyPack			= (PlayerBackpack)info.GetValue("m_ply_pack", typeof(PlayerBackpack));

			if (PlyPack.chestsData == null) {
				PlyPack.chestsData = new List<ChestData>();
			}
			if (PlyPack.itemsData == null) {
				PlyPack.itemsData = new List<ItemData>();
			}


			PlayerPortraitId	= (int)info.GetValue("m_player_id", typeof(int));
			HeroesUnlocked		= (bool[])info.GetValue("m_heroes", typeof(bool[]));
			NotesUnlocked		= (bool[])info.GetValue("m_notes", typeof(bool[]));
			MonstersUnlocked	= (bool[])info.GetValue("m_monsters", typeof(bool[]));
			Sfx 				= (bool)info.GetValue("m_sfx", typeof(bool));
			Music				= (bool)info.GetValue("m_music", typeof(bool));
			DungeonsCompleted	= (bool[])info.GetValue("m_dungs", typeof(bool[]));
			Quests				= (int[])info.GetValue("m_quests", typeof(int[]));
			QuestIsCompleted	= (bool[])info.GetValue("m_questsCompleted", typeof(bool[]));
			StarsUnlocked		= (bool[])info.GetValue("m_starsUnlocked", typeof(bool[]));
			StarsRewardsCollected= (bool[])info.GetValue("m_starsRewards", typeof(bool[]));
			GameStatistics		= (int[])info.GetValue("m_gameStats", typeof(int[]));
			tutorials			= (bool[])info.GetValue("m_tuts", typeof(bool[]));
			magicsUnlocked		= (bool[])info.GetValue("m_mgsUnlk", typeof(bool[]));

			currentMagicUnlockId = (int)info.GetValue("m_currMagicId", typeof(int));
			currentMagicUnlockTime = (DateTime)info.GetValue("m_currMagicTime", typeof(DateTime));

			itemsShopTimeDatas	= (List<ItemShopTimeData>)info.GetValue("m_ishopDatas", typeof(List<ItemShopTimeData>));
			if (itemsShopTimeDatas == null) {
				itemsShopTimeDatas = new List<ItemShopTimeData>();
			}
			itemsShopExpirationTime = (DateTime)info.GetValue("m_ishopTime", typeof(DateTime));

			if (GameStatistics == null) {
				GameStatistics = new int[9];
			}

			if (GameStatistics.Length != 9) {
				Array.Resize(ref GameStatistics, 9);
			}

			breadCount = (int)info.GetValue("m_bCnt", typeof(int));
			timeSinceLastBread = (DateTime)info.GetValue("m_bTime", typeof(DateTime));

			RegisteredPushes = (List<PushNotificationEntry>)info.GetValue("m_regPshs",typeof(List<PushNotificationEntry>));
			if (RegisteredPushes == null) {
				RegisteredPushes = new List<PushNotificationEntry>();
			}

			DungeonsAttempts	= (int[])info.GetValue("m_dungAts", typeof(int[]));

		}catch (Exception) {
			Debug.LogError("Loading Save ERROR");
		}
		
	}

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

	public override string ToString() {
		return string.Format ("SaveData: \n-Version: " + Version + "\n");
	}
}
