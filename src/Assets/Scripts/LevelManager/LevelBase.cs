/*
 * Base behaviour for level scripts. Awake finds the GameLogic on the object tagged TAG_GameLogic,
 * Start calls BeginAction, and subclasses override the level hooks. SpawnInfo records one enemy
 * spawn cell and an optional custom spawner.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelBase : MonoBehaviour
{
    [HideInInspector]
    public GameLogic Logic;

    public LevelBase() { }

    public virtual void Awake()
    {
        Logic = GameObject.FindGameObjectWithTag("TAG_GameLogic").GetComponent<GameLogic>();
    }

    public virtual void Start()
    {
        BeginAction();
    }

    public virtual bool IsLevelComplete()
    {
        return false;
    }

    public virtual void BeginAction() { }

    public virtual void EndAction() { }
}

[System.Serializable]
public class SpawnInfo
{
    public Cell.ENEMYTYPE enemyType;
    public int x;
    public int y;

    public bool forceCustomEnemies;
    public EnemySpawner customEnemies;

    public SpawnInfo (Cell.ENEMYTYPE enemyType, int x, int y)
    {
        this.enemyType = enemyType;
        this.x = x;
        this.y = y;
    }
}
