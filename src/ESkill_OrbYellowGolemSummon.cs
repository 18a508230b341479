/*
 * Skill that summons a weaker golem near the player. CanUseSkill counts living enemies whose
 * parentEnemy uses this skill type into globalSpawnCount and refuses once the count reaches
 * MAX_SPAWNS_ON_LEVEL. If free cells exist, it allows use when fewer than four orbs exist or any
 * orb is below a quarter of its health; otherwise it needs forceUse. UseSkill sorts candidate
 * cells by distance to the player and picks one from the closer half. After a camera pan and a
 * projectile effect, it spawns the golem, links it to the caster, clears forceUse, restores input
 * and sets VALID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ESkill_OrbYellowGolemSummon : EnemySkillBase
{
	public int MAX_SPAWNS_ON_LEVEL = 15;
	/// <summary>
	/// Preset ids to pick from: Initialize adds 42, and ChangeEnemyList replaces the list with a
	/// single id.
	/// </summary>
	List<int> enemiesToSpawnIds = new List<int>();

	/// <summary>
	/// Recomputed on every CanUseSkill and raised by one per summon.
	/// </summary>
	[NonSerialized]
	public int globalSpawnCount = 0;

	/// <summary>
	/// Lets CanUseSkill pass when the orb conditions fail but free cells exist; cleared after each
	/// summon.
	/// </summary>
	[NonSerialized]
	public bool forceUse = false;

	public override void Initialize(EnemyBeh enemyBeh)
	{
		base.Initialize(enemyBeh);
		enemiesToSpawnIds.Add(42);
	}

	public void ChangeEnemyList(int id)
	{
		enemiesToSpawnIds.Clear();
		enemiesToSpawnIds.Add(id);
	}

	public override void CopyStats(EnemySkillBase preset)
	{
		base.CopyStats(preset);
		var presetLocal = preset as ESkill_OrbYellowGolemSummon;
		MAX_SPAWNS_ON_LEVEL = presetLocal.MAX_SPAWNS_ON_LEVEL;
	}

	public override bool CanUseSkill()
	{
		bool result = base.CanUseSkill();
		if (!result)
			return false;

		GameLogic gl = MonoBehaviourSingleton<GameLogic>.Instance;
		List<EnemyBeh> enemies = gl.EnemyMan.GetEnemies();

		// Summons from any enemy carrying this skill type count, so the cap is shared rather than
		// per caster.
		var tempGlobal = enemies.FindAll(delegate (EnemyBeh e)
		{
			if (e.parentEnemy != null && e.parentEnemy.skillsInUse.Find(delegate (EnemySkillBase sk)
			{
				if (sk is ESkill_OrbYellowGolemSummon)
					return true;

				return false;
			}) != null)
			{
				return !e.IsDeath();
			}

			return false;
		});

		globalSpawnCount = tempGlobal.Count;

		if (globalSpawnCount >= MAX_SPAWNS_ON_LEVEL)
			return false;


		List<Cell> cellsToConsider = GetCellsToConsider();
		if (cellsToConsider.Count > 0)
			result = true;
		else
			result = false;

		if (cellsToConsider.Count > 0)
		{
			// Dead orbs are counted too; one at zero health adds to deadCounter below.
			List<EnemyBeh> orbs = MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.GetEnemies().FindAll(delegate (EnemyBeh e)
			{
				return e.EnemyType == Cell.ENEMYTYPE.E_ORB;
			});

			if (orbs.Count < 4)
				return true;

			int deadCounter = 0;
			for (int i = 0; i < orbs.Count; i++)
			{
				EnemyBeh orb = orbs[i];
				// Example: live 20 of liveMax 100 is 0.2, below 0.25, so it counts.
				if ((float)orb.live / (float)orb.liveMax < 0.25f)
					deadCounter++;
			}

			if (deadCounter > 0)
				return true;
		}

		// Reached with no free cells, or with four or more orbs and none weak; with no free cells
		// result is false, so forceUse cannot force a summon.
		if (forceUse == false)
			return false;
		else
			return result;
	}

	public override void UseSkill()
	{
		base.UseSkill();

		Vector2 playerPos = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.GetPos();

		List<Cell> cellsToConsider = GetCellsToConsider();
		if (cellsToConsider.Count <= 0 || globalSpawnCount >= MAX_SPAWNS_ON_LEVEL)
		{
			result = SpecialActionResult.VALID;
			return;
		}

		cellsToConsider.Sort(delegate (Cell lhs, Cell rhs)
		{
			float lhd = (lhs.GetPos() - playerPos).sqrMagnitude;
			return lhd.CompareTo((rhs.GetPos() - playerPos).sqrMagnitude);
		});

		// Random.Range with ints excludes the max, so the index falls in [0, Count/2): with 5
		// cells one of the closest 2 is chosen, and with 1 cell Range(0, 0) returns 0.
		Cell cellToSpawn = cellsToConsider[UnityEngine.Random.Range(0, cellsToConsider.Count / 2 + 0)];

		MonoBehaviourSingleton<InputController>.Instance.enabled = false;

		GameLogic gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;

		MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(enemyBeh.transform.position, 3f, delegate
		{
			gameLogic.InvokeAfterTime(0.5f, delegate ()
			{
				MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position, 2f);
			});

			MonoBehaviourSingleton<ParticleManager>.Instance.FireBoss1(enemyBeh.transform.position, cellToSpawn.transform.position, Color.white, 0, delegate
			{
				MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Spawn_Enemy, cellToSpawn.transform.position);
				enemyBeh.InvokeAfterTime(0.5f, delegate ()
				{
					// The golem is 2 to 4 levels below the caster, since Range(2, 5) excludes 5,
					// and never below level 0.
					int newLevel = Mathf.Max(0, enemyBeh.level - UnityEngine.Random.Range(2, 5));
					EnemyPreset golemPreset = gameLogic.enemyPresetManager.GetPreset(enemiesToSpawnIds[UnityEngine.Random.Range(0, enemiesToSpawnIds.Count)]);
					EnemyBeh golem = gameLogic.SpawnEnemy(golemPreset, cellToSpawn.X, cellToSpawn.Y, newLevel);
					MonoBehaviourSingleton<AStar>.Instance.ClearData();
					golem.skillsInUse.Clear();
					// Linking the caster as parentEnemy is what makes CanUseSkill count this golem
					// toward the cap.
					golem.parentEnemy = enemyBeh;
					golem.currentMoves = 0;
					golem.SpotPlayerAction(true);

					globalSpawnCount++;

					MonoBehaviourSingleton<SndManager>.Instance.PlaySummon();
					forceUse = false;

					MonoBehaviourSingleton<InputController>.Instance.enabled = true;

					result = SpecialActionResult.VALID;
				});
			});
		});
	}

	List<Cell> GetCellsToConsider()
	{
		GameLogic gl = MonoBehaviourSingleton<GameLogic>.Instance;
		Vector2 playerPos = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.GetPos();
		return gl.GetCellsInRange((int)playerPos.x, (int)playerPos.y, 3, CellCheck);
	}

	bool CellCheck(Cell cell)
	{
		Vector2 playerPos = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.GetPos();
		if (cell && Cell.IsRegularType(cell.Type) && cell.enemyBeh == null && cell.cellEffects.Count == 0)
		{
			Vector2 posDiff = Helpers.GetBoardDistance(playerPos, cell.GetPos());
			// Both components from GetBoardDistance must exceed 1, so cells close to the player on
			// either axis are rejected.
			if (posDiff.x > 1 && posDiff.y > 1)
				return true;
		}

		return false;
	}

	public override float GetSkillPriority()
	{
		return 1.0f;
	}
}
