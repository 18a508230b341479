/*
 * Tracks generator cells and the board zones they sit in. Each generator is shown by a
 * GeneratorBeh whose three lights display a charge of 0 to 3. GeneratorManager.Init finds the
 * generator cells, creates their behaviours and assigns each one the first zone that contains it.
 * BlowGenerators resets every generator at level 3, damages the player and enemies in its zone,
 * and plays a blast at the zone's center. OnEndTurn runs this and keeps isBlowing set, with input
 * disabled, until the camera has returned to the player.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


public class GeneratorBeh : MonoBehaviour
{
    public GameObject light_1;
    public GameObject light_2;
    public GameObject light_3;
    public int lightLevel;
    public Cell cell;
    public int zoneId;
    private GameLogic gameLogic;


    public void Init(GameLogic gameLogic, Cell cell, int level, int zoneId)
    {
        this.gameLogic = gameLogic;
        this.cell = cell;
        this.zoneId = zoneId;
        this.gameObject.SetActive(true);
        // Init clamps the starting level to 0..3, while SetLevel stores its value unclamped.
        level = Mathf.Clamp(level, 0, 3);
        lightLevel = level;
        RefreshStatus(level);
    }

    /// <summary>
    /// Level n turns on the first n lights: 0 none, 1 light_1, 2 light_1 and light_2, 3 or more all
    /// three.
    /// </summary>
    private void RefreshStatus(int level)
    {
        if (level >= 3)
        {
            light_1.SetActive(true);
            light_2.SetActive(true);
            light_3.SetActive(true);
        }
        else if (level >= 2)
        {
            light_1.SetActive(true);
            light_2.SetActive(true);
            light_3.SetActive(false);
        }
        else if (level >= 1)
        {
            light_1.SetActive(true);
            light_2.SetActive(false);
            light_3.SetActive(false);
        }
        else
        {
            light_1.SetActive(false);
            light_2.SetActive(false);
            light_3.SetActive(false);
        }
    }

    /// <summary>
    /// Any positive wait delays the refresh by 0.25 seconds. The refresh reads lightLevel when it
    /// runs, so a second SetLevel within that time decides what is shown.
    /// </summary>
    public void SetLevel(int newLevel, float wait = 0.25f)
    {
        lightLevel = newLevel;
        if(wait > 0)
        {
            gameLogic.InvokeAfterTime(0.25f, () => {
                RefreshStatus(lightLevel);
            });
        }
        else
        {
            RefreshStatus(lightLevel);
        }
    }

    public bool IsMaxLevel()
    {
        return lightLevel >= 3;
    }
}

/// <summary>
/// A board rectangle given by its top-left and bottom-right cell coordinates, tested with
/// Cell.IsWithinZone.
/// </summary>
[Serializable]
public class ZoneInfo
{
    public int id;
    public Vector2 topLeft;
    public Vector2 bottomRight;

    public ZoneInfo(int id, Vector2 topLeft, Vector2 bottomRight)
    {
        this.id = id;
        this.topLeft = topLeft;
        this.bottomRight = bottomRight;
    }
}

public class GeneratorManager : MonoBehaviour
{
    public List<GeneratorBeh> generators = new List<GeneratorBeh>();
    /// <summary>
    /// Defaults to four 8x8 areas; for example, zone 1 spans (2,2) to (9,9). Serialized inspector
    /// data replaces these values.
    /// </summary>
    public List<ZoneInfo> zones = new List<ZoneInfo>
    {
        new ZoneInfo(1, new Vector2(2,2), new Vector2(9,9)),
        new ZoneInfo(2, new Vector2(11, 2), new Vector2(18, 9)),

        new ZoneInfo(3, new Vector2(2, 11), new Vector2(9, 18)),
        new ZoneInfo(4, new Vector2(11, 11), new Vector2(18, 18))
    };

    public GameObject generatorPrefab;
    public GameObject blowEffectPrefab;
    private GameLogic gameLogic;
    public EnemyBeh boss;
    private bool isBlowing;

    [ContextMenu("Set Zones")]
    void SetZones()
    {
        zones = new List<ZoneInfo>
        {
            new ZoneInfo(1, new Vector2(2,2), new Vector2(9,9)),
            new ZoneInfo(2, new Vector2(11, 2), new Vector2(18, 9)),

            new ZoneInfo(3, new Vector2(2, 11), new Vector2(9, 18)),
            new ZoneInfo(4, new Vector2(11, 11), new Vector2(18, 18))
        };
    }

    // Use this for initialization
    public void Init()
    {
        gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;
        // The blast object is a template that is kept inactive; PlayeEffect activates each clone.
        blowEffectPrefab.SetActive(false);
        int nWidth = gameLogic.GetWidth();
        int nHeight = gameLogic.GetHeight();
        for (int i = 0; i < nWidth; ++i)
        {
            for (int j = 0; j < nHeight; ++j)
            {
                Cell cell = gameLogic.BoardArr[i, j];
                if (cell == null)
                    continue;

                // RealType is checked too, because a cell under a gate has Type T_HOLE and keeps
                // its original type in RealType.
                if (cell.Type == Cell.TYPE.T_GENERATOR || cell.RealType == Cell.TYPE.T_GENERATOR)
                {
                    var zone = FindZone(cell);
                    int zoneId = zone != null ? zone.id : -1;
                    GeneratorBeh gb = FindGenerator(cell);
                    if (gb == null)
                    {
                        gb = CreateGeneratorBeh(cell);
                        generators.Add(gb);
                    }

                    // Every generator starts at level 0 with all lights off, and one outside every
                    // zone gets zone id -1.
                    gb.Init(gameLogic, cell, 0, zoneId);

                    if(!generators.Contains(gb))
                    {
                        generators.Add(gb);
                    }
                }
            }
        }

        // The first enemy of type BOSS, or null if there is none.
        boss = gameLogic.EnemyMan.GetEnemies().Find(e => e.Type == EnemyBeh.E_TYPE.BOSS);
        if (generatorPrefab)
        {
            generatorPrefab.SetActive(false);
        }
    }
    
    /// <summary>
    /// Returns the first zone in list order that contains the cell, or null if none does.
    /// </summary>
    public ZoneInfo FindZone(Cell c)
    {
        if (c == null)
            return null;

        for (int i = 0; i < zones.Count; i++)
        {
            var zone = zones[i];
            if (c.IsWithinZone(zone.topLeft, zone.bottomRight))
            {
                return zone;
            }
        }

        return null;
    }
    public int FindZoneId(Cell c)
    {
        if (c == null)
            return -1;

        for (int i = 0; i < zones.Count; i++)
        {
            var zone = zones[i];
            if (c.IsWithinZone(zone.topLeft, zone.bottomRight))
            {
                return zone.id;
            }
        }

        return -1;
    }

    private GeneratorBeh CreateGeneratorBeh(Cell cell)
    {
        var go = Instantiate(generatorPrefab);
        go.name = "Generator_" + cell.X.ToString() + cell.Y.ToString();
        go.transform.parent = cell.transform;
        go.transform.localPosition = Vector3.zero;
        GeneratorBeh gb = go.GetComponent<GeneratorBeh>();
        return gb;
    }

    public GeneratorBeh FindGenerator(Cell cellGenerator)
    {
        return generators.Find(g => g.cell == cellGenerator);
    }
    /// <summary>
    /// The first generator in the given zone, or null.
    /// </summary>
    public GeneratorBeh FindGenerator(int zoneId)
    {
        return generators.Find(g => g.zoneId == zoneId);
    }

    /// <summary>
    /// Inspector test that charges the generators of zones 1 to 4 to level 3 and blows them.
    /// </summary>
    [ContextMenu("Test Blow")]
    void TestBlow()
    {
        FindGenerator(1).SetLevel(3);
        FindGenerator(2).SetLevel(3);
        FindGenerator(3).SetLevel(3);
        FindGenerator(4).SetLevel(3);
        BlowGenerators();
    }

    public bool IsBlowing()
    {
        return isBlowing;
    }

    public void SetIsBlowing(bool value)
    {
        this.isBlowing = value;
    }

    public void OnEndTurn()
    {
        // Blocks a new blow while the camera sequence from an earlier one is still running.
        if (!isBlowing)
        {
            // Input is not restored after the zone camera move. The delayed step below brings the
            // camera back to the player, and only then clears isBlowing and re-enables input.
            BlowGenerators(true, false);
            if (isBlowing)
            {
                this.gameLogic.InvokeAfterTime(1, () =>
                {
                    MonoBehaviourSingleton<InputController>.Instance.enabled = false;

                    gameLogic.CenterCam.CustomMove(MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position, 2, () =>
                    {
                        isBlowing = false;
                        MonoBehaviourSingleton<InputController>.Instance.enabled = true;
                    });

                });

            }
        }
    }

    /// <summary>
    /// Blows every generator at level 3 in list order. It returns the isBlowing field, which is
    /// also true if a blow was already in progress when the call began.
    /// </summary>
    public bool BlowGenerators(bool moveCam = true, bool returnInput = true)
    {
        for (int i = 0; i < generators.Count; ++i)
        {
            var g = generators[i];
            if (g.IsMaxLevel() == true)
            {
                isBlowing = true;
                // Uses the default wait, so the lights go out 0.25 seconds later.
                g.SetLevel(0);
                var zone = FindZone(g.cell);

                var cellsInZone = gameLogic.GetAllGemsOnBoardByCondition((cell) =>
                {
                    if(cell && cell.IsWithinZone(zone.topLeft, zone.bottomRight))
                    {
                        return true;
                    }
                    return false;
                });

                for (int j = 0; j < cellsInZone.Count; j++)
                {
                    var cell = cellsInZone[j];
                    
                    // Player damage is 80% of max health plus the lightning resistance value. With
                    // MaxHealth 100 and resistance 10, this is 90.
                    if (cell.Type == Cell.TYPE.T_PLAYER)
                    {
                        var playerLogic = MonoBehaviourSingleton<PlayerLogic>.Instance;
                        var lightingResists = playerLogic.GetResistances().Find( r => r.type == DamageType.Lighting).value;
                        MonoBehaviourSingleton<PlayerLogic>.Instance.Hurt(0,0,0,0, (int)(playerLogic.PlayerStats.MaxHealth * .8f) + lightingResists);
                    }
                    else if(cell.RealType == Cell.TYPE.T_ENEMY)
                    {
                        // Enemies, matched by RealType, lose a quarter of their maximum life; a
                        // liveMax of 200 gives 50.
                        HitInfo hit = new HitInfo(0, 0, 0, 0, (int)(cell.enemyBeh.liveMax * .25f), g.cell, Item.TYPE.INVALID, 90000, Cell.SPECIALTYPE.NONE, CellEffectType.None, -1);
                        cell.enemyBeh.DoHurtAbsolute(hit);
                    }
                }

                // Runs once per blown generator, so each one gets its own effect and camera move.
                PlayeEffect(zone, moveCam, returnInput);
            }
        }

        if(isBlowing)
        {
            // One sound for the whole call, however many generators blew.
            MonoBehaviourSingleton<SndManager>.Instance.PlayBossGenerator();
        }

        return isBlowing;
    }

    /// <summary>
    /// The effect sits halfway between the world positions of the zone's corners. With moveCam, the
    /// camera travels there with input disabled, and input returns only when returnInput is true.
    /// </summary>
    public void PlayeEffect(ZoneInfo zone, bool moveCam, bool returnInput = true)
    {
        Vector3 topLeftPos = Helpers.BoardToWorldPos(zone.topLeft);
        Vector3 bottomRightPos = Helpers.BoardToWorldPos(zone.bottomRight);
        Vector3 middlePoint = Vector3.Lerp(topLeftPos, bottomRightPos, .5f);

        if (moveCam)
        {
            MonoBehaviourSingleton<InputController>.Instance.enabled = false;
            gameLogic.CenterCam.CustomMove(middlePoint, 2f, () =>
            {
                if(returnInput)
                    MonoBehaviourSingleton<InputController>.Instance.enabled = true;
            });
        }
    
        var effObj = Instantiate(blowEffectPrefab, transform);
        effObj.transform.position = middlePoint;
        // Each clone gets a DestroyTimeAlpha set with 1 and 0.5. It must be activated here because
        // the template was deactivated in Init.
        var dtc = effObj.AddComponent<DestroyTimeAlpha>();
        dtc.SetParams(1f, 0.5f);
        effObj.SetActive(true);
    }
}
