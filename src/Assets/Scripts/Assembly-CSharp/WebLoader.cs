/*
 * Downloads four CSV data sets when LoadWWW is set. Start launches one coroutine per set, and the
 * coroutines run independently and can finish in any order. Each one waits for its WWW request,
 * stores the response text in its public string field, or an empty string on error, and asks the
 * matching preset object to reload from CSV only when that text is non-empty. The player-data
 * loader also reloads PlayerLogic's stats. The main-data loader also copies the reloaded values
 * into static Declarations fields.
 */
using UnityEngine;
using System.Collections;

public class WWWLoader : MonoBehaviourSingleton<WWWLoader>
{
	public EnemyPresetsManager EnemyPresets;
	public ItemsPresetsManager ItemsPresets;
	public PlayerStatsSO PlayerStatsPresets;
	public MainDataSO MainDataPresets;

	[HideInInspector]
	public string EnemyData = string.Empty;
	[HideInInspector]
	public string ItemsData = string.Empty;
	[HideInInspector]
	public string PlayerData = string.Empty;
	[HideInInspector]
	public string MainData = string.Empty;

	public bool LoadWWW = false;

	/// <summary>
	/// The way of way.
	/// 1. Requiest File
	/// 2. After complite check www data and string to empty in ZERO
	/// 3. Load CSV
	/// </summary>
	void Start()
	{
		// When LoadWWW is false, no request is made and all four strings stay empty.
		if (LoadWWW) {
			StartCoroutine (loadEnemtData ());
			StartCoroutine (loadItemData ());
			StartCoroutine (loadPlayerData ());
			StartCoroutine (loadMainDataa ());
		}
	}
	
	IEnumerator loadEnemtData()
	{
		WWW www = new WWW("http://content.example/diablo/EnemiesDataFile.csv");
        yield return www;
		
		EnemyData = string.Empty;
		// A request error yields an empty string, so a failed download leaves the presets
		// untouched. A successful download with an empty body is also skipped.
		EnemyData = string.IsNullOrEmpty (www.error) ? www.text : string.Empty;
		if (EnemyData != string.Empty) {
			EnemyPresets.LoadEnemiesFromCSV (true);
		}
	}
	IEnumerator loadItemData()
	{
		WWW www = new WWW("http://content.example/diablo/ItemsDataFile.csv");
        yield return www;
		
		ItemsData = string.Empty;
		ItemsData = string.IsNullOrEmpty (www.error) ? www.text : string.Empty;
		if (ItemsData != string.Empty) {
			ItemsPresets.LoadItemsFromCSV (true);
		}
	}
	IEnumerator loadPlayerData()
	{
		WWW www = new WWW("http://content.example/diablo/PlayerStatsDataFile.csv");
        yield return www;
		
		PlayerData = string.Empty;
		PlayerData = string.IsNullOrEmpty (www.error) ? www.text : string.Empty;
		if (PlayerData != string.Empty) {
			PlayerStatsPresets.LoadItemsFromCSV(true);
			// Player stats are reloaded after the presets so the player picks up the new values.
			MonoBehaviourSingleton<PlayerLogic>.Instance.ReloadPlayerStats();
		}
	}
	IEnumerator loadMainDataa()
	{
		WWW www = new WWW("http://content.example/diablo/MainData.csv");
        yield return www;
		
		MainData = string.Empty;
		MainData = string.IsNullOrEmpty (www.error) ? www.text : string.Empty;
		if (MainData != string.Empty) {
			MainDataPresets.LoadItemsFromCSV(true);
			// These copies happen after LoadItemsFromCSV, so Declarations receives the values just
			// reloaded from the downloaded data.
			Declarations.MoneyToDiam 						= MainDataPresets.MoneyToDiam;
			Declarations.DiamondPricePerMinute 				= MainDataPresets.DiamondPricePerMinute;
			
			Declarations.MAX_BREAD_COUNT 					= MainDataPresets.MaxBreadCount;
			Declarations.BREAD_WAIT_TIME 					= MainDataPresets.BreadWaitTime;
			Declarations.BREAD_DIAMOND_COST 				= MainDataPresets.BreadDiamondCost;
			Declarations.BREAD_MOVES_COUNT 					= MainDataPresets.BreadMovesCount;
			Declarations.BREAD_ADD_INGAMEPLAY_COUNT 		= MainDataPresets.BreadAddCount;
			
			Declarations.DIAMONDS_1							= MainDataPresets.DIAMONDS_1;
			Declarations.DIAMONDS_2							= MainDataPresets.DIAMONDS_2;
			Declarations.DIAMONDS_3							= MainDataPresets.DIAMONDS_3;
			
			Declarations.CHEST_SILVER_DIAM_COST				= MainDataPresets.CHEST_SILVER_DIAM_COST;
			Declarations.CHEST_GOLD_DIAM_COST				= MainDataPresets.CHEST_GOLD_DIAM_COST;
			Declarations.CHEST_AMETHYST_DIAM_COST			= MainDataPresets.CHEST_AMETHYST_DIAM_COST;
		}
	}
}
