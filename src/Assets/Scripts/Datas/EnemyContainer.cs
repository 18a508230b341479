/*
 * Parses a CSV text asset into a list of enemy records and looks them up by integer id. LoadData
 * splits the text into lines, skips the header row and blank or short rows, and adds one EnemyData
 * per row unless that id is already present, so the first row with an id wins. Each EnemyData
 * holds identity and attack type, and its numeric stats sit in an EnemyInfo. Both classes can read
 * fixed CSV column positions or be built from a preset, with stats scaled by level.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class EnemyContainer : MonoBehaviourSingleton<EnemyContainer> {
	public TextAsset TextData;  // Just to open csv file
	public string Data = string.Empty;
	
	public List<EnemyData> ArryEnemies = new List<EnemyData>();	
	
	void Awake(){

	}
	
	// just get all data
	public void LoadData () {
		// Each call appends to ArryEnemies, so calling it again adds nothing and logs a duplicate
		// error for every id.
		Data = TextData.text;
		
		string[] lines = Data.Split(new String[] { "\n" },StringSplitOptions.None);
		// first line on each file indicates the form with all the variable		
		// so that's why we start in the 1
		
		for( int i = 1; i < lines.Length ; i++){			
			string[] columns = lines[i].Split(new String[] { "," }, StringSplitOptions.None);
			
			// Skips lines with an empty third column, such as the empty string after a trailing
			// newline.
			if(columns.Length < 3 || columns[2].Length == 0 )continue;
			
			int idEnemy = Convert.ToInt32(columns[0]);
			
			// This lookup rejects duplicate ids.
			EnemyData enemy = GetEnemy(idEnemy, true);
			
			if(enemy == null)
				ArryEnemies.Add ( new EnemyData (columns));					
			else
				Debug.LogError("EnemyContainer Enemy with ID: "+ idEnemy + " already exist");			
		}			
	}
	
	/// <summary>
	/// Linear scan that returns the first entry with a matching Id, or null when none matches;
	/// check only controls whether a miss is logged.
	/// </summary>
	public EnemyData GetEnemy( int id , bool check = true){
		for ( int i=0; i < ArryEnemies.Count; i++)
			if(ArryEnemies[i].Id == id)return ArryEnemies[i];
			
		if(check)Debug.LogError("EnemyContainer GetEnemy No enemt with id" + id);
			return null;
	}
	
}

public class EnemyData
{
	public int Id;
	
	public string Name = string.Empty;
	public string IconName = string.Empty;	
	
	public EnemyBeh.E_TYPE  Type ;
	
	public EnemyInfo Info;
	
	public EnemyData( EnemyPreset enemyPreset , int level, float scaleFactor)
	{
		Id = enemyPreset.id;
		Name = enemyPreset.cellName;
		IconName = enemyPreset.cellName;
		Type = enemyPreset.attackType;
		Info = new EnemyInfo(enemyPreset, level, scaleFactor);		
	}

	public EnemyData(string[] data)
	{
		Id = Convert.ToInt32(data[0]);		
		Name = data[1];
		IconName = data[2];		
		
		// Column 4 is the attack type: 0 maps to CLOSE and 1 to RANGE. Any other value leaves Type
		// at the enum's default.
		int typeInt = Convert.ToInt32(data[4]);
		
		if(typeInt == 0)
			Type = EnemyBeh.E_TYPE.CLOSE;
		if(typeInt == 1)
			Type = EnemyBeh.E_TYPE.RANGE;
		
		Info = new EnemyInfo(data);		
	}
	
	/// <summary>
	/// Returns 0 when all four elemental damages are zero. Otherwise it returns 1 for fire, 2 for
	/// poison, 3 for ice or 4 for lightning, whichever is largest. Ties go to the earlier element,
	/// so fire 5 and ice 5 returns 1.
	/// </summary>
	public int GetStrongerProperty()
	{
		if(Info.DmgFire==0 && Info.DmgPoison==0 && Info.DmgIce==0 && Info.DmgLighting==0)
			return 0;
		if(Info.DmgFire>=Info.DmgPoison && Info.DmgFire>=Info.DmgIce && Info.DmgFire>=Info.DmgLighting)
			return 1;
		if(Info.DmgPoison>=Info.DmgFire && Info.DmgPoison>=Info.DmgIce && Info.DmgPoison>=Info.DmgLighting)
			return 2;
		if(Info.DmgIce>=Info.DmgFire && Info.DmgIce>=Info.DmgPoison && Info.DmgIce>=Info.DmgLighting)
			return 3;
		if(Info.DmgLighting>=Info.DmgFire && Info.DmgLighting>=Info.DmgPoison && Info.DmgLighting>=Info.DmgIce)
			return 4;
		
		Debug.LogError("EnemyData GetStrongerProperty" + Info.DmgFire + " " + Info.DmgPoison + " " + Info.DmgIce + " " + Info.DmgLighting);
		return 0;
	}
}

public class EnemyInfo
{
	public int Health;
	public int Damage;
	public int DmgFire=0;
	public int DmgIce=0;
	public int DmgPoison=0;
	public int DmgLighting=0;
	public int Armor=0;
	public int DefFire=0;
	public int DefIce=0;
	public int DefPoison=0;
	public int DefLighting=0;
	public int Exp=0;
	
	public EnemyInfo( EnemyPreset enemyPreset , int level, float scaleFactor)
	{
		// Bosses and the E_ORB and E_Hive_1 enemy types keep the preset stats unscaled.
		if( enemyPreset.attackType == EnemyBeh.E_TYPE.BOSS ||
			enemyPreset.enemyType == Cell.ENEMYTYPE.E_ORB||
			enemyPreset.enemyType == Cell.ENEMYTYPE.E_Hive_1)
		{
			Health = enemyPreset.health;
			Damage = enemyPreset.damage;
			Armor = enemyPreset.armor;
			DmgFire = enemyPreset.fireDmg;
			DmgIce = enemyPreset.iceDmg;
			DmgPoison = enemyPreset.poisonDmg;
			DmgLighting = enemyPreset.lightingDmg;
			DefFire = enemyPreset.fireRes;
			DefIce = enemyPreset.iceRes;
			DefPoison = enemyPreset.poisonRes;
			DefLighting = enemyPreset.lightingRes;
			Exp = enemyPreset.exp;
		}
		else
		{
			// Each stat becomes base plus the rounded result of base × level × scaleFactor. For
			// example, health 100 at level 2 with factor 0.5 gives 100 + 100 = 200, and level 0
			// keeps the base value.
			Health = enemyPreset.health + Mathf.RoundToInt(enemyPreset.health * level * scaleFactor);
			Damage = enemyPreset.damage + Mathf.RoundToInt(enemyPreset.damage * level * scaleFactor);
			Armor = enemyPreset.armor + Mathf.RoundToInt(enemyPreset.armor * level * scaleFactor);
			DmgFire = enemyPreset.fireDmg + Mathf.RoundToInt(enemyPreset.fireDmg * level * scaleFactor);
			DmgIce = enemyPreset.iceDmg + Mathf.RoundToInt(enemyPreset.iceDmg * level * scaleFactor);
			DmgPoison = enemyPreset.poisonDmg + Mathf.RoundToInt(enemyPreset.poisonDmg * level * scaleFactor);
			DmgLighting = enemyPreset.lightingDmg + Mathf.RoundToInt(enemyPreset.lightingDmg * level * scaleFactor);
			DefFire = enemyPreset.fireRes + Mathf.RoundToInt(enemyPreset.fireRes * level * scaleFactor);
			DefIce = enemyPreset.iceRes + Mathf.RoundToInt(enemyPreset.iceRes * level * scaleFactor);
			DefPoison = enemyPreset.poisonRes + Mathf.RoundToInt(enemyPreset.poisonRes * level * scaleFactor);
			DefLighting = enemyPreset.lightingRes + Mathf.RoundToInt(enemyPreset.lightingRes * level * scaleFactor);
			Exp = enemyPreset.exp + Mathf.RoundToInt(enemyPreset.exp * level * scaleFactor);
		}
	}
	
	/// <summary>
	/// Reads columns 3 and 5 to 14; column 4 is read by EnemyData for the type. Exp is not in the
	/// CSV and keeps its initial value of 0.
	/// </summary>
	public EnemyInfo(string [] data)
	{		
		Health = Convert.ToInt32(data[3]);
		Damage = Convert.ToInt32(data[5]);
		
		Armor = Convert.ToInt32(data[6]);
		
		DmgFire = Convert.ToInt32(data[7]);
		DmgIce = Convert.ToInt32(data[8]);		
		DmgPoison = Convert.ToInt32(data[9]);	
		DmgLighting = Convert.ToInt32(data[10]);
		
		DefFire = Convert.ToInt32(data[11]);
		DefIce = Convert.ToInt32(data[12]);		
		DefPoison = Convert.ToInt32(data[13]);	
		DefLighting = Convert.ToInt32(data[14]);
	}
}
