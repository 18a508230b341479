using System;
using System.Collections.Generic;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif



[CreateAssetMenu]
public class PlayerStatsSO : ScriptableObject 
{
	public bool forceLoadNewItems;
	public TextAsset itemsCSV;

	public bool resetLevels;
	public bool loadFromCsv;
	public bool saveToCsv;
	
	[Header("Hero Avatars")]
	public List<HeroInfo> heroInfos = new List<HeroInfo>();
	
	[Header("Player Starting Stats")]
	public int baseAttack = 30;
	public int baseHealth = 	30;
	public int baseMana = 	30;
	public int baseResetCostPerLevel = 10;
	
	[Header("Starting Backpack")]
	public Vector2[] chest_slotId_ItemId = new Vector2[] { new Vector2(0,70000  ) ,new Vector2(1,0),new Vector2(2,0)};
	public Vector2[] backpack_slotId_ItemId = new Vector2[] {new Vector2(0,10047) ,new Vector2(1,0),new Vector2(2,0),new Vector2(3,0),new Vector2(4,0),new Vector2(5,0) };
	public Vector2[] magic_slotId_ItemId = new Vector2[] {new Vector2(2,0) ,new Vector2(3,0),new Vector2(4,0)};
	public Vector2[] inventory_slotId_ItemId = new Vector2[] { new Vector2(0,0) ,new Vector2(1,10009),new Vector2(5,20093),new Vector2(6,20000),new Vector2(7,20032),new Vector2(8,20062)};

	[Header("Levels")]
	[Tooltip("Punkty do rozdysponowania dla statystyk na kazdy level")]
	public int PointsPerLevel = 3;
	[Tooltip("Experience needed to go to level 2")]
	public int baseExp = 1000;
	[Tooltip("Levels count in array")]
	public int levelsCount = 100;
	
	public int[] Levels = new int[] { 1000, 1100, 1200, 1300, 1400, 1500, 2000, 2100, 2200, 2500, 3000, 3500, 3700, 4000, 5000, 6000, 7000, 8000, 9000, 10000, 12000, 16000 };

	[ContextMenu("ResetLevels")]
	void FillLevelsEditor(){
		Levels = new int[levelsCount];
		Levels[0] = baseExp;
		for (int i = 1; i < Levels.Length; ++i)
			Levels[i] = Mathf.RoundToInt(baseExp + baseExp*i*i);
	}

	public void LoadItemsFromCSV(bool fromWWW){
		if(itemsCSV == null)
			return;
		string[,] split = null;
		if(fromWWW){
			split = CellLevelEditorHelper.loadCSVText(MonoBehaviourSingleton<WWWLoader>.Instance.PlayerData,",");
		} else {
			split = CellLevelEditorHelper.loadCSV(itemsCSV,",");
		}

		baseAttack = System.Convert.ToInt32(split[0,1]);
		baseHealth = System.Convert.ToInt32(split[1,1]);
		baseMana = System.Convert.ToInt32(split[2,1]);
		baseResetCostPerLevel = System.Convert.ToInt32(split[3,1]);
		PointsPerLevel = System.Convert.ToInt32(split[4,1]);
		baseExp = System.Convert.ToInt32(split[5,1]);
	}
	private void SaveItemsToCSV(){
		if(itemsCSV == null)
			return;
		var stringArray = new string[6,2] 
		{
			{"PlayerAttack","", },
			{"PlayerHealth","", },
			{"PlayerMana","", },
			{"ResetCostPerLevel","", },
			{"PointsPerLevel","",},
			{"BaseExp","", },
		};
		stringArray[0,1] = baseAttack.ToString();
		stringArray[1,1] = baseHealth.ToString();
		stringArray[2,1] = baseMana.ToString();
		stringArray[3,1] = baseResetCostPerLevel.ToString();
		stringArray[4,1] = PointsPerLevel.ToString();
		stringArray[5,1] = baseExp.ToString();


		CellLevelEditorHelper.saveCSV(stringArray,itemsCSV,",");
	}
	
	void OnValidate()
	{
		if (saveToCsv)
		{
			saveToCsv = false;
			SaveItemsToCSV();
		}
		
		if (loadFromCsv)
		{
			loadFromCsv = false;
			LoadItemsFromCSV(false);
		}

		if(resetLevels)
		{
			resetLevels = false;
			FillLevelsEditor();
		}
	}
}
