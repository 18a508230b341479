/*
 * Six boss skills, each a BossLogicBase subclass driven through the same hooks. PickChance scores
 * whether the skill should run and may cache target cells or set forcePick; OnEnterLogic starts
 * it, OnUpdateLogic advances it, and OnExitLogic clears per-use state. Progress is reported by
 * writing bossBeh.curState: UsingSkill while running, UsingSkillDone when finished, or Attacking
 * with both skill references nulled to abandon. Multi-step skills keep a private integer stage
 * that timers, camera moves and movement callbacks advance. Cells cached by PickChance are only
 * valid if PickChance ran just before OnEnterLogic.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Throws stones and delayed bombs onto cells around the player, first walking along its own row
/// toward the player's column when the distance roll says so.
/// </summary>
[System.Serializable]
public class StoneBombThrowerBoss : BossLogicBase {
	/* 0 - firstcall
	 * 100 - firstcall move wait
	 */
	int result = 0;
	public int bombDamage = 10;
	/// <summary>
	/// Both lists are rebuilt by PickChance and drained by ThrowLogic, which removes each cell it
	/// targets; OnExitLogic clears whatever remains.
	/// </summary>
	List<Cell> bombAvailableCells = new List<Cell>();
	List<Cell> stoneAvailableCells = new List<Cell>();
	//do not use it
	public StoneBombThrowerBoss() {}

	public override void Initialize(EnemyBeh enemyBeh, BossBeh bossBeh) {
		base.Initialize(enemyBeh, bossBeh);
	}

	/// <summary>
	/// preset must be a StoneBombThrowerBoss; with another type the as-cast yields null and reading
	/// bombDamage throws.
	/// </summary>
	public override void CopyStats(BossLogicBase preset) {
		base.CopyStats(preset);
		bombDamage = (preset as StoneBombThrowerBoss).bombDamage;
	}

	public override void OnEnterLogic() {
		result = 0;

		// With no targets cached by PickChance, the skill gives up and hands control back to
		// normal attacking, clearing both skill references.
		if (bombAvailableCells.Count <= 0 && stoneAvailableCells.Count <= 0) {
			bossBeh.curState = BossState.Attacking;
			bossBeh.currentSkillLogic = null;
			bossBeh.previousSkillLogic = null;
			return;
		}

		//STATE USING SKILL
		bossBeh.curState = BossState.UsingSkill;

		// Only the horizontal distance decides whether to move. At 5 or more it always tries to
		// move. At 4, 3 and 2 it draws between id 0 (stay) and id 1 (move), whose third argument
		// drops from 0.5 to 0.3 to 0.2. Below 2 it never moves.
		Vector2 dist = enemyBeh.GetDistanceToPlayer();

		bool toMove = false;
		if (dist.x >= 5) {
			toMove = MoveTo(playerLogic.playerCell);
		} else if (dist.x >= 4) {
			//diff 4
			SpawnLogic[] arrSpawns = new SpawnLogic[] {
				new SpawnLogic(0, true, 1),
				new SpawnLogic(1, true, 0.5f)
			};

			SpawnLogic res = SpawnLogic.GetRandomSpawn(arrSpawns);
			if (res.idToSpawn == 1) {
				toMove = MoveTo(playerLogic.playerCell);
			}
		} else if (dist.x >= 3) {
			//diff 3
			SpawnLogic[] arrSpawns = new SpawnLogic[] {
				new SpawnLogic(0, true, 1),
				new SpawnLogic(1, true, 0.3f)
			};

			SpawnLogic res = SpawnLogic.GetRandomSpawn(arrSpawns);
			if (res.idToSpawn == 1) {
				toMove = MoveTo(playerLogic.playerCell);
			}
		} else if (dist.x >= 2) {
			//diff 2
			SpawnLogic[] arrSpawns = new SpawnLogic[] {
				new SpawnLogic(0, true, 1),
				new SpawnLogic(1, true, 0.2f)
			};

			SpawnLogic res = SpawnLogic.GetRandomSpawn(arrSpawns);
			if (res.idToSpawn == 1) {
				toMove = MoveTo(playerLogic.playerCell);
			}
		}

		// Stage 100 defers the throw until OnUpdateLogic sees the walk end; with no path it throws
		// on the spot.
		if (toMove) {
			result = 100;
		} else {
			//menzil
			ThrowLogic();
		}
	}

	/// <summary>
	/// Stone and bomb counts grow as health falls. Above 0.75 it is 0 stones and 2 bombs. At live
	/// 60 of liveMax 100 (ratio 0.6) it is 1 stone and 2 bombs. At exactly 0.25 it is 2 stones and
	/// 3 bombs.
	/// </summary>
	void ThrowLogic() {
		int numStone = 0;
		int numBomb = 0;

		//spawn if elements available
		float ratio = (float)enemyBeh.live / (float)enemyBeh.liveMax;
		if (ratio > 0.75f) {
			numStone = 0;
			numBomb = 2;
		} else if (ratio > 0.5f) {
			numStone = 1;
			numBomb = 2;
		} else if (ratio > 0.25f) {
			numStone = 2;
			numBomb = 2;
		} else {
			numStone = 2;
			numBomb = 3;
		}

		// Counts throws actually made, since either loop stops early when its list runs out.
		int numThrowed = 0;

		//throw stones
		while (stoneAvailableCells.Count > 0 && numStone > 0) {
			Cell cell = stoneAvailableCells[UnityEngine.Random.Range(0, stoneAvailableCells.Count)];
			stoneAvailableCells.Remove(cell);

			MonoBehaviourSingleton<ParticleManager>.Instance.ThrowStone(enemyBeh.transform.position, cell, 0.2f, null);

			if (bombAvailableCells.Contains(cell)) {
				bombAvailableCells.Remove(cell);
			}

			numStone--;
			numThrowed++;
		}

		//throw bombs
		while (bombAvailableCells.Count > 0 && numBomb > 0) {
			Cell cell = bombAvailableCells[UnityEngine.Random.Range(0, bombAvailableCells.Count)];
			// The coordinates are captured now so the callback can look the cell up again when the
			// throw animation lands and create the bomb there with GetDamage() damage.
			Vector2 desPos = cell.GetPos();
			bombAvailableCells.Remove(cell);

			MonoBehaviourSingleton<ParticleManager>.Instance.ThrowStoneBomb(enemyBeh.transform.position, cell, 0.2f, () => {
				gameLogic.stoneBombManager.CreateStoneBombBeh(gameLogic.getCell((int)desPos.x, (int)desPos.y), 1, 3, GetDamage());
			});

			numBomb--;
			numThrowed++;
		}

		// After at least one throw, stage 2 is set by a delayed callback (InvokeAfterTime with 2)
		// and OnUpdateLogic then reports done. With no throw, the skill finishes and clears its
		// references immediately.
		if (numThrowed > 0) {
			gameLogic.InvokeAfterTime(2, () => { result = 2; });
			MonoBehaviourSingleton<SndManager>.Instance.PlayBossStone();
		} else {
			bossBeh.curState = BossState.UsingSkillDone;
			bossBeh.currentSkillLogic = null;
			bossBeh.previousSkillLogic = null;
			result = 2;
		}
	}

	/// <summary>
	/// Paths from the boss cell to the player's column on the boss's own row (the target y is
	/// locY), so the walk is horizontal. Positions are collected from the last path node to the
	/// first, and lastIndex ends at 0, so path[0] is handed to FallowPlayer as its target. Returns
	/// false for an empty path.
	/// </summary>
	bool MoveTo(Cell destCell) {
		enemyBeh.SetGhosts(false);

		// Offset from the boss size, added to every waypoint.
		Vector3 addPos = Helpers.GetAddPos(enemyBeh.size);

		int locX = (int)enemyBeh.GetPos().x;
		int locY = (int)enemyBeh.GetPos().y;
		List<ANode> path = MonoBehaviourSingleton<AStar>.Instance.CalcPath(locX, locY, playerLogic.playerCell.X, locY, (int)enemyBeh.size.x);
		List<Vector3> poses = new List<Vector3>();

		int lastIndex = 0;
		for (int i = path.Count - 1; i >= 0; i--) {
			var node = path[i];
			int x = node.LocX;
			int y = node.LocY;
			Cell cell = gameLogic.BoardArr[x, y];

			poses.Add(cell.transform.position + addPos);
			lastIndex = i;
		}

		if (poses.Count > 0) {
			int fallowLocX = path[lastIndex].LocX;
			int fallowLocY = path[lastIndex].LocY;
			enemyBeh.FallowPlayer(poses, fallowLocX, fallowLocY);
			return true;
		}
		return false;
	}

	public override int GetDamage() {
		return bombDamage;
	}

	/// <summary>
	/// Stage 100 waits while the enemy is in FALLOW logic. Stage 101 sets 102 before calling
	/// ThrowLogic, so the throw runs once. Stage 102 idles until ThrowLogic's timer sets 2. Stage 2
	/// reports done on every update.
	/// </summary>
	public override void OnUpdateLogic() {
		if (result == 100) {
			if (enemyBeh.Logic != EnemyBeh.E_LOGIC.FALLOW) {
				result = 101;
			}
		} else if (result == 101) {
			//mers la tinta te
			result = 102;
			ThrowLogic();
		} else if (result == 2) {
			bossBeh.curState = BossState.UsingSkillDone;
		}
	}

	public override void OnExitLogic() {
		stoneAvailableCells.Clear();
		bombAvailableCells.Clear();

		forcePick = false;
	}

	/// <summary>
	/// Returns 0 when the player is dead or when both cells share a zone id, including both being
	/// -1. A nonzero chance needs no path to the player and a distance over 1 on either axis;
	/// forcePick is then set even if the chance ends up 0. Example: 4 stone cells and 3 bomb cells
	/// give 7, so 0.5; 5 give a random value in 0.1–0.5; 3 or fewer give 0.
	/// </summary>
	public override float PickChance() {
		if (playerLogic.PlayerStats.StatsHealth <= 0) {
			lastPickChance = 0;
			return lastPickChance;
		}

		//in felul asta nu pot arunca daca poate lovi
		int zone0 = GetZoneId(playerLogic.playerCell);
		int zone1 = GetZoneId(enemyBeh.cell);
		if (zone0 == zone1) {
			lastPickChance = 0;
			return lastPickChance;
		}

		Vector2 distToPlayer = enemyBeh.GetDistanceToPlayer();
		bool pathAvailable = gameLogic.EnemyMan.IsPathBetweenPlayer(enemyBeh);

		//get available cells
		stoneAvailableCells = GetCellsToStone();
		bombAvailableCells = GetCellsToBomb();

		if (!pathAvailable) {
			if (distToPlayer.x > 1 || distToPlayer.y > 1) {
				forcePick = true;

				int cnt = stoneAvailableCells.Count + bombAvailableCells.Count;
				if (cnt > 6) {
					lastPickChance = 0.5f;
				} else if (cnt > 3) {
					lastPickChance = UnityEngine.Random.Range(0.1f, 0.5f);
				} else {
					lastPickChance = 0;
				}
				return lastPickChance;
			}
		}

		lastPickChance = 0;
		return lastPickChance;
	}

	/// <summary>
	/// Candidates come from GetCellsAround the player cell with 3, kept only if regular, free of
	/// cell effects, in the player's zone, and not in the current bomb list.
	/// </summary>
	List<Cell> GetCellsToStone() {
		Vector2 cellPos = playerLogic.playerCell.GetPos();

		int playerZone = GetZoneId(playerLogic.playerCell);
		return gameLogic.GetCellsAround((int)cellPos.x, (int)cellPos.y, 3, (c) => {
			if (IsStoneToCellAvailable(c) && playerZone == GetZoneId(c) && !bombAvailableCells.Contains(c)) {
				return true;
			} else {
				return false;
			}
		});
	}

	bool IsStoneToCellAvailable(Cell c) {
		//check if cell is available
		if (c == null) {
			return false;
		}

		if (c.IsRegularType() && c.cellEffects.Count <= 0) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Same selection with 4, minus the bomb-list filter, plus a horizontal distance of at least 1
	/// from the boss.
	/// </summary>
	List<Cell> GetCellsToBomb() {
		Vector2 cellPos = playerLogic.playerCell.GetPos();

		int playerZone = GetZoneId(playerLogic.playerCell);
		return gameLogic.GetCellsAround((int)cellPos.x, (int)cellPos.y, 4, (c) => {
			if (IsBombToCellAvailable(c) && playerZone == GetZoneId(c)) {
				return true;
			} else {
				return false;
			}
		});
	}

	bool IsBombToCellAvailable(Cell c) {
		//check if cell is available
		if (c == null) {
			return false;
		}

		if (c.IsRegularType() && c.cellEffects.Count <= 0) {
			if (enemyBeh.GetDistanceTo(c.X, c.Y).x >= 1) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Columns 2–26 split by row: rows 2–3 are zone 1, rows 5–8 are zone 2. Everything else is -1,
	/// including row 4 and a null cell. Example: (10,3) is 1, (10,4) is -1.
	/// </summary>
	int GetZoneId(Cell c) {
		if (c == null) {
			return -1;
		}

		if (c.X >= 2 && c.X <= 26 && c.Y >= 2 && c.Y <= 3) {
			return 1;
		} else if (c.X >= 2 && c.X <= 26 && c.Y >= 5 && c.Y <= 8) {
			return 2;
		} else {
			return -1;
		}
	}
}


/// <summary>
/// Jumps the boss between the two row zones. A jump out of zone 1 starts a MAX_TURNS cooldown, and
/// when stone bombs are on the board it first blows them all up.
/// </summary>
[System.Serializable]
public class FeralOgreJumpBoss : BossLogicBase {
	/* 0 - firstcall
	 * 1 - jump
	 */
	int result = 0;
	/// <summary>
	/// Set and sorted nearest-first by PickChance; OnEnterLogic always jumps to element 0.
	/// </summary>
	List<Cell> landCells = new List<Cell>();
	/// <summary>
	/// turns is set to MAX_TURNS on a jump from zone 1 and counted down by OnEndTurn. While turns
	/// is above 0, PickChance returns 0 after refreshing landCells.
	/// </summary>
	public int MAX_TURNS = 3;
	int turns = 0;
	/// <summary>
	/// Sorting orders saved before a jump and written back afterwards. layerOrder2 is captured only
	/// on zone-1 entries, and OnExitLogic writes back whatever it last held.
	/// </summary>
	int layerOrder = -1;
	int layerOrder2 = -1;

	public override void Initialize(EnemyBeh enemyBeh, BossBeh bossBeh) {
		base.Initialize(enemyBeh, bossBeh);
		turns = 0;
	}

	public override void CopyStats(BossLogicBase preset) {
		base.CopyStats(preset);
		MAX_TURNS = (preset as FeralOgreJumpBoss).MAX_TURNS;
	}

	public override void OnEndTurn() {
		if (turns > 0) {
			turns--;
			if (turns <= 0) {
				// Releases the forced pick once the cooldown reaches zero.
				forcePick = false;
			}
		}
	}

	public override void OnEnterLogic() {
		result = 0;

		//STATE USING SKILL
		for (int i = 0; i < bossBeh.skillsLogics.Count; i++) {
			// Clears forcePick on every skill of this boss, this one included, so no earlier force
			// carries past the jump.
			bossBeh.skillsLogics[i].forcePick = false;
		}

		// The branch depends on the boss's own zone. If it is in neither handled case (zone -1, or
		// zone 2 during cooldown), nothing is changed and curState stays as it was.
		int diffZoneId = GetZoneId(enemyBeh.cell);

		if (diffZoneId == 1) {
			//sit back
			turns = MAX_TURNS;

			layerOrder = enemyBeh.cell.SpriteRen.sortingOrder;
			layerOrder2 = enemyBeh.cell.Level.GetComponent<SpriteRenderer>().sortingOrder;

			if (landCells.Count <= 0) {
				bossBeh.curState = BossState.Attacking;
				bossBeh.currentSkillLogic = null;
				bossBeh.previousSkillLogic = null;
				return;
			}
			bossBeh.curState = BossState.UsingSkill;

			result = 1;

			//if has bombs

			if (gameLogic.stoneBombManager.stoneBombBehs.Count > 0) {
				// Stage 99 makes OnUpdateLogic wait through the scream, the delayed bomb
				// destruction and the further delay before the jump; the jump callback sets 2.
				result = 99;
				MonoBehaviourSingleton<SndManager>.Instance.PlayBossOgre();
				MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Ogre_Scream, enemyBeh.transform.position);

				gameLogic.InvokeAfterTime(0.15f, () => {
					gameLogic.stoneBombManager.DestroyAllStoneBombs();
					gameLogic.camShake.StartShake(4);

					gameLogic.InvokeAfterTime(2, () => {
						// Unity's bool conversion is false for a destroyed boss; the skill is then
						// abandoned through bossBeh, if that still exists.
						if (enemyBeh) {
							//check availability

							landCells.RemoveAll(c => c == null || c.X < 0 || c.Y < 0);

							//dist minimum mergem
							Cell cell = landCells.Count > 0 ? landCells[0] : null;

							if (cell) {
								// Both the cell sprite and its Level renderer are raised so the
								// boss draws on top during the jump; the jump callback restores
								// them.
								enemyBeh.cell.SpriteRen.sortingOrder = 100;
								SpriteRenderer sr = enemyBeh.cell.Level.GetComponent<SpriteRenderer>();
								sr.sortingOrder = sr.sortingOrder + 100;

								MonoBehaviourSingleton<SndManager>.Instance.PlayBossJump();

								enemyBeh.JumpOnCell(cell, () => {
									result = 2;
									//put back order
									enemyBeh.cell.SpriteRen.sortingOrder = layerOrder;
									enemyBeh.cell.Level.GetComponent<SpriteRenderer>().sortingOrder = layerOrder2;
								});
							} else {
								bossBeh.curState = BossState.Attacking;
								bossBeh.currentSkillLogic = null;
								bossBeh.previousSkillLogic = null;
								return;
							}
						} else if (bossBeh) {
							bossBeh.curState = BossState.Attacking;
							bossBeh.currentSkillLogic = null;
							bossBeh.previousSkillLogic = null;
							return;
						}
					});
				});
			} else {
				//dist minimum mergem
				Cell cell = landCells[0];
				// Only the cell sprite is raised here; OnExitLogic later restores both orders.
				enemyBeh.cell.SpriteRen.sortingOrder = 100;

				MonoBehaviourSingleton<SndManager>.Instance.PlayBossJump();
				enemyBeh.JumpOnCell(cell, () => {
					result = 2;
				});
			}
		} else if (diffZoneId == 2 && turns <= 0) {
			// The jump back from zone 2 starts no cooldown and does not capture layerOrder2.
			layerOrder = enemyBeh.cell.SpriteRen.sortingOrder;

			//attack from back
			if (landCells.Count <= 0) {
				bossBeh.curState = BossState.Attacking;
				bossBeh.currentSkillLogic = null;
				bossBeh.previousSkillLogic = null;
				return;
			}

			result = 1;
			bossBeh.curState = BossState.UsingSkill;

			//dist minimum mergem
			Cell cell = landCells[0];
			enemyBeh.cell.SpriteRen.sortingOrder = 100;

			MonoBehaviourSingleton<SndManager>.Instance.PlayBossJump();
			enemyBeh.JumpOnCell(cell, () => {
				result = 2;
			});
		}
	}

	/// <summary>
	/// Only stage 2, set by a jump callback, ends the skill; stages 1 and 99 wait.
	/// </summary>
	public override void OnUpdateLogic() {
		if (result == 2) {
			bossBeh.curState = BossState.UsingSkillDone;
		}
	}

	public override void OnExitLogic() {
		landCells.Clear();
		enemyBeh.cell.SpriteRen.sortingOrder = layerOrder;
		enemyBeh.cell.Level.GetComponent<SpriteRenderer>().sortingOrder = layerOrder2;

		forcePick = false;
	}

	/// <summary>
	/// HitInfoArry is cleared on every call, so hitsMe means hits since the previous call. The
	/// skill is never chosen twice in a row.
	/// </summary>
	public override float PickChance() {
		if (playerLogic.PlayerStats.StatsHealth <= 0) {
			lastPickChance = 0;
			return lastPickChance;
		}

		bool hitsMe;
		hitsMe = enemyBeh.HitInfoArry.Count > 0;
		enemyBeh.HitInfoArry.Clear();

		if (bossBeh.previousSkillLogic == this) {
			lastPickChance = 0;
			return lastPickChance;
		}

		Vector2 playerPos = playerLogic.playerCell.GetPos();
		Vector2 enemyPos = enemyBeh.cell.GetPos();

		int diffZoneId = GetZoneId(playerLogic.playerCell);
		int enemyZoneId = GetZoneId(enemyBeh.cell);

		//diff zone !!!
		if (enemyZoneId != diffZoneId) {
			// Boss and player in different zones: candidates are free spots in the player's zone,
			// nearest to the player first.
			landCells = gameLogic.GetAllGemsOnBoardByCondition((c) => {
				if (IsSpotAvailable(c) && GetZoneId(c) == diffZoneId) {
					return true;
				} else
					return false;
			});

			if (landCells.Count <= 0) {
				lastPickChance = 0;
				return lastPickChance;
			}

			// Ascending squared distance. Example: cells 2 and 3 away give 4 and 9, so the 2-away
			// cell comes first.
			landCells.Sort((a, b) => (a.GetPos() - playerPos).sqrMagnitude.CompareTo((b.GetPos() - playerPos).sqrMagnitude));

			if (turns > 0) {
				lastPickChance = 0;
				return lastPickChance;
			}

			// Only a boss hit since the last call forces the jump. The draw's id 1 weight rises
			// from 0.2 to 0.4 to 0.75 as health falls, and below 0.25 it always jumps. Example:
			// ratio 0.6 uses weight 0.4.
			if (hitsMe) {
				forcePick = true;
				float ratio = (float)enemyBeh.live / (float)enemyBeh.liveMax;

				//75%-100%
				//wait 75%
				if (ratio >= 0.75f) {
					SpawnLogic[] arrSpawns = new SpawnLogic[] {
						new SpawnLogic(0, true, 1),
						new SpawnLogic(1, true, 0.2f)
					};
					SpawnLogic res = SpawnLogic.GetRandomSpawn(arrSpawns);
					if (res.idToSpawn == 1) {
						lastPickChance = 1;
					} else {
						lastPickChance = 0;
					}
				} else if (ratio >= 0.5f) {
					//diff 4
					SpawnLogic[] arrSpawns = new SpawnLogic[] {
						new SpawnLogic(0, true, 1),
						new SpawnLogic(1, true, 0.4f)
					};

					SpawnLogic res = SpawnLogic.GetRandomSpawn(arrSpawns);
					if (res.idToSpawn == 1) {
						lastPickChance = 1;
					} else {
						lastPickChance = 0;
					}
				} else if (ratio >= 0.25f) {
					SpawnLogic[] arrSpawns = new SpawnLogic[] {
						new SpawnLogic(0, true, 1),
						new SpawnLogic(1, true, 0.75f)
					};

					SpawnLogic res = SpawnLogic.GetRandomSpawn(arrSpawns);
					if (res.idToSpawn == 1) {
						lastPickChance = 1;
					} else {
						lastPickChance = 0;
					}
				} else {
					//try to kill
					lastPickChance = 1;
				}
				return lastPickChance;
			}
			lastPickChance = 0;
			return lastPickChance;
		}

		// Boss and player in the same zone: in zone 1 nothing happens; otherwise the boss aims for
		// zone 1 behind the player.
		if (diffZoneId == 1 && enemyZoneId == 1) {
			lastPickChance = 0;
			return lastPickChance;
		}

		//backyard attack
		//aici trebe selectata cea mai apropiata (nu inecuatia dintre toate party ci dintre boss)
		landCells = gameLogic.GetAllGemsOnBoardByCondition((c) => {
			if (IsSpotAvailable(c) && GetZoneId(c) == 1) {
				return true;
			} else
				return false;
		});

		if (landCells.Count <= 0) {
			lastPickChance = 0;
			return lastPickChance;
		}

		// Here the cells are sorted by distance to the boss, not the player.
		landCells.Sort((a, b) => (a.GetPos() - enemyPos).sqrMagnitude.CompareTo((b.GetPos() - enemyPos).sqrMagnitude));

		if (turns > 0) {
			lastPickChance = 0;
			return lastPickChance;
		}

		// Always chosen once a spot exists and the cooldown is over, without setting forcePick.
		lastPickChance = 1;
		return lastPickChance;
	}

	/// <summary>
	/// Every cell under the boss footprint, extending +x and +y from c, must exist and be regular
	/// or a stone bomb. Example: a 2x2 boss at (5,6) checks (5,6), (5,7), (6,6) and (6,7).
	/// </summary>
	bool IsSpotAvailable(Cell c) {
		if (c == null) {
			return false;
		}

		for (int i = 0; i < (int)enemyBeh.size.x; i++) {
			for (int j = 0; j < (int)enemyBeh.size.y; j++) {
				Cell cell0 = gameLogic.getCell(c.X + i, c.Y + j);
				if (cell0 == null || ((!cell0.IsRegularType()) && cell0.Type != Cell.TYPE.T_STONE_BOMB)) {
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Same zone table as the stone thrower's: columns 2–26, rows 2–3 are zone 1, rows 5–8 are zone
	/// 2, anything else -1.
	/// </summary>
	int GetZoneId(Cell c) {
		if (c == null) {
			return -1;
		}

		if (c.X >= 2 && c.X <= 26 && c.Y >= 2 && c.Y <= 3) {
			return 1;
		} else if (c.X >= 2 && c.X <= 26 && c.Y >= 5 && c.Y <= 8) {
			return 2;
		} else {
			return -1;
		}
	}
}

/// <summary>
/// The boss leaves the board and makes `times` burning passes across it. state 0 sets up, state 1
/// starts a pass, and state 2 burns until the camera sweep ends.
/// </summary>
[System.Serializable]
public class Incirenate : BossLogicBase {
	/// <summary>
	/// Once this reaches 3 while state is 0, PickChance forces the skill; it is reset only after
	/// the last pass.
	/// </summary>
	public int bossHitCount = 0;
	int times = 0;
	int state = 0;
	public int Damage = 20;
	/// <summary>
	/// Flipped after every DoIncirenate call, so successive passes alternate this flag.
	/// </summary>
	bool horyzont = true;

	//do not use it
	public Incirenate() {}

	public override void Initialize(EnemyBeh enemyBeh, BossBeh bossBeh) {
		base.Initialize(enemyBeh, bossBeh);
	}

	public override void CopyStats(BossLogicBase preset) {
		base.CopyStats(preset);
		Damage = (preset as Incirenate).Damage;
	}

	public override void OnEnterLogic() {
		// The first entry only removes the boss and prepares a pass, then reports done; forcePick
		// makes the next pick re-enter in state 1 for the actual burn.
		if (state == 0) {
			//inaltime
			state = 1;
			MonoBehaviourSingleton<InputController>.Instance.enabled = false;
			bossBeh.curState = BossState.UsingSkill;
			forcePick = true;

			MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(enemyBeh.transform.position, 2, () => {
				MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Dragon_Up, enemyBeh.transform.position);
				removeFromBoard();
				gameLogic.incirenateManager.DoIncirenate(horyzont);
				horyzont = !horyzont;

				gameLogic.InvokeAfterTime(1f, () => {
					MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(playerLogic.playerCell.transform.position, 2, () => {
						MonoBehaviourSingleton<InputController>.Instance.enabled = true;
						bossBeh.curState = BossState.UsingSkillDone;
					});
				});
			});

		} else if (state == 1) {
			//in mijloc
			MonoBehaviourSingleton<InputController>.Instance.enabled = false;
			forcePick = false;

			// The camera keeps its own z, since only x and y of the dragon position matter for the
			// move.
			Vector3 dragonPos = gameLogic.incirenateManager.StartPosDragon;

			dragonPos.z = Camera.main.transform.position.z;

			MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(dragonPos, 2, () => {
				MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Dragon_Down, gameLogic.incirenateManager.StartPosDragon);
				gameLogic.InvokeAfterTime(0.5f, startBurn);
			});

			bossBeh.curState = BossState.UsingSkill;
		}
	}

	/// <summary>
	/// state 2 makes OnUpdateLogic drive the burn every frame until the camera sweep reaches the
	/// end position and calls endBurn.
	/// </summary>
	void startBurn() {
		state = 2;
		Vector3 togo = gameLogic.incirenateManager.EndPosDragon;
		togo.z = Camera.main.transform.position.z;
		gameLogic.incirenateManager.StartLogic();

		MonoBehaviourSingleton<CenterCamera>.Instance.CustomMoveByTime(togo, 3, endBurn);
		MonoBehaviourSingleton<SndManager>.Instance.PlayBossDragon();
	}

	/// <summary>
	/// Example: times 3 gives three passes. After the first endBurn, times is 2, so state returns
	/// to 1 with the next pass prepared. When times reaches 0, the boss returns to the board.
	/// </summary>
	void endBurn() {
		Vector3 plPos = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position;
		plPos.z = Camera.main.transform.position.z;

		MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(plPos, 2, null);

		bossBeh.curState = BossState.UsingSkillDone;
		MonoBehaviourSingleton<InputController>.Instance.enabled = true;
		gameLogic.incirenateManager.EndLogic();

		times--;
		if (times > 0) {
			state = 1;
			forcePick = true;
			gameLogic.incirenateManager.DoIncirenate(horyzont);
			horyzont = !horyzont;
		} else {
			state = 0;
			backToBoard();
			bossHitCount = 0;
		}
	}

	/// <summary>
	/// Hides the boss and puts the ghost cell it occupied back into BoardArr at the ghost's
	/// coordinates.
	/// </summary>
	void removeFromBoard() {
		enemyBeh.Sleeping = true;
		enemyBeh.SetGhosts(false);
		if (enemyBeh.ghost != null) {
			enemyBeh.ghost.SetGhost(false, null);
			gameLogic.BoardArr[enemyBeh.ghost.X, enemyBeh.ghost.Y] = enemyBeh.ghost;
		}
		enemyBeh.ghost = null;
		enemyBeh.gameObject.SetActive(false);
	}

	/// <summary>
	/// The board cell at the return spot is kept as the ghost before BoardArr is overwritten with
	/// the boss's own cell, so removeFromBoard can restore it later.
	/// </summary>
	void backToBoard() {
		Cell cel = gameLogic.incirenateManager.GetBossBack();

		enemyBeh.ghost = gameLogic.BoardArr[cel.X, cel.Y];
		enemyBeh.ghost.SetGhost(true, enemyBeh);
		enemyBeh.cell.SetEnemyPos(cel.X, cel.Y);
		enemyBeh.SetGhosts(true);
		gameLogic.BoardArr[enemyBeh.cell.X, enemyBeh.cell.Y] = enemyBeh.cell;
		enemyBeh.gameObject.SetActive(true);
		enemyBeh.Sleeping = false;
	}

	public override void OnUpdateLogic() {
		if (state == 2) {
			// With times already reduced for earlier passes, times + 1 is the pass count at the
			// moment the burn runs.
			gameLogic.incirenateManager.DoBurn(times + 1);
			gameLogic.incirenateManager.OnUpdateLogic();
		}
	}

	public override void OnExitLogic() {
	}

	/// <summary>
	/// Health picks the pass count: ratio 0.66 or more gives 1, 0.33 up to below 0.66 gives 2,
	/// below 0.33 gives 3. A negative ratio matches no branch and keeps the old value. While
	/// forcePick stays set across passes, the result is 1.
	/// </summary>
	public override float PickChance() {
		if (bossHitCount >= 3 && state == 0) {
			forcePick = true;
			float ratio = (float)enemyBeh.live / (float)enemyBeh.liveMax;
			if (ratio >= 0.66f) {
				times = 1;
			} else if (0.33f <= ratio && ratio <= 0.66f) {
				times = 2;
			} else if (0 <= ratio && ratio < 0.33f) {
				times = 3;
			}
		}

		if (forcePick) {
			return 1;
		}

		return 0;
	}

	public override int GetDamage() {
		return 0;
	}

	public override void OnEndTurn() {
	}
}

/// <summary>
/// Plays the annihilation effects, then hurts the player with 100000 on every argument once 3
/// seconds of frame time have passed.
/// </summary>
[System.Serializable]
public class AnnihilationBoss : BossLogicBase {
	float timeCnt = 0;

	//do not use it
	public AnnihilationBoss() {}

	public override void Initialize(EnemyBeh enemyBeh, BossBeh bossBeh) {
		base.Initialize(enemyBeh, bossBeh);
	}

	public override void CopyStats(BossLogicBase preset) {
		base.CopyStats(preset);
	}

	public override void OnEnterLogic() {
		timeCnt = 0;

		MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.BossDiablo5_Annihilate, enemyBeh.transform.position);

		MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.BossDiablo5_AnnihilatePlayer, MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position);

		bossBeh.curState = BossState.UsingSkill;
		forcePick = false;

		MonoBehaviourSingleton<SndManager>.Instance.PlayDiabloFatality();
	}

	public override void OnUpdateLogic() {
		timeCnt += Time.deltaTime;
		// timeCnt resets only in OnEnterLogic, so every update after 3 seconds repeats the Hurt
		// call until the skill is left.
		if (timeCnt >= 3) {
			MonoBehaviourSingleton<PlayerLogic>.Instance.Hurt(100000, 100000, 100000, 100000, 100000);
			bossBeh.curState = BossState.UsingSkillDone;
		}
	}

	public override void OnExitLogic() {
	}

	public override float PickChance() {
		// Always returns 0; the skill is never chosen by chance.
		return 0;
	}

	public override int GetDamage() {
		return 0;
	}

	public override void OnEndTurn() {
	}
}

/// <summary>
/// Works over two entries: the first places meteor marks and finishes at once with forcePick set;
/// the second starts the meteor rain and waits in state 2.
/// </summary>
[System.Serializable]
public class ArmagedonBoss : BossLogicBase {
	int state = 0;
	public bool Block = false;
	public float Damage = 15;

	//do not use it
	public ArmagedonBoss() {}

	public override void Initialize(EnemyBeh enemyBeh, BossBeh bossBeh) {
		base.Initialize(enemyBeh, bossBeh);
	}

	public override void CopyStats(BossLogicBase preset) {
		base.CopyStats(preset);

		Damage = (preset as ArmagedonBoss).Damage;

		// Setting forcePick when stats are copied means the skill starts out forced.
		forcePick = true;
	}

	public override void OnEnterLogic() {
		if (state == 0) {
			//placeMarks
			gameLogic.diabloManager.PlaceMarks();
			// The damage is handed to diabloManager before the rain, which happens on the next
			// entry.
			gameLogic.diabloManager.DamageMeteor = Damage;

			bossBeh.curState = BossState.UsingSkillDone;
			state = 1;
			forcePick = true;

			MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.BossDiablo5_Armageddon, enemyBeh.transform.position);
		} else if (state == 1) {
			forcePick = false;
			state = 2;
			gameLogic.diabloManager.MeteorRain();
			bossBeh.curState = BossState.UsingSkill;
		}
	}

	public override void OnUpdateLogic() {
		// When the rain ends, state returns to 0 for a new cycle and the board's empty spots are
		// refilled.
		if (state == 2 && gameLogic.diabloManager.IsMeteorFinished()) {
			state = 0;
			bossBeh.curState = BossState.UsingSkillDone;
			gameLogic.FillEmptyBoardSpots();
		}
	}

	public override void OnExitLogic() {
	}

	public override float PickChance() {
		if (Block) {
			return 0;
		}

		return 0.5f;
	}

	public override int GetDamage() {
		return 0;
	}

	public override void OnEndTurn() {
	}
}

