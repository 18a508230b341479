/*
 * Hides a lock overlay once the player's completed-quest count reaches starsToUnlock, and
 * otherwise keeps it visible with the required count in labelStarsValue. RefreshState re-checks
 * this.
 */
using UnityEngine;

public class MapLock : MonoBehaviour
{
    public UILabel labelStarsValue;
    public UIWidget widgetBlack;

    public int starsToUnlock;

	void Start ()
    {
        RefreshState();
        labelStarsValue.text = starsToUnlock.ToString();
    }

    public void RefreshState()
    {
        if (CanBeUnlocked() == true)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }
    }

    public bool CanBeUnlocked()
    {
        // Uses >=, so for example 12 completed quests with starsToUnlock 12 unlocks.
        return MonoBehaviourSingleton<PersistenceData>.Instance.GetCompletedQuestsCount() >= starsToUnlock;
    }

    public void Hax_Unlock()
    {
        starsToUnlock = 0;
        RefreshState();
        // Only active LevelSelectPosition components under this lock's parent are found, because
        // the default GetComponentsInChildren skips inactive ones.
        LevelSelectPosition[] lsp = transform.parent.GetComponentsInChildren<LevelSelectPosition>();
        for (int i = 0; i < lsp.Length; i++)
        {
            lsp[i].Hax_Unlock();
        }
    }
}
