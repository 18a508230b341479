/*
 * Shows the bread count in a UILabel, polling PersistenceData every frame and rewriting the text
 * only when the count changes; a subscribed player sees MAX_BREAD_CHAR instead. ForceRefresh
 * re-reads the player stats and resets the cached value, so the label is rewritten even when the
 * count is unchanged, such as after a subscription change.
 */
using UnityEngine;

public class DisplayBread : MonoBehaviour
{
    private UILabel label;
    private int _value = -1;

    private PlayerStats plyStats;
    private PersistenceData persistanceData;

    // Use this for initialization
    void Start()
    {
        refreshLogic();
        UpdateValue();
    }

    // Update is called once per frame
    void Update()
    {
        UpdateValue();
    }

    private void refreshLogic()
    {
        if (persistanceData == null)
        {
            persistanceData = MonoBehaviourSingleton<PersistenceData>.Instance;
        }
        if (label == null)
        {
            label = GetComponent<UILabel>();
        }

        plyStats = persistanceData.SaveData.PlyStats;
    }
    private void UpdateValue()
    {
        if (_value != persistanceData.GetBreadCount())
        {
            _value = persistanceData.GetBreadCount();
            label.text = _value.ToString();

            if (plyStats != null && plyStats.IsSubscribe)
            {
                label.text =Declarations.MAX_BREAD_CHAR;
            }
        }
    }


    public void ForceRefresh()
    {
        refreshLogic();
        _value = -1;
        UpdateValue();
    }

}
