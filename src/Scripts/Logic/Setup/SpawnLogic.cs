/*
 * Serializable weighted entry for something to spawn, keyed by an id, with static helpers that
 * update a table of entries and pick one at random. SetSpawnLogic edits the first entry with the
 * given id or, failing that, grows the array by one through its ref parameter. GetRandomSpawn
 * filters the table, shuffles it and then rolls each entry's probability to choose a winner.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SpawnLogic {
    public string name = "SpawnElem";
    public int idToSpawn;
    public bool isActive;
    public float spwanProbability = 1f;

    public SpawnLogic(int idToSpawn, bool isActive = true, float spwanProbability = 1f, string nameElem = "SpawnElem") {
        this.idToSpawn = idToSpawn;
        this.isActive = isActive;
        this.spwanProbability = spwanProbability;
        this.name = nameElem;
    }

    public override string ToString() {
        return this.name + " | id:" + this.idToSpawn +" | prob: "+this.spwanProbability;
    }

    /// <summary>
    /// Only the first entry with a matching id is updated. On a miss the caller's array reference
    /// is replaced by a copy one longer whose new last entry is named newSpawnElem; with
    /// addNewIfNotFound false nothing changes.
    /// </summary>
    public static void SetSpawnLogic(ref SpawnLogic[] spawnsLogic, int idToSpawn, bool isActive, float spawnProbability, bool addNewIfNotFound = true) {
        bool found = false;
        for (int i = 0; i < spawnsLogic.Length; i++) {
            if (spawnsLogic[i].idToSpawn == idToSpawn) {

                spawnsLogic[i].isActive = isActive;
                spawnsLogic[i].spwanProbability = spawnProbability;
                found = true;
                break;
            }
        }
        if(!found && addNewIfNotFound) {
            var newSpawnsLogic = new SpawnLogic[spawnsLogic.Length + 1];
            spawnsLogic.CopyTo(newSpawnsLogic, 0);
            newSpawnsLogic[newSpawnsLogic.Length - 1] = new SpawnLogic(idToSpawn, isActive, spawnProbability, "newSpawnElem");

            spawnsLogic = newSpawnsLogic;
            found = true;
        }
    }

    public static SpawnLogic GetRandomSpawn(SpawnLogic[] spawnsLogic, List<int> toConsider = null, bool includeZeros = false ) {       
        List<SpawnLogic> copyList = new List<SpawnLogic>(spawnsLogic);
        // Drops inactive entries, entries with probability 0 or below unless includeZeros is set,
        // and, when toConsider is given, entries whose id it does not contain.
        copyList.RemoveAll(s => {
            if (!includeZeros && s.spwanProbability <= 0)
                return true;
            if (toConsider == null)
                return !s.isActive;
            return !s.isActive || !toConsider.Contains(s.idToSpawn);
        });

        SpawnLogic randElem = null;

        for (int i = 0; i < copyList.Count; i++) {
            int rn = Random.Range(0, copyList.Count);
            randElem = copyList[i];
            copyList[i] = copyList[rn];
            copyList[rn] = randElem;
        }
        
        // In shuffled order each entry rolls Random.value and, if its probability is higher, is
        // swapped into slot 0, so the last entry to succeed wins; if none succeeds the first
        // shuffled entry is returned, so a non-empty filtered list always gives a result.
        for(int i=0; i < copyList.Count; i++) {            
            randElem = copyList[i];

            float rand = Random.value;
            if (randElem.spwanProbability > rand) {
                SpawnLogic temp = copyList[0];
                copyList[0] = randElem;
                copyList[i] = temp;
            }
        }

        if(copyList.Count > 0){
            return copyList[0];
        }
        else
            return null;
    }
}
