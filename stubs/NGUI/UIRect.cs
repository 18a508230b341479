// Stands in for NGUI's UIRect: the base of widgets and panels (size, sides and corners around a centred pivot, anchors).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();

	public GameObject cachedGameObject => gameObject;
	public Transform cachedTransform => transform;
	public abstract float alpha { get; set; }

	/// Width and height in local units.
	protected abstract Vector2 size { get; }

	/// Bottom-left, top-left, top-right, bottom-right.
	public virtual Vector3[] worldCorners
	{
		get
		{
			Vector2 h = size * 0.5f;
			return new Vector3[] { transform.TransformPoint(new Vector3(-h.x, -h.y)), transform.TransformPoint(new Vector3(-h.x, h.y)),
				transform.TransformPoint(new Vector3(h.x, h.y)), transform.TransformPoint(new Vector3(h.x, -h.y)) };
		}
	}

	/// Middles of the left, top, right and bottom edges, in relativeTo's space (world space when null).
	public virtual Vector3[] GetSides(Transform relativeTo)
	{
		Vector2 h = size * 0.5f;
		Vector3[] sides = { new Vector3(-h.x, 0f), new Vector3(0f, h.y), new Vector3(h.x, 0f), new Vector3(0f, -h.y) };
		for (int i = 0; i < 4; i++)
		{
			sides[i] = transform.TransformPoint(sides[i]);
			if (relativeTo != null) sides[i] = relativeTo.InverseTransformPoint(sides[i]);
		}
		return sides;
	}

	// Anchors carry no offsets here, and nothing is batched into panels: rects stay where they were placed.
	public void ResetAndUpdateAnchors() { }
	public virtual void ParentHasChanged() { }
}
