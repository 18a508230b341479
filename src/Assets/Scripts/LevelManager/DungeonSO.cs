/*
 * A ScriptableObject asset that describes one dungeon: an ordered list of level slots, four enemy
 * spawners keyed by enemy size, chest spawn tables and quest ids. GenerateDungeon picks a board
 * for each slot from its pool and settles its environment. It then initializes each slot, chooses
 * its chests and one door, and finally builds the enemy instances. At play time StartDungeon
 * resets progress to the first slot, LoadNextLevelMap steps forward and IsDungeonComplete checks
 * the completion flags. Quest methods read and write the PersistenceData singleton, and the star
 * rating maps completed quests to 0–3.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[CreateAssetMenu]
public class DungeonSO : ScriptableObject
{
    /// <summary>
    /// One spawner per enemy size, shared by every level. OnEnable rebuilds any that is missing or
    /// mismatched, and GetSpawner switches its spawn logic to the environment that was asked for.
    /// </summary>
    [Header("Spawners")]
    public EnemySpawner spawner_1x1;
    public EnemySpawner spawner_2x2;
    public EnemySpawner spawner_3x3;
    public EnemySpawner spawner_Hive_1;


    [Header("Levels")]
    public List<LevelMapInfo> levels = new List<LevelMapInfo>();

    [Header("Current Level")]
    public int curLevelIndex = 0;
    public int moves = 0;
    public bool setAsCurrentDungeon;

    [Header("Chest Spawn Probability")]
    public SpawnLogic[] chestSpawners = new SpawnLogic[] {
        new SpawnLogic(-1, true, 1f, "None"),
        new SpawnLogic(70000, true, 0.1f, "chest1"),
        new SpawnLogic(70001, true, 0.05f, "chest2"),
        new SpawnLogic(70002, true, 0.025f, "chest3"),
        new SpawnLogic(70003, true, 0.0125f, "chest4")
    };

    [Header("Chest Spawn Probability - BOSS")]
    public SpawnLogic[] chestSpawnersBoss = new SpawnLogic[] {
        new SpawnLogic(70000, true, 1f, "chest1"),
        new SpawnLogic(70001, true, 0.5f, "chest2"),
        new SpawnLogic(70002, true, 0.25f, "chest3"),
        new SpawnLogic(70003, true, 0.125f, "chest4")
    };

    [Header("Quests IDs")]
    public int[] questIds = new int[0];
    public string[] tutorials = new string[0];

    public void ResetQuestsProgress()
    {
        PersistenceData persistenceData = MonoBehaviourSingleton<PersistenceData>.Instance;
        // Both the status and the value are cleared for each id, so quest progress starts over.
        for (int i = 0; i < questIds.Length; i++)
        {
            persistenceData.SetQuestStatus(questIds[i], false, false);
            persistenceData.SetQuestValue(questIds[i], 0, false);
        }
    }

    public void CompleteAllQuests()
    {
        PersistenceData persistenceData = MonoBehaviourSingleton<PersistenceData>.Instance;
        QuestPresetsSO presets = Resources.Load<QuestPresetsSO>("QuestPresetsSO");
        // Writes each quest's required value, which is enough for GetCompletedQuestsCount to count
        // it. Ids that have no preset are skipped.
        for (int i = 0; i < questIds.Length; i++)
        {
            QuestPreset qPreset = presets.GetPreset(questIds[i]);
            if (qPreset != null)
            {
                persistenceData.SetQuestValue(questIds[i], qPreset.reqValue, false);
            }
            
        }
    }

    public bool AreAllQuestsCompleted()
    {
        PersistenceData persistenceData = MonoBehaviourSingleton<PersistenceData>.Instance;
        for (int i = 0; i < questIds.Length; i++)
        {
            // A negative id counts as unfinished, so such an entry makes this return false. An
            // empty questIds array returns true.
            if (questIds[i] >= 0)
            {
                bool completed = persistenceData.GetQuestStatus(questIds[i]);
                if (completed == false)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    void OnEnable()
    {
        // Restores the default tables when the serialized arrays come back null. The values are
        // the same as the field initializers.
        if (chestSpawners == null)
        {
            chestSpawners = new SpawnLogic[] {
                new SpawnLogic(-1, true, 1f, "None"),
                new SpawnLogic(70000, true, 0.1f, "chest1"),
                new SpawnLogic(70001, true, 0.05f, "chest2"),
                new SpawnLogic(70002, true, 0.025f, "chest3"),
                new SpawnLogic(70003, true, 0.0125f, "chest4")
            };
        }

        if (chestSpawnersBoss == null)
        {
            chestSpawnersBoss = new SpawnLogic[] {
                new SpawnLogic(70000, true, 1f, "chest1"),
                new SpawnLogic(70001, true, 0.5f, "chest2"),
                new SpawnLogic(70002, true, 0.25f, "chest3"),
                new SpawnLogic(70003, true, 0.125f, "chest4")
            };
        }

        // A spawner is rebuilt if it is null or its enemyType does not match its slot, and it
        // starts with ice logic until GetSpawner retargets it.
        if (spawner_1x1 == null || spawner_1x1.enemyType != Cell.ENEMYTYPE.E_1x1)
        {
            spawner_1x1 = new EnemySpawner(Cell.ENEMYTYPE.E_1x1);
            spawner_1x1.LoadSpawnLogic(Cell.ENVIROTYPE.E_ICE, Cell.ENEMYTYPE.E_1x1, null);
        }

        if (spawner_2x2 == null || spawner_2x2.enemyType != Cell.ENEMYTYPE.E_2x2)
        {
            spawner_2x2 = new EnemySpawner(Cell.ENEMYTYPE.E_2x2);
            spawner_2x2.LoadSpawnLogic(Cell.ENVIROTYPE.E_ICE, Cell.ENEMYTYPE.E_2x2, null);
        }

        if (spawner_3x3 == null || spawner_3x3.enemyType != Cell.ENEMYTYPE.E_3x3)
        {
            spawner_3x3 = new EnemySpawner(Cell.ENEMYTYPE.E_3x3);
            spawner_3x3.LoadSpawnLogic(Cell.ENVIROTYPE.E_ICE, Cell.ENEMYTYPE.E_3x3, null);

        }

        if (spawner_Hive_1 == null || spawner_Hive_1.enemyType != Cell.ENEMYTYPE.E_Hive_1)
        {
            spawner_Hive_1 = new EnemySpawner(Cell.ENEMYTYPE.E_Hive_1);
            spawner_Hive_1.LoadSpawnLogic(Cell.ENVIROTYPE.E_ICE, Cell.ENEMYTYPE.E_Hive_1, null);
        }
    }

    public bool IsDungeonComplete()
    {
        for (int i = 0; i < levels.Count; i++)
        {
            if (levels[i].isComplete == false)
            {
                return false;
            }
        }

        return true;
    }

    public LevelMapInfo GetCurLevelMapInfo()
    {
        // Example: with 3 levels, an index of 7 becomes 2 and is stored back into curLevelIndex.
        curLevelIndex = Mathf.Clamp(curLevelIndex, 0, levels.Count - 1);

        return levels[curLevelIndex];
    }

    public void CompleteCurrentLevel()
    {
        LevelMapInfo level = this.GetCurLevelMapInfo();
        if (level != null)
        {
            level.isComplete = true;
        }
    }

    public bool LoadNextLevelMap()
    {
        LevelMapInfo level = null;
        // Advances only while a later slot exists. With 3 levels, index 2 returns false and stays
        // where it is. Initialize resets the new slot's moves and isComplete.
        if (curLevelIndex < levels.Count - 1)
        {
            curLevelIndex++;
            level = this.GetCurLevelMapInfo();
            level.Initialize(this);
            return true;
        }


        return false;
    }

    [ContextMenu("Load Random Lvls")]
    public void LoadRandomLevels()
    {
        for (int i = 0; i < levels.Count; i++)
        {
            LevelMapInfo currentLevel = levels[i];
            // Slots with an empty pool keep their current levelInfo.
            if (currentLevel.levelsPool.Count > 0)
            {
                LevelInfo lvl = currentLevel.levelInfo;
                LevelInfo nextLvl = currentLevel.levelsPool[UnityEngine.Random.Range(0, currentLevel.levelsPool.Count)];
                // Up to three rerolls try to avoid picking the same board again. A pool with a
                // single entry always keeps that board.
                for (int j = 3; lvl == nextLvl && j > 0; j--)
                {
                    nextLvl = currentLevel.levelsPool[UnityEngine.Random.Range(0, currentLevel.levelsPool.Count)];
                }

                currentLevel.levelInfo = nextLvl;
            }
        }
    }

    [ContextMenu("Generate enemies")]
    public void GenerateEnemies()
    {
        EnemyPresetsManager enemyPresetManager = Resources.Load<EnemyPresetsManager>("EnemyPresetsManager");

        foreach (LevelMapInfo currentLevel in levels)
        {
            // Initialize runs first so that levelInfo.environment matches the slot's fixed
            // environment before any presets are chosen.
            currentLevel.Initialize(this);
            currentLevel.enemies.Clear();
            foreach (SpawnInfo spawner in currentLevel.levelInfo.spawners)
            {
                EnemyInstance enemyInstance = null;
                EnemyPreset enemyPreset = null;
                // Custom enemies apply only when forced, when their environment equals the board's
                // and when that environment is not E_NONE. Otherwise the shared spawner for the
                // enemy size is retargeted to the board's environment.
                if (spawner.forceCustomEnemies && currentLevel.levelInfo.environment == spawner.customEnemies.environment && spawner.customEnemies.environment != Cell.ENVIROTYPE.E_NONE)
                {
                    enemyPreset = spawner.customEnemies.GetEnemy(currentLevel.levelInfo.environment, enemyPresetManager);
                }
                else
                {
                    enemyPreset = GetSpawner(spawner.enemyType, currentLevel.levelInfo.environment, enemyPresetManager).GetEnemy(currentLevel.levelInfo.environment, enemyPresetManager);
                }
                // Each enemy rolls its own difficulty from the slot's inclusive range.
                enemyInstance = new EnemyInstance(spawner.x, spawner.y, enemyPreset, currentLevel.GetDifficulty());

                currentLevel.enemies.Add(enemyInstance);
            }
        }
    }

    [ContextMenu("Generate Dungeon")]
    public void GenerateDungeon()
    {
        Debug.Log("Generate Dungeon");

        LoadRandomLevels();

        foreach (LevelMapInfo currentLevel in levels)
        {
            // A random environment is picked only for boards flagged forceRandomEnviro in slots
            // with no fixed environment. Int Random.Range excludes the max, so the result is an
            // enum value from 1 to 5.
            if (currentLevel.levelInfo.forceRandomEnviro && currentLevel.environment == Cell.ENVIROTYPE.E_NONE)
            {
                currentLevel.levelInfo.environment = (Cell.ENVIROTYPE)UnityEngine.Random.Range(1, 6);
            }

            // Initialize must come before GenerateChests. Without the dungeon reference,
            // GenerateChests logs an error and keeps every chest cell without assigning ids.
            currentLevel.Initialize(this);
            currentLevel.GenerateChests();
            currentLevel.GenerateDoors();
        }
        // Enemies are generated last because their presets depend on the environments settled
        // above.
        GenerateEnemies();
    }

    public void StartDungeon()
    {
        moves = 0;

        foreach (LevelMapInfo level in levels)
        {
            level.isComplete = false;
        }

        curLevelIndex = 0;
        // Only the first slot is initialized here. LoadNextLevelMap initializes each later slot as
        // play reaches it.
        LevelMapInfo currentLevel = this.GetCurLevelMapInfo();
        currentLevel.Initialize(this);
    }

    public EnemySpawner GetSpawner(Cell.ENEMYTYPE enemyType, Cell.ENVIROTYPE enviro, EnemyPresetsManager enemyPresetManager = null)
    {
        // Because each spawner is shared, a call with a different environment replaces the logic
        // already loaded in it. Enemy types without a matching field return null.
        switch (enemyType)
        {
            case Cell.ENEMYTYPE.E_1x1:
                if (spawner_1x1.environment != enviro)
                {
                    spawner_1x1.ReplaceSpawnLogic(enviro, enemyPresetManager);
                }
                return spawner_1x1;
            case Cell.ENEMYTYPE.E_2x2:
                if (spawner_2x2.environment != enviro)
                {
                    spawner_2x2.ReplaceSpawnLogic(enviro, enemyPresetManager);
                }
                return spawner_2x2;
            case Cell.ENEMYTYPE.E_3x3:
                if (spawner_3x3.environment != enviro)
                {
                    spawner_3x3.ReplaceSpawnLogic(enviro, enemyPresetManager);
                }
                return spawner_3x3;
            case Cell.ENEMYTYPE.E_Hive_1:
                if (spawner_Hive_1.environment != enviro)
                {
                    spawner_Hive_1.ReplaceSpawnLogic(enviro, enemyPresetManager);
                }
                return spawner_Hive_1;
        }

        return null;
    }

    // Returns 0,1,2 or 3
    public int GetStarsCount(SaveData saveData = null, QuestPresetsSO questsPresets = null)
    {
        int starsCount = 0;

        // A dungeon with no quests always rates zero stars.
        if (questIds == null || questIds.Length <= 0)
        {
            return 0;
        }

        int questCount = questIds.Length;

        starsCount = GetCompletedQuestsCount(questsPresets);

        return StarsFor(starsCount, questCount);
    }

    // Stars (0-3) for completedQuests of questCount quests.
    public static int StarsFor(int completedQuests, int questCount)
    {
        if (questCount <= 0)
        {
            return 0;
        }
        // Example: 2 of 3 gives 0.666…, which is at least 0.66, so 2 stars. 1 of 3 gives 0.333…,
        // so 1 star. 1 of 4 gives 0.25, so 0 stars.
        if (completedQuests >= questCount)
        {
            return 3;
        }
        else if ((float)completedQuests / (float)questCount >= 0.66f)
        {
            return 2;
        }
        else if ((float)completedQuests / (float)questCount >= 0.33f)
        {
            return 1;
        }
        return 0;
    }

    [ContextMenu("Stars Count")]
    void CheckStarsCount_Editor()
    {
        // Logs only in play mode.
        if (Application.isPlaying == true)
        {
            Debug.Log("Stars: " + GetStarsCount());
        }
    }

    public int GetCompletedQuestsCount(QuestPresetsSO questsPresets = null)
    {
        int starsCount = 0;
        SaveData saveData = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData;

        if (questsPresets == null)
        {
            questsPresets = Resources.Load<QuestPresetsSO>("QuestPresetsSO");
        }

        QuestPreset qPreset = null;
        for (int i = 0; i < questIds.Length; i++)
        {
            // Example: id 12 with 10 stored quests resizes both arrays to 13, and the new slots
            // start at 0. The ref argument stores each resized array back into the field.
            if (questIds[i] > saveData.Quests.Length - 1)
            {
                Array.Resize(ref saveData.Quests, questIds[i] + 1);
                Array.Resize(ref saveData.QuestIsCompleted, questIds[i] + 1);
            }

            qPreset = questsPresets.GetPreset(questIds[i]);

            int qValue = saveData.Quests[questIds[i]];
            // A quest is counted by comparing its stored value with the preset's reqValue, not by
            // its completion status.
            if (qValue >= qPreset.reqValue)
            {
                starsCount++;
            }
        }
        return starsCount;
    }

    public int GetQuestCount()
    {
        return questIds.Length;
    }
}

/// <summary>
/// One dungeon slot: a board chosen from levelsPool, an optional fixed environment, and chests,
/// doors and enemies generated for each run. Those generated lists are NonSerialized, so Unity does
/// not save them with the asset.
/// </summary>
[System.Serializable]
public class LevelMapInfo
{
    public int moves;

    public Cell.ENVIROTYPE environment;

    public List<LevelInfo> levelsPool = new List<LevelInfo>();

    public LevelInfo levelInfo;

    [NonSerialized]
    public List<EnemyInstance> enemies = new List<EnemyInstance>();

    [NonSerialized]
    public List<BData> doors = new List<BData>();

    [NonSerialized]
    public List<BData> chests = new List<BData>();

    public bool isComplete = false;

    [Tooltip("Jesli >= 0 to ustawi lvl bossa")]
	public int bossLevel = -1;
    public int difficulty_min;
    public int difficulty_max;

    DungeonSO dungeon;

    public int GetDifficulty()
    {
        // Int Random.Range excludes the max, so the +1 makes difficulty_max reachable. For
        // example, a range of 2 to 4 yields 2, 3 or 4.
        return UnityEngine.Random.Range(difficulty_min, difficulty_max+1);
    }

    public void Initialize(DungeonSO dungeon)
    {
        moves = 0;

        this.dungeon = dungeon;
        isComplete = false;

        // E_NONE marks a slot with no fixed environment, so its board is flagged for a random one.
        // Otherwise the slot's environment is copied onto the board.
        if (environment == Cell.ENVIROTYPE.E_NONE)
        {
            levelInfo.forceRandomEnviro = true;
        }
        else
        {
            levelInfo.forceRandomEnviro = false;
            if (environment != levelInfo.environment)
            {
                levelInfo.environment = environment;
            }
        }
    }

    public void GenerateDoors()
    {
        List<BData> doors = levelInfo.board.FindAll(d => d.Type == 90);

        // Removes door cells (type 90) at random until one is left. A board with several doors
        // keeps exactly one, and a board with none keeps none.
        while (doors.Count > 1)
        {
            doors.RemoveAt(UnityEngine.Random.Range(0, doors.Count));
        }
        this.doors = doors;
    }

    public void GenerateChests()
    {
        List<BData> chests = levelInfo.board.FindAll(d => d.Type == 91);
        if (dungeon != null)
        {
            // Reseeds Unity's global random state from the clock, which also affects any Random
            // calls made after it.
            UnityEngine.Random.InitState((int)System.DateTime.Now.Ticks);
            SpawnLogic selectedSpawner = null;
            for (int i = 0; i < chests.Count; i++)
            {
                selectedSpawner = SpawnLogic.GetRandomSpawn(dungeon.chestSpawners);

                // A draw that is not a chest removes the cell. The i-- keeps the loop on the
                // element that slid into the freed position.
                if (Helpers.IsChest(selectedSpawner.idToSpawn) == false)
                {
                    chests.RemoveAt(i);
                    i--;
                }
                else
                {
                    chests[i].Id = (int)selectedSpawner.idToSpawn;
                }
            }
        }
        else
        {
            Debug.LogError("Initialize needed!");
        }

        // If every cell was dropped, one random chest cell (type 91) is restored. It gets up to 20
        // redraws for a chest id, and 70000 if none succeeds.
        if (dungeon != null && chests.Count <= 0)
        {
            List<BData> candidate = levelInfo.board.FindAll(d => d.Type == 91);
            if (candidate.Count > 0)
            {
                chests.Add(candidate[UnityEngine.Random.Range(0, candidate.Count)]);
                SpawnLogic selectedSpawner = SpawnLogic.GetRandomSpawn(dungeon.chestSpawners);
                int tryCount = 20;
                while (tryCount > 0 && Helpers.IsChest(selectedSpawner.idToSpawn) == false)
                {
                    tryCount--;
                    selectedSpawner = SpawnLogic.GetRandomSpawn(dungeon.chestSpawners);
                }

                if (Helpers.IsChest(selectedSpawner.idToSpawn) == false)
                {
                    chests[0].Id = 70000;
                }
                else
                {
                    chests[0].Id = (int)selectedSpawner.idToSpawn;
                }
            }
        }
        this.chests = chests;
    }
}

/// <summary>
/// One placed enemy: its board coordinates, its preset and its rolled difficulty.
/// </summary>
[System.Serializable]
public class EnemyInstance
{
    public Cell.ENEMYTYPE enemyType;
    public EnemyPreset preset;
    public int X;
    public int Y;

    public int difficulty;

    public EnemyInstance(int X, int Y, EnemyPreset preset, int difficulty)
    {
        this.X = X;
        this.Y = Y;
        this.difficulty = difficulty;
        this.preset = preset;
    }
}
