/*
 * Lets a hive enemy spawn minions on free cells within three cells of itself, choosing among the
 * half of those cells nearest the player. CanUseSkill counts every living enemy whose parent has
 * this skill in use, checks that count against MAX_SPAWNS_ON_LEVEL, and needs at least one free
 * cell. UseSkill falls back to normal follow or attack logic when either check fails. A spawn runs
 * as a chain of callbacks (camera move, projectile, particle, half-second delay) with input
 * disabled, and only the innermost callback creates the enemy, sets blockUse and sets result to 2.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Xml.Serialization;

[System.Serializable]
public class ESkill_HiveSpawner : EnemySkillBase
{
	/// <summary>
	/// Recomputed by each CanUseSkill call, read again in UseSkill, and not serialized.
	/// </summary>
	[NonSerialized]
	public int globalSpawnCount = 0;
	/// <summary>
	/// Cap on living spawned enemies, counted across all hives rather than per hive.
	/// </summary>
	public int MAX_SPAWNS_ON_LEVEL = 15;
	/// <summary>
	/// Dungeon-specific level ranges that override the default spawn level when an entry matches
	/// the current dungeon id.
	/// </summary>
	[Header("ustawienie levela spawnow pod dungeon Id")]
	public List<SpawnLvl> spawnDungeonLvl = new List<SpawnLvl>();
	/// <summary>
	/// Preset ids to spawn; each spawn picks one at random.
	/// </summary>
	List<int> enemiesToSpawnIds = new List<int>();

    public ESkill_HiveSpawner() { }

    public override void Initialize(EnemyBeh enemyBeh)
    {
        base.Initialize(enemyBeh);

        // Hive_1 picks ids by environment, with lava getting two possible ids; any other enemy
        // type uses a single id.
        if (enemyBeh.EnemyType == Cell.ENEMYTYPE.E_Hive_1)
        {
            switch (enemyBeh.enemyPreset.enviroType)
            {
                case Cell.ENVIROTYPE.E_DESERT: enemiesToSpawnIds.Add(26); break;
                case Cell.ENVIROTYPE.E_GRASS: enemiesToSpawnIds.Add(26); break;
                case Cell.ENVIROTYPE.E_ICE: enemiesToSpawnIds.Add(26); break;
                case Cell.ENVIROTYPE.E_LAVA: enemiesToSpawnIds.Add(44); enemiesToSpawnIds.Add(41); break;
                case Cell.ENVIROTYPE.E_ROCK: enemiesToSpawnIds.Add(26); break;
            }
        }
        else
            enemiesToSpawnIds.Add(26);
        // The skill starts blocked, so CanUseSkill returns false until blockUse is cleared.
        blockUse = true;

    }

    /// <summary>
    /// Replaces the spawn pool with a single preset id.
    /// </summary>
    public void ChangeEnemyList(int id)
    {
        enemiesToSpawnIds.Clear();
        enemiesToSpawnIds.Add(id);
    }

    [Serializable]
    public class SpawnLvl
    {
        public int minLvl;
        public int maxLvl;
        public int dungeonId = -1;
        public SpawnLvl() { }

        /// <summary>
        /// Random.Range with ints excludes its upper bound, so the +1 makes maxLvl reachable:
        /// minLvl 3 and maxLvl 5 give 3, 4 or 5.
        /// </summary>
        public int GetRndLvl()
        {
            return UnityEngine.Random.Range(minLvl, maxLvl + 1);
        }

    }

    public override void CopyStats(EnemySkillBase preset)
    {
        base.CopyStats(preset);

        this.MAX_SPAWNS_ON_LEVEL = (preset as ESkill_HiveSpawner).MAX_SPAWNS_ON_LEVEL;
        // The list is assigned, not copied, so this skill and the preset share one list object.
        this.spawnDungeonLvl = (preset as ESkill_HiveSpawner).spawnDungeonLvl;
    }

    public override bool CanUseSkill()
    {
        if (blockUse)
            return false;

        if (!base.CanUseSkill())
            return false;

        GameLogic gl = MonoBehaviourSingleton<GameLogic>.Instance;
        // Counts across the whole level: any living enemy whose parent has a HiveSpawner in use
        // counts, so several hives share one cap.
        globalSpawnCount = gl.EnemyMan.GetEnemies().FindAll(e => (e.parentEnemy != null &&
                                                              e.parentEnemy.skillsInUse.Find(sk => sk is ESkill_HiveSpawner) != null &&
                                                              !e.IsDeath())).Count;
        if (globalSpawnCount >= MAX_SPAWNS_ON_LEVEL)
            return false;

        var cells = GetCellsToConsider();
        if (cells.Count > 0)
            return true;

        return false;
    }

    public override void UseSkill()
    {
        base.UseSkill();
        Vector2 playerPos = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.GetPos();
        var cellsToConsider = GetCellsToConsider();

        // Fallback when no cell is free or the cap is reached, using the count from the last
        // CanUseSkill. A spotting close enemy switches to following; a spotting ranged enemy
        // attacks if the player is within attackRange on both axes and otherwise follows. Each is
        // added to its logic list only once.
        if (cellsToConsider.Count <= 0
            || globalSpawnCount >= MAX_SPAWNS_ON_LEVEL)
        {
            int playerX = (int)(playerPos.x);
            int playerY = (int)(playerPos.y);

            if (enemyBeh.SpotPlayer == true
                && enemyBeh.Type == EnemyBeh.E_TYPE.CLOSE)
            {
                enemyBeh.CalcDistToPlayer(playerX, playerY);
                enemyBeh.Logic = EnemyBeh.E_LOGIC.FALLOW_WAIT;
                if (MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicCloseList.Contains(enemyBeh) == false)
                    MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicCloseList.Add(enemyBeh);
            }
            else if (enemyBeh.SpotPlayer == true
                && enemyBeh.Type == EnemyBeh.E_TYPE.RANGE)
            {
                enemyBeh.CalcDistToPlayer(playerX, playerY);

                Vector2 dist = enemyBeh.GetDistanceToPlayer();
                int attackRange = enemyBeh.attackRange;
                if (attackRange >= (int)dist.x && attackRange >= (int)dist.y)
                {
                    enemyBeh.Logic = EnemyBeh.E_LOGIC.ATTACK_WAIT;
                    if (MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicRangeList.Contains(enemyBeh) == false)
                        MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicRangeList.Add(enemyBeh);
                }
                else
                {
                    enemyBeh.Logic = EnemyBeh.E_LOGIC.FALLOW_WAIT;
                    if (MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicCloseList.Contains(enemyBeh) == false)
                        MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.enemyLogicCloseList.Add(enemyBeh);
                }
            }
            result = 2;

            return;
        }

        // Cells are sorted nearest-first by squared distance to the player, then the index comes
        // from the nearer half: 7 cells give Count/2 = 3 and an index of 0, 1 or 2.
        cellsToConsider.Sort((lhs, rhs) =>
        {
            return (lhs.GetPos() - playerPos).sqrMagnitude.CompareTo((rhs.GetPos() - playerPos).sqrMagnitude);
        });


        Cell cellToSpawn = cellsToConsider[UnityEngine.Random.Range(0, cellsToConsider.Count / 2)];
        MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(enemyBeh.transform.position, 3, () =>
        {
        });

        // Input stays off for the whole spawn sequence.
        MonoBehaviourSingleton<InputController>.Instance.enabled = false;

        MonoBehaviourSingleton<ParticleManager>.Instance.FireBoss1(enemyBeh.transform.position, cellToSpawn.transform.position,
                                                                   UnityEngine.Color.white, 0, () =>
        {
            //spawn enemy
            MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Spawn_Enemy,
                                                                          cellToSpawn.transform.position);
            enemyBeh.InvokeAfterTime(0.5f, () =>
                {
                    GameLogic gl = MonoBehaviourSingleton<GameLogic>.Instance;
                    // The default level is 2 to 4 below the hive's, floored at 0, so level 10
                    // gives 6, 7 or 8; a matching dungeon entry replaces it.
                    int lvl = Mathf.Max(0, enemyBeh.level - UnityEngine.Random.Range(2, 5));
					int dungeonId = ASingleton<GameManager>.Instance.GetDungeonId(ASingleton<GameManager>.Instance.currentDungeon);
					var lvlx = spawnDungeonLvl.Find(sl=>sl.dungeonId == dungeonId);
					if(lvlx != null)
						lvl = Mathf.Max(0, lvlx.GetRndLvl());
                    EnemyPreset preset = gl.enemyPresetManager.GetPreset(enemiesToSpawnIds[UnityEngine.Random.Range(0, enemiesToSpawnIds.Count)]);
				EnemyBeh e = gl.SpawnEnemy(preset
                                                          , cellToSpawn.X
                                                          , cellToSpawn.Y, lvl);
					// Clearing the child's skills keeps it from spawning in turn, and parentEnemy
					// is what the cap count in CanUseSkill looks for.
					e.skillsInUse.Clear();
                    e.parentEnemy = enemyBeh;
                    e.currentMoves = 0; //to prevent double move
                    e.SpotPlayerAction(true);
					globalSpawnCount++;
                    MonoBehaviourSingleton<AStar>.Instance.ClearData();
                // Blocks the skill again after each spawn.
                blockUse = true;
                MonoBehaviourSingleton<SndManager>.Instance.PlaySummon();
                // Input is disabled again right after starting the camera move back to the player;
                // re-enabling is left to that move's completion callback.
                MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove
(MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position, 1,
                            () =>
                            {
                                MonoBehaviourSingleton<InputController>.Instance.enabled = true;
                            });
                MonoBehaviourSingleton<InputController>.Instance.enabled = false;
                result = 2;
            });
        });

    }



    /// <summary>
    /// Candidate spawn cells within range 3 of the hive.
    /// </summary>
    List<Cell> GetCellsToConsider()
    {
        GameLogic gl = MonoBehaviourSingleton<GameLogic>.Instance;
        Vector2 pos = enemyBeh.GetPos();
        return gl.GetCellsInRange((int)pos.x, (int)pos.y, 3,
                                  (cell) => CellCheck(cell));
    }

    /// <summary>
    /// A cell qualifies only if it exists, is a regular type, holds no enemy and has no cell
    /// effects at all.
    /// </summary>
    bool CellCheck(Cell cell)
    {
        if (!cell)
            return false;
        if (!Cell.IsRegularType(cell.Type))
            return false;
        if (cell.enemyBeh != null)
            return false;
        if (cell.cellEffects.Count > 0)
            return false;

        return true;
    }

    public override float GetSkillPriority()
    {
        // Fixed priority of 1.
        return 1f;
    }
}
