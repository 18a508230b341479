/*
 * Asks whether the player wants reminder notifications, saves the answer as PushQuestion, and on
 * yes schedules them. The two values passed to Open are kept until a button is pressed, so the
 * right reminder can be scheduled after the delay given.
 */
using UnityEngine;

public class PushQuestionPopup : MonoBehaviour 
{
    public UILabel TxtQuestion;

    bool chest;
    int seconds;

    public void Open(bool fromChest, int sec)
    {
        // The values are stored so OnClickYes knows which reminder to schedule and after how many
        // seconds.
        chest = fromChest;
        seconds = sec;

        string q = Localization.Get("push_question");
        

        if (!chest)
        {
            q = Localization.Get("push_question");
        }

        gameObject.SetActive(true);
        TxtQuestion.text = q;

        // The hardware back button counts as "no". Both buttons remove this listener before hiding
        // the popup.
        HardwareButtonService.AddListener(OnClickNo);
    }

    public void OnClickNo()
    {
        MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();

        // -1 records a refusal. InventClick asks again only while the value is 0.
        MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.PushQuestion = -1;
        MonoBehaviourSingleton<PersistenceData>.Instance.Save();

        HardwareButtonService.RemoveListener(OnClickNo);
        gameObject.SetActive(false);
    }

    public void OnClickYes()
    {
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();

        MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.PushQuestion = 1;
        MonoBehaviourSingleton<PersistenceData>.Instance.Save();

        // A yes schedules the day reminders, plus either the chest reminder or the spell reminder
        // after the stored seconds.
        ASingleton<LocalPushNotify>.Instance.ScheduleDays();

        if (chest)
        {
            ASingleton<LocalPushNotify>.Instance.ScheduleChestReadyToOpen(seconds);
        }
        else
        {
			ASingleton<LocalPushNotify>.Instance.ScheduleMagicSpellReady(seconds);
        }
        
        HardwareButtonService.RemoveListener(OnClickNo);
        gameObject.SetActive(false);
    }
}
