/*
 * Shows quest-complete popups one after another and grants each quest's reward the first time it
 * completes. Each call adds a hidden popup item as a child of container. A coroutine waits 2.5
 * seconds per child already present, then shows the item once no other child comes before it. The
 * experience, sound, analytics events and delayed save happen only while the saved status for that
 * quest is still false.
 */
using System.Collections;
using UnityEngine;

public class QuestCompleteContainer : MonoBehaviourSingleton<QuestCompleteContainer>
{
    public QuestPresetsSO questPresetsSO;
    public GameObject prefabQuestPopupItem;
    public GameObject container;

    public void ShowPupupQuest(int questId)
    {
        // Both this object and the container are turned on first, because the coroutine and the
        // new child need an active hierarchy.
        if(!gameObject.activeSelf)
            gameObject.SetActive(true);
        if(!container.activeSelf)
            container.SetActive(true);
        var preset = questPresetsSO.GetPreset(questId);
        if (preset == null)
        {
            Debug.LogError("No preset with this id: " + questId);
            return;
        }

        var instance = NGUITools.AddChild(container, prefabQuestPopupItem);
        // Each item starts hidden and is revealed by Do_ShowAfterTime.
        instance.SetActive(false);

        var item = instance.GetComponent<QuestCompletePopupItem>();

        item.transform.localPosition = Vector3.zero;
        item.Initialize(preset);

        // The delay grows with the number of children. The first popup waits 0 s and the third
        // waits 5 s.
        StartCoroutine(Do_ShowAfterTime(item, (container.transform.childCount - 1) * 2.5f));

        // The saved status keeps the reward from being granted twice, even though the popup is
        // shown on every call.
        if (!MonoBehaviourSingleton<PersistenceData>.Instance.GetQuestStatus(questId))
        {
            MonoBehaviourSingleton<PersistenceData>.Instance.SetQuestStatus(questId, true, false);
            MonoBehaviourSingleton<PlayerLogic>.Instance.AddExp(MonoBehaviourSingleton<PersistenceData>.Instance.GetExpByQuestCompleteCount());

            var currentDungeon = MonoBehaviourSingleton<GameLogic>.Instance.dungeon;
            var dungeonId = GameManager.Instance.GetDungeonId(currentDungeon);
            var worldId = GameManager.Instance.GetWorldId(dungeonId);

            // This is the quest's index in the current dungeon's list. It stays -1 if the id is
            // not in that list.
            int questOrder = -1;

            for (var i = 0; i < currentDungeon.questIds.Length; i++)
            {
                if (currentDungeon.questIds[i] == questId)
                {
                    questOrder = i;
                    break;
                }
            }

            MonoBehaviourSingleton<SndManager>.Instance.PlayStar(1);
            ASingleton<FlurryLogic>.Instance.LogQuestFinish(questOrder, worldId, dungeonId);
            
            // check all quests completed
            if (currentDungeon.AreAllQuestsCompleted())
            {
                // flurry
                ASingleton<FlurryLogic>.Instance.LogLevelMaster(worldId, questOrder);
            }
            
            PersistenceData.saveOnNextFrame = true;
        }
    }

    private IEnumerator Do_ShowAfterTime(QuestCompletePopupItem item, float waitToShowTime)
    {
        yield return new WaitForSeconds(waitToShowTime);

        // After its delay, the item still waits frame by frame while two or more children exist
        // and it is not the first. The popups therefore appear one at a time, in order.
        while(container.transform.childCount >= 2 && container.transform.GetChild(0) != item.transform)
        {
            yield return null;
        }

        item.gameObject.SetActive(true);
    }

    /// <summary>
    /// True while any popup item is still a child of the container.
    /// </summary>
    public bool IsQuestVisble()
    {
        return container.transform.childCount > 0;
    }
}
