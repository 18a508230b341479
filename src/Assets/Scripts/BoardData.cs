/*
 * Holds the board-side state of GameLogic: the cell grid, selection and falling lists, player
 * follow position, preview camera values, references to feature managers and flags read during a
 * match. Awake caps the frame rate, takes the dungeon from GameManager when none is set,
 * initializes the backpack once, hides the portal sequence and hooks up a networked game if an
 * object named "PUN" exists. Level info is loaded on first use from the current dungeon's level
 * map and then cached. Boss bomb attacks are cloned from a prefab and set up in a fixed order of
 * calls.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using System;


public partial class GameLogic : MonoBehaviourSingleton<GameLogic>
{
    [HideInInspector]
    public Cell[,] BoardArr;
    bool checkAllCell;

    public BoardCover Cover;

    public List<KeepEffectPlace> keepFrozenEffects = new List<KeepEffectPlace>();
    public SecretManager secretManager;
    public GateManager gatemanager;
    public ChimeraManager chimeraManager;
    public PylonManager pylonManager;
    public IncirenateManager incirenateManager;
    public LockManager lockManager;

    public List<SpriteRenderer> BoardTailArr = new List<SpriteRenderer>();

    Cell.TYPE selectedType = Cell.TYPE.T_INVALID;

    Cell cellMetal;

    [HideInInspector]
    public Cell CellTeleport;

    public RainEffect rain;
    public TeleportManager teleportManager;
    public DiabloManager diabloManager;
    public TorchManager torchManager;
    public StoneBombManager stoneBombManager;
    public GeneratorManager generatorManager;
    TorchBeh torchBehSelected;
    TorchBeh torchBehHit;
    CellEffectStone stoneEffectSelected;
    StoneBombBeh stoneBombBehSelected;

    public Sprite SprDiamondChest;

    [HideInInspector]
    public CellPreview[,] BoardPreviewArr;

    public EnemyManager EnemyMan;
    public CenterCamera CenterCam;

    /// <summary>
    /// These are static, so one width and height is shared through the class rather than stored per
    /// instance, and they keep their values between instances.
    /// </summary>
    public static int width;
    public static int height;

    public GameObject CellBg;

    public BackpackLogic backpackLogic;

    public Transform BoardAnchor;


    [HideInInspector]
    public int PlayerCellOffsetX;
    [HideInInspector]
    public int PlayerCellOffsetY;

    /// <summary>
    /// Stays ST_INVALID until something assigns State.
    /// </summary>
    private STATE _State = STATE.ST_INVALID;

    public LineRenderer selectLine;

    /// <summary>
    /// The setter passes each new value, even an unchanged one, to Helpers.Log with a green color
    /// before storing it; the getter has no side effects.
    /// </summary>
    public STATE State
    {
        set
        {
            Helpers.Log("State changed to: " + value, new Color(0.2f, 0.7f, 0.2f));
            _State = value;
        }
        get
        {
            return _State;
        }
    }

    /// <summary>
    /// NonSerialized keeps Unity from saving these public flags, so each new instance starts with
    /// the initializer values.
    /// </summary>
    [System.NonSerialized]
    public bool wasHitByFrostBeamBoss = false;
    [System.NonSerialized]
    public bool wasHitByBurnedCell = false;

    /// <summary>
    /// Returns the live list rather than a copy, so a caller that changes it changes the current
    /// selection.
    /// </summary>
    public List<Cell> GetSelectedCells()
    {
        return selectedCells;
    }

    /// <summary>
    /// The follow position is copied only when playerCell tests true; otherwise the previous values
    /// stay, which are 0,0 at start.
    /// </summary>
    public void UpdatePlayerFollowPos()
    {
        if (playerCell)
        {
            playerFallowX = playerCell.X;
            playerFallowY = playerCell.Y;
        }
    }

    private DamageTypeInfo specialDamageType = new DamageTypeInfo();
    private Cell.SPECIALTYPE specialTypeAtEnd;

    private DamageType specialDmgTypeToAdd;
    private Cell.SPECIALTYPE specialTypeToAdd;

    private float blowCnt = 0;
    private Cell playerCell = null;
    private Cell enemyToAttackCell = null;

    private int playerFallowX = 0;
    private int playerFallowY = 0;

    List<Cell> selectedCells = new List<Cell>();
    List<Cell> fallingCells = new List<Cell>();
    public Cell.ENVIROTYPE mainEnvironment = Cell.ENVIROTYPE.E_LAVA;
    List<Cell> selectedSpecial = new List<Cell>();
    public List<EnemyBeh> selectedEnemies = new List<EnemyBeh>();
    List<Vector3> createSpecialCells = new List<Vector3>();

    public List<HitInfo> playerAttacks = new List<HitInfo>();

    /// <summary>
    /// Both start at -1, which is outside every board index.
    /// </summary>
    int portalToBossX = -1;
    int portalToBossY = -1;

    public GameObject PortalSequence;
    GameObject portalToBoss;

    [HideInInspector]
    public bool InPreviewMode = false;
    int previewDir;
    float previewOrthoSizeB;
    float previewOrthoSizeE;
    Vector3 previewCamPosB = Vector3.zero;
    Vector3 previewCamPosE = Vector3.zero;
    float previewTimeCnt;
    public AnimationCurve previewTimeCurve;

    /// <summary>
    /// chestId and chestQuestion start at -1 and chestPlace starts at zero until assigned.
    /// </summary>
    int chestId = -1;
    int chestQuestion = -1;
    Vector2 chestPlace = Vector2.zero;

    public BoxCollider CameraBlank;

    public TweenAlpha dangerFullScreen;
    public BonusDmgElem bonusDmgElem;
    public Slime slime;
    public MinesTrapCover minesTrapCover;

    public MagicManager magicManager;
    public MagicSkill currentMagicSkill;

    [NonSerialized]
    public PlayerSkillBase pickedPlayerSkill = null;

    public Action OnDoorEnter;

    public EnviroSprManager enviroSprManager;
    public EnemySprManager enemySprManager;
    public EnemyPresetsManager enemyPresetManager;
    public DecorationsSO decorationsSO;
    public QuestPresetsSO questsPresetManager;

    [NonSerialized]
    public DungeonSO dungeon;
    LevelInfo _levelInfo;
    /// <summary>
    /// The first successful lookup is cached. If there is no current dungeon, the map info is null,
    /// or its levelInfo is null, the getter returns null and tries the lookup again on the next
    /// read. After a value is cached, later dungeon changes are not picked up.
    /// </summary>
    public LevelInfo levelInfo
    {
        get
        {
            if (_levelInfo == null)
                if (ASingleton<GameManager>.Instance.currentDungeon)
                {
                    var curLvlMapInfo = ASingleton<GameManager>.Instance.currentDungeon.GetCurLevelMapInfo();
                    if (curLvlMapInfo != null)
                        if (curLvlMapInfo.levelInfo != null)
                            _levelInfo = curLvlMapInfo.levelInfo;
                }
            return _levelInfo;
        }
    }
    public WeatherManager weather;

    [NonSerialized]
    public bool wasSkillUsed = false;

    public List<PlayerSkillBase> playerSkills = new List<PlayerSkillBase>();
    public List<PlayerSkillBase> playerSkillsInUse = new List<PlayerSkillBase>();


    public bool isLastBossKilled;
    public bool isLastLevel;
    [NonSerialized]
    public bool wasLastDiabloKilled;

    public AnimationCurve showCurve;
    public Func<bool> customCheckInputEnded;

    [NonSerialized]
    public bool wasEnemyLogicStarted = false;

    public CameraShake camShake;
    public BossBombAttack bombBossAttack;

    public BreadUseAnim breadUseAnim;

    public int[] quests = new int[0];
    public List<QuestInfo> dungeonQuests = new List<QuestInfo>();
    [HideInInspector]
    public NetworkGameLogic networkGame;

    public MenuPvP menuPvP;

    [NonSerialized]
    public EnemyBeh feralOgreBoss;
    GameObject onHitCell = null;

    public EnemyBeh onEnemy;
    [NonSerialized]
    public float onEnemyTimer;

    public bool isPlayerMoving;

    public GemMove.RemoveCellType removeCellType = GemMove.RemoveCellType.Fall;

    public List<CellEffectMine> mines = new List<CellEffectMine>();

    [NonSerialized]
    public bool isGameWin = false;

    public List<Cell> notesAdded = new List<Cell>();

    private void Awake()
    {
        UnityEngine.Application.targetFrameRate = 30;
        // dungeon is NonSerialized, so unless code assigns it before Awake it is null here and is
        // taken from GameManager.
        if (dungeon == null)
            dungeon = ASingleton<GameManager>.Instance.currentDungeon;

        // The wasInit check keeps a second GameLogic from initializing the shared backpack again.
        if (!Holder.Instance.backpackLogic.wasInit)
            Holder.Instance.backpackLogic.Initialize();

        PortalSequence.SetActive(false);

        // When no active object named "PUN" is found, networkGame stays null. Any other code that
        // reads it needs to allow for that.
        var pun = GameObject.Find("PUN");
        if (pun != null)
        {
            networkGame = pun.GetComponentInChildren<NetworkGameLogic>();
            networkGame.menuPvP = menuPvP;
        }
    }

    public int testEnemyId = -1;
    public int testEnemyLvl = -1;
    public WeatherSave weatherSave;

    /// <summary>
    /// Clones the bombBossAttack prefab. It calls Initialize with the owner, then SetParams, then
    /// OnEnterLogic, so the owner and parameters are in place before the attack logic starts. t1
    /// and t2 default to 1.5 and 0.5. The clone is returned so the caller can keep track of it.
    /// </summary>
    public BossBombAttack AddBombBossAttack(GameObject ownerBoss, Vector3 startPos, Vector3 finalPos, int attackRange, int damage, DamageType damageType, float t1 = 1.5f, float t2 = 0.5f)
    {
        BossBombAttack bombAttackIns = Instantiate(bombBossAttack) as BossBombAttack;
        bombAttackIns.Initialize(ownerBoss);
        bombAttackIns.SetParams(startPos, finalPos, attackRange, damage, damageType, t1, t2);
        bombAttackIns.OnEnterLogic();
        return bombAttackIns;
    }
}
