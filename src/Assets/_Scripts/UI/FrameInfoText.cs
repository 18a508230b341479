/*
 * Controls an NGUI info frame. It shows the frame with text, resizes its widget, and toggles a
 * background click area and an accept button, each optionally given a one-shot callback;
 * SndManager plays the tap sound.
 */
using UnityEngine;
using System;

public class FrameInfoText : MonoBehaviour
{
    public UILabel labelText;
    public OnClickNGUI onClickNgui;
    public UIButton btnAccept;

    public void Show(string text)
    {
        gameObject.SetActive(true);
        labelText.text = text;
    }

    /// <summary>
    /// -1 leaves that dimension unchanged; for example SetSize(300) changes only the width.
    /// </summary>
    public void SetSize(int width = -1, int height = -1)
    {
        var widget = GetComponent<UIWidget>();
        if (width != -1)
        {
            widget.width = width;
        }
        if (height != -1)
        {
            widget.height = height;
        }
    }

    public void SetText(string text)
    {
        labelText.text = text;
    }

    /// <summary>
    /// Each non-null callback is added as a one-shot delegate, so it runs on the next click only.
    /// Passing null only toggles visibility and leaves earlier callbacks in place.
    /// </summary>
    public void SetOnClickBG(bool active, Action onClick = null)
    {
        onClickNgui.gameObject.SetActive(active);
        if (onClick != null)
        {
            var ev = new EventDelegate(onClick.Invoke);
            ev.oneShot = true;
            onClickNgui.onClick.Add(ev);
        }
    }

    public void SetOnClickAcceptBtn(bool active, Action onClick = null)
    {
        btnAccept.gameObject.SetActive(active);
        if (onClick != null)
        {
            var ev = new EventDelegate(onClick.Invoke);
            ev.oneShot = true;
            btnAccept.onClick.Add(ev);
            // The tap sound plays here, when the callback is registered.
            MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
        }
    }

    public void BaseClick()
    {
        MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
    }
}
