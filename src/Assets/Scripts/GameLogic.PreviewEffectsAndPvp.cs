using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// This is the main class of the game, which handles the lifecycle of the game.
/// </summary>
public partial class GameLogic : MonoBehaviourSingleton<GameLogic>
{
    public static Vector3 FIELD_ANCHOR = new Vector3(-1.21f, 4.68f, 0.0f);

    /// <summary>
    /// Marks every preview cell in the camera window around the follow position as Visited. With
    /// CamCellsWidthCnt 7, the window starts 3 columns left of playerFallowX, shifted by
    /// PlayerCellOffsetX, and spans 7 columns; off-board cells come back null.
    /// </summary>
    void updateBoardPreview()
    {
        int x = playerFallowX;
        int y = playerFallowY;
        var camComp = Camera.main.GetComponent<CamareLogic>();
        int CamCellXOffset = (int)(camComp.CamCellsWidthCnt * 0.5f);
        int CamCellYOffset = (int)(camComp.CamCellsHeightCnt * 0.5f);
        y -= CamCellYOffset + PlayerCellOffsetY;
        x -= CamCellXOffset - PlayerCellOffsetX;
        int end_x = x + Camera.main.GetComponent<CamareLogic>().CamCellsWidthCnt;
        int end_y = y + Camera.main.GetComponent<CamareLogic>().CamCellsHeightCnt;

        for (int i = x; i < end_x; i++)
        {
            for (int j = y; j < end_y; j++)
            {
                CellPreview cell = getCellPreview(i, j);
                if (cell != null)
                {
                    cell.Visited = true;
                }
			}
		}
	}

