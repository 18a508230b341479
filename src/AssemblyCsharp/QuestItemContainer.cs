/*
 * Fills one quest row with its title, description, icons and progress from a QuestPreset and the
 * saved quest arrays. It also records the reward the first time the row's reward button is used.
 * Before reading, InitQuestItem grows the saved arrays so questId is a valid index.
 * RewardButtonCicked uses the questId stored by InitQuestItem.
 */
using UnityEngine;
using System;

public class QuestItemContainer : MonoBehaviour
{
    public UILabel QuestTitle;
    public UILabel QuestProgressCounter;
    public UILabel QuestDectription;
    public UI2DSprite QuestSprite;
    public UI2DSprite QuestFrameSprite;

    public UI2DSprite SP_progress;
    public GameObject completeGo;

    [HideInInspector]
    public int questId;
    /// <summary>
    /// While set, the reward button does nothing.
    /// </summary>
    public bool isLocked;

    void Start()
    {
    }

    public void InitQuestItem(QuestPreset questPreset)
    {
        questId = questPreset.id;
        QuestTitle.text = questPreset.questTitle;

        // The preset title is the default. A localized "quest_name_" entry replaces it, and only a
        // non-empty result is written to the label.
        string qt = questPreset.questTitle;
        if (Localization.Exists("quest_name_" + questId))
        {
            qt = Localization.Get("quest_name_" + questId);
        }

        if (!String.IsNullOrEmpty(qt))
        {
            QuestTitle.text = qt;
        }

        completeGo.SetActive(false);

        // The saved arrays are grown so the questId index is valid before they are read below. For
        // example, questId 12 with a length of 10 resizes the array to 13, and a save is queued.
        if (questId > MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Quests.Length - 1)
        {
            Array.Resize(ref MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Quests, questId + 1);
            PersistenceData.saveOnNextFrame = true;
        }

        if (questId > MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.QuestIsCompleted.Length - 1)
        {
            Array.Resize(ref MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.QuestIsCompleted, questId + 1);
            PersistenceData.saveOnNextFrame = true;
        }

        int questProgressCounter = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Quests[questId];
        QuestProgressCounter.text = questProgressCounter + " / " + questPreset.reqValue;

        // The bar fills by the share of progress. Progress 3 against reqValue 4 gives 0.75.
        SP_progress.fillAmount = (float)questProgressCounter / (float)questPreset.reqValue;

        QuestSprite.sprite2D = questPreset.icon;
        QuestFrameSprite.sprite2D = questPreset.iconFrame;

        QuestDectription.text = questPreset.questDescription;
        string qd = questPreset.questDescription;
        if (Localization.Exists("quest_desc_" + questId))
        {
            qd = Localization.Get("quest_desc_" + questId);
        }

        if (!String.IsNullOrEmpty(qd))
        {
            QuestDectription.text = qd;
        }

        bool questCompleteStatus = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.QuestIsCompleted[questId];

        // The complete mark shows only when the progress has reached reqValue and the quest is
        // also marked complete.
        if (questProgressCounter >= questPreset.reqValue)
        {
            if (questCompleteStatus)
            {
                completeGo.SetActive(true);
            }
        }
        else
        {
            completeGo.SetActive(false);
        }
    }

    public void RewardButtonCicked()
    {
        // The reward is given only on the first press, while the saved status is false. After
        // that, a press just shows the complete mark.
        if (isLocked) return;

        if (!MonoBehaviourSingleton<PersistenceData>.Instance.GetQuestStatus(questId))
        {
            // add exp in hero stats
            MonoBehaviourSingleton<PersistenceData>.Instance.SetQuestStatus(questId, true, false);
            MonoBehaviourSingleton<PlayerLogic>.Instance.AddExp(MonoBehaviourSingleton<PersistenceData>.Instance.GetExpByQuestCompleteCount());

            PersistenceData.saveOnNextFrame = true;
        }

        completeGo.SetActive(true);
    }
}
