/*
 * Fills a quest list for a dungeon by cloning an item prefab under a table for each quest id that
 * has a preset. It also opens and closes that panel, hiding the backpack and, in the Board scene,
 * turning board input off while open.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestListContainer : MonoBehaviour
{
    QuestPresetsSO questsPresetManager;

    public GameObject QuestItemPrefab;
	public GameObject QuestsParent;
    public UIScrollView questScrollView;

    List<GameObject> questsAdded = new List<GameObject>();

    public bool isLocked;
    public void FillList(DungeonSO dungeon)
    {
        if (dungeon == null)
        {
            Debug.LogError("dungeon == null");
            gameObject.SetActive(false);
            return;
        }
        // The presets asset is loaded from Resources once and kept for later fills.
        if (!questsPresetManager)
            questsPresetManager = Resources.Load<QuestPresetsSO>("QuestPresetsSO");

        // destroy objects added previously
        while (questsAdded.Count > 0)
        {
            DestroyImmediate(questsAdded[questsAdded.Count - 1]);
            questsAdded.RemoveAt(questsAdded.Count - 1);
        }

        // The template is active only while cloning, so clones start active, and it stays inactive
        // otherwise so it is hidden in the table.
        QuestItemPrefab.SetActive(true);

        for (int questId = 0; questId < dungeon.questIds.Length; ++questId)
        {
            int questIdPr = dungeon.questIds[questId];
            Debug.Log("Q id: " + questIdPr);
            QuestPreset qp = questsPresetManager.GetPreset(questIdPr);
            // Ids with no preset are skipped, so the list can be shorter than questIds.
            if (qp != null)
            {
                GameObject go = NGUITools.AddChild(QuestsParent, QuestItemPrefab);
                questsAdded.Add(go);
                QuestItemContainer questIC = go.GetComponent<QuestItemContainer>();
                questIC.InitQuestItem(qp);
                // Copies the container's lock flag onto each item after its init.
                questIC.isLocked = isLocked;
            }
        }
        QuestItemPrefab.SetActive(false);
        // Repositioning after all children are added lays the table out once.
        QuestsParent.GetComponent<UITable>().Reposition();
    }

    public void OnClose()
    {
        gameObject.SetActive(false);
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Board")
        {
            MonoBehaviourSingleton<InputController>.Instance.enabled = true;
        }
    }

    public void OnBack()
    {
        MonoBehaviourSingleton<Holder>.Instance.backpackLogic.ToggleBackpack(false);
        gameObject.SetActive(false);
    }

    public void OnOpen()
    {
        gameObject.SetActive(true);
        MonoBehaviourSingleton<Holder>.Instance.backpackLogic.ToggleBackpack(false);
        DungeonSO dungeon = ASingleton<GameManager>.Instance.currentDungeon;
        FillList(dungeon);
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Board")
        {
            MonoBehaviourSingleton<InputController>.Instance.enabled = false;
        }
    }
}