    /// <summary>
    /// Play to animation to show the preview of the map (the spots that are now shown to the player).
    /// </summary>
    public void ShowBoardPreview()
    {
        // Only toggles while idle.
        if (State != STATE.ST_DONOTHING)
        {
            return;
        }
        // While previewDir is 1 or -1, a toggle is still animating and a new one is refused.
        if (previewDir == 1 || previewDir == -1)
        {
            return;
        }
        previewTimeCnt = 0.0f;
        // Managers and health bars get InPreviewMode before it flips, so opening passes false; the
        // bars fade out on opening and back in on closing.
        pylonManager.OnMapPreview(InPreviewMode);
        teleportManager.OnMapPreview(InPreviewMode);
        chimeraManager.OnMapPreview(InPreviewMode);

        if (InPreviewMode)
        {
            MonoBehaviourSingleton<HealthbarManager>.Instance.FadeInAll();
        }
        else
        {
            MonoBehaviourSingleton<HealthbarManager>.Instance.FadeOutAll();
        }

        bool isOpen = false;
		if (!InPreviewMode)
		{
            rain.StartBlend(true);
            previewDir = 1;
            InPreviewMode = true;
            isOpen = true;
            Camera.main.GetComponent<CamareLogic>().CamMapPreview(true);
			// Opening saves the current zoom as the start and targets 17; closing swaps them so
			// the camera zooms back to the saved size.
			previewOrthoSizeB = Camera.main.orthographicSize;
			previewOrthoSizeE = 17.0f;
            CameraBlank.enabled = false;
            previewCamPosE = Camera.main.transform.position;
		}
		else
		{
            rain.StartBlend(false);
			float previewOrthoSizeT = previewOrthoSizeB;
			previewOrthoSizeB = previewOrthoSizeE;
			previewOrthoSizeE = previewOrthoSizeT;
            Camera.main.GetComponent<CamareLogic>().CamMapPreview(false);
			isOpen = false;
			previewDir = -1;
            previewCamPosB = Camera.main.transform.position;
		}

        // Cells are hidden only offline.
        if (!IsOnlineGame())
        {
            for(int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    if (BoardArr[i, j] == null)
                    {
                        continue;
                    }

                    if(BoardPreviewArr[i, j] == null)
                    {
                        continue;
                    }

                    // Secret cells are left alone while the secret is closed.
                    if (!secretManager.IsOpen() && BoardArr[i, j].Secret != CellGameItem.SECRETTYPE.ST_NONE)
                    {
                        continue;
                    }
                
                    if(isOpen)
                    {
                        BoardPreviewArr[i, j].Mark();
                        if (!BoardPreviewArr[i, j].Visited)
                        {
                            // Unvisited regular or movable cells are hidden while the map is open,
                            // along with the boss portal when it stands there.
                            if (BoardArr[i, j].IsRegularType() || !BoardArr[i, j].IsNotMove())
                            {
                                BoardArr[i, j].gameObject.SetActive(false);
                                if (portalToBossX == i && portalToBossY == j && portalToBoss != null)
                                {
                                    portalToBoss.SetActive(false);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (portalToBoss != null)
                        {
                            portalToBoss.SetActive(true);
                        }
                    }
                }
            }
        }

		// Enemies are hidden while the preview is open.
		EnemyMan.SetVisible(!isOpen);
	}

    /// <summary>
    /// Get the preview cell we want to get from count of cells in preview map. It will return null if there are not so much items in the map and so on.
    /// </summary>
    /// <returns>The cell preview.</returns>
    /// <param name="x">The X coordinate.</param>
    /// <param name="y">The Y coordinate.</param>
    private CellPreview getCellPreview(int x, int y)
	{
		// Returns null rather than throwing for coordinates off the preview grid, so callers may
		// scan past the edges.
		if (BoardPreviewArr == null)
		{
			return null;
		}
        int width = BoardPreviewArr.GetLength (0);
        int height = BoardPreviewArr.GetLength (1);
		if (x < 0 || x >= width)
		{
			return null;
		}
		if (y < 0 || y >= height)
		{
			return null;
		}

		return BoardPreviewArr [x, y];
	}

    /// <summary>
    /// Get the cell from XY coordinates.
    /// </summary>
    /// <returns>The cell by position.</returns>
    /// <param name="pos">Position in gameworld (not indexes).</param>
    public Cell GetCellByPosition(Vector3 pos)
    {
        // The int casts truncate toward zero.
        Vector2 boardPos = Helpers.WorldToBoardPos(pos);
        return getCell((int)boardPos.x, (int)boardPos.y);
    }

    /// <summary>
    /// Destroy all gems of the specified type, usually after ability upgrade.
    /// </summary>
    /// <param name="type">Type.</param>
    public bool DestroyAllGems(Cell.TYPE type)
    {
        int typeInt = (int)type;
        // Only type values 1 to 5 are accepted; others return false and leave the selection
        // untouched.
        if (typeInt < 1 || typeInt > 5)
        {
            return false;
        }

        Cell player = FindPlayer();
        int x = player.X;
        int y = player.Y;
        // Scans 8 columns (x-3..x+4) by 7 rows (y-3..y+3) around the player. Matches join
        // selectedCells and ST_BLOWING destroys them; the state is set even when nothing matched.
        for (int i = x - 3; i < x - 3 + 8; i++)
        {
            for (int j = y - 3; j < y - 3 + 7; j++)
            {
                Cell cell = getCell(i, j);
                if(cell != null)
                {
                    if (cell.Type.Equals(type))
                    {
                        selectedCells.Add(cell);
                    }
                }
            }
        }
        State = STATE.ST_BLOWING;
        return true;
    }

	public bool IsShellArmor()
	{
        // Any armor skill counts while its turns are active or while it is passive.
        return IsShellArmorPhysic() || IsShellArmorFire() || IsShellArmorPoison()
            || IsShellArmorIce() || IsShellArmorLighting();
	}

	public bool IsShellArmorFire()
	{
		for (int i = 0; i < playerSkillsInUse.Count; ++i)
		{
			if (playerSkillsInUse[i] is PlayerSkill_FireArmor)
			{
				if (playerSkillsInUse[i].IsTurnsActive() || playerSkillsInUse[i].isPassive)
                    {
					return true;
				}
			}
		}
		return false;
	}

	public bool IsShellArmorPoison()
	{
        for (int i = 0; i < playerSkillsInUse.Count; ++i)
		{
			if (playerSkillsInUse[i] is PlayerSkill_PoisonArmor)
			{
                if (playerSkillsInUse[i].IsTurnsActive() || playerSkillsInUse[i].isPassive)
                    {
					return true;
				}
			}
		}
		return false;
	}

	public bool IsShellArmorIce()
	{
        for (int i = 0; i < playerSkillsInUse.Count; ++i)
		{
			if (playerSkillsInUse[i] is PlayerSkill_IceArmor)
			{
                if (playerSkillsInUse[i].IsTurnsActive() || playerSkillsInUse[i].isPassive)
                    {
					return true;
				}
			}
		}
		return false;
	}

	public bool IsShellArmorLighting()
	{
        for (int i = 0; i < playerSkillsInUse.Count; ++i)
		{
			if (playerSkillsInUse[i] is PlayerSkill_LightingArmor)
			{
                if (playerSkillsInUse[i].IsTurnsActive() || playerSkillsInUse[i].isPassive)
                    {
					return true;
				}
			}
		}
		return false;
	}

	public bool IsShellArmorPhysic()
	{
        for (int i = 0; i < playerSkillsInUse.Count; ++i)
		{
			if (playerSkillsInUse[i] is PlayerSkill_MagicArmor)
			{
                if (playerSkillsInUse[i].IsTurnsActive() || playerSkillsInUse[i].isPassive)
                    {
					return true;
				}
			}
		}
		return false;
	}

    /// <summary>
    /// Determines whether the cur level is the one before the boss level.
    /// </summary>
    /// <returns><c>true</c> if this it the level before boss; otherwise, <c>false</c>.</returns>
    private bool isLevelBeforBoss()
    {
        int curLevel = ASingleton<GameManager>.Instance.currentDungeon.curLevelIndex;
        int lastLevel = ASingleton<GameManager>.Instance.currentDungeon.levels.Count;
        // True only when the next level is the last one, e.g. curLevelIndex 3 of 5 levels. That
        // level must also have "boss" in its name, case-insensitive, or spawn a 2x2, 3x3 or 5x5
        // enemy.
        if (curLevel + 1 == lastLevel - 1)
        {
            LevelInfo bossLevelInfo = ASingleton<GameManager>.Instance.currentDungeon.levels[curLevel + 1].levelInfo;
            if (bossLevelInfo.name.ToLower().Contains("boss"))
            {
                return true;
            }

            for (int i = 0; i < bossLevelInfo.spawners.Count; ++i)
            {
                Cell.ENEMYTYPE type = bossLevelInfo.spawners[i].enemyType;
                if (type == Cell.ENEMYTYPE.E_2x2 || type == Cell.ENEMYTYPE.E_3x3 || type == Cell.ENEMYTYPE.E_5x5)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Determines whether this instance is boss level.
    /// </summary>
    /// <returns><c>true</c> if this instance is boss level; otherwise, <c>false</c>.</returns>
    private bool isLevelBoss()
    {

        // Same test as isLevelBeforBoss, applied to the current level wherever it sits in the
        // list.
        int curLevel = ASingleton<GameManager>.Instance.currentDungeon.curLevelIndex;
        LevelInfo levelInfo = ASingleton<GameManager>.Instance.currentDungeon.levels[curLevel].levelInfo;
        if (levelInfo.name.ToLower().Contains("boss")) {
            return true;
        }

        for (int i = 0; i < levelInfo.spawners.Count; ++i)
        {
            Cell.ENEMYTYPE type = levelInfo.spawners[i].enemyType;
            if (type == Cell.ENEMYTYPE.E_2x2 || type == Cell.ENEMYTYPE.E_3x3 || type == Cell.ENEMYTYPE.E_5x5)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Invokes the after time.
    /// </summary>
    /// <param name="waitTime">Wait time.</param>
    /// <param name="onFinish">On finish.</param>
    public void InvokeAfterTime(float waitTime, Action onFinish)
    {
        // Runs on this object's coroutines: WaitForSeconds follows Time.timeScale, and the
        // callback is lost if GameLogic is deactivated or destroyed first. A null callback is
        // allowed.
        StartCoroutine(Do_InvokeAfterTime(waitTime, onFinish));
    }

    /// <summary>
    /// Does the invoke after time.
    /// </summary>
    /// <returns>The invoke after time.</returns>
    /// <param name="waitTime">Wait time.</param>
    /// <param name="onFinish">On finish.</param>
    private IEnumerator Do_InvokeAfterTime(float waitTime, Action onFinish)
    {
        yield return new WaitForSeconds(waitTime);
        if (onFinish != null)
        {
            onFinish();
        }
    }

    /// <summary>
    /// Gets the id of the chest to spawn after the boss, or -1 if none was picked.
    /// </summary>
    /// <returns>The boss chest id.</returns>
    public int GetBossChestId()
    {
        SpawnLogic spawn = SpawnLogic.GetRandomSpawn(dungeon.chestSpawnersBoss, null, false);
        if (spawn != null)
        {
            return spawn.idToSpawn;
        }
        return -1;
    }

    /// <summary>
    /// Fills the empty spots of the board with new regular cells. In online game the spawn info comes from the network.
    /// </summary>
    public void FillEmptyBoardSpots()
    {
        List<Vector2> emptySpots = getEmptySpots();
        if (IsOnlineGame())
        {
            List<Vector2> spawnPositions = networkGame.GetSpawnInfoPosArry();
            for (int i = 0; i < spawnPositions.Count; ++i)
            {
                Vector2 pos = spawnPositions[i];
                // A network spawn position that is still filled here is cleared silently, so both
                // boards refill the same spots; positions without a cell are skipped.
                if (!emptySpots.Contains(pos))
                {
                    Cell cell = getCell((int)pos.x, (int)pos.y);
                    if (cell == null)
                    {
                        continue;
                    }
                    DestroySilentlyCell(cell);
                    emptySpots.Add(pos);
                }
            }
        }

        for (int i = 0; i < emptySpots.Count; ++i)
        {
            int x = (int)emptySpots[i].x;
            int y = (int)emptySpots[i].y;
            // Each empty spot gets a cell from the CellManager pool.
            BoardArr[x, y] = MonoBehaviourSingleton<CellManager>.Instance.GetCell();
            if (IsOnlineGame())
            {
                Cell.TYPE type = networkGame.GetSpawnInfoType(x, y);
                BoardArr[x, y].InitRegular(x, y, false, type);
                Cell.SPECIALTYPE special = networkGame.GetSpawnInfoSpecial(x, y);
                // Special cells get a power effect whose damage type follows the cell type: attack
                // gives Fire, mana Ice, money Lighting and health Poison.
                if (special != Cell.SPECIALTYPE.NONE)
                {
                    DamageType damageType = DamageType.None;
                    if (type == Cell.TYPE.T_ATTACK)
                    {
                        damageType = DamageType.Fire;
                    }
                    else if (type == Cell.TYPE.T_MANA)
                    {
                        damageType = DamageType.Ice;
                    }
                    else if (type == Cell.TYPE.T_MONEY)
                    {
                        damageType = DamageType.Lighting;
                    }
                    else if (type == Cell.TYPE.T_HEALTH)
                    {
                        damageType = DamageType.Poison;
                    }
                    MonoBehaviourSingleton<CellEffectManager>.Instance.AddPowerEffect(special, damageType, BoardArr[x, y]);
                }
            }
            else
            {
                BoardArr[x, y].InitRegular(x, y, false, Cell.TYPE.T_INVALID);
            }

            TweenScale tween = BoardArr[x, y].gameObject.AddComponent<TweenScale>();
            tween.from = Vector3.zero;
            tween.to = Vector3.one;
            tween.tweenFactor = 0.0f;
            tween.duration = 0.25f;
            tween.animationCurve = showCurve;
            // The tween removes itself when done, so the next fill adds a fresh one.
            tween.AddOnFinished(new EventDelegate.Callback(() => { DestroyImmediate(tween); }));
            tween.PlayForward();
            tween.enabled = true;
        }

        if (mainEnvironment == Cell.ENVIROTYPE.E_ICE)
        {
            // On ice maps, new cells get their kept freeze effects back.
            RefreshFrozenEffects();
        }

        if (IsOnlineGame() && IsMyTurn())
        {
            // Only the side whose turn it is sends the spawn data.
            networkGame.PrepareToSpawnData(emptySpots);
        }
    }

    /// <summary>
    /// Adds the kept freeze effects again on the cells that are not lit by a torch.
    /// </summary>
    public void RefreshFrozenEffects()
    {
        for (int i = 0; i < keepFrozenEffects.Count; ++i)
        {
            Cell cell = getCell(keepFrozenEffects[i].X, keepFrozenEffects[i].Y);
            if (cell)
            {
                TorchBeh torch = torchManager.FindTorchInPosition(cell.X, cell.Y, true, false);
                // Cells lit by a torch get no freeze back.
                if (torch != null)
                {
                    continue;
                }
                keepFrozenEffects[i].AddEffectsLogic(getCell(keepFrozenEffects[i].X, keepFrozenEffects[i].Y), torchManager);
            }
        }
    }

    /// <summary>
    /// A board square and the effect to restore there after its cells are replaced.
    /// </summary>
    public class KeepEffectPlace
    {
        public bool canBeRemoved;
        public int X;
        public int Y;
        public CellEffectType effectToKeep;

        /// <summary>
        /// Initializes a new instance of the <see cref="GameLogic+KeepEffectPlace"/> class.
        /// </summary>
        /// <param name="x">The X coordinate.</param>
        /// <param name="y">The Y coordinate.</param>
        /// <param name="effectToKeep">The effect we need to keep.</param>
        public KeepEffectPlace (int x, int y, CellEffectType effectToKeep)
        {
            X = x;
            Y = y;
            this.effectToKeep = effectToKeep;
            canBeRemoved = false;
        }

        /// <summary>
        /// Adds the effects logic on the cell that have just destroyed. This is the time of fall animation ended and we want to add ice to the cells that were spawned.
        /// </summary>
        /// <param name="cell">The cell we need to add the effect to.</param>
        /// <param name="torchManager">The torch manager, og when we need to check if there is an torch on the cell coordinates, we would like the use this interface.</param>
        public void AddEffectsLogic(Cell cell, TorchManager torchManager)
        {
            if (cell == null)
            {
                return;
            }

            // The cell must still be at the stored square; a cell that moved is ignored.
            if (cell.X != X || cell.Y != Y)
            {
                return;
            }

            // On the player, the effect goes to the last cell stepped on, if that cell is regular.
            // An enemy whose RealType is also enemy passes it to its ghost, or gets none without
            // one; other enemy cells keep it.
            if (cell.Type == Cell.TYPE.T_PLAYER)
            {
                cell = MonoBehaviourSingleton<PlayerLogic>.
                    Instance.lastStepOnCell;
                if (cell == null)
                {
                    return;
                }
                if (!cell.IsRegularType())
                {
                    return;
                }
            }
            else if (cell.Type == Cell.TYPE.T_ENEMY)
            {
                if (cell.RealType == Cell.TYPE.T_ENEMY)
                {
                    if (cell.enemyBeh && cell.enemyBeh.ghost)
                    {
                        cell = cell.enemyBeh.ghost;
                    }
                    else
                    {
                        return;
                    }
                }
            }
            else if (!cell.IsRegularType())
            {
                return;
            }

            // Nothing is added if an effect of effectToKeep is already there; a torch on the
            // square also blocks it.
            if (cell.cellEffects.Find((e) => { return e.effectType == effectToKeep; }) == null)
            {
                if (torchManager)
                {
                    if (torchManager.FindTorchInPosition(cell.X, cell.Y, true, false) == null)
                    {
                		MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Freeze,
                                                                                     cell, true, -1);
                    }
                }
                else
                {
            		MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Freeze,
                                                                                 cell, true, -1);
                }
			}
		}

	}

    /// <summary>
    /// Updates the effects on turns end. This are effects like Acid of Ice, they are some of the pool status.
    /// </summary>
    private void UpdateEffectsOnEndTurn()
    {
        for (int i = 0; i < width; ++i)
        {
            for (int j = 0; j < height; ++j)
            {
                Cell cell = BoardArr[i, j];
                if (cell)
                {
                    for (int c = 0; c < cell.cellEffects.Count; ++c)
                    {
                        cell.cellEffects[c].OnEndTurn();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Checks whether the player stepped on a cell hit by a chimera, and kills the player if so.
    /// </summary>
    /// <param name="cell">The cell the player stepped on.</param>
    private void checkHitByChimera(Cell cell)
    {
        // No kill while life auto-refills or when health is already at zero.
        if (MonoBehaviourSingleton<PlayerLogic>.Instance.autoRefillLife)
        {
            return;
        }
        if (MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats.StatsHealth <= 0.0f)
        {
            return;
        }
        if (chimeraManager.CheckStep(cell))
        {
            // The forced move is stopped so the player does not keep walking after the hit.
            MonoBehaviourSingleton<PlayerLogic>.Instance.Hurt(100000, 100000, 100000, 100000, 100000);
            CellMove move = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.gameObject.GetComponent<CellMove>();
            if (move != null)
            {
                move.StopForce();
            }
            State = STATE.ST_CREATE_SPECIAL;
        }
    }

    /// <summary>
    /// This enum list the states of main campaign gameloop.
    /// </summary>
    public enum STATE
    {
        ST_INVALID,
        /// <summary>
        /// The enter state the board is created. A cell animated spawning is made.
        /// </summary>
        ST_ENTERING,
        /// <summary>
        /// Nothing is happening here. we are waiting for player input.
        /// </summary>
        ST_DONOTHING,
        ST_SELECTING,
        /// <summary>
        /// The selected cells are destroyed.
        /// </summary>
        ST_BLOWING,
        ST_PLAYER_ATTACKING,
        ST_FALLING,
        ST_ADDING,
        /// <summary>
        /// This is the chest event when we got to the chest and we need to chose by gamble type how to answer(Deny, Accept to battle, or compromise) and get respective reward or punishment;
        /// </summary>
        ST_CHEST_QUESTION,
        ST_CREATE_SPECIAL,
        ST_ENEMY_LOGIC,
		ST_MAGIC_WORKING,
        ST_TELEPORTING,
        ST_GENERATORS_BLOW,
        ST_ENDROUND,
        ST_LAND_BREAK,
        ST_GAMEOVER, // This is the state we are going to, when player has shown gameover and has not chosen to resurrect
        ST_PHOENIX_FEATHER, // Resurrection logic state
    }

    /// <summary>
    /// Determines if this instance is one of chest questions.
    /// </summary>
    /// <returns><c>true</c> if this instance is chest question; otherwise, <c>false</c>.</returns>
    public bool IsChestEvent()
    {
        // 0 means a chest question is open; EndChestEvent sets it to -1.
        return chestQuestion == 0;
    }

    /// <summary>
    /// Ends the chest event and destroy chest if poosible.
    /// </summary>
    /// <param name="destroyChest">If set to <c>true</c> destroy chest.</param>
    public void EndChestEvent(bool destroyChest)
    {
        chestQuestion = -1;
        State = STATE.ST_ADDING;
        if (destroyChest)
        {
            DestroyChest();
        }
        // Reset only after DestroyChest, which reads chestPlace.
        chestPlace = new Vector2(-1, -1);
    }

    /// <summary>
    /// Destroy the chest instance.
    /// </summary>
    public void DestroyChest()
    {
        var chest = getCell((int)chestPlace.x, (int)chestPlace.y);
        // Input is turned back on only when a chest cell was actually there.
        if (chest != null && chest.Type == Cell.TYPE.T_CHEST)
        {
            if (chest != null)
            {
                DestroySilentlyCell(chest);
                InputController inputController = MonoBehaviourSingleton<InputController>.Instance;
                inputController.enabled = true;
            }
        }
    }

    /// <summary>
    /// Creates the behaviour for PVP opponent.
    /// </summary>
    /// <param name="oppoX">The opponent x cell.</param>
    /// <param name="oppoY">The opponent y cell.</param>
    private void createPvpBeh(int oppoX, int oppoY)
    {
        EnemyPreset preset = enemyPresetManager.GetPreset(84);
        var pvPEnemy = spawnEnemyPvP(preset, oppoX, oppoY);
        PlayerProfileSet photoSet =
            Resources.Load<PlayerProfileSet>("SpriteSets/PlayerProfileSet");
        // The enemy sprite is replaced by the opponent's profile photo.
        pvPEnemy.cell.SpriteRen.sprite =
            photoSet.GetSpriteId(networkGame.OpponentPhotoId, 0);

        OpponentBeh opponentBeh = pvPEnemy.cell.gameObject.AddComponent<OpponentBeh>();

        if (networkGame != null)
        {
            networkGame.EnemyLogic = pvPEnemy;
            networkGame.EnemyLogic.EnemyMan = EnemyMan;
            networkGame.OpponentLogic = opponentBeh;
            networkGame.UpdatePlayerPvP();
        }
	}

    /// <summary>
    /// Spawns the enemy pv p.
    /// </summary>
    /// <returns>The enemy pv p.</returns>
    /// <param name="preset">The enemy preset.</param>
    /// <param name="X">The X coordinate where we are going to spawn it.</param>
    /// <param name="Y">The Y coordinate where we are going to spawn it.</param>
    private EnemyBeh spawnEnemyPvP(EnemyPreset preset, int X, int Y)
    {
        // The opponent's existing cell becomes the enemy in place; no cell is taken from the pool.
        Cell cell = BoardArr [X, Y];
        var nb = cell.gameObject.AddComponent<EnemyBeh>();
        nb.IsPvP = true;
        nb.Init(X, Y, preset, 1);
        cell.InitEnemy (X, Y, preset);
        BoardArr [X, Y] = cell;
        return nb;
    }

    /// <summary>
    /// Determines if this instance is online game.
    /// </summary>
    /// <returns><c>true</c> if this instance is online game; otherwise, <c>false</c>.</returns>
    public bool IsOnlineGame()
    {
        // A network game whose State converts to a negative int counts as offline.
        return networkGame != null && (int)networkGame.State > -1; 
    }

    /// <summary>
    /// Determines whether it is my turn to act during PVP battle.
    /// </summary>
    /// <returns><c>true</c> if this is my turn; otherwise, <c>false</c>.</returns>
    public bool IsMyTurn()
    {
    	// The master acts in S_MASTER_TURN and the other client in S_CLIENT_TURN; any other state
    	// is nobody's turn. Call only with networkGame set.
    	if (PhotonNetwork.isMasterClient &&
            networkGame.State == NetworkGameLogic.STATE_GAME.S_MASTER_TURN)
        {
            return true;
        }
		if (!PhotonNetwork.isMasterClient &&
            networkGame.State == NetworkGameLogic.STATE_GAME.S_CLIENT_TURN)
        {
            return true;
        }
		return false;
	}

    /// <summary>
    /// Forces end the round.
    /// </summary>
    public void ForceEndRound()
    {
        for (int i = 0; i < selectedCells.Count; ++i)
        {
            selectedCells[i].Select (false);
        }
        // Skills get the selection before it is cleared.
        foreach (var s in playerSkillsInUse)
        {
            s.OnSelectingEnded(selectedCells);
        }

        MonoBehaviourSingleton<SelectLine>.Instance.Clear();
        selectedCells.Clear();
        State = STATE.ST_ENDROUND;
    }

    /// <summary>
    /// PVP Battle interrupt and lose.
    /// </summary>
    public void Surrender()
    {
        // Call only with networkGame set.
        networkGame.Surrender();
        State = STATE.ST_ENDROUND;
    }

    /// <summary>
    /// Forces PvP opponent to lose.
    /// </summary>
    public void ForceWin()
    {
        networkGame.SurrenderOpponent();
        State = STATE.ST_ENDROUND;
    }
}