/// <summary>
/// Sets fire to up to four distinct regular cells in the 3x3 block around the player, the player's
/// own cell included, and finishes in the same call.
/// </summary>
[System.Serializable]
public class FireWallBoss : BossLogicBase {
	public bool Block = false;
	public float DamageFire = 20;

	//do not use it
	public FireWallBoss() {}

	public override void Initialize(EnemyBeh enemyBeh, BossBeh bossBeh) {
		base.Initialize(enemyBeh, bossBeh);
	}

	public override void CopyStats(BossLogicBase preset) {
		base.CopyStats(preset);
		DamageFire = (preset as FireWallBoss).DamageFire;
	}

	public override void OnEnterLogic() {
		Cell plCell = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell;
		List<Cell> cells = new List<Cell>();
		MonoBehaviourSingleton<SndManager>.Instance.PlayCellFire();

		for (int i = 0; i < 10; i++) {
			// The integer Range excludes its maximum, so each offset is -1, 0 or 1. With ten
			// tries, fewer than four cells may be found.
			int x = UnityEngine.Random.Range(-1, 2);
			int y = UnityEngine.Random.Range(-1, 2);

			Cell c = gameLogic.getCell(plCell.X + x, plCell.Y + y);
			if (c != null && c.IsRegularType()) {
				if (!cells.Contains(c)) {
					cells.Add(c);
				}
			}
			if (cells.Count >= 4) {
				break;
			}
		}

		for (int i = 0; i < cells.Count; i++) {
			MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.FireBurn, cells[i], true);
			// The effect is assumed to exist on the cell right after AddEffect, since its
			// parameters are set straight away.
			cells[i].fireBurnEffect.SetParams(DamageFire, 3, true, false);
		}

		MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.BossDiablo5_FireWall, enemyBeh.transform.position);
		MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.BossDiablo5_FireWallPlayer, MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position);
		bossBeh.curState = BossState.UsingSkillDone;
	}

	public override void OnUpdateLogic() {
	}

	public override void OnExitLogic() {
	}

	public override float PickChance() {
		if (Block) {
			return 0;
		}

		return 0.5f;
	}

	public override int GetDamage() {
		return 0;
	}

	public override void OnEndTurn() {
	}
}
