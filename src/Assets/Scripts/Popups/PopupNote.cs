/*
 * Opens and closes a scrollable note popup that shows a localized title and text for a note id and
 * marks that note unlocked. In the Board scene it blocks full-screen input and shows its own
 * background and close button. Elsewhere it relies on aspect components for layout.
 */
using UnityEngine;

public class PopupNote : MonoBehaviour 
{
    public UILabel noteTitle;
    public UILabel noteText;

    public GameObject bg;
    public GameObject close;

    public UIScrollView scrollView;

    public void OpenPupupNote(int noteId)
    {
        gameObject.SetActive(true);
        MonoBehaviourSingleton<SndManager>.Instance.PlayMapSlide();
        AspectPosition aspectPos = gameObject.GetComponent<AspectPosition>();
        AspectScale aspectScale = gameObject.GetComponent<AspectScale>();
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Board")
        {
            MonoBehaviourSingleton<InputController>.Instance.SetBlockFullScreen(true);
            bg.SetActive(true);
            close.SetActive(true);
            aspectPos.enabled = false;
            aspectScale.enabled = false;
        }
        else
        {
            bg.SetActive(false);
            close.SetActive(false);
            // The re-enabled components are updated at once, so the popup is laid out before its
            // first frame.
            aspectPos.enabled = true;
            aspectPos.UpdatePosition();
            aspectScale.enabled = true;
            aspectScale.UpdateScale();
        }
        // A negative id shows the note_empty text with no title and unlocks nothing. Id 5 reads
        // the keys note_title_5 and note_5.
        if (noteId >= 0)
        {            
            noteTitle.text = Localization.Get("note_title_" + noteId);   
            noteText.text = Localization.Get("note_" + noteId);
            MonoBehaviourSingleton<PersistenceData>.Instance.SetNoteUnlocked(noteId, true, true);
            scrollView.ResetPosition();
            scrollView.verticalScrollBar.value = 0;
        }
        else
        {
            noteTitle.text = string.Empty;
            noteText.text = Localization.Get("note_empty");
            scrollView.ResetPosition();
            scrollView.verticalScrollBar.value = 0.5f;
        }
    }

    public void ClosePopup()
    {
        this.gameObject.SetActive(false);
        // Releases the input block only in the scene where Open set it.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Board")
        {
            MonoBehaviourSingleton<InputController>.Instance.SetBlockFullScreen(false);
        }
    }
}
