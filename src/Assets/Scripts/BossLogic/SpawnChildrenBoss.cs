/*
 * Boss skill that summons child enemies onto free regular cells near the player, up to a limit of
 * living children, with a turn cooldown. Initialize picks which preset ids may be spawned.
 * PickChance and OnEnterLogic both prune dead or unmanaged entries from bossBeh.spawnedChildren,
 * which the boss shares across uses. OnEnterLogic then picks random cells and fires a particle to
 * each one with staggered delays. Each particle callback spawns a child; only the last one marks
 * the skill done. OnEndTurn counts the cooldown down.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class SpawnChildrenBoss : BossLogicBase
{
    public int minVal = 1;
    public int maxVal = 3;
    public int limit = 3;
    public int TURNS_DELAY = 2;
    /// <summary>
    /// Cooldown in turns; set to TURNS_DELAY + 1 after a successful summon, so 2 gives 3.
    /// </summary>
    int turnsLeft = 0;
    /// <summary>
    /// Built in Initialize and not serialized or copied by CopyStats.
    /// </summary>
    [NonSerialized]
    public List<int> enemiesToSpawnIds = new List<int>();

    public override void Initialize(EnemyBeh enemyBeh, BossBeh bossBeh)
    { 
        base.Initialize(enemyBeh, bossBeh);
        // Each listed environment adds one id; for grass, the boss's own id chooses it. Other
        // environments add none.
        switch (enemyBeh.enemyPreset.enviroType)
        {
            case Cell.ENVIROTYPE.E_DESERT:
                enemiesToSpawnIds.Add(26);
                break;
            case Cell.ENVIROTYPE.E_GRASS:
                if (enemyBeh.id == 23)
                    enemiesToSpawnIds.Add(20);
                else if (enemyBeh.id == 24)
                    enemiesToSpawnIds.Add(21);
                else if (enemyBeh.id == 25)
                    enemiesToSpawnIds.Add(20);
                else
                    enemiesToSpawnIds.Add(26);
                break;
            case Cell.ENVIROTYPE.E_ICE:
                enemiesToSpawnIds.Add(26);
                break;
            case Cell.ENVIROTYPE.E_LAVA:
                enemiesToSpawnIds.Add(26);
                break;
            case Cell.ENVIROTYPE.E_ROCK:
                enemiesToSpawnIds.Add(26);
                break;
            default:
                break;
        }

    }

    public override void CopyStats(BossLogicBase preset)
    {
        base.CopyStats(preset);
        this.minVal = (preset as SpawnChildrenBoss).minVal;
        this.maxVal = (preset as SpawnChildrenBoss).maxVal;
        this.limit = (preset as SpawnChildrenBoss).limit;
        this.TURNS_DELAY = (preset as SpawnChildrenBoss).TURNS_DELAY;
    }

    public override void OnEndTurn()
    {
        if (turnsLeft > 0)
            turnsLeft--;
    }

    public override void OnEnterLogic()
    {
        bossBeh.curState = BossState.UsingSkill;
        var em = gameLogic.EnemyMan;

        // Walks backward so RemoveAt does not skip entries; a child counts as gone if it is dead
        // or no longer in the enemy manager's list.
        for (int i = bossBeh.spawnedChildren.Count - 1; i >= 0; i--)
        {
            if (bossBeh.spawnedChildren[i].IsDeath() || !em.GetEnemies().Contains(bossBeh.spawnedChildren[i]))
                bossBeh.spawnedChildren.RemoveAt(i);
        }

        // At the limit the boss falls back to Attacking and drops this skill without starting the
        // cooldown.
        if (bossBeh.spawnedChildren.Count >= this.limit)
        {
            bossBeh.curState = BossState.Attacking;
            bossBeh.currentSkillLogic = null;
            return;
        }

        var p = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.GetPos();
        // Candidates lie within 2 of the player, are regular, not ghost-locked and have no cell
        // effects.
        var cellsInRange = MonoBehaviourSingleton<GameLogic>.Instance.GetCellsInRange((int)p.x, (int)p.y, 2, (c) => {
            if (c && c.IsRegularType() && !c.isGhostLock && c.cellEffects.Count == 0)
                return true;
            return false;
        });

        // Fewer than 2 candidates aborts, matching the check in PickChance.
        if (cellsInRange.Count < 2)
        {
            bossBeh.curState = BossState.Attacking;
            bossBeh.currentSkillLogic = null;
            return;
        }

        Helpers.Shuffle(cellsInRange);
        // Random.Range with ints excludes the max, so maxVal + 1 makes maxVal reachable: 1..3 by
        // default. It is then capped by remaining room: limit 3 with 2 alive allows 1.
        int spawnCount = UnityEngine.Random.Range(minVal, maxVal + 1);
        spawnCount = Mathf.Min(spawnCount, Mathf.Max(0, this.limit - bossBeh.spawnedChildren.Count));
        // Removes random cells until only spawnCount remain; a spawnCount of 0 empties the list.
        while (cellsInRange.Count > spawnCount && cellsInRange.Count > 0)
        {
            cellsInRange.RemoveAt(UnityEngine.Random.Range(0, cellsInRange.Count));
        }

        if(cellsInRange.Count > 0)
            MonoBehaviourSingleton<SndManager>.Instance.PlaySummon();

        for (int i = 0; i < cellsInRange.Count; i++)
        {
            Cell cell = cellsInRange[i];
            // Every cell except the last spawns without ending the skill. The last has the largest
            // delay (i * 0.25s), and its callback also sets UsingSkillDone.
            if (i < cellsInRange.Count - 1)
            {
                MonoBehaviourSingleton<ParticleManager>.Instance.FireBoss1(enemyBeh.transform.position, cell.transform.position, Color.yellow, i * 0.25f, ()=>
                {
                    var c = cell.GetPos();
                    var enemyPreset = gameLogic.enemyPresetManager.GetPreset(enemiesToSpawnIds[UnityEngine.Random.Range(0, enemiesToSpawnIds.Count)]);
                    // Random.Range(1, 3) yields 1 or 2, so a level-5 boss spawns a level 3 or 4
                    // child; the level never goes below 0.
                    var newEnemy = MonoBehaviourSingleton<GameLogic>.Instance.SpawnEnemy(enemyPreset, (int)c.x, (int)c.y, Mathf.Max(0, enemyBeh.level - UnityEngine.Random.Range(1, 3)));
                    bossBeh.spawnedChildren.Add(newEnemy);
                    newEnemy.parentEnemy = enemyBeh;
                    newEnemy.SpotPlayerAction(true);
                    newEnemy.skillsInUse.Clear();
                });
            }
            else
            {
                MonoBehaviourSingleton<ParticleManager>.Instance.FireBoss1(enemyBeh.transform.position, cell.transform.position, Color.yellow, i * 0.25f, ()=>
                {
                    var c = cell.GetPos();
                    var enemyPreset = gameLogic.enemyPresetManager.GetPreset(enemiesToSpawnIds[UnityEngine.Random.Range(0, enemiesToSpawnIds.Count)]);
                    var newEnemy = MonoBehaviourSingleton<GameLogic>.Instance.SpawnEnemy(enemyPreset, (int)c.x, (int)c.y, Mathf.Max(0, enemyBeh.level - UnityEngine.Random.Range(1, 3)));
                    bossBeh.spawnedChildren.Add(newEnemy);
                    newEnemy.parentEnemy = enemyBeh;
                    newEnemy.SpotPlayerAction(true);
                    newEnemy.skillsInUse.Clear();
                    bossBeh.curState = BossState.UsingSkillDone;
                });
            }

        }

        MonoBehaviourSingleton<AStar>.Instance.ClearData();
        // With nothing to spawn, both current and previous skill are cleared and no cooldown
        // starts; otherwise the cooldown begins now, before any child exists.
        if (cellsInRange.Count <= 0)
        {
            bossBeh.curState = BossState.Attacking;
            bossBeh.currentSkillLogic = null;
            bossBeh.previousSkillLogic = null;
        }
        else
        {
            turnsLeft = TURNS_DELAY + 1;
        }
    }

    /// <summary>
    /// Completion is driven by the last spawn callback, so there is nothing to poll here.
    /// </summary>
    public override void OnUpdateLogic()
    {

    }

    public override void OnExitLogic()
    {
    }


    public override float PickChance()
    {
        // Repeats OnEnterLogic's pruning, limit and cell checks, so the skill is offered only when
        // it could spawn.
        if (turnsLeft > 0)
            return 0;
        for (int i = bossBeh.spawnedChildren.Count - 1; i >= 0; i--)
        {
            if (bossBeh.spawnedChildren[i].IsDeath() || !gameLogic.EnemyMan.GetEnemies().Contains(bossBeh.spawnedChildren[i]))
                bossBeh.spawnedChildren.RemoveAt(i);
        }
        if (bossBeh.spawnedChildren.Count >= this.limit)
        {
            return 0;
        }

        var p = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.GetPos();
        var cellsInRange = gameLogic.GetCellsInRange((int)p.x, (int)p.y, 2, (c) => {
            if (c && c.IsRegularType() && !c.isGhostLock && c.cellEffects.Count == 0)
                return true;
            return false;
        });
        if (cellsInRange.Count < 2)
            return 0;
        return base.PickChance();
    }
}
