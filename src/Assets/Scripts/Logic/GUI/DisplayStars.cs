/*
 * Shows the completed-quest count from PersistenceData in a UILabel. It has no Update, so the
 * label refreshes only in Start and whenever another component calls the public UpdateValue. The
 * text is rewritten only when the count changed.
 */
using UnityEngine;

public class DisplayStars : MonoBehaviour
{
    
    private UILabel label;
    
    private PersistenceData persistanceData;
    
    int _value = -1;
    
    // Use this for initialization
    void Start()
    {
        if (persistanceData == null)
        {
            persistanceData = MonoBehaviourSingleton<PersistenceData>.Instance;
        }
        if (label == null) label = this.GetComponent<UILabel>();
        
        UpdateValue();
    }
    
    public void UpdateValue()
    {
        int val = persistanceData.GetCompletedQuestsCount();
        if (_value != val)
        {
            _value = val;
            label.text = _value.ToString();
        }
    }
}
