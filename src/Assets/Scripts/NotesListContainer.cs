/*
 * Creates fifteen note entries with ids 1 to 15, titles from localization and unlock state from
 * saved data, and remembers the highest unlocked one. Start selects that note and scrolls to it;
 * OnEnable re-clicks whichever toggle is on or, if none is, calls the popup with -1.
 */
using UnityEngine;

public class NotesListContainer : MonoBehaviour
{
    public GameObject gridParrent;
    public GameObject notePrefab;
    private NotesSelectMenu note;
    public UIScrollView scrollView;
    public PopupNote popupNote;

    private void Awake()
    {
        //Create list of notes
        for (int i = 1; i <= 15; i++)
        {
            GameObject go = NGUITools.AddChild(gridParrent, notePrefab);
            NotesSelectMenu note = go.GetComponent<NotesSelectMenu>();
            note.noteId = i;
            note.NoteTitleLabel.text = Localization.Get("note_title_" + i);
            note.SetUnlocked(MonoBehaviourSingleton<PersistenceData>.Instance.IsNoteUnlocked(note.noteId));

            if (note.IsUnlocked())
            {
                //select last note
                this.note = note;
            }
        }
        UIGrid gridModule = gridParrent.GetComponent<UIGrid>();
        gridModule.Reposition();
    }

    // Use this for initialization
    void Start()
    {
        if (note)
        {
            note.GetComponent<UIToggle>().value = true;
            note.NoteClick();
            // Ids 1 to 15 map onto the scroll bar as (id - 1) / 14: id 1 gives 0, id 8 gives 0.5,
            // id 15 gives 1.
            scrollView.verticalScrollBar.value = (note.noteId - 1) / 14f;
        }
    }

    void OnEnable()
    {
        bool anyToggleOn = false;

        //check if any toggle is on
        NotesSelectMenu[] noteMenus = gridParrent.GetComponentsInChildren<NotesSelectMenu>(true);
        for (int i = 0; i < noteMenus.Length; i++)
        {
            if (noteMenus[i].GetComponent<UIToggle>().value)
            {
                //a toggle was on
                anyToggleOn = true;
                noteMenus[i].NoteClick();
                scrollView.verticalScrollBar.value = (noteMenus[i].noteId - 1) / 14f;
                break;
            }
        }

        //If no toggle is on, disable notes panels
        if (!anyToggleOn)
        {
            popupNote.OpenPupupNote(-1);
        }


    }
}
