// Stands in for NGUI's UICamera: the UI camera, the object under the pointer (a raycast against the colliders that are on,
// the one drawn on top taking the touch), and the drag-and-drop input (driven by the start or a test).
using System.Collections.Generic;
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

	/// The depth NGUI sorts touches by: the object's widget depth, above those of lower panels (its panel's depth * 1000).
	public static int RaycastDepth(GameObject go)
	{
		UIWidget w = go.GetComponent<UIWidget>();
		UIPanel p = go.GetComponentInParent<UIPanel>();
		return (p != null ? p.depth * 1000 : 0) + (w != null ? w.depth : 0);
	}

	/// A touch at target's place, through the UI camera: of the colliders there that are on (on active objects), one of a
	/// higher depth lies on top and takes it (a lock on a button, a full-screen block, a popup's backdrop); else target
	/// takes it if its own collider is on, else what lies beneath it (the nearest of its parents hit: its panel's backdrop),
	/// else nothing. The start lays out only the places that matter, so colliders of one depth at one place stand side by
	/// side. Sets hoveredObject.
	public static GameObject Touch(GameObject target)
	{
		var hits = Hits(mainCamera.WorldToScreenPoint(target.transform.position));
		GameObject top = Top(hits, target);
		Transform under = target.transform;
		while (under != null && !hits.Contains(under.gameObject)) under = under.parent;
		hoveredObject = top != null && RaycastDepth(top) > RaycastDepth(target) ? top : under != null ? under.gameObject : null;
		return hoveredObject;
	}

	/// What takes a touch at that screen point: of the colliders there that are on, the one drawn on top; else nothing.
	/// Sets hoveredObject.
	public static GameObject TouchAt(Vector2 point)
	{
		hoveredObject = Top(Hits(point), null);
		return hoveredObject;
	}

	/// The objects whose colliders (on, on active objects) lie at that screen point, through the UI camera.
	static List<GameObject> Hits(Vector2 point)
	{
		var hits = new List<GameObject>();
		foreach (RaycastHit hit in Physics.RaycastAll(mainCamera.ScreenPointToRay(point))) hits.Add(hit.collider.gameObject);
		return hits;
	}

	/// Of those objects but one, the one drawn on top (the first of the highest depth); null when there is none.
	static GameObject Top(List<GameObject> hits, GameObject except)
	{
		GameObject top = null;
		int topDepth = int.MinValue;
		foreach (GameObject go in hits)
		{
			int d = RaycastDepth(go);
			if (go != except && d > topDepth) { top = go; topDepth = d; }
		}
		return top;
	}

	/// Drags go by delta and drops it at surface's place, sending the messages NGUI's input sends:
	/// OnDragStart and OnDrag to the dragged object, OnDrop(dragged) to what takes the touch there (Touch), then OnDragEnd.
	/// Returns what took the drop.
	public static GameObject Drag(GameObject go, GameObject surface, Vector2 delta)
	{
		draggedObject = go;
		go.SendMessage("OnDragStart");
		GameObject dragged = draggedObject;
		dragged.SendMessage("OnDrag", delta);
		GameObject under = surface != null ? Touch(surface) : null;
		if (under != null) under.SendMessage("OnDrop", dragged);
		dragged.SendMessage("OnDragEnd");
		draggedObject = null;
		return under;
	}
}
