/*
 * Skill that respawns a missing orb at its recorded board position. OnTurnEnd fills orbPositions
 * once, on the first call where it is empty, with the id and board position of each orb present
 * then; later calls only refresh the living-orb list. CanUseSkill, GetSkillPriority and UseSkill
 * compare orbs.Count with orbPositions.Count, so the skill is available only while fewer orbs live
 * than were recorded. UseSkill finds the first recorded orb with no living match, checks its cell,
 * and after camera pans and a 0.7s delay spawns it at a quarter of its max health.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ESkill_OrbGreen_Life : EnemySkillBase
{
	/// <summary>
	/// Living orbs, refreshed by CanUseSkill and OnTurnEnd; UseSkill and GetSkillPriority read it
	/// without refreshing.
	/// </summary>
	private List<EnemyBeh> orbs = new List<EnemyBeh>();
	/// <summary>
	/// Stays empty until the first OnTurnEnd, and while empty, 0 &gt;= 0 blocks the skill
	/// everywhere.
	/// </summary>
	private List<OrbPos> orbPositions = new List<OrbPos>();

	public override void Initialize(EnemyBeh enemyBeh)
	{
		base.Initialize(enemyBeh);
	}

	public override void CopyStats(EnemySkillBase preset)
	{
		base.CopyStats(preset);
	}

	public override bool CanUseSkill()
	{
		bool result = base.CanUseSkill();
		if (!result)
			return false;

		orbs = MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.GetEnemies().FindAll(delegate (EnemyBeh e)
		{
			if (e && e.EnemyType == Cell.ENEMYTYPE.E_ORB && e.IsDeath() == false)
				return true;

			return false;
		});

		// When no orb is missing, the skill is refused. Otherwise Random.value above 0.5 allows
		// it, so use passes about half the time.
		if (orbs.Count >= orbPositions.Count)
			return false;

		if (UnityEngine.Random.value > 0.5f)
			result = true;
		else
			result = false;

		return result;
	}

	public override void UseSkill()
	{
		base.UseSkill();

		if (orbs.Count >= orbPositions.Count)
		{
			result = SpecialActionResult.VALID;
			return;
		}

		// Picks the first recorded position whose id matches no living orb, which is the first
		// missing orb in recording order.
		OrbPos orbPosToSpawn = orbPositions.Find(delegate (OrbPos op)
		{
			EnemyBeh orb = orbs.Find(delegate (EnemyBeh o)
			{
				return op.id == o.id;
			});
			if (orb != null)
				return false;
			else
				return true;
		});

		Cell cellToSpawn = MonoBehaviourSingleton<GameLogic>.Instance.getCell((int)orbPosToSpawn.pos.x, (int)orbPosToSpawn.pos.y);
		// A non-regular cell, or one holding a ghost, a ghost lock or an enemy, ends the skill as
		// VALID without spawning.
		if (cellToSpawn && !cellToSpawn.IsRegularType())
		{
			result = SpecialActionResult.VALID;
			return;
		}

		if (cellToSpawn.ghost != null || cellToSpawn.isGhostLock || cellToSpawn.enemyBeh)
		{
			result = SpecialActionResult.VALID;
			return;
		}

		MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Orb_Life_Cast, enemyBeh.transform.position);

		MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(enemyBeh.transform.position, 2f, delegate
		{
			MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(cellToSpawn.transform.position, 2f, delegate
			{
				MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Orb_Life_Receive, cellToSpawn.transform.position);
				enemyBeh.InvokeAfterTime(0.7f, delegate
				{
					GameLogic gl = MonoBehaviourSingleton<GameLogic>.Instance;
					EnemyPreset orbPreset = gl.enemyPresetManager.GetPreset(orbPosToSpawn.id);
					EnemyBeh orb = gl.SpawnEnemy(orbPreset, cellToSpawn.X, cellToSpawn.Y, enemyBeh.level);
					// Health starts at a truncated quarter of max: liveMax 30 gives (int)7.5 = 7.
					orb.live = (int)((float)orb.liveMax * 0.25f);
					orb.Refresh();
					MonoBehaviourSingleton<SndManager>.Instance.PlayRessurection();

					// Boss 51, if present, gains the same amount of health as the revived orb
					// starts with.
					EnemyBeh boss = MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.GetBoss(51);
					if (boss)
						boss.AddHelath(orb.live);

					// The new enemy now occupies a cell, so cached pathfinding data is cleared.
					MonoBehaviourSingleton<AStar>.Instance.ClearData();

					result = SpecialActionResult.VALID;
				});
			});
		});
	}

	public override void OnTurnEnd()
	{
		base.OnTurnEnd();

		// This first branch keeps dead orbs too, so every orb present at that moment gets a
		// recorded position.
		if (orbPositions.Count <= 0)
		{
			orbs = MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.GetEnemies().FindAll(delegate (EnemyBeh e)
			{
				if (e && e.EnemyType == Cell.ENEMYTYPE.E_ORB)
					return true;

				return false;
			});

			for (int i = 0; i < orbs.Count; i++)
			{
				Vector2 vPos = Helpers.WorldToBoardPos(orbs[i].transform.position);
				orbPositions.Add(new OrbPos(orbs[i].id, vPos));
			}
		}
		else
		{
			orbs = MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.GetEnemies().FindAll(delegate (EnemyBeh e)
			{
				if (e && e.EnemyType == Cell.ENEMYTYPE.E_ORB && e.IsDeath() == false)
					return true;

				return false;
			});
		}
	}

	public override float GetSkillPriority()
	{
		// Priority is 0 when no orb is missing; otherwise it is random in [0, 1].
		if (orbs.Count >= orbPositions.Count)
			return 0;

		return UnityEngine.Random.value;
	}

	struct OrbPos
	{
		public int id;
		public Vector2 pos;

		public OrbPos(int id, Vector2 pos)
		{
			this.id = id;
			this.pos = pos;
		}
	}
}
