/*
 * Builds a dungeon level when the scene starts. It gets the current level map info from the
 * dungeon, sets up player stats and quest progress, then turns the BoardArry grid of BData records
 * into pooled Cell objects in BoardArr, spawning enemies, multi-cell walls and special cells as it
 * scans. Once the grid is filled it places the player, covers and builds the board, and plays
 * either a normal entry animation or a boss portal sequence whose callback later triggers
 * afterOpenPortal. It then picks a tutorial, trims unread notes, starts the level managers and may
 * scatter diamonds. SpawnEnemy and AddDiamondsOnBoard write directly into BoardArr, so they rely
 * on the grid that Start has already sized and filled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class GameLogic : MonoBehaviourSingleton<GameLogic>{
    /// <summary>
    /// Unity calls Start once before the first frame. The order of steps matters: board data must
    /// be loaded before the grid is sized, the grid must be filled before the player is placed, and
    /// the managers are initialised only after the board and the secret exist.
    /// </summary>
    private void Start()
    {
        // Assumes the main camera has a parent object that carries the CameraShake component.
        camShake = Camera.main.transform.parent.GetComponent<CameraShake>();
        
        MonoBehaviourSingleton<MainGUI>.Instance.Fade.FadeIn(null, Color.black, 10f);
        this.InPreviewMode = false;
        MonoBehaviourSingleton<SelectLine>.Instance.Initialize();

        MonoBehaviourSingleton<InputController>.Instance.canDrag = true;
        if (this.magicManager == null)
        {
            this.magicManager = MonoBehaviourSingleton<MagicManager>.Instance;
        }

        #region level loading
        LevelMapInfo found = null;
        if (dungeon)
        {
            // Null entries are pruned first so that the Count checks below only count live doors
            // and chests.
            found = dungeon.GetCurLevelMapInfo();
            found.doors.RemoveAll(d => d == null);
            found.chests.RemoveAll(c => c == null);
            // An empty door list means the map has not been generated yet, so doors and chests are
            // created once here; Initialize runs again afterwards in every case.
            if (found.doors.Count <= 0)
            {
                found.Initialize(dungeon);
                found.GenerateDoors();
                found.GenerateChests();
            }
            // Enemies are generated through the dungeon only when the map has no enemy list or an
            // empty one.
            if ((found.enemies == null || found.enemies.Count <= 0)){
                dungeon.GenerateEnemies();
            }
            found.Initialize(dungeon);
            

        }

        if (IsOnlineGame())
        {
            // In an online game the Unity RNG is seeded from the shared network seed, so the later
            // Random calls (spawn choice, webs, note trimming, diamonds) draw from a sequence
            // fixed by that seed.
            UnityEngine.Random.InitState(networkGame.Seed);
            AchievementsManager.TriggerAchievement(AchivementType.TryMultiplayer);
        }
        else
        {
            AchievementsManager.TriggerAchievement(AchivementType.StartJourney);
            if (networkGame != null)
            {
                networkGame.ResetLogic();
            }
        }
        #endregion

        
        if (levelInfo)
        {
            mainEnvironment = levelInfo.environment;
        }
        // Level position is found by comparing found against the first and last entries of
        // dungeon.levels; the first level sets starting stats and any other level carries stats
        // over.
        isLastLevel = dungeon.levels[dungeon.levels.Count - 1] == found;
        bool isFirstLevel = dungeon.levels[0] == found;
        if(isFirstLevel)
            MonoBehaviourSingleton<PlayerLogic>.Instance.SetStatsOnStartDungeon();
        else
            MonoBehaviourSingleton<PlayerLogic>.Instance.SetStatsOnNextDungeonLevel();

        // LoadLevel must run before BOARD's dimensions are read below to size BoardArr and
        // BoardPreviewArr.
        MonoBehaviourSingleton<BoardArry>.Instance.LoadLevel();

        #region resources loading 
        // Assets are loaded from Resources only when the field is still unassigned. LoadQuests
        // depends on questsPresetManager, so it must come after this block.
        if (enviroSprManager == null)
        {
            enviroSprManager = Resources.Load<EnviroSprManager>("EnviroSprManager");
        }
        if (enemySprManager == null)
        {
            enemySprManager = Resources.Load<EnemySprManager>("EnemySprManager");
        }
        if (questsPresetManager == null)
        {
            questsPresetManager = Resources.Load<QuestPresetsSO>("QuestPresetsSO");
        }
        if (decorationsSO == null)
        {
            decorationsSO = Resources.Load<DecorationsSO>("DecorationsSO");
        }
        LoadQuests();
        #endregion

        BoardArr = new Cell[MonoBehaviourSingleton<BoardArry>.Instance.BOARD.GetLength(0), MonoBehaviourSingleton<BoardArry>.Instance.BOARD.GetLength(1)];
        BoardPreviewArr = new CellPreview[MonoBehaviourSingleton<BoardArry>.Instance.BOARD.GetLength(0), MonoBehaviourSingleton<BoardArry>.Instance.BOARD.GetLength(1)];

        #region init board cells 

        // The static width and height are fixed from the initial grid size and are the bounds that
        // the wall and enemy footprint loops check against.
        GameLogic.width = this.BoardArr.GetLength(0);
        GameLogic.height = this.BoardArr.GetLength(1);
        bool bossLevel = isLevelBoss();
        List<Vector2> playerSpawnPoses = new List<Vector2>();
        EnemyBeh last_enemy = null;
        // Clearing every entry first means the null test in the scan below only sees cells written
        // during this pass, such as filler cells placed ahead of the scan by a multi-cell wall or
        // enemy.
        for (int i = 0; i < BoardArr.GetLength(0); i++){
            for (int j = 0; j < BoardArr.GetLength(1); j++){
                this.BoardArr[i, j] = null;
            }
        }
        for (int i = 0; i < BoardArr.GetLength(0); i++){
            for (int j = 0; j < BoardArr.GetLength(1); j++){
                // A position already filled by an earlier footprint is skipped, so its own BData
                // is ignored.
                if (this.BoardArr[i, j] != null)
                {
                    continue;
                }
                BData data = MonoBehaviourSingleton<BoardArry>.Instance.BOARD[i, j];
                // Positions outside BOARD's bounds become filler walls of type W_NONE in the main
                // environment.
                if (MonoBehaviourSingleton<BoardArry>.Instance.BOARD.GetLength(0) < i + 1 || MonoBehaviourSingleton<BoardArry>.Instance.BOARD.GetLength(1) < j + 1)
                {
                    Cell cell2 = MonoBehaviourSingleton<CellManager>.Instance.GetCell();
                    this.BoardArr[i, j] = cell2;
                    cell2.Secret = data.Secret;
                    cell2.InitWall(i, j, Cell.WALLTYPE.W_NONE, this.mainEnvironment, 0f);
                    continue;
                }
                // Type selects the branch below. Id is reused: it gives the wall kind for walls,
                // the enemy kind for enemies, and an extra id for the other special cells.
                int arrayType = data.Type;
                bool enviroCustom = data.UseCustomEnviro;
                float rot = data.Rotation;
                Cell.TYPE type = (Cell.TYPE)arrayType;
                Cell.WALLTYPE wall = Cell.WALLTYPE.W_NONE;
                Cell.ENEMYTYPE enemy = Cell.ENEMYTYPE.E_NONE;

                if(type == Cell.TYPE.T_WALL) wall = (Cell.WALLTYPE)data.Id;
                else if(type == Cell.TYPE.T_ENEMY) enemy = (Cell.ENEMYTYPE)data.Id;

                // A cell's own environment override is used when UseCustomEnviro is set; otherwise
                // the level's main environment is used. Only the wall branch reads this value.
                Cell.ENVIROTYPE customEnviro = (Cell.ENVIROTYPE)(enviroCustom ? data.EnviroId : (int)mainEnvironment);
                // Every scanned position first gets a pooled cell; the branches then initialise
                // it, and the enemy branches replace it with a new enemy cell.
                Cell cell = MonoBehaviourSingleton<CellManager>.Instance.GetCell();
                cell.Secret = data.Secret;
                this.BoardArr[i, j] = cell;

                if (type == Cell.TYPE.T_HOLE)
                {
                    this.BoardArr[i, j].InitHole(i, j);
                }
                else if (type == Cell.TYPE.T_LEVER)
                {
                    this.BoardArr[i, j].InitExtraType(i, j, Cell.TYPE.T_LEVER, data.Id);
                }
                else if (type == Cell.TYPE.T_GENERATOR){
                    this.BoardArr[i, j].InitExtraType(i, j, Cell.TYPE.T_GENERATOR, data.Id);
                }
                else if (type == Cell.TYPE.T_GATE)
                {
                    this.BoardArr[i, j].InitExtraType(i, j, Cell.TYPE.T_GATE, data.Id);
                }else if (type == Cell.TYPE.T_CHIMERA)
                {
                    this.BoardArr[i, j].InitExtraType(i, j, Cell.TYPE.T_CHIMERA, data.Id);
                }
                else if (type == Cell.TYPE.T_TELEPORT)
                {
                    this.BoardArr[i, j].InitExtraType(i, j, Cell.TYPE.T_TELEPORT, data.Id);
                }else if (type == Cell.TYPE.T_PYLON)
                {
                    this.BoardArr[i, j].InitExtraType(i, j, Cell.TYPE.T_PYLON, data.Id);
                    // Pylon cells are collected here and set up later, when pylonManager.Init runs
                    // after the board is built.
                    pylonManager.AddPylonTmp(BoardArr[i, j]);
                }
                else if (type == Cell.TYPE.T_BLOCKER)
                {
                    // A blocker uses the first preset with the BLOCKER attack type for the level's
                    // environment; if there is none, the position falls back to AddCell with
                    // T_INVALID.
                    var preset = enemyPresetManager.enemyPresets.Find(p => p.attackType == EnemyBeh.E_TYPE.BLOCKER && p.enviroType == mainEnvironment);
                    if (preset != null)
                    {
                        SpawnEnemy(preset, i, j, found.GetDifficulty());
                    }
                    else
                    {
                        AddCell(i, j, Cell.TYPE.T_INVALID);
                    }
                }
                else if (type == Cell.TYPE.T_ORB_RED) {
                    // Each coloured orb maps to its own fixed preset id and uses the same
                    // T_INVALID fallback when that preset is missing.
                    var preset = enemyPresetManager.GetPreset(79);
                    if (preset != null){
                        SpawnEnemy(preset, i, j, found.GetDifficulty());
                    }else
                    {
                        AddCell(i, j, Cell.TYPE.T_INVALID);
                    }

                }
               else  if (type == Cell.TYPE.T_ORB_GREEN)
                {
                    var preset = enemyPresetManager.GetPreset(80);
                    if (preset != null)
                    {
                        SpawnEnemy(preset, i, j, found.GetDifficulty());
                    }
                    else
                    {
                        AddCell(i, j, Cell.TYPE.T_INVALID);
                    }
                }
               else  if (type == Cell.TYPE.T_ORB_BLUE)
                {
                    var preset = enemyPresetManager.GetPreset(81);
                    if (preset != null)
                    {
                        SpawnEnemy(preset, i, j, found.GetDifficulty());
                    }
                    else
                    {
                        AddCell(i, j, Cell.TYPE.T_INVALID);
                    }
                }
               else  if (type == Cell.TYPE.T_ORB_YELLOW)
                {
                    var preset = enemyPresetManager.GetPreset(82);
                    if (preset != null)
                    {
                        SpawnEnemy(preset, i, j, found.GetDifficulty());
                    }
                    else
                    {
                        AddCell(i, j, Cell.TYPE.T_INVALID);
                    }
                }
               else if (type == Cell.TYPE.T_WALL){
                    // The wall cell stays at the origin of its footprint. GetWalkableWallPos gives
                    // an offset from the origin, and an x of -1000 or less means the wall has no
                    // walkable position.
                    this.BoardArr[i, j].InitWall(i, j, wall, customEnviro, rot);
                    var wallSizePoint = Helpers.GetWallSize(wall, rot);
                    var walkWallPoint = Helpers.GetWalkableWallPos(wall, rot);
                    if(walkWallPoint.x > -1000)
                    {
                        var cel = MonoBehaviourSingleton<CellManager>.Instance.GetCell();
                        cel.Secret = data.Secret;
                        var alreadyThereCell = this.BoardArr[i + (int)walkWallPoint.x, j + (int)walkWallPoint.y];
                        // A secret carried by the cell being replaced is handed to secretManager
                        // before the new floor cell overwrites it.
                        if (alreadyThereCell != null && alreadyThereCell.Secret != CellGameItem.SECRETTYPE.ST_NONE)
                        {
                            secretManager.AddCellExtra(alreadyThereCell);
                        }
                        this.BoardArr[i + (int)walkWallPoint.x, j + (int)walkWallPoint.y]= cel;
                        cel.InitRegular(i + (int)walkWallPoint.x, j + (int)walkWallPoint.y);
                    }
                    else
                    {
                        // Without a walkable point, the rest of the wall's footprint is filled
                        // with W_NONE filler walls. For example, a 2×2 wall at (4,5) fills (5,5),
                        // (4,6) and (5,6). An index is skipped when index + 1 reaches the width or
                        // height, so with width 10 a 2-wide wall at i = 8 leaves (9,j) untouched.
                        for (int fin1 = 0; fin1 < (int)wallSizePoint.x; fin1++){
                            for (int fin2 = 0; fin2 < (int)wallSizePoint.y; fin2++){
                                if (fin1 == 0 && fin2 == 0)
                                {
                                    continue;
                                    //wall cell stop here because it is first cell;
                                }
                                if (i + fin1 + 1 >= GameLogic.width)
                                {
                                    continue;
                                }
                                if (j + fin2 + 1 >= GameLogic.height)
                                {
                                    continue;
                                }
                                Cell cell2 = MonoBehaviourSingleton<CellManager>.Instance.GetCell();
                                cell2.Secret = data.Secret; 

                                // These two branches grow BoardArr by one column or one row,
                                // copying the existing cells, when the target index lies past the
                                // current end.
                                if (this.BoardArr.GetLength(0) < i + fin1 + 1)
                                {
                                    
                                    //alloc img
                                    Cell[,] tmp = new Cell[this.BoardArr.GetLength(0) + 1, this.BoardArr.GetLength(1)];
                                    for (int k = 0; k < this.BoardArr.GetLength(0); k++)
                                    {
                                        for (int j2 = 0; j2 < this.BoardArr.GetLength(1); j2++)
                                        {
                                            tmp[k, j2] = this.BoardArr[k, j2];
                                        }
                                    }
                                    this.BoardArr = tmp;
                                }
                                if (this.BoardArr.GetLength(1) < j + fin2 + 1)
                                {
                                    Cell[,] tmp = new Cell[this.BoardArr.GetLength(0), this.BoardArr.GetLength(1) + 1];
                                    for (int u = 0; u < this.BoardArr.GetLength(0); u++)
                                    {
                                        for (int t = 0; t < this.BoardArr.GetLength(1); t++)
                                        {
                                            tmp[u, t] = this.BoardArr[u, t];
                                        }
                                    }
                                    this.BoardArr = tmp;
                                }
                                BoardArr[(i + fin1), j + fin2] = cell2;
                                cell2.InitWall(i + fin1, j + fin2, Cell.WALLTYPE.W_NONE, customEnviro, 0f);
                                cell2.Secret = data.Secret;

                            }
                        }
                    }
                    

                }
                else if (type == Cell.TYPE.T_REGULAR)
                {
                    this.BoardArr[i, j].InitRegular(i, j);
                }
                else if (type == Cell.TYPE.T_PLAYER)
                {
                    // Player spawn points are only collected here; the player cell itself is
                    // placed after the scan.
                    playerSpawnPoses.Add(new Vector2(i, j));
                    this.BoardArr[i, j].InitRegular(i, j);
                }
                else if (type == Cell.TYPE.T_ENEMY)
                {
                    
                    if (enemy != Cell.ENEMYTYPE.E_NONE)
                    {
                        // The enemy's preset and difficulty come from the level map's saved enemy
                        // at the same coordinates. The spawner lookup in levelInfo is used only
                        // for the log line.
                        SpawnInfo s = levelInfo.spawners.Find(s1 => s1.x == i && s1.y == j);
                        if(s == null)
                        {
                            UnityEngine.Debug.Log("" + s + " x" + i + " y" + j);
                        }
                        EnemyInstance foundFullEnemy = found.enemies.Find(e => e.X == i && e.Y == j);
                        if(foundFullEnemy == null)
                        {
                            UnityEngine.Debug.Log("" + foundFullEnemy + " x" + i + " y" + j);
                        }
                        EnemyPreset preset = foundFullEnemy.preset;
                        SpawnEnemy(preset, i, j, foundFullEnemy.difficulty);
                    }
                    else
                    {
                        
                        // An enemy cell with kind E_NONE becomes a floor cell marked as a ghost
                        // through SetGhost with last_enemy.
                        UnityEngine.Debug.LogError("Enemy ghost add");
                        this.BoardArr[i, j].InitRegular(i, j);
                        this.BoardArr[i, j].SetGhost(true, last_enemy);
                    }
                }
                else if (type == Cell.TYPE.T_DOOR)
                {
                    // Only BData entries listed in found.doors become doors; any other door
                    // position turns into plain floor.
                    if (found.doors.Contains(data))
                    {
                        this.BoardArr[i, j].InitExtraType(i, j, Cell.TYPE.T_DOOR, -1);
                        // On the level before the boss, the door sprite is hidden and its position
                        // is stored. The DoorToBoss particle plays in its place and is kept in
                        // portalToBoss.
                        if (isLevelBeforBoss())
                        {
                            //is door to boos lvl
                            this.BoardArr[i, j].SpriteRen.enabled = false;
                            portalToBossX = i; portalToBossY = j;
                            portalToBoss = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.DoorToBoss, BoardArr[i, j].transform.position);//play particle
                        }
                    }
                    else
                    {
                        this.BoardArr[i, j].InitRegular(i, j);
                    }
                }
                else if (type == Cell.TYPE.T_CHEST)
                {

                    // Boss levels place no chests. On other levels, only the chests listed in
                    // found.chests are placed.
                    if (!bossLevel)
                    {
                        if (found.chests.Contains(data))
                        {
                            this.BoardArr[i, j].InitExtraType(i, j, Cell.TYPE.T_CHEST, data.Id);
                        }
                        else
                        {
                            this.BoardArr[i, j].InitRegular(i, j);
                        }
                    }else
                    {
                        this.BoardArr[i, j].InitRegular(i, j);
                    }

                }
                else if (type == Cell.TYPE.T_NOTE)
                {
                    // Notes already unlocked in persistent data become floor. Unread notes are
                    // collected in notesAdded so they can be trimmed after the scan.
                    if (!MonoBehaviourSingleton<PersistenceData>.Instance.IsNoteUnlocked(data.Id))
                    {
                        this.BoardArr[i, j].InitExtraType(i, j, Cell.TYPE.T_NOTE, data.Id);
                        notesAdded.Add(this.BoardArr[i, j]);
                    }
                    else
                    {
                        //unloock already readed notes
                        this.BoardArr[i, j].InitRegular(i, j);
                    }

                }
                else if (type == Cell.TYPE.T_TORCH)
                {
                    this.BoardArr[i, j].InitExtraType(i, j, Cell.TYPE.T_TORCH, data.Id);
                }
                else if (type == Cell.TYPE.T_DEAD_MAN)
                {
                    this.BoardArr[i, j].InitExtraType(i, j, Cell.TYPE.T_DEAD_MAN, data.Id);
                }
                else if (type == Cell.TYPE.T_STONE_BOMB)
                {
                    this.BoardArr[i, j].InitExtraType(i, j, Cell.TYPE.T_STONE_BOMB, data.Id);
                }
                else if (type >= Cell.TYPE.T_ORB_BROKEN_RED && type <= Cell.TYPE.T_ORB_BROKEN_YELLOW)
                {
                    this.BoardArr[i, j].InitExtraType(i, j, type, data.Id);
                }
                if (BoardArr[i,j] != null && data != null)
                {

                    // For each effect in the BData, an effect type the cell already has is
                    // skipped. Each newly added effect records the position in keepFrozenEffects
                    // with the Freeze type, at most once per position.
                    var effects = data.effects;

                    if (effects != null)
                    {
                        for (int f = 0; f < effects.Count; f++)
                        {
                            var effectType = effects[f];
                            if (BoardArr[i, j].cellEffects.Find(eff => eff.effectType == effectType) != null)
                            {
                                //alerady there
                            }
                            else
                            {
                                MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(effectType, BoardArr[i, j], false, -1);
                                if (keepFrozenEffects.Find(k => k.X == i && k.Y == j) == null)
                                {
                                    keepFrozenEffects.Add(new KeepEffectPlace(i, j, CellEffectType.Freeze));
                                }
                            }
                        }
                    }
                }
            }
        }
      
        // The network logic is found through the PUN object. A client that is not the master and
        // is still in ST_NONE tells the game it is ready.
        GameObject gameObj = GameObject.Find("PUN");
        if (gameObj != null)
        {
            networkGame = gameObj.GetComponentInChildren<NetworkGameLogic>();
            if (networkGame != null && !PhotonNetwork.isMasterClient && networkGame.State == NetworkGameLogic.STATE_GAME.ST_NONE)
            {
                networkGame.ClientReady();
            }
        }
        #region spawing player 
        if (playerSpawnPoses.Count > 0)
        {
            // A random spawn point is picked first. In online PvP it is overridden by the place
            // ids.
            Vector2 beginPoint = playerSpawnPoses[UnityEngine.Random.Range(0, playerSpawnPoses.Count)];
            if (networkGame != null && networkGame.OnlinePvP)
            {
                // A client that is not the master swaps the two place ids so each side puts its
                // own player at MasterPlaceId. For example, master 0 and opponent 1 become 1 and 0
                // on the client, so the client's player stands at spawn 1 and its opponent at
                // spawn 0.
                if (!PhotonNetwork.isMasterClient)
                {
                    int tmp = networkGame.MasterPlaceId;
                    networkGame.MasterPlaceId = networkGame.OpponentPlaceId;
                    networkGame.OpponentPlaceId = tmp;
                }
                beginPoint = playerSpawnPoses[networkGame.MasterPlaceId];
                var enemyPos = playerSpawnPoses[networkGame.OpponentPlaceId];
                createPvpBeh((int)enemyPos.x, (int)enemyPos.y);
            }

            // The player's position is stored both as playerCell and as playerFallowX/Y. The cover
            // and the web search below use these values.
            AddCell((int)beginPoint.x, (int)beginPoint.y, Cell.TYPE.T_PLAYER);
            playerCell = BoardArr[(int)beginPoint.x, (int)beginPoint.y];
            playerFallowX = (int)beginPoint.x;
            playerFallowY = (int)beginPoint.y;
        }
        else
        {
            UnityEngine.Debug.LogError("nie ma zadnej pozycji playera na levelu");
        }

        // The board is covered around the player's position; the cover is removed in the entry
        // animation callback below.
        Cover.CoverBoard(this, playerFallowX, playerFallowY);
        #endregion

        // Board objects, decorations, camera centring and the A* grid are set up only once
        // BoardArr has its final contents.
        createBoard();
        CreateDecorations();

        this.centerCamera(true);
        MonoBehaviourSingleton<AStar>.Instance.Init(this);
        if (this.backpackLogic.gameObject.activeSelf)
        {
            this.backpackLogic.gameObject.SetActive(false);
        }
        MonoBehaviourSingleton<Holder>.Instance.enemyStatsContainer.Close();
        // The state stays ST_ENTERING, with the HUD hidden, until the entry animation callback
        // sets ST_DONOTHING.
        this.State = STATE.ST_ENTERING;
        MonoBehaviourSingleton<MainGUI>.Instance.ShowHideHUD(false);

     

        diabloManager.Init();

        #endregion

        List<EnemyBeh> enemiesBoss = EnemyMan.GetEnemies().FindAll(e => e.Type == EnemyBeh.E_TYPE.BOSS);

        #region road for enemy 

        // On a boss level, the bosses and the player are hidden and input is blocked. The portal
        // is placed at the player's position. After the camera entry animation, the portal
        // animation plays with the saved player portrait.
        if (enemiesBoss.Count > 0){
            //sudden boss
            for (int i = 0; i < enemiesBoss.Count; i++)
            {
                enemiesBoss[i].gameObject.SetActive(false);
            }

            MonoBehaviourSingleton<MainGUI>.Instance.BlockInput(true);
            playerCell.gameObject.SetActive(false);
            PortalSequence.transform.position = playerCell.transform.position;

            Camera.main.GetComponent<CamareLogic>().EnterNormalLevelAnim(() =>
            {
                MonoBehaviourSingleton<SndManager>.Instance.PlaySkillTeleport();
                PortalSequence.SetActive(true);

                Animator anim = PortalSequence.transform.GetChild(0).GetComponent<Animator>();
                anim.enabled = true;
                PortalSequence.transform.GetChild(0).GetComponent<Animator>().Play(0, 0);

                PlayerProfileSet set = Resources.Load("SpriteSets/PlayerProfileSet") as PlayerProfileSet;
                PortalSequence.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sprite = set.GetSpriteId(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlayerPortraitId);

                State = STATE.ST_DONOTHING;
                MonoBehaviourSingleton<MainGUI>.Instance.ShowHideHUD(true);
                MonoBehaviourSingleton<MainGUI>.Instance.BlockInput(true);
                Cover.Remove();
                // afterOpenPortal is invoked by name two seconds later, so renaming that method
                // breaks this call without a compile error.
                Invoke("afterOpenPortal", 2);
            });
        }
        else
        {
            
            Camera.main.GetComponent<CamareLogic>().EnterNormalLevelAnim(() =>
            {
                State = STATE.ST_DONOTHING;
                MonoBehaviourSingleton<MainGUI>.Instance.ShowHideHUD(true);
                Cover.Remove();
            });
        }

        #endregion

        #region adding web on trigger web boss
        // If any boss has a WebCellsBoss skill, each regular cell within range 10 of the player
        // that has no effects and is not ghost-locked gets a Web effect with a 12% chance. The
        // callback returns false only for the player's own cell.
        bool exisitsWebBoss = false;
        for (int i = 0; i < enemiesBoss.Count; i++)
        {
            if(enemiesBoss[i].bossBeh.skillsLogics.FindAll(s => s is WebCellsBoss).Count > 0)
            {
                exisitsWebBoss = true;
            }
        }
        if (exisitsWebBoss)
        {
            GetCellsInRange(playerCell.X, playerCell.Y, 10, (Cell c) =>
            {

                if (c != playerCell)
                {
                    if (c && c.IsRegularType() && c.cellEffects.Count <= 0 && !c.isGhostLock)
                    {
                        float curVal = UnityEngine.Random.value;
                        if(curVal < 0.12f)
                        {
                            MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Web, c);
                        }
                    }
                    return true;
                }
                return false;
            });
        }
        #endregion

        #region tutorial start
        // The first tutorial id in the dungeon's list that matches an incomplete tutorial in
        // Holder is chosen; the break stops the outer loop once one is found. It starts only if
        // tutorials are not disabled in GameManager.
        TutorialBase tut = null;
        if(dungeon.tutorials != null && dungeon.tutorials.Length > 0)
        {
            
            for (int i = 0; i < dungeon.tutorials.Length; i++)
            {
                var curId = dungeon.tutorials[i];
                if (tut != null) break;
                if (MonoBehaviourSingleton<Holder>.Instance.tutorials != null)
                {
                    for (int j = 0; j < MonoBehaviourSingleton<Holder>.Instance.tutorials.Length; j++)
                    {
                        if (MonoBehaviourSingleton<Holder>.Instance.tutorials[j].tuturialName.Equals(curId) && !MonoBehaviourSingleton<Holder>.Instance.tutorials[j].IsCompleted())
                        {
                            tut = MonoBehaviourSingleton<Holder>.Instance.tutorials[j];
                            break;
                        }
                    }
                }
            }
            if (tut != null && !ASingleton<GameManager>.Instance.disableTutorials)
            {
                tut.StartTutorial();
            }
        }
        #endregion 


        #region added note check 
       
       
        // At most one unread note stays on the board. The list is shuffled with a random comparer,
        // and extra notes are removed at random and replaced through AddCell with T_INVALID; for
        // example, three notes lose two.
        if (notesAdded.Count > 0)
        {
            int maxAddedNotes = 1;
            float val = UnityEngine.Random.value;
            if (notesAdded.Count > 1)
            {
                notesAdded.Sort((a, b) => UnityEngine.Random.value.CompareTo(0.5f));

            }
            while (notesAdded.Count > maxAddedNotes && notesAdded.Count > 0)
            {
                var cell = notesAdded[UnityEngine.Random.Range(0, notesAdded.Count)];
                notesAdded.Remove(cell);
                AddCell(cell.X, cell.Y, Cell.TYPE.T_INVALID);
                val = UnityEngine.Random.value;
            }
        }
        #endregion
        
        updateBoardPreview();
        int width = BoardArr.GetLength(0);
        int height = BoardArr.GetLength(1);
        float bias = 17;
        // The preview pan limits are the first and last cells' world positions, padded by bias: 17
        // × 1.75 horizontally and 17 vertically. With width 10 the end x is FIELD_ANCHOR.x + 9 ×
        // WIDTH_CELL + 29.75.
        MonoBehaviourSingleton<InputController>.Instance.PreviewOffsetBegin = FIELD_ANCHOR + (new Vector3(0 * Declarations.WIDTH_CELL, 0 * Declarations.WIDTH_CELL, 0)) +
            new Vector3(-bias * 1.75f, bias, 0);
        MonoBehaviourSingleton<InputController>.Instance.PreviewOffsetEnd = FIELD_ANCHOR + (new Vector3((width - 1) * Declarations.WIDTH_CELL, -(height - 1) * Declarations.WIDTH_CELL, 0)) +
            new Vector3(bias * 1.75f, -bias, 0);
        MonoBehaviourSingleton<PlayerLogic>.Instance.HasKey = true;

        // The secret is created after the grid is built, and each manager is initialised after
        // that so it sees the final board.
        CreateSecret();

        gatemanager.Init();
        chimeraManager.Init();
        rain.Init(this, mainEnvironment);
        teleportManager.Init();
        torchManager.Init();
        stoneBombManager.Init();
        pylonManager.Init();
        incirenateManager.Init();
        lockManager.Init();
        generatorManager.Init();

        feralOgreBoss = EnemyMan.GetBoss(63);

        #region add diamonds
        // Diamonds are added only when no incomplete dungeon tutorial was found, even if tutorials
        // are disabled.
        if (tut == null)
        {
            AddDiamondsOnBoard();
        }
        #endregion

        TutorialBase gameTut = MonoBehaviourSingleton<Holder>.Instance.GetTutororial("Tutorial_GameplayPlay");
        // An interstitial ad is shown only in offline games once the gameplay tutorial has been
        // completed.
        if (!IsOnlineGame() && gameTut.IsCompleted())
        {
            UnityEngine.Debug.Log("--ADS-- INTERSTITIAL SHOW");
            ASingleton<AdsManager>.Instance.ShowInterstisial();
        }

        MonoBehaviourSingleton<SndManager>.Instance.PlayThemeGamePlay(enemiesBoss.Count > 0);

        // Each Start adds the level-select handler to the back-button listeners and resets the
        // count of breads used on the level.
        ASingleton<HardwareButtonService>.Instance.OnBackWhileEmptyListeners += MonoBehaviourSingleton<MainGUI>.Instance.containerLevelSelect.ShowLevelSelecContainer;
        ASingleton<GameManager>.Instance.breadsUsedOnLevel = 0;
    }

    #region quests
    /// <summary>
    /// Loads quest progress from the save data, indexed by quest id. If the number of presets
    /// differs from the saved array length, the array is resized to match and a save is scheduled
    /// for the next frame. It then builds dungeonQuests from dungeon.questIds, skipping ids that
    /// have no preset.
    /// </summary>
    public void LoadQuests()
    {
        quests = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Quests;
        bool change = false;
        if (questsPresetManager.questPresets.Count != quests.Length)
        {
            //we change data so we need to save troubles will not happen
            change = true;
            Array.Resize(ref quests, questsPresetManager.questPresets.Count);
        }
        MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Quests = quests;
        dungeonQuests.Clear();
        for (int i = 0; i < dungeon.questIds.Length; i++)
        {
            int questId = dungeon.questIds[i];
            int progress = quests[questId];
            QuestPreset preset = questsPresetManager.GetPreset(questId);
            // On the dungeon's first level, a quest marked resetOnIncomplete whose progress is
            // below reqValue is reset to zero; for example, progress 3 with reqValue 5 becomes 0.
            // This reset on its own does not set change.
            if(preset != null && preset.resetOnIncomplete  && dungeon.curLevelIndex == 0 && quests[questId] < preset.reqValue)
            {
                progress = 0;
                quests[questId] = 0;
            }
            if(preset != null)
                dungeonQuests.Add(new QuestInfo(preset, progress));
        }
        MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Quests = quests;
        if (change)
            PersistenceData.saveOnNextFrame = true;
    }
    #endregion

    /// <summary>
    /// Called only through Invoke from the boss branch of Start, so it expects at least one boss.
    /// The camera flies to the first boss; its callback then restores the state, shows the player,
    /// unblocks input, destroys the portal and starts the grass gate and lever reveal.
    /// </summary>
    private void afterOpenPortal()
    {
        List<EnemyBeh> enemiesBoss = EnemyMan.GetEnemies().FindAll(e => e.Type == EnemyBeh.E_TYPE.BOSS);

        MonoBehaviourSingleton<SndManager>.Instance.PlayBossJump();
        Camera.main.GetComponent<CamareLogic>().EnterBossLevelAnim(enemiesBoss[0].gameObject, () =>
        {
            this.State = STATE.ST_DONOTHING;
            MonoBehaviourSingleton<MainGUI>.Instance.ShowHideHUD(true);
            playerCell.gameObject.SetActive(true);
            MonoBehaviourSingleton<MainGUI>.Instance.BlockInput(false);

            Destroy(PortalSequence);
            diabloManager.StartGrassGate();
            lockManager.StartShowLever();
        });
    }

    /// <summary>
    /// The upper limit is one diamond per 100 regular cells, capped at 3. Each possible diamond is
    /// rolled at 50%, and the total is clamped to at least one. For example, 250 cells give a limit
    /// of 2; two failed rolls still give 1.
    /// </summary>
    private void AddDiamondsOnBoard()
    {
        int maxDiamonds = GetAllGemsOnBoardByCondition(c => c && c.IsRegularType()).Count / 100;
        int minDiamonds = 1;
        UnityEngine.Debug.Log("MAX DIAMONDS "+ maxDiamonds);
        int diamondCount = 0;
        maxDiamonds = Mathf.Min(3, maxDiamonds);
        for (int j = 0; j < maxDiamonds; j++)
        {
            if (UnityEngine.Random.value > 0.5f)
            {
                diamondCount++;
            }
        }
        // Diamond candidates are regular cells that are not ghost-locked, have no enemy, carry no
        // secret and are not part of any gate.
        List<Cell> allGems = GetAllGemsOnBoardByCondition(c => {

            if (c.IsRegularType() && !c.isGhostLock && c.enemyBeh == null && c.Secret == CellGameItem.SECRETTYPE.ST_NONE 
            && gatemanager.GetGateArr().Find(g=> g.GateCellArry.Contains(c)) == null)
            {
                return true;
            }
            return false;

        });
        diamondCount = Mathf.Clamp(diamondCount, minDiamonds, maxDiamonds);
        for (int i = 0; i < diamondCount; i++)
        {
            
            int curv = UnityEngine.Random.Range(0, allGems.Count);
            Cell c = allGems[curv];
            var pos = c.GetPos();
            // The chosen cell is replaced by a new pooled diamond cell at the same position. It is
            // removed from the candidate list so it cannot be picked twice.
            DestroySilentlyCell(c);
            c = MonoBehaviourSingleton<CellManager>.Instance.GetCell();
            BoardArr[(int)pos.x, (int)pos.y] = c;
            c.InitExtraType((int)pos.x, (int)pos.y, Cell.TYPE.T_DIAMOND, 3);
            allGems.RemoveAt(curv);
            UnityEngine.Debug.Log("Added Diamond " + c);
        }
    }
    
    /// <summary>
    /// Creates an enemy cell at (X,Y) from a new pooled cell carrying an EnemyBeh component,
    /// registers it with EnemyMan and initialises it with the preset and difficulty. The rest of
    /// the enemy's footprint is filled with regular ghost cells linked to the enemy, using the same
    /// bounds skip as walls. For example, a 2×2 enemy at (3,3) places ghosts at (4,3), (3,4) and
    /// (4,4). The origin is assigned last, overwriting the cell that was there before.
    /// </summary>
    public EnemyBeh SpawnEnemy(EnemyPreset preset, int X, int Y, int difficulty = 0)
    {

        var enemyCell = BoardArr[X, Y];

        // Any existing cell at the origin gets its coordinates updated, and a T_INVALID cell is
        // made regular before being replaced.
        if (enemyCell != null)
        {
            enemyCell.X = X;
            enemyCell.Y = Y;
            if (enemyCell.Type == Cell.TYPE.T_INVALID)
            {
                enemyCell.InitRegular(X, Y);
            }
        }

        Cell cell = MonoBehaviourSingleton<CellManager>.Instance.GetCell();
        EnemyBeh enemy = cell.gameObject.AddComponent<EnemyBeh>();
        if (!EnemyMan.GetEnemies().Contains(enemy))
        {
            EnemyMan.AddEnemy(enemy);
        }
        enemy.Init(X, Y, preset, difficulty);
        cell.InitEnemy(X, Y, preset);
        var sizes = Helpers.GetEnemySize(enemy.EnemyType);
        
        UnityEngine.Debug.Log(enemy.EnemyType + " " + sizes);
        for (int i = 0; i < (int)sizes.x; i++)
        {
            for (int j = 0; j < (int)sizes.y; j++)
            {
                if (i == 0 && j == 0) continue;
                if (X + i + 1 >= width) continue;
                if (Y + j + 1 >= height) continue;
                // A cell already inside the footprint is destroyed silently before its ghost
                // replacement is stored.
                if (BoardArr[X + i, Y + j] != null)
                {
                    DestroySilentlyCell(BoardArr[X + i, Y + j]);
                }
                Cell secCell = MonoBehaviourSingleton<CellManager>.Instance.GetCell();
                BoardArr[X + i, Y + j] = secCell;
                secCell.InitRegular(X + i, Y + j);
                secCell.SetGhost(true, enemy);
            }
        }
        BoardArr[X, Y] = cell;

        return enemy;
    }

    /// <summary>
    /// Only the first secret info of the level is used. The secret prefab from decorationsSO is
    /// instantiated and named SecretParent; secretManager takes its position from indexGame and its
    /// borders from borderGame before Init runs.
    /// </summary>
    private void CreateSecret()
    {
        if (levelInfo.secretInfos.Count == 0)
        {
            return;
        }
        SecretInfo inf = levelInfo.secretInfos[0];
        SecretElem secInit = decorationsSO.secret;
        SecretElem sec = Instantiate(secInit);
        secretManager.X = (int)inf.indexGame.x;
        secretManager.Y = (int)inf.indexGame.y;

        secretManager.XBorder = (int)inf.borderGame.x;
        secretManager.YBorder = (int)inf.borderGame.y;

        sec.name = "SecretParent";
        secretManager.Init(levelInfo.secretInfos[0]);
    }


}
