/*
 * Shows one completed-quest entry from a preset. Once its slide-in tween ends, it waits 1.5
 * seconds, plays the tween backwards and attaches a DestroyTime with afterTime 0.5.
 */
using UnityEngine;

public class QuestCompletePopupItem : MonoBehaviour 
{
    public UI2DSprite iconQuest;
    public UI2DSprite iconQuestFrame;
    public UILabel labelInfo;

    public void Initialize(QuestPreset preset)
    {
        if(preset != null)
        {
            iconQuest.sprite2D = preset.icon;
        }
        if (preset != null)
        {
            iconQuestFrame.sprite2D = preset.iconFrame;
        }
        if (preset != null)
        {
			labelInfo.text = Localization.Get("quest_desc_" + preset.id);
        }
        // The label is shown even with a null preset, keeping whatever text it had.
        labelInfo.cachedGameObject.SetActive(true);
    }

    public void OnFinishMoveDown()
    {
        TweenPosition tp = this.GetComponent<TweenPosition>();       
        // Clearing the finish listeners keeps the reverse playback from calling this again.
        tp.onFinished.Clear();
        Invoke("MoveUpAndDestroy", 1.5f);
    }

    public void OnFinishMoveUp()
    {
    }

    void MoveUpAndDestroy()
    {
        TweenPosition tp = this.GetComponent<TweenPosition>();
        tp.PlayReverse();
        tp.enabled = true;
        DestroyTime dt = gameObject.AddComponent<DestroyTime>();
        dt.afterTime = 0.5f;
    }
}
