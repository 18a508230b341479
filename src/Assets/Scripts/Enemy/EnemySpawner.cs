using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EnemySpawner 
{
	public Cell.ENVIROTYPE environment;
	Cell.ENVIROTYPE _environment;
	public Cell.ENEMYTYPE enemyType;
	public SpawnLogic[] spawnLogic;

	public bool resetSpawnlogic;

	public EnemySpawner (Cell.ENEMYTYPE enemyType)
	{
		this.enemyType = enemyType;
	}

	public Vector2 GetSize ()
	{
		return Helpers.GetEnemySize (this.enemyType);
	}

	/// <summary>
	/// Gets the spawn logic according to the environment and enemy type.
	/// </summary>
	/// <param name="environment">Environment.</param>
	/// <param name="enemyType">Enemy type.</param>
	public void LoadSpawnLogic (Cell.ENVIROTYPE environment, Cell.ENEMYTYPE enemyType, EnemyPresetsManager enemyPresetManager = null)
	{
		if (enemyType == Cell.ENEMYTYPE.E_NONE) {
			return;
		}
		this.enemyType = enemyType;
		// get random environment
		if (environment == Cell.ENVIROTYPE.E_NONE) 
		{
			this.environment = (Cell.ENVIROTYPE)Random.Range (1, 6);
		}
		else
		{
			this.environment = environment;
		}
		_environment = environment;
		spawnLogic = CreateSpawnLogic (environment, enemyType, enemyPresetManager);
	}


	public SpawnLogic[] CreateSpawnLogic (Cell.ENVIROTYPE environment, Cell.ENEMYTYPE enemyType, EnemyPresetsManager enemyPresetManager = null)
	{
		// if no manager is present, load it
		if (enemyPresetManager == null) 
		{
			enemyPresetManager = Resources.Load<EnemyPresetsManager>("EnemyPresetsManager");
		}
		// get the presets
		List<EnemyPreset> presets = enemyPresetManager.GetPresets (environment, enemyType);
		// create spawn logic
		var _spawnLogic = new SpawnLogic[presets.Count];
		for (int i = 0; i < _spawnLogic.Length; i++) 
		{
			_spawnLogic [i] = new SpawnLogic (presets [i].id, false, 1f, presets [i].cellName);
		}
		this.environment = _environment = environment;
		return _spawnLogic;
	}

	#if UNITY_EDITOR
	public void OnValidate ()
	{
		if (resetSpawnlogic) 
		{
			resetSpawnlogic = false;
			LoadSpawnLogic (environment, enemyType);
		}
		if (_environment != environment) 
		{
			_environment = environment;
			ReplaceSpawnLogic (environment);
		}
	}
	#endif

	/// <summary>
	/// Gets a random enemy preset
	/// </summary>
	/// <returns>The random enemy.</returns>
	/// <param name="enviroType">Enviro type.</param>
	/// <param name="enemyPresetManager">Enemy preset manager.</param>
	public EnemyPreset GetRandomEnemy (Cell.ENVIROTYPE enviroType, EnemyPresetsManager enemyPresetManager)
	{	
		EnemyPreset enemyPreset = null;
	
		List<EnemyPreset> presets = enemyPresetManager.GetPresets (enviroType, enemyType);
		if (presets.Count <= 0) 
		{
			return null;
		}

		// pick a random enemy 
		enemyPreset = presets[Random.Range (0, presets.Count)];

		return enemyPreset;
	}

	/// <summary>
	/// Gets a random enemy preset
	/// </summary>
	/// <returns>The random enemy.</returns>
	/// <param name="environment">Environment.</param>
	/// <param name="enemyPresetManager">Enemy preset manager.</param>
	public EnemyPreset GetEnemy (Cell.ENVIROTYPE environment, EnemyPresetsManager enemyPresetManager)
	{	
		EnemyPreset enemyPreset = null;

		SpawnLogic chosenSpawnLogic = null;
		// pick a random spawnlogic
		SpawnLogic[] _spawnLogic = spawnLogic;

		if (this.environment != environment) 
		{
			_spawnLogic = CreateSpawnLogic (environment, enemyType, enemyPresetManager);
			for (int i = 0; i < _spawnLogic.Length; i++) 
			{
				if (i < spawnLogic.Length) 
				{
					_spawnLogic [i].spwanProbability = spawnLogic [i].spwanProbability;
					_spawnLogic [i].isActive = spawnLogic [i].isActive;
				}
			}
			spawnLogic = _spawnLogic;
		}

		// chose an enemy from spawnlogic
		chosenSpawnLogic = SpawnLogic.GetRandomSpawn (_spawnLogic);

		// get the corresponding preset
		enemyPreset = enemyPresetManager.GetPreset (chosenSpawnLogic.idToSpawn);

		return enemyPreset;
	}

	/// <summary>
	/// Replaces the spawn logic. Used for overriding default settings
	/// </summary>
	/// <param name="environment">Environment.</param>
	public void ReplaceSpawnLogic (Cell.ENVIROTYPE environment, EnemyPresetsManager enemyPresetManager = null)
	{
		var _spawnLogic = CreateSpawnLogic (environment, enemyType, enemyPresetManager);
		for (int i = 0; i < _spawnLogic.Length; i++) 
		{
			if (i < spawnLogic.Length) 
			{
				_spawnLogic [i].spwanProbability = spawnLogic [i].spwanProbability;
				_spawnLogic [i].isActive = spawnLogic [i].isActive;
			}
		}
		this.environment = _environment = environment;
		spawnLogic = _spawnLogic;
	}
}
