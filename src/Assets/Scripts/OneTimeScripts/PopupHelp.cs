/*
 * Help popup for a board cell. It fills the title, sprite and description from localization keys
 * built from the cell's enum values. It then clones the description label into a table once for
 * the special type and once per effect. Finally it lays out the table and resets the scroll view.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PopupHelp : MonoBehaviour
{
    public UI2DSprite cellSprite;
    public UI2DSprite cellSpecialSprite;
    public UILabel cellDescription;
    public UILabel cellTitle;
    public UITable table;

    public UIScrollView scroll;
    public UISlider slider;
    public GameObject thumb;

    bool wasInit;

    void Start()
    {
        // Hides the popup on its first Start unless OpenHelpPopup already ran, since that sets
        // wasInit and keeps the popup open.
        if (!wasInit)
        {
            wasInit = true;
            gameObject.SetActive(false);
        }
    }

    public void OpenHelpPopup(Cell cellToOpen)
    {
        if (SceneManager.GetActiveScene().name == "Board")
        {
            InputController.Instance.SetBlockFullScreen(true);
        }

        wasInit = true;
        
        gameObject.SetActive(true);
        HardwareButtonService.AddListener(ClosePopup);

        // Keys use the enum's integer value, so a RealType of 3 reads "cell_type_title_3".
        cellTitle.text = Localization.Get("cell_type_title_" + ((int)cellToOpen.RealType));
        
        cellSprite.sprite2D = cellToOpen.SpriteRen.sprite;
        cellSprite.MakePixelPerfect();

        // Falls back to the first SpriteRenderer among the cell's children when SpriteRen has no
        // sprite.
        if (cellSprite.sprite2D == null)
            cellSprite.sprite2D = cellToOpen.GetComponentInChildren<SpriteRenderer>().sprite;

        cellSprite.color = cellToOpen.SpriteRen.color;

        cellDescription.text = string.Empty;

        cellDescription.text += Localization.Get("cell_type_" + ((int)cellToOpen.RealType));

        cellSpecialSprite.enabled = false;

        // Removes labels cloned by an earlier call, keeping only the description template; Destroy
        // is deferred to the end of the frame.
        UILabel[] lls = table.GetComponentsInChildren<UILabel>();
        for (int i = 0; i < lls.Length; i++)
        {
            if (lls[i] != cellDescription)
                Destroy(lls[i].gameObject);
        }

        if (cellToOpen.specialType != Cell.SPECIALTYPE.NONE)
        {
            GameObject spObj = NGUITools.AddChild(table.gameObject, cellDescription.gameObject);
            UILabel label = spObj.GetComponent<UILabel>();
            label.text = Localization.Get("cell_special_type_" + ((int)cellToOpen.specialType));
        }

        for (int i = 0; i < cellToOpen.cellEffects.Count; i++)
        {
            GameObject obj = NGUITools.AddChild(table.gameObject, cellDescription.gameObject);
            UILabel label = obj.GetComponent<UILabel>();
            label.text = Localization.Get("cell_effect_type_" + ((int)cellToOpen.cellEffects[i].effectType));

            SpriteRenderer sprRen = cellToOpen.cellEffects[i].GetComponentInChildren<SpriteRenderer>();
            if(sprRen)
            {
                // Later effects overwrite earlier ones, so the last effect with a sprite is the
                // one shown.
                cellSpecialSprite.sprite2D = sprRen.sprite;
                cellSpecialSprite.MakePixelPerfect();
                cellSpecialSprite.enabled = true;
            }
        }

        table.Reposition();
        // repositionNow asks the table to lay out again on a later update, after the deferred
        // destroys have taken effect.
        table.repositionNow = true;

        scroll.InvalidateBounds();
        scroll.UpdatePosition();
        scroll.ResetPosition();
        scroll.disableDragIfFits = true;

        slider.value = 0;
        // The thumb shows only when the content overflows vertically.
        thumb.SetActive(scroll.shouldMoveVertically);
    }

    public void ClosePopup()
    {
        if (SceneManager.GetActiveScene().name == "Board")
        {
            InputController.Instance.SetBlockFullScreen(false);
        }

        gameObject.SetActive(false);

        HardwareButtonService.RemoveListener(ClosePopup);
    }
}
