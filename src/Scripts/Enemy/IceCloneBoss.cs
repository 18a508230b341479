/*
 * Runs a boss skill that, at three health thresholds, teleports the boss near the player and
 * spawns one, two or three one-hit-point clones around them. PickChance compares the health ratio
 * with the thresholds and raises one prepare flag. OnEnterLogic consumes that flag, marks the wave
 * as used, disables input and queues camera stops for the boss, the clones and finally the player.
 * OnUpdateLogic moves the camera through that queue one stop at a time and ends the skill when it
 * is empty; OnExitLogic turns input back on. OnEndTurn counts turns with no living clones, and the
 * second and third waves each need at least two such turns.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class IceCloneBoss : BossLogicBase
{
	/// <summary>
	/// Health ratios (live / liveMax) at or below which each wave becomes available.
	/// </summary>
	public float Clone1TH = 0.9f;
	public float Clone2TH = 0.6f;
	public float Clone3TH = 0.3f;

	private List<EnemyBeh> cloneList = new List<EnemyBeh>();
	private List<Vector3> camPositionList = new List<Vector3>();
	private List<Vector2> spawnList = new List<Vector2>();

	/// <summary>
	/// Set once a wave has spawned. This class never clears them, so each wave fires at most once
	/// per instance.
	/// </summary>
	private bool clone1;
	private bool clone2;
	private bool clone3;

	/// <summary>
	/// Set by PickChance and cleared by OnEnterLogic; the order of the checks gives the earlier
	/// wave priority.
	/// </summary>
	private bool prepareClone1;
	private bool prepareClone2;
	private bool prepareClone3;
	/// <summary>
	/// Number of end-of-turn calls that found no living clones; reset to 0 whenever a wave starts.
	/// </summary>
	private int cloneEmptyRound;

	/// <summary>
	/// True while a camera move is running; the endCameraMove callback clears it so the next stop
	/// can start.
	/// </summary>
	private bool camMove;
	
	public IceCloneBoss()
	{
	}
	
	public override void Initialize(EnemyBeh enemyBeh, BossBeh bossBeh)
	{
		base.Initialize(enemyBeh, bossBeh);
	}
	
	public override void CopyStats(BossLogicBase preset)
	{
		base.CopyStats(preset);
		Clone1TH = (preset as IceCloneBoss).Clone1TH;
		Clone2TH = (preset as IceCloneBoss).Clone2TH;
		Clone3TH = (preset as IceCloneBoss).Clone3TH;
	}

	public override void OnEnterLogic()
	{
		bossBeh.curState = BossState.UsingSkill;
		cloneList.Clear();
		cloneEmptyRound = 0;

		// effect
		MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Clone_Start, enemyBeh.transform.position, -1);

		// Candidates are drawn without replacement, so the boss takes the first valid spot and
		// every clone takes a different later one.
		prepareSpawnPosition();
		camPositionList.Clear();
		if(prepareClone1)
		{
			MonoBehaviourSingleton<SndManager>.Instance.PlaySummon();
			// Input stays disabled until OnExitLogic re-enables it after the camera sequence.
			MonoBehaviourSingleton<InputController>.Instance.enabled = false;
			clone1 = true;
			prepareClone1 = false;


			// teleport boss



			Vector2 firstCloneSpawn = getNextSpawnPosition();
			Cell cell = gameLogic.getCell((int)firstCloneSpawn.x, (int)firstCloneSpawn.y);
			camMove = false;
			// When getCell returns null for the chosen spot, the boss stays where it is and gets
			// no camera stop.
			if(cell != null)
			{
				teleportBoss(cell);
				camPositionList.Add(new Vector3(cell.transform.position.x,
				                                cell.transform.position.y,
				                                Camera.main.transform.position.z));
			}

			Vector2 position = getNextSpawnPosition();
			// (-1,-1) means no valid candidate was left, so that clone is simply not spawned.
			if(position.x != -1 && position.y != -1)
			{
				EnemyBeh enemyClone = spawnClone(position);
				cloneList.Add(enemyClone);

				// camera

				camPositionList.Add(new Vector3(enemyClone.transform.position.x,
				                                enemyClone.transform.position.y,
				                                Camera.main.transform.position.z));

				// Camera order for the first wave: boss, clone, player.
				camPositionList.Add(new Vector3(MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position.x,
				                                MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position.y,
				                                Camera.main.transform.position.z));
			}

			MonoBehaviourSingleton<AStar>.Instance.ClearData();
		}
		else if (prepareClone2)
		{
			MonoBehaviourSingleton<SndManager>.Instance.PlaySummon();
			MonoBehaviourSingleton<InputController>.Instance.enabled = false;
			clone2 = true;
			prepareClone2 = false;

			Vector2 firstCloneSpawn = getNextSpawnPosition();
			Cell cell = gameLogic.getCell((int)firstCloneSpawn.x, (int)firstCloneSpawn.y);
			camMove = false;
			if(cell != null)
			{
				teleportBoss(cell);
				camPositionList.Add(new Vector3(cell.transform.position.x,
				                                cell.transform.position.y,
				                                Camera.main.transform.position.z));
			}
			// Tries two clones; each failed draw just leaves one fewer clone.
			for (int i = 0; i < 2; i++) 
			{
				Vector2 position = getNextSpawnPosition();
				if(position.x != -1 && position.y != -1)
				{
					EnemyBeh enemyClone = spawnClone(position);
					cloneList.Add(enemyClone);
					
					// camera
					
					camPositionList.Add(new Vector3(enemyClone.transform.position.x,
					                                enemyClone.transform.position.y,
					                                Camera.main.transform.position.z));
				}
			}
			
			MonoBehaviourSingleton<AStar>.Instance.ClearData();

			camPositionList.Add(new Vector3(MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position.x,
			                                MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position.y,
			                                Camera.main.transform.position.z));
		}
		else if (prepareClone3)
		{
			MonoBehaviourSingleton<SndManager>.Instance.PlaySummon();
			MonoBehaviourSingleton<InputController>.Instance.enabled = false;
			clone3 = true;
			prepareClone3 = false;

			Vector2 firstCloneSpawn = getNextSpawnPosition();
			Cell cell = gameLogic.getCell((int)firstCloneSpawn.x, (int)firstCloneSpawn.y);
			camMove = false;
			if(cell != null)
			{
				teleportBoss(cell);
				camPositionList.Add(new Vector3(cell.transform.position.x,
				                                cell.transform.position.y,
				                                Camera.main.transform.position.z));
			}
			for (int i = 0; i < 3; i++) 
			{
				Vector2 position = getNextSpawnPosition();
				if(position.x != -1 && position.y != -1)
				{
					EnemyBeh enemyClone = spawnClone(position);
					cloneList.Add(enemyClone);

					// effect

					MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Clone_End, enemyClone.transform.position);
					
					// camera
					camPositionList.Add(new Vector3(enemyClone.transform.position.x,
					                                enemyClone.transform.position.y,
					                                Camera.main.transform.position.z));
				}
			}
			
			MonoBehaviourSingleton<AStar>.Instance.ClearData();
			
			camPositionList.Add(new Vector3(MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position.x,
			                                MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position.y,
			                                Camera.main.transform.position.z));
		}
		forcePick = false;
	}
	
	private void endCameraMove()
	{
		camMove = false;
	}

	/// <summary>
	/// Example: wave 2 with the teleport and both clones succeeding queues 4 stops (boss, clone,
	/// clone, player). Each stop waits for its move callback, and the update after the last
	/// callback finds the queue empty and ends the skill.
	/// </summary>
	public override void OnUpdateLogic()
	{
		if(!camMove)
		{
			if(camPositionList.Count > 0)
			{
				camMove = true;
				Vector3 targetPosition = camPositionList[0];
				camPositionList.RemoveAt(0);
				MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(targetPosition, 1, endCameraMove);		
			}
			else
			{
				bossBeh.curState = BossState.UsingSkillDone;
			}
		}
	}
	
	public override void OnExitLogic()
	{
		MonoBehaviourSingleton<InputController>.Instance.enabled = true;
	}

	/// <summary>
	/// Returns true when the list is empty or every entry compares equal to null. In the second
	/// case it also clears the list.
	/// </summary>
	private bool isCloneListEmpty()
	{
		if(cloneList.Count == 0)
		{
			return true;
		}
		else
		{
			for (int i = 0; i < cloneList.Count; i++) 
			{
				if(cloneList[i] != null)
					return false;
			}
		}
		
		cloneList.Clear();
		return true;
	}
	
	public override float PickChance()
	{		
		// Example: live 55, liveMax 100 gives 0.55, which is below both 0.9 and 0.6. Wave 1 is
		// chosen first if it has not run yet. Wave 2 additionally needs no living clones and
		// cloneEmptyRound ≥ 2.
		float hpRatio = (float)enemyBeh.live / (float)enemyBeh.liveMax;
		if(!clone1 && hpRatio <= Clone1TH)
		{
			prepareClone1 = true;
			return 1;
		}

		if(!clone2 && hpRatio <= Clone2TH && isCloneListEmpty() && cloneEmptyRound >= 2)
		{
			prepareClone2 = true;
			return 1;
		}

		if(!clone3 && hpRatio <= Clone3TH && isCloneListEmpty() && cloneEmptyRound >= 2)
		{
			prepareClone3 = true;
			return 1;
		}
		
		return 0.0f;
	}

	private void teleportBoss(Cell cellToTeleport)
	{
		// The old position is read before moving so EndEnemyMove can be told where the boss came
		// from.
		int fromX = (int)enemyBeh.GetPos().x;
		int fromY = (int)enemyBeh.GetPos().y;

		enemyBeh.SetGhosts(false);
		enemyBeh.cell.SetEnemyPos(cellToTeleport.X, cellToTeleport.Y);
		gameLogic.EnemyMan.EndEnemyMove(enemyBeh, fromX, fromY, false);
		// Plays the particle at the boss's new position.
		MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Clone_End, enemyBeh.transform.position);
	}

	private EnemyBeh spawnClone(Vector2 toSpawn)
	{
		EnemyPreset enemyPreset = gameLogic.enemyPresetManager.GetPreset(75);
		// Each clone gets max health 1, is registered as a child of the boss, is set to spot the
		// player, and shows the boss's current health ratio on its bar.
		EnemyBeh enemyBeh = MonoBehaviourSingleton<GameLogic>.Instance.SpawnEnemy(enemyPreset, (int)toSpawn.x, (int)toSpawn.y, this.enemyBeh.level);
		enemyBeh.SetMaxHelath(1);
		bossBeh.spawnedChildren.Add(enemyBeh);
		enemyBeh.parentEnemy = this.enemyBeh;
		enemyBeh.SpotPlayerAction(true);

		float ratio = (float) bossBeh.enemyBeh.live / (float) bossBeh.enemyBeh.liveMax;
		enemyBeh.SetBar(ratio);
		return enemyBeh;
	}

	/// <summary>
	/// Draws random candidates and removes each one whether or not it passes checkSpot, so there
	/// are at most as many tries as there are entries. It returns (-1,-1) once the list is used up.
	/// </summary>
	private Vector2 getNextSpawnPosition()
	{
		int count = spawnList.Count;
		for(int i = 0; i < count; i++)
		{
			int randIndex = UnityEngine.Random.Range(0, spawnList.Count);

			Vector3 randomPosition = spawnList[randIndex];
			if(checkSpot((int)randomPosition.x, (int)randomPosition.y))
			{
				spawnList.RemoveAt(randIndex);
				return randomPosition;
			}
			spawnList.RemoveAt(randIndex);
		}
		return new Vector2(-1, -1);
	}

	/// <summary>
	/// Rebuilds the 20 candidate offsets around the player's current cell for each wave.
	/// </summary>
	private void prepareSpawnPosition()
	{
		spawnList.Clear();
		int playerX = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.X;
		int playerY = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.Y;
		
		spawnList.Add(new Vector2(playerX, playerY+3));
		
		spawnList.Add(new Vector2(playerX-2, playerY+4));

		spawnList.Add(new Vector2(playerX+2, playerY+4));
		
		spawnList.Add(new Vector2(playerX, playerY-3));

		spawnList.Add(new Vector2(playerX+3, playerY-4));
		
		spawnList.Add(new Vector2(playerX, playerY-5));
		
		spawnList.Add(new Vector2(playerX-2, playerY-2));
		
		spawnList.Add(new Vector2(playerX-2, playerY-5));
		
		spawnList.Add(new Vector2(playerX-4, playerY-3));
		
		spawnList.Add(new Vector2(playerX-3, playerY));
		
		spawnList.Add(new Vector2(playerX-2, playerY+2));
		
		spawnList.Add(new Vector2(playerX-4, playerY+2));
		
		spawnList.Add(new Vector2(playerX-4, playerY-4));
		
		spawnList.Add(new Vector2(playerX-5, playerY-1));

		spawnList.Add(new Vector2(playerX+3, playerY));
		
		spawnList.Add(new Vector2(playerX+5, playerY));
		
		spawnList.Add(new Vector2(playerX+2, playerY+2));
		
		spawnList.Add(new Vector2(playerX+4, playerY+2));
		
		spawnList.Add(new Vector2(playerX+2, playerY-2));
		
		spawnList.Add(new Vector2(playerX+4, playerY-2));
	}

	/// <summary>
	/// A spot is valid only if the 2×2 block (x..x+1, y..y+1) exists and is all regular cells.
	/// </summary>
	private bool checkSpot(int x, int y)
	{
		Cell bosstopleft = gameLogic.getCell(x,y);
		Cell bosstopright = gameLogic.getCell(x+1,y);
		Cell bossbottomleft = gameLogic.getCell(x,y+1);
		Cell bossbottomright = gameLogic.getCell(x+1,y+1);
		if(bosstopleft != null && bosstopright != null && bossbottomleft != null && bossbottomright != null &&
		   bosstopleft.IsRegularType()  && bosstopright.IsRegularType() && bossbottomleft.IsRegularType() && bossbottomright.IsRegularType())
		{
			return true;
		}

		return false;
	}

	public override int GetDamage ()
	{
		return 0;
	}

	/// <summary>
	/// Drops clones whose health has reached 0; null entries are left for isCloneListEmpty to
	/// handle. Example: a wave-1 clone killed in turn N gives count 1, and after turn N+1 the count
	/// is 2, so wave 2 can start.
	/// </summary>
	public override void OnEndTurn ()
	{
		for (int i = cloneList.Count - 1; i >= 0; i--) 
		{
			if(cloneList[i] != null && cloneList[i].live <= 0)
			{
				cloneList.RemoveAt(i);
			}
		}
		UnityEngine.Debug.Log(cloneList.Count);
		if(isCloneListEmpty())
		{
			cloneEmptyRound ++;
		}
	}

	public void RemoveClone(EnemyBeh enemy)
	{
	}
}
