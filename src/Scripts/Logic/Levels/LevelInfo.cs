using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "Level info")]
public class LevelInfo : ScriptableObject {
    public Cell.ENVIROTYPE environment = Cell.ENVIROTYPE.E_LAVA;
    public bool forceRandomEnviro = false;

    public TextAsset levelCSV;
    public int width;
    public int height;

    [Space(10)]
    public bool load = false;
    public Vector2 checkCell = new Vector2();

    public List<BData> board = new List<BData>();
    public List<BData> doors = new List<BData>();
    public List<BData> chests = new List<BData>();
    public List<SecretInfo> secretInfos = new List<SecretInfo>();
    public List<DecorationInfo> decorationInfos = new List<DecorationInfo>();
    public List<SpawnInfo> spawners = new List<SpawnInfo>();

    //figure out why on quit application
    //all lists are get sent to their prefab defaults
    //this fix prevent the lost of data
    void OnEnable() {
        if (board.Count != width * height) {
            board.Clear();
            spawners.Clear();

            width = height = 0;
        }

        if (board.Count <= 0) {
            if (spawners.Count > 0)
                spawners.Clear();

            if (levelCSV != null)
                LoadBoardFromCSV();
        }
    }

    void LoadBoardFromCSV() {
        if (levelCSV == null)
            return;

        board.Clear();
        doors.Clear();
        chests.Clear();
        List<SpawnInfo> curSpawners = new List<SpawnInfo>(spawners);
        spawners.Clear();
        decorationInfos.Clear();
        secretInfos.Clear();

        width = height = 0;
        string[,] grid = CellLevelEditorHelper.loadCSV(levelCSV, ",");
        int heightCut = 0;
        if (grid.GetUpperBound(1) > 0 && grid.GetUpperBound(0) > 0) {
            if (grid[0, 0].Equals("DECOR")) {
                heightCut = 1;
                string info = grid[1, 0];
                string[] decos = info.Split('$');
                foreach (string deco in decos) {
                    if (string.IsNullOrEmpty(deco))
                        break;

                    DecorationInfo decoInfo = new DecorationInfo();
                    decoInfo.UpdateParams(deco);
                    decorationInfos.Add(decoInfo);
                }
            }
            if (grid[2, 0].Equals("SECRET")) {
                string secret = grid[3, 0];
                if (secret.Length > 0) {
                    string[] splitted = secret.Split('#');
                    SecretInfo sInfo = new SecretInfo();
                    sInfo.Init(splitted);
                    secretInfos.Add(sInfo);
                }
            }
        }

        width = grid.GetLength(0);
        height = grid.GetLength(1) - heightCut;
        board = new List<BData>(new BData[width * height]);

        int secretType;
        Cell.ENEMYTYPE enemyType;
        for (int x = 0; x < width; x++) {
            for (int y = 0; y < height; y++) {
                if (string.IsNullOrEmpty(grid[x, y + heightCut])) {
                    SetCell(x, y, new BData(-2, 0, (int)environment, 0, false, null));
                    continue;
                }
                string[] splitted = grid[x, y + heightCut].Trim().Split(':');

                int type = -1;
                int.TryParse(splitted[0], out type);

                int value = -1;
                if (splitted.Length > 1)
                    int.TryParse(splitted[1], out value);

                int rotation = -1;
                if (splitted.Length > 2)
                    int.TryParse(splitted[2], out rotation);

                int hp = 0;
                if (splitted.Length > 3)
                    int.TryParse(splitted[3], out hp);

                bool shouldBurn = false;
                if (splitted.Length > 4)
                    bool.TryParse(splitted[4], out shouldBurn);

                secretType = 0;
                if (splitted.Length > 5)
                    int.TryParse(splitted[5], out secretType);

                List<CellEffectType> ceTypes = new List<CellEffectType>();
                if (splitted.Length > 6) {
                    string[] cece = splitted[6].Split('#');
                    for (int i = 0; i < cece.Length; i++) {
                        if (string.IsNullOrEmpty(cece[i]))
                            continue;

                        var ceType = (CellEffectType)int.Parse(cece[i]);
                        if (ceType != CellEffectType.CET_NONE)
                            ceTypes.Add(ceType);
                    }
                }
                SetCell(x, y, new BData(type, value, rotation, hp, shouldBurn, ceTypes, (CellGameItem.SECRETTYPE)secretType));

                var cType = (Cell.TYPE) type;
                if (cType == Cell.TYPE.T_ENEMY) {
                    enemyType = (Cell.ENEMYTYPE)(value > 0 ? value : 0);
                    if (enemyType != Cell.ENEMYTYPE.E_NONE) {
                        SpawnInfo curSI = new SpawnInfo(enemyType, x, y);
                        SpawnInfo matchingSI = curSpawners.Find(s => s.x == x && s.y == y && s.enemyType == enemyType);
                        if (matchingSI != null) {
                            curSI.forceCustomEnemies = matchingSI.forceCustomEnemies;
                            curSI.customEnemies = matchingSI.customEnemies;
                        }
                        spawners.Add(curSI);
                    }
                    continue;
                }
                if (cType == Cell.TYPE.T_DOOR) {
                    doors.Add(GetCell(x, y));
                    continue;
                }
                if (cType == Cell.TYPE.T_CHEST) {
                    chests.Add(GetCell(x, y));
                    continue;
                }
            }
        }
    }

    public BData GetCell(int x, int y) {
        if (x >= width || x < 0)
            return null;
        if (y >= height || y < 0)
            return null;
        return board[x + y * width];
    }

    public void SetCell(int x, int y, BData bData) {
        if (x >= width || x < 0)
            return;
        if (y >= height || y < 0)
            return;
        board[x + y * width] = bData;
    }

    void OnValidate() {
        if (load) {
            load = false; 
            LoadBoardFromCSV();
        }

        for (int i = 0; i < spawners.Count; i++) {
            SpawnInfo elem = spawners[i];
            if (elem.customEnemies != null) {
                elem.customEnemies.enemyType = elem.enemyType;
#if UNITY_EDITOR
                elem.customEnemies.OnValidate();
#endif
            }
        }
    }

    [ContextMenu("Check Cell")]
    void CheckCell() {
        var x = (int)this.checkCell.x;
        var y = (int)this.checkCell.y;

        var bData = GetCell(x,y);
        Debug.Log(bData);
    }
}
