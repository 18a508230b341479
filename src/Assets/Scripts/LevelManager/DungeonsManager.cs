/*
 * Keeps an ordered list of dungeon assets that callers read by index, and maps a dungeon index to
 * a world number in steps of twelve. Two inspector checkboxes act as one-shot buttons in
 * OnValidate. One inserts toInsert at insertAt. The other sets idToSpawn to -1 on the first chest
 * spawner named "None" in each dungeon.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu]
public class DungeonsManager : ScriptableObject
{
    [Header("Insert element at index")]
    public DungeonSO toInsert;
    public bool insert = false;
    public bool fix = false;
    public List<DungeonSO> dungeons = new List<DungeonSO>();
    public int insertAt = -1;

    /// <summary>
    /// An id past the last index logs an error and returns null instead of indexing the list.
    /// </summary>
    public DungeonSO GetDungeon(int id)
    {
        if (id > dungeons.Count - 1)
        {
            Debug.LogError("dungeon id > dungeons.Count -1");
            return null;
        }
        return dungeons[id];
    }

    /// <summary>
    /// Index 0 maps to 0, 1 to 12 map to 1, 13 to 24 to 2, 25 to 36 to 3, 37 to 48 to 4, and
    /// anything above 48 to 5; e.g. 13 gives 2 and negatives give -1.
    /// </summary>
    public int GetWorldId(int dungeonId)
    {
        if (dungeonId >= 0)
        {
            if (dungeonId <= 0)
            {
                return 0;
            }
            else if (dungeonId <= 12)
            {
                return 1;
            }
            else if (dungeonId <= 24)
            {
                return 2;
            }
            else if (dungeonId <= 36)
            {
                return 3;
            }
            else if (dungeonId <= 48)
            {
                return 4;
            }
            else
            {
                return 5;
            }
        }
        else
        {
            return -1;
        }
    }

    void OnValidate()
    {
        if (insert)
        {
            // The flag is cleared first, so the insert runs once per checkbox tick and not on
            // every later validation.
            insert = false;
            // insertAt equal to Count appends at the end; an out-of-range value inserts nothing,
            // but the flag is still cleared.
            if (insertAt >= 0 && insertAt <= dungeons.Count)
            {
                dungeons.Insert(insertAt, toInsert);
                toInsert = null;
            }
        }

        if (fix)
        {
            fix = false;
            foreach (DungeonSO dungeon in dungeons)
            {

                if (dungeon.chestSpawners != null)
                {
                    for (int i = 0; i < dungeon.chestSpawners.Length; i++)
                    {
                        // Only the first spawner named "None" in each dungeon is changed, because
                        // the break stops the scan there.
                        if (dungeon.chestSpawners[i].name.Equals("None"))
                        {
                            Debug.Log(i);
                            dungeon.chestSpawners[i].idToSpawn = -1;
                            break;
                        }
                    }
                }
            }
        }
    }
}
