// Stands in for NGUI's NGUITools: adding prefab children, destroying, finding the root, refreshing widgets and their colliders.
using UnityEngine;

public static class NGUITools
{
	/// A copy of prefab under parent, at its origin with unit scale, on the parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
			go.layer = parent.layer;
		}
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go;
	}

	/// Destroys obj; a GameObject is deactivated and leaves its parent at once, so that layouts and lookups no longer count it.
	public static void Destroy(Object obj)
	{
		GameObject go = obj as GameObject;
		if (go != null)
		{
			go.SetActive(false);
			go.transform.parent = null;
		}
		Object.Destroy(obj);
	}

	public static GameObject GetRoot(GameObject go)
	{
		return go.transform.root.gameObject;
	}

	public static void MarkParentAsChanged(GameObject go)
	{
		foreach (UIRect rect in go.GetComponentsInChildren<UIRect>())
			rect.ParentHasChanged();
	}

	/// Sizes the object's box collider to its widget.
	public static void UpdateWidgetCollider(GameObject go, bool considerInactive)
	{
		BoxCollider box = go.GetComponent<BoxCollider>();
		UIWidget w = go.GetComponent<UIWidget>();
		if (box == null || w == null) return;
		box.center = Vector3.zero;
		box.size = new Vector3(w.width, w.height, box.size.z);
	}
}
