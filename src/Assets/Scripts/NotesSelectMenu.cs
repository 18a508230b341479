/*
 * One note entry: its unlock flag picks the button sprite, and a click opens the note popup for
 * noteId or closes it when locked.
 */
using UnityEngine;

public class NotesSelectMenu : MonoBehaviour
{
    public int noteId;
    public UILabel NoteTitleLabel;
    public PopupNote popupNote;
    public UIButton button;

    public Sprite spUnlocked;
    public Sprite spLocked;

    private bool isUnlocked = false;
    
    private void Awake()
    {

    }

    void Start()
    {
        
    }

    public void NoteClick()
    {
        MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();

        if (isUnlocked) {
            popupNote.OpenPupupNote(noteId);
        } else {
            popupNote.ClosePopup();
        }
        
    }

    public void SetUnlocked(bool value)
    {
        isUnlocked = value;

        if (isUnlocked)
        {
            button.normalSprite2D = spUnlocked;
        }
        else
        {
            // A locked entry is switched off and its collider and button disabled so it cannot be
            // selected; setting it unlocked later changes only the sprite.
            GetComponent<UIToggle>().value = false;
            GetComponent<Collider>().enabled = false;
            button.enabled = false;
            button.normalSprite2D = spLocked;
        }
    }

    public bool IsUnlocked()
    {
        return isUnlocked;
    }
}
