/*
 * Provides the board-level rules of a match-style dungeon game: it turns cell chains into special
 * gem types, damage scales and damage types, and runs the end-of-match flow for normal and PvP
 * games. It also handles gravity and refilling on the BoardArr grid, neighbourhood and whole-board
 * queries, player lookup and camera snapping. Most methods share BoardArr, width, height,
 * selectedCells, fallingCells and State. The game-over path is ordered: GameOver sets ST_GAMEOVER
 * and disables input, then ShowEndGameScreen starts Do_GameOver. Do_GameOver waits for dying
 * enemies before it opens a result screen or fades into the next level or Town.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using System.Collections;

public partial class GameLogic : MonoBehaviourSingleton<GameLogic>
{
	/// <summary>
	/// Combines the special types found in a chain into one. If a LINE_X or LINE_Y cell matches the
	/// running result, the pair becomes LINE_CROSS and the sum for that cell is skipped. Every
	/// other special cell adds its underlying enum value to the result, capped at enum value 5.
	/// NONE cells are ignored, so an all-NONE or empty list returns NONE.
	/// </summary>
	public static Cell.SPECIALTYPE GetExistingStackedSpecialTypeFromCellList(List<Cell> checkCells)
	{
		Cell.SPECIALTYPE tResultSpecial = Cell.SPECIALTYPE.NONE;
		for(int i = 0; i < checkCells.Count; i++)
		{
			if(checkCells[i].GetSpecialType() != Cell.SPECIALTYPE.NONE)
			{
				List<Cell> specialCells = new List<Cell>();
				specialCells.Add(checkCells[i]);
				if(tResultSpecial == checkCells[i].GetSpecialType())
				{
					if(tResultSpecial == Cell.SPECIALTYPE.LINE_X || tResultSpecial == Cell.SPECIALTYPE.LINE_Y)
					{
						tResultSpecial = Cell.SPECIALTYPE.LINE_CROSS;
						continue;
					}
				}
				// The cast and Mathf.Min keep the sum inside the enum range, at enum value 5 or
				// below.
				tResultSpecial = (Cell.SPECIALTYPE)Mathf.Min((int)tResultSpecial + (int)checkCells[i].GetSpecialType(), 5);
			}
		}
		return tResultSpecial;
	}

	/// <summary>
	/// Maps a special type to a damage multiplier: NONE and the single lines give 1, LINE_CROSS 2,
	/// LINE_BLOW_1 3 and SPECIAL_SKILL_1 4. Any value not listed keeps the default of 1.
	/// </summary>
	public static float GetSpecialDmgScale(Cell.SPECIALTYPE specialType)
	{
		float tResult = 1f;

		switch(specialType)
		{
			case Cell.SPECIALTYPE.NONE:
			case Cell.SPECIALTYPE.LINE_X:
			case Cell.SPECIALTYPE.LINE_Y:
				break;
			case Cell.SPECIALTYPE.LINE_CROSS:
				tResult = 2f;
				break;
			case Cell.SPECIALTYPE.LINE_BLOW_1:
				tResult = 3f;
				break;
			case Cell.SPECIALTYPE.SPECIAL_SKILL_1:
				tResult = 4f;
				break;
		}

		return tResult;
	}

	/// <summary>
	/// Chooses the special type earned by a chain of cells.Count + addValue cells, testing the
	/// highest threshold first. The thresholds are 20, 15, 10 and 5, each lowered by the discount
	/// times 4, 3, 2 and 1. Example: with discount 1 and 12 cells, 12 &lt; 16 but 12 &gt;= 12, so
	/// the result is LINE_BLOW_1. A null list returns NONE.
	/// </summary>
	public static Cell.SPECIALTYPE GetNewSpecialTypeFromCellsCount(List<Cell> cells, int addValue = 0)
	{
		Cell.SPECIALTYPE specialType = Cell.SPECIALTYPE.NONE; 

		if(cells == null)
			return specialType;

		int discount = 0;
		// The discount applies only when the player has a specialDiscount object; otherwise the
		// base thresholds are used.
		if( MonoBehaviourSingleton<PlayerLogic>.Instance.specialDiscount != null)
		{
			discount += MonoBehaviourSingleton<PlayerLogic>.Instance.specialDiscount.GetDiscount();
		}

		if (cells.Count + addValue >= 20 - discount * 4)
		{
			specialType = Cell.SPECIALTYPE.SPECIAL_SKILL_1;
		} 
		else if (cells.Count + addValue >= 15 - discount * 3)
		{
			specialType = Cell.SPECIALTYPE.LINE_BLOW_1;
		}
		else if (cells.Count + addValue >= 10 - discount * 2)
		{
			specialType = Cell.SPECIALTYPE.LINE_CROSS;
		}
		else if(cells.Count + addValue >= 5 - discount)
		{
			specialType = Cell.SPECIALTYPE.LINE_X;

			// Reads the last two cells, so the list must hold at least two cells when this branch
			// is reached. The direction of the final step decides the axis: if it moves more
			// vertically than horizontally in world space, the result is LINE_Y.
			Vector2 vectorFromPrevToLast = cells[cells.Count-1].transform.position - cells[cells.Count-2].transform.position;
			if(Mathf.Abs(vectorFromPrevToLast.y) > Mathf.Abs(vectorFromPrevToLast.x))
			{
				specialType = Cell.SPECIALTYPE.LINE_Y;
			}
		}

		return specialType;
	}

	/// <summary>
	/// Scans every effect on every cell in chain order. Each matching effect overwrites the type,
	/// so the last matching effect in the chain decides the damage type. A Power effect supplies
	/// its own damageType, and each colour modifier maps to one fixed element.
	/// </summary>
	public static DamageTypeInfo GetSpecialDamageTypeFromCells(List<Cell> cellChain)
	{
		DamageTypeInfo damageTypeResult = new DamageTypeInfo();
		for (int i = 0; i < cellChain.Count; i++)
		{
			if (cellChain[i].cellEffects.Count > 0)
			{
				for (int j = 0; j < cellChain[i].cellEffects.Count; j++)
				{
					CellEffect cellEffect = cellChain[i].cellEffects[j];
					if (cellEffect.effectType == CellEffectType.Power)
					{
						// The as-cast yields null when the effect is not a CellEffectPower, and
						// the Unity object truth test then skips it.
						CellEffectPower cellEffectPower = cellChain[i].cellEffects[j] as CellEffectPower;
						if (cellEffectPower)
						{
							damageTypeResult.type = cellEffectPower.damageType;
						}
					}
					else if (cellEffect.effectType == CellEffectType.Attack_Modifier_Red)
					{
						damageTypeResult.type = DamageType.Fire;
					}
					else if (cellEffect.effectType == CellEffectType.Defense_Modifier_Yellow)
					{
						damageTypeResult.type = DamageType.Lighting;
					}
					else if (cellEffect.effectType == CellEffectType.Movement_Modifier_Blue)
					{
						damageTypeResult.type = DamageType.Ice;
					}
					else if (cellEffect.effectType == CellEffectType.Heal_Modifier_Green)
					{
						damageTypeResult.type = DamageType.Poison;
					}
				}
			}
		}
		// A value is copied from GetDamageTypeFromCells only when some effect set a type; an
		// untyped chain keeps the default value.
		if (damageTypeResult.type != DamageType.NoType)
		{
			DamageTypeInfo tempDmg = GetDamageTypeFromCells(cellChain);
			damageTypeResult.value = tempDmg.value;
		}
		return damageTypeResult;
	}

	/// <summary>
	/// A second call after the state has become ST_GAMEOVER returns at once, so the screens and
	/// coroutines start only once. The state is set before branching, which means the no-loaf popup
	/// in CheckOnGameLose is the only shown path that resets it.
	/// </summary>
	public void GameOver(bool win)
	{
		if(State == STATE.ST_GAMEOVER)
		{
			return;
		}

		if(MonoBehaviourSingleton<Holder>.Instance.enemyStatsContainer.IsOpen())
			MonoBehaviourSingleton<Holder>.Instance.enemyStatsContainer.Close();
		
		MonoBehaviourSingleton<InputController>.Instance.enabled = false;

		State = GameLogic.STATE.ST_GAMEOVER;
		
		if(win)
		{
			ShowEndGameScreen (win);

		} 
		else 
		{
			CheckOnGameLose();
		}

		int curBread = MonoBehaviourSingleton<PersistenceData>.Instance.GetBreadCount();
		int breadsToSchedule = Declarations.MAX_BREAD_COUNT - curBread;
		// The float casts avoid integer division, which would give 0 for any count below the
		// maximum. With a maximum of 10 and 1 loaf left, the ratio is 0.1, so a notification is
		// scheduled for 9 wait periods.
		if((float)curBread/(float)Declarations.MAX_BREAD_COUNT < 0.2f)
		{ 
			ASingleton<LocalPushNotify>.Instance.ScheduleBakerMax(Declarations.BREAD_WAIT_TIME * breadsToSchedule);
		}
		else 
		{
			//update local notification
			ASingleton<LocalPushNotify>.Instance.CancelBakerMax();
		}
	}

	/// <summary>
	/// Follows the same guard and input shutdown as GameOver but skips the lose checks and loaf
	/// notifications, and always goes straight to the PvP result coroutine.
	/// </summary>
	public void GameOverPvP(bool win)
	{
		if(State == STATE.ST_GAMEOVER)
		{
			return;
		}

		if(MonoBehaviourSingleton<Holder>.Instance.enemyStatsContainer.IsOpen())
			MonoBehaviourSingleton<Holder>.Instance.enemyStatsContainer.Close();
		
		MonoBehaviourSingleton<InputController>.Instance.enabled = false;

		State = GameLogic.STATE.ST_GAMEOVER;
		
		ShowEndGameScreenPvP (win);

	}


	/// <summary>
	/// Blocks GUI input, then fades to black; afterFadeGameOver runs as the fade callback.
	/// </summary>
	private void startFadeOut()
	{
		MonoBehaviourSingleton<MainGUI>.Instance.BlockInput(true);
		MonoBehaviourSingleton<MainGUI>.Instance.Fade.FadeOut(afterFadeGameOver, Color.black, 10f);
	}
	/// <summary>
	/// Reloads the active scene when the dungeon advances to another level map, and loads Town when
	/// LoadNextLevelMap reports no further level. Without a dungeon, the current scene is reloaded.
	/// </summary>
	private void afterFadeGameOver()
	{
		DungeonSO curDungeon = MonoBehaviourSingleton<GameLogic>.Instance.dungeon;
		if(curDungeon)
		{
			if(curDungeon.LoadNextLevelMap())
			{
				SceneManager.LoadScene(SceneManager.GetActiveScene().name);
			}
			else
			{
				SceneManager.LoadScene("Town");			
			}
		}
		else
		{
			SceneManager.LoadScene(SceneManager.GetActiveScene().name);			
		}
	}

	/// <summary>
	/// Has three outcomes. When health is 0 or less, the loss screen opens and a Dead exit is
	/// logged. When loaves are 0 or less, the no-loaf popup opens and the loss screen waits for its
	/// fail callback. Otherwise the loss screen opens directly.
	/// </summary>
	private void CheckOnGameLose()
	{
		if(MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats.StatsHealth <= 0)
		{
			ShowEndGameScreen(false);
			MonoBehaviourSingleton<MainGUI>.Instance.gameOverScreen.SetButtons(true, true);

			int dungeonId = ASingleton<GameManager>.Instance.GetDungeonId(MonoBehaviourSingleton<GameLogic>.Instance.dungeon);
			int worldId = ASingleton<GameManager>.Instance.GetWorldId(dungeonId);
			ASingleton<FlurryLogic>.Instance.LogExitLevel(worldId, dungeonId, ASingleton<GameManager>.Instance.breadsUsedOnLevel, LevelExitType.Dead );
			
		}
		else if(MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats.StatsBread <= 0)
		{
			MonoBehaviourSingleton<MainGUI>.Instance.gameOverScreen.SetButtons(false, true);

			MonoBehaviourSingleton<Holder>.Instance.noLoafsPopup.Open();
			// Continuing puts input back and moves State off ST_GAMEOVER, so a later GameOver call
			// is handled again instead of returning early.
			MonoBehaviourSingleton<Holder>.Instance.noLoafsPopup.onSuccess = () => {
				//Continue playing
				MonoBehaviourSingleton<InputController>.Instance.enabled = true;
				State = GameLogic.STATE.ST_DONOTHING;
			};

			MonoBehaviourSingleton<Holder>.Instance.noLoafsPopup.onFail = () => {
				ShowEndGameScreen(false);
			};
		}
		else
		{
			ShowEndGameScreen(false);
			MonoBehaviourSingleton<MainGUI>.Instance.gameOverScreen.SetButtons(true, true);
		}
	}

	private void ShowEndGameScreenPvP(bool win)
	{

		StartCoroutine(Do_GameOverPvP(win));
	}

	/// <summary>
	/// Stores the outcome and starts Do_GameOver. A loss also adds one to the Deaths statistic,
	/// which the no-loaf path does only if the popup fails.
	/// </summary>
	private void ShowEndGameScreen(bool win)
    {
		isGameWin = win;
		StartCoroutine(Do_GameOver(win));
        
        if (!win)
        {
            MonoBehaviourSingleton<PersistenceData>.Instance.GameStatisticUpdate(GameStatsType.Deaths, 1, true);
        }
	}

	/// <summary>
	/// A coroutine that first polls once per frame until no enemies are dying, checking kill quests
	/// on each frame. A win on the last level records first-time completion and quest progress,
	/// then opens the win screen. A win on an earlier level records level progress and fades out to
	/// load the next map. A loss opens the game-over screen.
	/// </summary>
	private System.Collections.IEnumerator Do_GameOver(bool win)
	{
		//Wait for all dying enemies to finish
		float waitTime = Time.realtimeSinceStartup;
		while(EnemyMan.enemyDieingList.Count > 0)
		{
			CheckKillEnemyQuests();
			yield return null;
		}
		waitTime = Time.realtimeSinceStartup - waitTime;

		if(win)
		{
			if(dungeon.curLevelIndex == dungeon.levels.Count -1)
			{
				int dungeonId = ASingleton<GameManager>.Instance.GetDungeonId(dungeon);
				// A negative dungeon id skips persistence, logging and quests, but the win screen
				// still opens.
				if(dungeonId >= 0)
				{
					bool isDungeonComplete = MonoBehaviourSingleton<PersistenceData>.Instance.GetDungeonCompleteValue(dungeonId);
					
					if(!isDungeonComplete)
					{
						MonoBehaviourSingleton<PersistenceData>.Instance.SetDungeonCompleteValue(dungeonId, true, false);
						// Saving is deferred through the static flag rather than calling Save
						// here.
						PersistenceData.saveOnNextFrame = true;
						
						ASingleton<GameManager>.Instance.isFirstTimeMapOpen = true;

						int worldId = ASingleton<GameManager>.Instance.GetWorldId(dungeonId);
						ASingleton<FlurryLogic>.Instance.LogLevelFinishFirst(worldId, dungeonId, ASingleton<GameManager>.Instance.breadsUsedOnLevel);
					}

					AddCompleteDungeonQuestValue(dungeon.moves, 1, true);
					AddCompleteLevelQuestValue(dungeon.GetCurLevelMapInfo().moves, dungeon.curLevelIndex, 1, true);
					if(!wasHitByFrostBeamBoss)
					{
						AddQuestValue(QuestType.Q_Skip_FrostBeamBoss, 0, 1, true);
					}
					if(!wasHitByBurnedCell)
					{
						AddQuestValue(QuestType.Q_Skip_DragonBurn, 0, 1, true);
					}
				}
				isGameWin = win;
				MonoBehaviourSingleton<MainGUI>.Instance.winGameScreen.Open();
				yield return null;
			}
			else
			{
				AddCompleteLevelQuestValue(dungeon.GetCurLevelMapInfo().moves, dungeon.curLevelIndex, 1, true);
				startFadeOut();
				yield return null;
			}
		} 
		else 
		{
			isGameWin = win;
			MonoBehaviourSingleton<MainGUI>.Instance.gameOverScreen.Open();
		}
	}


	/// <summary>
	/// Waits 3 seconds of scaled time so the final PvP moment can be seen, then opens the win or
	/// game-over screen.
	/// </summary>
	private System.Collections.IEnumerator Do_GameOverPvP(bool win)
	{
		float waitTime = Time.realtimeSinceStartup;
		float waitTEnd = waitTime + 20.0f;
		yield return new WaitForSeconds(3);

		if(win)
		{
			MonoBehaviourSingleton<MainGUI>.Instance.winGameScreen.Open();
			yield return null;
		} 
		else 
		{
			MonoBehaviourSingleton<MainGUI>.Instance.gameOverScreen.Open();
		}
	}

	public void PlayDangerFullScreen()
	{
		// Resetting tweenFactor to 0 makes the danger overlay replay from its start on every call,
		// even if it is already playing.
		dangerFullScreen.tweenFactor = 0.0f;
		dangerFullScreen.enabled = true;
		dangerFullScreen.PlayForward();
	}


	void saveProgress()
	{
		MonoBehaviourSingleton<PersistenceData>.Instance.Save();
	}

	/// <summary>
	/// Counts the selected cells with the given type; an empty selection gives 0.
	/// </summary>
	public int GetSelectedCellCount(Cell.TYPE type)
	{
		int count = 0;

		for(int i = 0; i < selectedCells.Count; i++)
		{
			if(selectedCells[i].Type == type)
			{
				count++;
			}
		}

		return count;
	}

	public int GetWidth()
	{
		return width ;
	}

	public int GetHeight()
	{
		return height ;
	}

	/// <summary>
	/// Runs one step of gravity over the whole board and returns every cell that moved or was
	/// created. The columns are passed twice, right to left and then left to right, and sharing arr
	/// stops a cell from moving twice in one call. The top row is then refilled with new cells from
	/// CellManager.
	/// </summary>
	private List<Cell> checkEmptySpot()
	{
		List<Cell> arr = new List<Cell>();

		for(int i = width -1; i >= 0; i--)
		{
			checkSpots(i, arr);
		}

		for(int i = 0; i < width; i++)
		{
			checkSpots(i, arr);
		}

		for(int i = 0; i < width; i++)
		{

			int y = -1;
			if( isFieldAvailable(i, 0) )
			{
				// Row 0 is the top: falling cells move to larger y, so new cells enter here.
				BoardArr[i, 0] = MonoBehaviourSingleton<CellManager>.Instance.GetCell();

				BoardArr[i, 0].InitRegular (i, 0, true, Cell.TYPE.T_INVALID);
				
				BoardArr[i, 0].ChangePos(i, 0);
				
				arr.Add(BoardArr[i, 0]);
			} 
			else if( isFieldExtra(i, 0) && getFieldAvailable(i, 1, ref y) )
			{
				BoardArr[i, y] = MonoBehaviourSingleton<CellManager>.Instance.GetCell();
				
				// When the top field is an extra field, the new cell is initialised at row 0 and
				// then moved to the first free row y that getFieldAvailable reports.
				BoardArr[i, y].InitRegular(i, 0, true, Cell.TYPE.T_INVALID);
				
				BoardArr[i, y].ChangePos(i, y);
				
				arr.Add(BoardArr[i, y]);
			}
		}


		return arr;
	}

	/// <summary>
	/// Drops each eligible cell in column x by at most one step, scanning from the bottom row up so
	/// that lower cells clear space first. Cells that are missing, extra-typed, already moved in
	/// this pass or not movable stay put.
	/// </summary>
	private void checkSpots(int x, List<Cell> arr)
	{
		for(int j = height -1; j >= 0 ; j--)
		{
			Cell cell = getCell(x, j);
			
			if(cell == null)
			{
				continue;
			}

			if(cell.IsExtraType())
			{
				continue;
			}
			
			if(arr.Contains(cell))
			{
				continue;
			}
			
			// Cannot move cell status (cocoon)
			if(!cell.IsMoveAble())
			{
				continue;
			}
			
			
			int y = -1;
			if( isFieldAvailable(x, j+1) )
			{
				BoardArr[x, j] = null;
				BoardArr[x, j+1] = cell;
				cell.ChangePos(x, j+1);
				arr.Add(cell);
			} 
			else if( isFieldExtra(x, j + 1) && getFieldAvailable(x, j + 1, ref y) )
			{
				BoardArr[x, j] = null;
				BoardArr[x, y] = cell;
				cell.ChangePos(x, y);
				arr.Add(cell);
			}
			else
			{
				
				// Check bottom left / right
				if( isFieldAvailable(x-1, j+1) )
				{
					// A diagonal slide happens only when the side cell in the same row cannot fall
					// into that slot itself, because it is empty or immovable. Left is tried
					// before right.
					if(BoardArr[x-1, j] == null || !BoardArr[x-1, j].IsMoveAble())
					{
						BoardArr[x, j] = null;
						BoardArr[x-1, j+1] = cell;
						cell.ChangePos(x-1, j+1);
						arr.Add(cell);
						continue;
					}
				}
				
				if( isFieldAvailable(x+1, j+1) )
				{
					if(BoardArr[x+1, j] == null || !BoardArr[x+1, j].IsMoveAble())
					{
						BoardArr[x, j] = null;
						BoardArr[x+1, j+1] = cell;
						cell.ChangePos(x+1, j+1);
						arr.Add(cell);
					}
				}
				
			}
		}
	}

	/// <summary>
	/// Advances every cell in fallingCells by one gravity step, using the same rules as checkSpots.
	/// Cells that are blocked and not flagged as moved get EndMove and leave the list. The top row
	/// is then refilled, and the new cells join fallingCells for the next call.
	/// </summary>
	private void updateFallingCells()
	{
		CellComparer compar = new CellComparer();
		// Sorting with CellComparer fixes the order in which cells claim free slots during this
		// pass.
		fallingCells.Sort(compar);
		
		List<int> deleteCellIndex = new List<int>(); 
		for(int i = 0; i < fallingCells.Count; i++)
		{
			Cell cell = fallingCells[i];
			
			int x = cell.X;
			int y = cell.Y;
			
			int yy = -1;
			if( isFieldAvailable(x, y+1) )
			{
				BoardArr[x, y] = null;
				BoardArr[x, y+1] = cell;
				cell.ChangePos(x, y+1);
				
				cell.UpdateFall = true;
				if(!fallingCells.Contains(cell))
				{
					fallingCells.Add(cell)	;
				}
			}
			else if(isFieldExtra(x, y + 1) && getFieldAvailable(x, y + 1, ref yy))
			{
				BoardArr[x, y] = null;
				
				BoardArr[x, yy] = cell;
				cell.ChangePos(x, yy);
				
				cell.UpdateFall = true;
				if(!fallingCells.Contains(cell))
				{
					fallingCells.Add(cell)	;
				}
			}
			else
			{
				
				// Check bottom left / right
				if( isFieldAvailable(x-1, y+1) )
				{
					if(BoardArr[x-1, y] == null || !BoardArr[x-1, y].IsMoveAble())
					{
						BoardArr[x, y] = null;
						BoardArr[x-1, y+1] = cell;
						cell.ChangePos(x-1, y+1);
						
						cell.UpdateFall = true;
						if(!fallingCells.Contains(cell))
						{
							fallingCells.Add(cell)	;
						}
						
						continue;
					}
				}
				
				if( isFieldAvailable(x+1, y+1) )
				{
					if(BoardArr[x+1, y] == null || !BoardArr[x+1, y].IsMoveAble())
					{
						BoardArr[x, y] = null;
						BoardArr[x+1, y+1] = cell;
						cell.ChangePos(x+1, y+1);
						
						cell.UpdateFall = true;
						if(!fallingCells.Contains(cell))
						{
							fallingCells.Add(cell)	;
						}
						
						continue;
					}
				}
				
				if(cell.UpdateFall)
				{
					continue;
				}
				
				if(fallingCells.Contains(cell))
				{
					cell.EndMove();
					deleteCellIndex.Add(i);	
				}
				
			}
		}
		
		// Removing from the highest stored index down keeps the remaining indices valid.
		for(int i = deleteCellIndex.Count -1; i >= 0;  i --)
		{
			fallingCells.RemoveAt(deleteCellIndex[i]);
		}
		
		// UpdateFall only marks movement within one call, so it is cleared before the next call.
		for(int i = 0; i < fallingCells.Count; i++ )
		{
			fallingCells[i].UpdateFall = false;
		}
		
		// Check starting column
		for(int i = 0; i < width; i++)
		{
			
			int y = -1;
			if( isFieldAvailable(i, 0) )
			{
				BoardArr[i, 0] = MonoBehaviourSingleton<CellManager>.Instance.GetCell();
				
				BoardArr[i, 0].InitRegular(i, 0, true, Cell.TYPE.T_INVALID);
				
				BoardArr[i, 0].ChangePos(i, 0);
				
				fallingCells.Add(BoardArr[i, 0]);
			} 
			else if( isFieldExtra(i, 0) && getFieldAvailable(i, 1, ref y) )
			{
				BoardArr[i, y] = MonoBehaviourSingleton<CellManager>.Instance.GetCell();
				
				BoardArr[i, y].InitRegular(i, 0, true, Cell.TYPE.T_INVALID);
				
				BoardArr[i, y].ChangePos(i, y);
				
				fallingCells.Add(BoardArr[i, y]);
			}
		} 
		
	}

	/// <summary>
	/// Checks the falling cells with the same movement tests but moves nothing. A cell that is
	/// blocked, not flagged and not moving is logged, pauses the editor through Debug.Break, and is
	/// then ended.
	/// </summary>
	private void updateFallingCellsFrame()
	{
		CellComparer compar = new CellComparer();
		fallingCells.Sort(compar);
		
		for(int i = 0; i < fallingCells.Count; i++)
		{
			Cell cell = fallingCells[i];
			
			int x = cell.X;
			int y = cell.Y;
			
			if( isFieldAvailable(x, y+1) )
			{
				continue;
			}
			else if(isFieldExtra(x, y + 1) && isFieldAvailable(x, y+2))
			{
				continue;
			}
			else
			{
				
				// Check bottom left / right
				if( isFieldAvailable(x-1, y+1) && ( BoardArr[x-1, y] == null || !BoardArr[x-1, y].IsMoveAble() ) )
				{
					continue;
				}
				
				if( isFieldAvailable(x+1, y+1) && ( BoardArr[x+1, y] == null || !BoardArr[x+1, y].IsMoveAble() ) )
				{
					continue;
				}
				
				if(cell.UpdateFall)
				{
					continue;
				}
				
				if(!cell.Move)
				{

					Debug.Log(cell);
					Debug.Break();
					cell.EndMove();
				}
				
			}
		}
	}

	
	/// <summary>
	/// Uses the cached player cell when one is set. Otherwise it scans the grid and returns the
	/// grid indices of the first T_PLAYER cell, or (-1, -1) when there is none.
	/// </summary>
	public Vector2 GetPlayerPos()
	{
		Cell playerCell = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell;
		if(playerCell == null)
		{
			for(int i = 0; i < width; i++)
			{
				for(int j = 0; j < height; j++)
				{
					Cell cell = getCell(i, j);
					if(cell == null)
					{
						continue;
					}
					
					if(cell.Type == Cell.TYPE.T_PLAYER)
					{
						return new Vector2(i, j);
					}
				}
			}
			
			return new Vector2(-1, -1);
		}
		else
		{
			return playerCell.GetPos();
		}
	}

	/// <summary>
	/// Collects the (2*range+1) squared square centred on (x, y), including the centre and skipping
	/// positions where getCell gives null. Example: range 1 at (3, 3) visits x and y from 2 to 4,
	/// which is 9 positions. A null condition accepts every cell.
	/// </summary>
	public List<Cell> GetCellsInRange(int x, int y, int range, Func<Cell, bool> condition = null)
	{
		List<Cell> cellsInRange = new List<Cell>();

		Cell prevCell = null;
		for(int xOff = 0; xOff < range*2+1; xOff++)
		{
			for(int yOff = 0; yOff < range*2+1; yOff++)
			{
				prevCell = getCell(x-range+xOff, y-range+yOff);
				if(prevCell != null)
				{
					if((condition != null))
					{
						if(condition(prevCell))
						{
							cellsInRange.Add(prevCell);
						}
					}
					else
					{
						cellsInRange.Add(prevCell);
					}
				}
			}
		}

		return cellsInRange;
	}

	/// <summary>
	/// Adds neighbours in a fixed order: left, right, up and down, then the diagonals top-left,
	/// top-right, bottom-right and bottom-left. A null condition accepts all of them.
	/// </summary>
	public List<Cell> GetNeighbours(int x, int y, bool allowDiagonal = true, Func<Cell, bool> condition = null)
	{
		List<Cell> neighbours = new List<Cell>();

		Cell cell = null;
		cell = getCell(x - 1, y);
		if(cell)
		{
			if(condition != null && condition(cell))
			{
				neighbours.Add(cell);
			}
			else if(condition == null)
			{
				neighbours.Add(cell);
			}
		}
		cell = getCell(x + 1, y);
		if(cell)
		{
			if(condition != null && condition(cell))
			{
				neighbours.Add(cell);
			}
			else if(condition == null)
			{
				neighbours.Add(cell);
			}
		}
		cell = getCell(x, y - 1);
		if(cell)
		{
			if(condition != null && condition(cell))
			{
				neighbours.Add(cell);
			}
			else if(condition == null)
			{
				neighbours.Add(cell);
			}
		}
		cell = getCell(x, y + 1);
		if(cell)
		{
			if(condition != null && condition(cell))
			{
				neighbours.Add(cell);
			}
			else if(condition == null)
			{
				neighbours.Add(cell);
			}
		}

		if(allowDiagonal)
		{
			cell = getCell(x - 1, y - 1);
			if(cell)
			{
				if(condition != null && condition(cell))
				{
					neighbours.Add(cell);
				}
				else if(condition == null)
				{
					neighbours.Add(cell);
				}
			}
			cell = getCell(x + 1, y - 1);
			if(cell)
			{
				if(condition != null && condition(cell))
				{
					neighbours.Add(cell);
				}
				else if(condition == null)
				{
					neighbours.Add(cell);
				}
			}
			cell = getCell(x + 1, y + 1);
			if(cell)
			{
				if(condition != null && condition(cell))
				{
					neighbours.Add(cell);
				}
				else if(condition == null)
				{
					neighbours.Add(cell);
				}
			}
			cell = getCell(x - 1, y + 1);
			if(cell)
			{
				if(condition != null && condition(cell))
				{
					neighbours.Add(cell);
				}
				else if(condition == null)
				{
					neighbours.Add(cell);
				}
			}
		}

		return neighbours;
	}

	/// <summary>
	/// Collects a ring of width range around an enemySize by enemySize footprint whose top-left
	/// corner is at (x, y). Example: range 1 and size 2 at (5, 5) scans x and y from 4 to 7, 16
	/// positions, and skips the inner 2 by 2 block to leave 12.
	/// </summary>
	public List<Cell> GetCellsAroundEnemy(int x, int y, int range, int enemySize, Func<Cell, bool> condition = null)
	{
		List<Cell> cellsAround = new List<Cell>();
		
		Cell prevCell = null;
		for(int xOff = 0; xOff < range*2+enemySize; xOff++)
		{
			for(int yOff = 0; yOff < range*2+enemySize; yOff++)
			{
				if(xOff >= range && xOff < range+enemySize && yOff >= range && yOff < range+enemySize)
				{
					continue;
				}

				prevCell = getCell(x-range+xOff, y-range+yOff);
				if(prevCell != null)
				{
					if((condition != null))
					{
						if(condition(prevCell))
						{
							cellsAround.Add(prevCell);
						}
					}
					else
					{
						cellsAround.Add(prevCell);
					}
				}
			}
		}
		
		return cellsAround;
	}

	/// <summary>
	/// Gives the same square as GetCellsInRange, built from absolute coordinates instead of
	/// offsets.
	/// </summary>
	public List<Cell> GetCellsAround(int xIndex, int yIndex, int range, Func<Cell, bool> condition = null)
	{
		/*
		 * Range 1 TL      TOP     TR
		 * Range 1 Left    eg('0') Right
		 * Range 1 BL      Bottom  BR
		 */
        Cell prevCell = null;
		List<Cell> cellsAround = new List<Cell>();

		for (int x = xIndex - range; x < xIndex + range + 1; x++)
		{
			for (int y = yIndex - range; y < yIndex + range + 1; y++)
			{
                prevCell = getCell(x, y);
                if (prevCell != null)
                {
                    if ((condition != null))
                    {
                        if (condition(prevCell))
                        {
                            cellsAround.Add(prevCell);
                        }
                    }
                    else
                    {
                        cellsAround.Add(prevCell);
                    }
                }
            }
		}
		return cellsAround;
	}

	/// <summary>
	/// A null or empty type list returns an empty result without scanning the board.
	/// </summary>
	public List<Cell> GetAllGemsOnBoardByTypes(List<Cell.TYPE> typesToFind)
	{
		List<Cell> cellsOnBoard = new List<Cell>();

		if(typesToFind == null || typesToFind.Count <= 0)
		{
			return cellsOnBoard;
		}

		Cell cell = null;
		for(int i = 0; i < width; i++)
		{
			for(int j = 0; j < height; j++)
			{
				cell = BoardArr[i, j];
				if(cell != null && typesToFind.Contains(cell.Type))
				{
					cellsOnBoard.Add(cell);
				}
			}
		}


		return cellsOnBoard;
	}

	/// <summary>
	/// A null condition returns an empty list here, unlike the range queries where null means every
	/// cell. The condition is called on raw BoardArr entries, so it must handle null cells.
	/// </summary>
	public List<Cell> GetAllGemsOnBoardByCondition(Func<Cell, bool> condition = null)
	{
		List<Cell> cellsOnBoard = new List<Cell>();
		
		if(condition == null) 
		{
			return cellsOnBoard;
		}
		
		Cell cell = null;
		for(int i = 0; i < width; i++)
		{
			for(int j = 0; j < height; j++)
			{
				cell = BoardArr[i, j];
				if(condition(cell))
				{
					cellsOnBoard.Add(cell);
				}
			}
		}
		
		return cellsOnBoard;
	}

	/// <summary>
	/// Returns the cached player cell when set. Otherwise it scans the full array bounds and
	/// returns the first T_PLAYER cell, or null when there is none.
	/// </summary>
	public Cell FindPlayer()
	{
		Cell result = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell;		
		if(result)
		{
			return result;
		}

		for(int i = 0 ; i < BoardArr.GetLength(0) ; i ++ )
		{
			for(int j = 0 ; j < BoardArr.GetLength(1) ; j ++ )
			{
				Cell cell = getCell(i, j);
				if(cell == null)
				{
					continue;
				}
				
				if(cell.Type == Cell.TYPE.T_PLAYER)
				{
					return cell;
				}
			}
		}
		
		return null;
	}
	
	SpriteRenderer findBoardTail(int x, int y)
	{
		// The name is the two indices joined with no separator, so (3, 4) looks for "34", and the
		// first tile with that name is returned.
		string name = x.ToString() + y.ToString() ;
		for(int i = 0 ; i < BoardTailArr.Count ; i ++ )
		{
			if(BoardTailArr[i].name.Equals(name))
			{
				return BoardTailArr[i] ;
			}
		}
		
		return null ;
	}
	
	public void ClearTails()
	{
		for(int i = 0 ; i < BoardTailArr.Count ; ++ i )
		{
			BoardTailArr[i].color = Color.white;
		}
	}
	
	public void centerCamera(bool instant = false)
	{
		// Requires a player cell on the board, because FindPlayer's result is used without a
		// check. The camera keeps its own z and is shifted left of the player by CAM_OFFSET_X.
		var playerPos = FindPlayer().transform;
		var newPos = Camera.main.transform.position;
		newPos.x = playerPos.position.x - Declarations.CAM_OFFSET_X;
		newPos.y = playerPos.position.y;
		CenterCam.Move(newPos, instant, 1.0f);
	}

	public void CorrectCamera()
	{
		Camera.main.transform.position = Camera.main.transform.position + new Vector3(CamareLogic.OffsetCamX, 0);
	}

	/// <summary>
	/// After a camera drag, snaps the camera so the player sits on the cell grid, moving by the
	/// smallest amount possible. It then stores how many cells the view is offset from the player.
	/// Preview mode leaves the camera where it is.
	/// </summary>
	public void SnapCameraDragRelease()
	{
		if(InPreviewMode)
			return;
		
		MonoBehaviourSingleton<HealthbarManager>.Instance.FadeInAll();

		Vector3 targetCenter = FindPlayer().transform.position;
		Vector3 newPos = Camera.main.transform.position;
		newPos.x += CamareLogic.OffsetCamX;

		// The C# remainder keeps the sign of the difference, and folding values above half a cell
		// picks the nearest grid line. Example with a cell width of 1: a difference of 2.7 gives
		// 0.7, which folds to -0.3, so the camera ends exactly 3 cells from the target.
		float dy = (targetCenter.y - newPos.y) % Declarations.WIDTH_CELL;
		if(Mathf.Abs(dy) > Declarations.WIDTH_CELL * 0.5f)
		{
			dy = dy > 0 ? dy - Declarations.WIDTH_CELL : dy + Declarations.WIDTH_CELL;
		}
		
		float dx = (targetCenter.x - newPos.x) % Declarations.WIDTH_CELL;
		if(Mathf.Abs(dx) > Declarations.WIDTH_CELL * 0.5f)
		{
			dx = dx > 0 ? dx - Declarations.WIDTH_CELL : dx + Declarations.WIDTH_CELL;
		}

		Vector3 destPos = newPos + new Vector3(dx - CamareLogic.OffsetCamX, dy, 0);
		CenterCam.Move(destPos, false, 2);

		float targetCellOffX = (destPos - targetCenter).x/Declarations.WIDTH_CELL;
		float targetCellOffY = (destPos - targetCenter).y/Declarations.WIDTH_CELL;
		// The small bias of 5% of a cell width stops floating-point error from making Floor drop
		// to the cell below.
		PlayerCellOffsetX = (int)Mathf.Floor(targetCellOffX + Declarations.WIDTH_CELL * 0.05f);
		PlayerCellOffsetY = (int)Mathf.Floor(targetCellOffY + Declarations.WIDTH_CELL * 0.05f);
		updateBoardPreview();
	}
	
	public void centerCameraAction(Vector3 vect, float speed = 1.0f)
	{
		Vector3 newPos = Camera.main.transform.position;
		newPos.x = vect.x - CamareLogic.OffsetCamX;
		newPos.y = vect.y;

		// Adds the stored drag offset back, so the view offset chosen in SnapCameraDragRelease
		// persists while the camera follows a new position.
		newPos.x += PlayerCellOffsetX * Declarations.WIDTH_CELL;
		newPos.y += PlayerCellOffsetY * Declarations.WIDTH_CELL;
		CenterCam.Move(newPos, false, speed);
		isPlayerMoving = false;
    
		Helpers.Log("End Move centerCameraAction", Color.cyan);
	}
	
	public void endMovePlayer(Vector3 vect, float speed = 1.0f)
	{
		
		// Stops the camera following the player and re-centres it on the player cell, so the
		// stored drag offset does not apply here.
		isPlayerMoving = false;
		
		CenterCam.StopFollowPlayer();
		centerCamera();
		
	}

	/// <summary>
	/// Returns the grid indices of every empty slot in the board array.
	/// </summary>
	private List<Vector2> getEmptySpots()
	{
		List<Vector2> arr = new List<Vector2>();
		for(int i = 0;i < BoardArr.GetLength(0);i ++ )
		{
			for(int j = 0;j < BoardArr.GetLength(1);j ++ )
			{
				
				if(getCell(i, j) == null)
				{
					arr.Add(new Vector2(i, j));
				}
				
			}
		}
		
		return arr;
	}

	/// <summary>
	/// Only the first door in the column-by-column scan changes: the player gets the key and the
	/// door shows sprite variant 1.
	/// </summary>
	public void UnlockDoor ()
	{
		for(int i = 0;i < BoardArr.GetLength(0);i ++ )
		{
			for(int j = 0;j < BoardArr.GetLength(1);j ++ )
			{
				
				Cell cell = getCell(i, j);
				if(cell == null)
				{
					continue;
				}
				
				if(cell.Type == Cell.TYPE.T_DOOR)
				{
					MonoBehaviourSingleton<PlayerLogic>.Instance.HasKey = true;
					cell.SpriteRen.sprite = MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite(Cell.TYPE.T_DOOR, 1);
					return;
				}
				
			}
		}
	}
	
	/// <summary>
	/// Returns false for null or already selected cells, so the selection never holds duplicates.
	/// </summary>
	public bool AddToSelectedList(Cell cell)
	{
		if(cell == null || selectedCells.Contains(cell))
			return false;
		
		selectedCells.Add(cell);
		return true;
	}
}
