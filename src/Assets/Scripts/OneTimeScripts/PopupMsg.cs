/*
 * Shows a localized message by key and hooks the hardware back button to Close, which plays the
 * tap sound, hides the popup and unhooks.
 */
using UnityEngine;

public class PopupMsg : MonoBehaviour
{
    public UILabel TxtMsg;
    
    public void Open(string msgId)
    {
        TxtMsg.text = Localization.Get(msgId);
        gameObject.SetActive(true);
        HardwareButtonService.AddListener(Close);
    }

    public void Close()
    {
        SndManager.Instance.PlayTapButton();
        gameObject.SetActive(false);
        HardwareButtonService.RemoveListener(Close);
    }
}
