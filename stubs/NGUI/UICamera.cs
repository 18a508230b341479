// Stands in for NGUI's UICamera: the UI camera, the object under the pointer, and the drag-and-drop input (driven by the start or a test).
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static GameObject hoveredObject;
	/// The object being dragged (a clone replaces its original when the item clones on drag).
	public static GameObject draggedObject;

	/// The camera of the first UICamera, else the main camera.
	public static Camera mainCamera
	{
		get
		{
			UICamera ui = FindObjectOfType<UICamera>();
			Camera cam = ui != null ? ui.GetComponent<Camera>() : null;
			return cam != null ? cam : Camera.main;
		}
	}

	/// Drags go by delta and drops it on surface, sending the messages NGUI's input sends:
	/// OnDragStart and OnDrag to the dragged object, OnDrop(dragged) to the surface, then OnDragEnd.
	public static void Drag(GameObject go, GameObject surface, Vector2 delta)
	{
		draggedObject = go;
		go.SendMessage("OnDragStart");
		hoveredObject = surface;
		GameObject dragged = draggedObject;
		dragged.SendMessage("OnDrag", delta);
		if (surface != null) surface.SendMessage("OnDrop", dragged);
		dragged.SendMessage("OnDragEnd");
		draggedObject = null;
	}
}
