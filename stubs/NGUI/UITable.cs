// Stands in for NGUI's UITable: lays its (active) children out in rows of `columns` (0: one per row), each sized by its widget.
using UnityEngine;

public class UITable : MonoBehaviour
{
	public int columns;
	public Vector2 padding;
	public bool hideInactive = true;
	bool mReposition;

	/// Repositions on the next frame.
	public bool repositionNow
	{
		set { if (value) { mReposition = true; enabled = true; } }
	}

	protected virtual void Start()
	{
		Reposition();
	}

	void LateUpdate()
	{
		if (!mReposition) return;
		mReposition = false;
		Reposition();
	}

	public virtual void Reposition()
	{
		float x = 0f, y = 0f, rowHeight = 0f;
		int column = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (hideInactive && !t.gameObject.activeSelf) continue;
			UIWidget w = t.GetComponentInChildren<UIWidget>(true);
			float width = w != null ? w.width : 0f, height = w != null ? w.height : 0f;
			t.localPosition = new Vector3(x + width * 0.5f, y - height * 0.5f, t.localPosition.z);
			rowHeight = Mathf.Max(rowHeight, height);
			if (++column >= Mathf.Max(columns, 1))
			{
				column = 0;
				x = 0f;
				y -= rowHeight + padding.y;
				rowHeight = 0f;
			}
			else x += width + padding.x;
		}
	}
}
