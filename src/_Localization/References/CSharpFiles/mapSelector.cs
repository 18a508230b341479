using UnityEngine;

/// <summary>
///     Class for the map selector.
/// </summary>
public class MapSelector : MonoBehaviour
{
    /// <summary>
    /// The point to center on when a map item is choosen.
    /// </summary>
    public Transform centerOn = null;
	
	/// <summary>
    /// The scroll view.
	/// </summary>
	public UIScrollView scrollView = null;
	
	public void OnToggleChange()
	{
		
	}

    /// <summary>
    /// Called when this map item has been selected.
    /// </summary>
    private void OnClick()
    {
        // Needs a centering component on the scroll view. centerOn should sit in its content.
        scrollView.centerOnChild.CenterOn(centerOn);
    }
}
