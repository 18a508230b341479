/*
 * Builds the monster list from the EnemyPresetsManager asset on Awake: presets with certain ids
 * are skipped, the rest are spawned into one of five grids by environment type, and each entry
 * gets its unlock state from saved data. The first unlocked grass monster is toggled on and
 * clicked so its stats show at once. Start resets the scroll view a frame later, and OnEnable
 * reopens the stats panel on re-entry while that selection still holds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MonstersListContainer : MonoBehaviour
{
    public GameObject Grid1;
    public GameObject Grid2;
    public GameObject Grid3;
    public GameObject Grid4;
    public GameObject Grid5;
    public GameObject EnemyPrefab;
    public UIScrollView scrollViewMonsters;
    private MonsterSelectMenu monster;

    private MonsterSelectMenu _lastMonsterClicked;
    private bool wasSelected = false;

    public MonsterSelectMenu lastMonsterClicked
    {
        get
        {
            return _lastMonsterClicked;
        }
        set
        {
            _lastMonsterClicked = value;
        }
    }

    private void Awake()
    {
        EnemyPresetsManager enemyPresetsManager = Resources.Load<EnemyPresetsManager>("EnemyPresetsManager");

        wasSelected = false;

        //Create list of monsters
        for (int i = 0; i < enemyPresetsManager.enemyPresets.Count; i++)
        {
            //Skip monster ids
            EnemyPreset preset = enemyPresetsManager.enemyPresets[i];
            int ecId = preset.id;
            // These ids are left out of the list entirely.
            if (ecId == (int) EC.DOCTOR ||
                ecId == (int) EC.DOCTOR_CARD_ZONE ||
                ecId == (int) EC.SWORD_MASTER_7 ||
                ecId == (int) EC.SWORD_MASTER_1 ||
                ecId == (int) EC.SWORD_MASTER_10 ||
                ecId == (int) EC.SWORD_MASTER_8 ||
                ecId == (int) EC.SWORD_MASTER_6

                )
            {
                continue;
            }

            Cell.ENVIROTYPE enviroType = enemyPresetsManager.enemyPresets[i].enviroType;

            //Instantiate monster prefabs
            GameObject go = null;

            // Grass, desert, ice, rock and lava map to Grid1 through Grid5 in that order.
            if (enviroType == Cell.ENVIROTYPE.E_GRASS)
            {
                go = NGUITools.AddChild(Grid1, EnemyPrefab);
            }
            else if (enviroType == Cell.ENVIROTYPE.E_DESERT)
            {
                go = NGUITools.AddChild(Grid2, EnemyPrefab);
            }
            else if (enviroType == Cell.ENVIROTYPE.E_ICE)
            {
                go = NGUITools.AddChild(Grid3, EnemyPrefab);
            }
            else if (enviroType == Cell.ENVIROTYPE.E_ROCK)
            {
                go = NGUITools.AddChild(Grid4, EnemyPrefab);
            }
            else if (enviroType == Cell.ENVIROTYPE.E_LAVA)
            {
                go = NGUITools.AddChild(Grid5, EnemyPrefab);
            }



            monster = go.GetComponent<MonsterSelectMenu>();
            monster.monsterId = enemyPresetsManager.enemyPresets[i].id;
            monster.Initialize(enemyPresetsManager, this);

            //Locked
            monster.SetUnlocked(MonoBehaviourSingleton<PersistenceData>.Instance.IsMonsterUnlocked(i));

            //Select 1st monster if unlocked skull island file
            if (MonoBehaviourSingleton<PersistenceData>.Instance.IsMonsterUnlocked(i))
            {
                // wasSelected limits the automatic pick to one entry; every other unlocked entry,
                // and every locked one, gets its toggle off.
                if (!wasSelected && enviroType == Cell.ENVIROTYPE.E_GRASS)
                {
                    wasSelected = true;

                    //First monster
                    monster.GetComponent<UIToggle>().value = true;
                    monster.MonstrerClick();
                }
                else
                {
                    monster.GetComponent<UIToggle>().value = false;
                }
            }
            else
            {
                monster.GetComponent<UIToggle>().value = false;
            }
        }
    }

    IEnumerator Start()
    {
        // Running as a coroutine puts the scroll reset one frame after Start, with every entry
        // from Awake already in the grids.
        yield return null;
        scrollViewMonsters.verticalScrollBar.value = 0f;
        scrollViewMonsters.ResetPosition();
    }

    void OnEnable()
    {
        //If selected a monster and is activesekf
        if (wasSelected && lastMonsterClicked && lastMonsterClicked.GetUnlocked())
        {
            MonoBehaviourSingleton<Holder>.Instance.enemyStatsContainer.gameObject.SetActive(true);
        }
    }


}
