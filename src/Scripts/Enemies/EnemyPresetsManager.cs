/*
 * Holds the enemy preset table as an asset and converts it to and from a comma-separated grid
 * indexed [column, row], with row 0 as headers and columns 0 to 25 mapped to EnemyPreset fields.
 * Game code queries the table by id or by environment plus enemy type. Inspector checkboxes
 * trigger save, load or an experience refill through OnValidate, and each checkbox clears itself.
 * Loading replaces the whole list but keeps icons from the previous list, matched by id, when a
 * row's sprite name no longer resolves. Saving writes the same column layout back, with skill
 * lists joined by $ and each pick written as id:level.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class EnemyPresetsManager : ScriptableObject
{
    public TextAsset enemiesCSV;

    [Header("eg. Damage = enemyPreset.damage + Mathf.RoundToInt(enemyPreset.damage * level * 0.2f)")]
    public float scaleFactor = 0.2f;

    [Space]
    public bool loadFromCsv;
    public bool saveToCsv;
    bool fillExp;

    public List<EnemyPreset> enemyPresets = new List<EnemyPreset>();
    
    void OnEnable()
    {
    }

    /// <summary>
    /// FindAll returns a new list, so callers may modify it freely; it is empty, never null, when
    /// no preset matches both types.
    /// </summary>
    public List<EnemyPreset> GetPresets(Cell.ENVIROTYPE enviroType, Cell.ENEMYTYPE enemyType)
    {
        var presetsList = enemyPresets.FindAll((e) => { return e.enviroType == enviroType && e.enemyType == enemyType; });
        return presetsList;
    }

    /// <summary>
    /// Returns the first preset with this id, or null. If the CSV repeats an id, the later rows can
    /// never be found here.
    /// </summary>
    public EnemyPreset GetPreset(int id) {
        var preset = this.enemyPresets.Find((e) => { return e.id == id; });
        return preset;
    }

    /// <summary>
    /// With fromWWW the text comes from WWWLoader.EnemyData instead of the bound TextAsset, but
    /// enemiesCSV must still be assigned because of the early return. int.Parse throws on any
    /// non-numeric cell. The list has already been cleared by then, so it keeps only the rows
    /// before the bad one.
    /// </summary>
    public void LoadEnemiesFromCSV(bool fromWWW)
    {
        if (enemiesCSV == null)
            return;

        var enemySpriteManager = Resources.Load<EnemySprManager>("EnemySprManager");

        string[,] grid = null;
        if (fromWWW)
        {
            grid = CellLevelEditorHelper.loadCSVText(MonoBehaviourSingleton<WWWLoader>.Instance.EnemyData, ",");
        }
        else
        {
            grid = CellLevelEditorHelper.loadCSV(enemiesCSV, ",");
        }

        // Dimension 1 is rows. For example, a header plus 40 enemy rows gives sizeY 41, and the
        // loop reads rows 1 to 40.
        int sizeY = grid.GetUpperBound(1) + 1;

        //sprites to reuse
        var previousPresets = new List<EnemyPreset>(enemyPresets);
        enemyPresets.Clear();

        //Start with 1. Line 0 is labels
        for (int y = 1; y < sizeY; y++)
        {
            var preset = new EnemyPreset();
            preset.id = int.Parse(grid[0, y]);
            // An icon survives a reload only if its row keeps the same id.
            var icon = previousPresets.Find((p) => { return p.id == preset.id; });
            Sprite lastIcon = icon != null ? icon.icon : null;
            preset.cellName = grid[1, y];
            preset.enviroType = (Cell.ENVIROTYPE)int.Parse(grid[2, y]);
            preset.enemyType = (Cell.ENEMYTYPE)int.Parse(grid[3, y]);
            preset.attackType = (EnemyBeh.E_TYPE)int.Parse(grid[4, y]);
            // Column 5 holds a sprite name that is looked up in the EnemySprManager resource. If
            // the lookup finds nothing, the old icon found above is used instead.
            preset.icon = enemySpriteManager.GetSprite(grid[5, y]);
            if (preset.icon == null)
            {
                preset.icon = lastIcon;
            }
            preset.health = int.Parse(grid[6, y]);
            preset.damage = int.Parse(grid[7, y]);
            preset.armor = int.Parse(grid[8, y]);
            preset.fireDmg = int.Parse(grid[9, y]);
            preset.iceDmg = int.Parse(grid[10, y]);
            preset.poisonDmg = int.Parse(grid[11, y]);
            preset.lightingDmg = int.Parse(grid[12, y]);
            preset.fireRes = int.Parse(grid[13, y]);
            preset.iceRes = int.Parse(grid[14, y]);
            preset.poisonRes = int.Parse(grid[15, y]);
            preset.lightingRes = int.Parse(grid[16, y]);
            preset.moves = int.Parse(grid[17, y]);
            preset.attackRange = int.Parse(grid[18, y]);
            preset.sight = int.Parse(grid[19, y]);
            preset.chase = int.Parse(grid[20, y]);
            preset.exp = int.Parse(grid[21, y]);

            //eg. 1:2$3:7 = [id:lvl_req] separated by $ 
            string[] skillPickDatas = grid[22, y].Split(new string[] { "$" }, System.StringSplitOptions.RemoveEmptyEntries);
            preset.skillsPicks = new List<SkillPick>();
            for (int i = 0; i < skillPickDatas.Length; i++)
            {
                string[] idAndLvl = skillPickDatas[i].Split(new string[] { ":" }, System.StringSplitOptions.RemoveEmptyEntries);
                var skillPick = new SkillPick(int.Parse(idAndLvl[0]), int.Parse(idAndLvl[1]));
                preset.skillsPicks.Add(skillPick);
            }

            // Column 23 is a $-separated list of plain integers, one per skill slot. For example,
            // "1$5$10" gives {1, 5, 10}, and an empty cell gives an empty array.
            string[] skillSlotsDatas = grid[23, y].Split(new string[] { "$" }, System.StringSplitOptions.RemoveEmptyEntries);
            preset.skillSlotsLvlReq = new int[skillSlotsDatas.Length];
            for (int i = 0; i < skillSlotsDatas.Length; i++)
            {
                string slotData = skillSlotsDatas[i];
                preset.skillSlotsLvlReq[i] = int.Parse(slotData);
            }

            // The enum cast does not check the range, so a number outside ARROWTYPE is stored as
            // it is.
            preset.ArrowType = (EnemyPreset.ARROWTYPE)int.Parse(grid[24, y]);
            preset.DeathSndId = int.Parse(grid[25, y]);

            enemyPresets.Add(preset);
        }
    }

    /// <summary>
    /// Builds a grid in exactly the layout LoadEnemiesFromCSV reads and passes it to saveCSV with
    /// the bound TextAsset as the target. It writes nothing when no asset is bound.
    /// </summary>
    void SaveEnemiesToCSV()
    {
        if (enemiesCSV == null)
            return;

        var enemySpriteManager = Resources.Load<EnemySprManager>("EnemySprManager");

        // Creating first row of titles manually..
        var grid = new string[26, this.enemyPresets.Count + 1];
        grid[0, 0] = "ID";
        grid[1, 0] = "CELL_NAME";
        grid[2, 0] = "ENVIRO_TYPE";
        grid[3, 0] = "ENEMY_TYPE";
        grid[4, 0] = "ATTACK_TYPE";
        grid[5, 0] = "ICON";
        grid[6, 0] = "HEALTH";
        grid[7, 0] = "DAMAGE";
        grid[8, 0] = "ARMOR";
        grid[9, 0] = "FIRE_DMG";
        grid[10, 0] = "ICE_DMG";
        grid[11, 0] = "POISON_DMG";
        grid[12, 0] = "LIGHTING_DMG";
        grid[13, 0] = "FIRE_RES";
        grid[14, 0] = "ICE_RES";
        grid[15, 0] = "POISON_RES";
        grid[16, 0] = "LIGHTING_RES";
        grid[17, 0] = "MOVES";
        grid[18, 0] = "ATTACK_RANGE";
        grid[19, 0] = "SIGHT";
        grid[20, 0] = "CHASE";
        grid[21, 0] = "EXP";
        grid[22, 0] = "SKILLS_PICKS";
        grid[23, 0] = "SKILLS_SLOTS";
        grid[24, 0] = "ARROW_TYPE";
        grid[25, 0] = "DEATH_SND";

        for (int i = 0; i < this.enemyPresets.Count; i++)
        {
            grid[0, i + 1] = this.enemyPresets[i].id.ToString();
            grid[1, i + 1] = this.enemyPresets[i].cellName;
            grid[2, i + 1] = ((int)this.enemyPresets[i].enviroType).ToString();
            grid[3, i + 1] = ((int)this.enemyPresets[i].enemyType).ToString();
            grid[4, i + 1] = ((int)this.enemyPresets[i].attackType).ToString();
            var icon = this.enemyPresets[i].icon;
            // An icon looked up by cellName is stored on the preset itself, so saving can change
            // the asset's data. If the lookup also fails, the ICON cell is written empty.
            if (icon == null)
            {
                this.enemyPresets[i].icon = enemySpriteManager.GetSprite(this.enemyPresets[i].cellName);
            }
            grid[5, i + 1] = this.enemyPresets[i].icon ? this.enemyPresets[i].icon.name : string.Empty;
            grid[6, i + 1] = this.enemyPresets[i].health.ToString();
            grid[7, i + 1] = this.enemyPresets[i].damage.ToString();
            grid[8, i + 1] = this.enemyPresets[i].armor.ToString();
            grid[9, i + 1] = this.enemyPresets[i].fireDmg.ToString();
            grid[10, i + 1] = this.enemyPresets[i].iceDmg.ToString();
            grid[11, i + 1] = this.enemyPresets[i].poisonDmg.ToString();
            grid[12, i + 1] = this.enemyPresets[i].lightingDmg.ToString();
            grid[13, i + 1] = this.enemyPresets[i].fireRes.ToString();
            grid[14, i + 1] = this.enemyPresets[i].iceRes.ToString();
            grid[15, i + 1] = this.enemyPresets[i].poisonRes.ToString();
            grid[16, i + 1] = this.enemyPresets[i].lightingRes.ToString();
            grid[17, i + 1] = this.enemyPresets[i].moves.ToString();
            grid[18, i + 1] = this.enemyPresets[i].attackRange.ToString();
            grid[19, i + 1] = this.enemyPresets[i].sight.ToString();
            grid[20, i + 1] = this.enemyPresets[i].chase.ToString();
            grid[21, i + 1] = this.enemyPresets[i].exp.ToString();

            // Picks are joined as id:reqLvl with $ only between entries. For example, two picks
            // give "1:2$3:7", which the loader splits back into the same pairs.
            string skillsPicksDatas = string.Empty;
            for (int j = 0; j < this.enemyPresets[i].skillsPicks.Count; j++)
            {
                var skillPick = this.enemyPresets[i].skillsPicks[j];
                string skillPickData = skillPick.id + ":" + skillPick.reqLvl;
                if(j < this.enemyPresets[i].skillsPicks.Count - 1)
                {
                    skillPickData += "$";
                }
                skillsPicksDatas += skillPickData;
            }
            grid[22, i + 1] = skillsPicksDatas;

            // Same joining for slot levels: {1, 5, 10} becomes "1$5$10", and an empty array
            // becomes an empty cell.
            var skillSlotsStr = string.Empty;
            for (int j = 0; j < this.enemyPresets[i].skillSlotsLvlReq.Length; j++)
            {
                var skillSlotReq = enemyPresets[i].skillSlotsLvlReq[j];
                var skillSlotStr = skillSlotReq.ToString();
                if(j < this.enemyPresets[i].skillSlotsLvlReq.Length - 1)
                {
                    skillSlotStr += "$";
                }
                skillSlotsStr += skillSlotStr;
            }

            grid[23, i + 1] = skillSlotsStr;

            grid[24, i + 1] = ((int)enemyPresets[i].ArrowType).ToString();

            grid[25, i + 1] = enemyPresets[i].DeathSndId.ToString();
        }

        CellLevelEditorHelper.saveCSV(grid, enemiesCSV, ",");
    }

    /// <summary>
    /// Each flag is cleared before its action runs so the action does not repeat on the next
    /// validation. Saving runs before loading, so ticking both writes the current list and then
    /// reads it straight back.
    /// </summary>
    void OnValidate()
    {
        if (saveToCsv)
        {
            saveToCsv = false;
            SaveEnemiesToCSV();
        }

        if (loadFromCsv)
        {
            loadFromCsv = false;
            LoadEnemiesFromCSV(false);
        }

        // Experience is set by enemy size: 50 for E_1x1, 250 for E_2x2 and 500 for E_3x3. Any
        // other enemy type keeps its value.
        if (fillExp)
        {
            fillExp = false;
            foreach (var item in enemyPresets)
            {
                if (item.enemyType == Cell.ENEMYTYPE.E_1x1)
                    item.exp = 50;
                else if (item.enemyType == Cell.ENEMYTYPE.E_2x2)
                    item.exp = 250;
                if (item.enemyType == Cell.ENEMYTYPE.E_3x3)
                    item.exp = 500;
            }
        }
    }
}
