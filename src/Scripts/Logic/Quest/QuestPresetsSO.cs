/*
 * Defines quest data: presets edited on a ScriptableObject, a runtime QuestInfo built from a
 * preset plus a current progress value, and CheckIntValue, a serializable comparison rule used for
 * level checks. QuestInfo copies a preset's fields, including a fresh copy of its level check, and
 * tracks progress capped at the required value. Inspector toggles on the asset trigger CSV export
 * or import through OnValidate; export writes one '#'-separated row per preset under a header row
 * and renumbers ids to list order.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class CheckIntValue {
    public CompareType type;
    public int value;

    /// <summary>
    /// Compares the argument against the stored threshold, argument on the left: with type Greater
    /// and value 5, Compare(7) is true and Compare(5) is false. None, and any enum value not listed
    /// below, returns onNone.
    /// </summary>
    public bool Compare(int value, bool onNone = true) {
        switch (this.type) {
            case CompareType.None:
                return onNone;
            case CompareType.Equal:
                return value == this.value;
            case CompareType.Greater:
                return value > this.value;
            case CompareType.Less:
                return value < this.value;
            case CompareType.Greater_Equal:
                return value >= this.value;
            case CompareType.Less_Equal:
                return value <= this.value;
            case CompareType.Not_Equal:
                return value != this.value;
        }
        return onNone;
    }
}

[System.Serializable]
public class QuestPreset {
    public string questTitle;
    public int id;
    public QuestType questType;
    public CheckIntValue lvlCheck;
    public Item.TYPE itemType;
    public int itemId;
    public int reqValue;
    public int customId;
    public Sprite icon;
    public Sprite iconFrame;
    [TextArea]
    public string questDescription;
    public bool resetOnIncomplete;
}
[System.Serializable]
public class QuestInfo {
    public int id;
    public int customId;
    public int value;
    public CheckIntValue lvlCheck;
    public Item.TYPE itemType;
    public int itemId;
    public int reqValue;

    public QuestType questType;

    //Runtime value
    public int rewardValue;
    public bool resetOnIncomplete;

    public QuestInfo(QuestPreset preset, int curValue) {
        this.id = preset.id;
        // A new CheckIntValue is built instead of sharing the preset's, so changing this quest's
        // check leaves the preset asset untouched.
        this.lvlCheck = new CheckIntValue();
        this.lvlCheck.type = preset.lvlCheck.type;
        this.lvlCheck.value = preset.lvlCheck.value;
        this.itemType = preset.itemType;
        this.itemId = preset.itemId;
        this.reqValue = preset.reqValue;
        this.questType = preset.questType;
        this.customId = preset.customId;
        // curValue is taken as is and not capped here, so a carried-in value above reqValue stays
        // until AddValue runs.
        this.value = curValue;
        this.resetOnIncomplete = preset.resetOnIncomplete;
    }
    /// <summary>
    /// Adds progress and caps it at reqValue: with reqValue 10 and value 8, AddValue(5) leaves 10.
    /// There is no lower bound, so a negative add can take value below zero.
    /// </summary>
    public void AddValue(int add) {
        this.value += add;
        if (this.value > this.reqValue)
            this.value = this.reqValue;
    }

    /// <summary>
    /// With reqValue 0 a quest counts as complete from the start, even at value 0.
    /// </summary>
    public bool IsComplete() {
        return this.value >= this.reqValue;
    }
}

[CreateAssetMenu(menuName = "Presets/Quests")]
public class QuestPresetsSO : ScriptableObject {
    [Header("Attack: 1 | Health: 2 | Mana: 3 | Money: 4 | Chest: 91")]
    public TextAsset questsCSV;
    public bool loadFromCsv;
    public bool saveToCsv;
    public List<QuestPreset> questPresets = new List<QuestPreset>();

    #region GET/SET

    /// <summary>
    /// Returns the first preset with a matching id; on no match it logs an error and returns null,
    /// so callers have to handle null.
    /// </summary>
    public QuestPreset GetPreset(int id) {
        QuestPreset preset = questPresets.Find(e => e.id == id);
        if (preset == null) {
            Debug.LogError("No Quest preset with id:" + id);
        }
        return preset;
    }

    #endregion
    #region Load && Save
    public void LoadFromCSV() {
        if (this.questsCSV == null)
            return;

        // Parses the asset with '#' as the separator, the same one SaveToCSV writes with.
        string[,] grid = CellLevelEditorHelper.loadCSV(questsCSV, "#");

        int rowCount = grid.GetUpperBound(1) + 1;

        var enemyPresetManager = Resources.Load<EnemyPresetsManager>("EnemyPresetsManager");
        var enemyGemsSet = Resources.Load<SprGemsSet>("SpriteSets/Gems/SprGemsSet");

        Debug.LogError("QuestPresetsSO.cs : Failed to load ICON OR ICONFRAME from Sprites Managers. Finish script first !!!!");
    }

    void SaveToCSV() {
        Debug.LogError("QuestPresetsSO.cs : Importing icon and iconframe scrips sprite not finished");
        Debug.LogError("QuestPresetsSO.cs : Importing icon and iconframe scrips sprite not finished");
        Debug.LogError("QuestPresetsSO.cs : Importing icon and iconframe scrips sprite not finished");

        if (null == questPresets) {
            return;
        }
        var enemyPresetManager = Resources.Load<EnemyPresetsManager>("EnemyPresetsManager");
        // Grid is indexed [column, row]: fifteen columns, row 0 for headers and row i + 1 for
        // preset i.
        var grid = new string[15, questPresets.Count+1];

        grid[0, 0] = "ID";
        grid[1, 0] = "TITLE";
        grid[2, 0] = "QUEST_TYPE";
        grid[3, 0] = "LVL_CHECK_TYPE";
        grid[4, 0] = "LVL_CHECK_VALUE";
        grid[5, 0] = "ITEM_TYPE";
        grid[6, 0] = "ITEM_ID";
        grid[7, 0] = "REQUIRED_VALUE";
        grid[8, 0] = "CUSTOM_ID";
        grid[9, 0] = "ICON_NAME";
        grid[10, 0] = "DESCRIPTION";
        grid[11, 0] = "REWARD_VALUE";
        grid[12, 0] = "REWARD_TYPE";
        grid[13, 0] = "RESET_INCOMPLETE";
        grid[14, 0] = "ICON_NAME_FRAME";

        for (int i = 0; i < questPresets.Count; i++) {
            // IndexOf matches by reference and returns the first slot holding this object, so ids
            // are rewritten to list positions 0, 1, 2 and so on, replacing ids set in the
            // inspector.
            int index = questPresets.IndexOf(questPresets[i]);
            questPresets[i].id = index;

            grid[0, i + 1] = index.ToString();
            
            grid[1, i + 1] = questPresets[i].questTitle;
            grid[2, i + 1] = ((int)questPresets[i].questType).ToString();
            grid[3, i + 1] = ((int)questPresets[i].lvlCheck.type).ToString();
            grid[4, i + 1] = questPresets[i].lvlCheck.value.ToString();
            grid[5, i + 1] = ((int)questPresets[i].itemType).ToString();
            grid[6, i + 1] = questPresets[i].itemId.ToString();
            grid[7, i + 1] = questPresets[i].reqValue.ToString();

            grid[8, i + 1] = questPresets[i].customId.ToString();
            //--Quest icon

            if(questPresets[i].questType == QuestType.Q_KillEnemy_ID) {
                // For kill-a-specific-enemy quests customId is used as the enemy preset id, and
                // that preset's icon replaces the quest icon before its name is written; with no
                // matching preset the current icon stays.
                var enemyPreset = enemyPresetManager.GetPreset(questPresets[i].customId);
                if(enemyPreset != null) {
                    questPresets[i].icon = enemyPreset.icon;
                }
            }
            // A Unity object tests false when null or destroyed, so a missing icon writes an empty
            // cell rather than throwing.
            grid[9, i + 1] = questPresets[i].icon ? questPresets[i].icon.name : string.Empty;

            grid[10, i + 1] = questPresets[i].questDescription;
            //rewards
            grid[11, i + 1] = string.Empty;
            // Both reward columns are left blank in every row.
            grid[12, i + 1] = string.Empty;

            // bool.ToString writes "True" or "False".
            grid[13, i + 1] = questPresets[i].resetOnIncomplete.ToString();
            grid[14, i + 1] = questPresets[i].iconFrame ? questPresets[i].iconFrame.name : string.Empty;
        }
        // Writes the grid back into the same TextAsset that the import reads.
        CellLevelEditorHelper.saveCSV(grid, questsCSV, "#");
    }

    /// <summary>
    /// The toggles act as one-shot buttons: each is cleared before its action runs, and if both are
    /// ticked the save runs before the load.
    /// </summary>
    void OnValidate() {
        if (this.saveToCsv) {
            this.saveToCsv = false;
            this.SaveToCSV();
        }

        if(this.loadFromCsv) {
            this.loadFromCsv = false;
            this.LoadFromCSV();
        }
    }

    #endregion
}
