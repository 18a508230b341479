/*
 * Serves as the shared base for town rooms. OpenContainer activates the room and its button row.
 * OnShowTalk opens the first dialog in characterDialogs and hides the buttons, and OnHideDialog,
 * passed to the DialogBox as its callback, shows them again. DialogElem holds one serializable
 * text line.
 */
using UnityEngine;

public class TownRoomBaseContainer : MonoBehaviour
{
    public CharacterDialogs characterDialogs;
    public DialogBox dialogBox;
    public GameObject buttonsContainer;

    #region Virtual Methods
    public virtual void OpenContainer() {
        gameObject.SetActive(true);
        if (buttonsContainer) {
            buttonsContainer.SetActive(true);
        }
    }

    public virtual void OnShowTalk() {
        if (dialogBox == null) {
            // If no DialogBox is assigned, it is taken from the map menu's talk container on first
            // use.
            dialogBox = ContainerMapMenuLogic.Instance.containerTalk.GetComponent<DialogBox>();
        }

        // Only the first dialog is shown; a missing or empty list only logs and leaves the buttons
        // visible.
        if (characterDialogs != null && characterDialogs.dialogs.Count > 0) {
            var dInfo = characterDialogs.dialogs[0];

            dialogBox.Open(dInfo, OnHideDialog);
            buttonsContainer.SetActive(false);
        }
        else {
            Debug.Log("No dialogs to show in " + gameObject);
        }
    }

    public virtual void OnHideDialog() {
        buttonsContainer.SetActive(true);
    }
    #endregion
} // EOF CLS


[System.Serializable]
public class DialogElem
{
    public string text;
}
