/*
 * Skill that works only once its caster is dead and spawns up to spawnCount golems on free cells
 * within range 3 of the caster. Initialize sets blockUse, and UseSkill sets it again after
 * spawning; nothing in this class clears it, and CanUseSkill refuses while it is set. Each spawn
 * takes a random remaining cell and removes it, so no cell is used twice. The golems spawn in one
 * pass and result becomes VALID at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ESkill_OrbYellowUltraSummon : EnemySkillBase
{
	public int spawnCount = 3;
	List<int> enemiesToSpawnIds = new List<int>();

	public override void Initialize(EnemyBeh enemyBeh)
	{
		base.Initialize(enemyBeh);
		enemiesToSpawnIds.Add(42);

		blockUse = true;
	}

	public void ChangeEnemyList(int id)
	{
		enemiesToSpawnIds.Clear();
		enemiesToSpawnIds.Add(id);
	}

	public override void CopyStats(EnemySkillBase preset)
	{
		base.CopyStats(preset);
		var presetLocal = preset as ESkill_OrbYellowUltraSummon;
		spawnCount = presetLocal.spawnCount;
	}

	public override bool CanUseSkill()
	{
		if (blockUse == true)
			return false;

		bool result = base.CanUseSkill();
		if (!result)
			return false;

		if (enemyBeh.IsDeath() == false)
			return false;

		List<Cell> cellsToConsider = GetCellsToConsider();
		if (cellsToConsider.Count > 0)
			result = true;
		else
			result = false;

		return result;
	}

	public override void UseSkill()
	{
		base.UseSkill();

		List<Cell> cellsToConsider = GetCellsToConsider();
		if (cellsToConsider.Count <= 0)
		{
			result = SpecialActionResult.VALID;
			return;
		}

		GameLogic gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;

		// The loop stops after spawnCount spawns or when cells run out: 3 requested with 2 free
		// cells gives 2 golems.
		for (int i = spawnCount; cellsToConsider.Count > 0 && i > 0; i--)
		{
			int cellIndex = UnityEngine.Random.Range(0, cellsToConsider.Count);
			Cell cell = cellsToConsider[cellIndex];

			MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Spawn_Enemy, cell.transform.position);

			// The golem is 2 to 4 levels below the caster, never below 0; it starts with no
			// skills, zero moves and the caster as parentEnemy.
			int newLevel = Mathf.Max(0, enemyBeh.level - UnityEngine.Random.Range(2, 5));
			EnemyPreset golemPreset = gameLogic.enemyPresetManager.GetPreset(enemiesToSpawnIds[UnityEngine.Random.Range(0, enemiesToSpawnIds.Count)]);
			EnemyBeh golem = gameLogic.SpawnEnemy(golemPreset, cell.X, cell.Y, newLevel);
			MonoBehaviourSingleton<AStar>.Instance.ClearData();
			golem.skillsInUse.Clear();
			golem.parentEnemy = enemyBeh;
			golem.currentMoves = 0;
			golem.SpotPlayerAction(true);
			MonoBehaviourSingleton<SndManager>.Instance.PlaySummon();

			cellsToConsider.RemoveAt(cellIndex);
		}

		blockUse = true;
		result = SpecialActionResult.VALID;
	}

	List<Cell> GetCellsToConsider()
	{
		GameLogic gl = MonoBehaviourSingleton<GameLogic>.Instance;
		Vector2 pos = enemyBeh.GetPos();
		return gl.GetCellsInRange((int)pos.x, (int)pos.y, 3, CellCheck);
	}

	bool CellCheck(Cell cell)
	{
		Vector2 playerPos = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.GetPos();
		// Stricter than the plain golem summon: cells with a ghost or a ghost lock are also
		// rejected.
		if (cell && Cell.IsRegularType(cell.Type) && cell.enemyBeh == null && cell.ghost == null && cell.isGhostLock == false && cell.cellEffects.Count == 0)
		{
			Vector2 posDiff = Helpers.GetBoardDistance(playerPos, cell.GetPos());
			// The search is centred on the caster, but this distance test is against the player.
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
