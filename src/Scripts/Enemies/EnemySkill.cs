/*
 * Serializable skill data: an abstract base carrying a skill type tag and an active flag, plus two
 * subclasses whose constructors set that tag. One subclass holds a min/max value range; the other
 * adds a spawn limit and a list of spawn ids.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public abstract class EnemySkill
{
    public EnemySkillTypes skillType;
    public bool isActive;
}

[System.Serializable]
public class EnemySkillWebCells : EnemySkill
{
    public int minVal = 1;
    public int maxVal = 3;

    public EnemySkillWebCells()
    {
        skillType = EnemySkillTypes.WebCells;
    }
}

[System.Serializable]
public class EnemySkillSpawnChildren : EnemySkill
{
    public int minVal = 1;
    public int maxVal = 3;
    public int limit = 3;
    public List<int> spawnIds = new List<int>();

    public EnemySkillSpawnChildren()
    {
        skillType = EnemySkillTypes.SpawnChildren;
    }
}
