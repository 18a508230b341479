/*
 * Holds the game's economy numbers: money-to-diamond rate, bread limits and timing, diamond pack
 * sizes and chest prices. LoadItemsFromCSV replaces the inspector defaults below with values from
 * a two-column table, read from either the downloaded WWWLoader text or the itemsCSV asset.
 */
using System.Globalization;
using UnityEngine;

[CreateAssetMenu]
public class MainDataSO : ScriptableObject 
{
	public TextAsset itemsCSV;

	[Header("Economy")]
	public float MoneyToDiam = 0.1f;
	public float DiamondPricePerMinute = 0.75f;

	[Header("Bread")]
	public int MaxBreadCount = 250;
	public int BreadWaitTime = 60;
	public int BreadDiamondCost = 25;
	public int BreadMovesCount = 1;
	public int BreadAddCount = 25;

	[Header("Diamond packs")]
	public int DIAMONDS_1 = 400;
	public int DIAMONDS_2 = 2500;
	public int DIAMONDS_3 = 6000;

	[Header("Chests")]
	public int CHEST_SILVER_DIAM_COST = 350;
	public int CHEST_GOLD_DIAM_COST = 700;
	public int CHEST_AMETHYST_DIAM_COST = 3000;

	public void LoadItemsFromCSV(bool fromWWW){
		// With no asset set, it returns before reading anything, even for the downloaded text, so
		// the defaults stay.
		if(itemsCSV == null)
			return;
		string[,] split = null;
		if(fromWWW){
			split = CellLevelEditorHelper.loadCSVText(MonoBehaviourSingleton<WWWLoader>.Instance.MainData,",");
		} else {
			split = CellLevelEditorHelper.loadCSV(itemsCSV,",");
		}

		// Rows 0 to 12 follow the field order and each value comes from column 1. Floats parse
		// with the invariant culture, so a decimal point reads the same in any locale.
		MoneyToDiam = float.Parse(split[0,1], CultureInfo.InvariantCulture);
		DiamondPricePerMinute = float.Parse(split[1,1], CultureInfo.InvariantCulture);
		MaxBreadCount = System.Convert.ToInt32(split[2,1]);
		BreadWaitTime = System.Convert.ToInt32(split[3,1]);
		BreadDiamondCost = System.Convert.ToInt32(split[4,1]);
		BreadMovesCount = System.Convert.ToInt32(split[5,1]);
		BreadAddCount = System.Convert.ToInt32(split[6,1]);
		DIAMONDS_1 = System.Convert.ToInt32(split[7,1]);
		DIAMONDS_2 = System.Convert.ToInt32(split[8,1]);
		DIAMONDS_3 = System.Convert.ToInt32(split[9,1]);
		CHEST_SILVER_DIAM_COST = System.Convert.ToInt32(split[10,1]);
		CHEST_GOLD_DIAM_COST = System.Convert.ToInt32(split[11,1]);
		CHEST_AMETHYST_DIAM_COST = System.Convert.ToInt32(split[12,1]);
	}
}
