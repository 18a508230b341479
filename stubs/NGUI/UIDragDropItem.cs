// Stands in for NGUI's UIDragDropItem and UIDragDropContainer: drag messages (see UICamera.Drag) run StartDragging,
// OnClone (on the clone, when cloneOnDrag), OnDragDropStart, OnDrag, then OnDragDropRelease with the surface under the drop.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
	public bool cloneOnDrag;
	protected Transform mParent;
	bool mDragging;

	protected virtual void Start()
	{
		mParent = transform.parent;
	}

	protected virtual void OnDragStart()
	{
		StartDragging();
	}

	/// Starts dragging this item, or a copy of it (beside it) when cloneOnDrag is set.
	public virtual void StartDragging()
	{
		if (mDragging) return;
		if (!cloneOnDrag)
		{
			mParent = transform.parent;
			OnDragDropStart();
			return;
		}
		GameObject clone = NGUITools.AddChild(transform.parent.gameObject, gameObject);
		clone.transform.localPosition = transform.localPosition;
		clone.transform.localScale = transform.localScale;
		UIDragDropItem item = clone.GetComponent<UIDragDropItem>();
		item.mParent = transform.parent;
		item.OnClone(gameObject);
		item.OnDragDropStart();
		UICamera.draggedObject = clone;
	}

	protected virtual void OnClone(GameObject original) { }

	protected virtual void OnDragDropStart()
	{
		mDragging = true;
	}

	protected virtual void OnDrag(Vector2 delta)
	{
		if (mDragging) transform.localPosition += (Vector3)delta;
	}

	protected virtual void OnDragEnd()
	{
		if (!mDragging) return;
		mDragging = false;
		OnDragDropRelease(UICamera.hoveredObject);
	}

	/// Drops into the container under the surface; elsewhere a clone goes away and the item goes back to its parent.
	protected virtual void OnDragDropRelease(GameObject surface)
	{
		mDragging = false;
		UIDragDropContainer container = surface != null ? surface.GetComponentInParent<UIDragDropContainer>() : null;
		if (container != null) transform.parent = container.transform;
		else if (cloneOnDrag)
		{
			NGUITools.Destroy(gameObject);
			return;
		}
		else transform.parent = mParent;
		NGUITools.MarkParentAsChanged(gameObject);
	}
}

public class UIDragDropContainer : MonoBehaviour
{
}
