// Stands in for NGUI's UIScrollView and UIDragScrollView: a moving content area sized by its widgets against its panel's view.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public UIProgressBar verticalScrollBar;
	public UICenterOnChild centerOnChild;
	public bool disableDragIfFits;
	Vector3 mStart;
	float mContentHeight = -1f;

	public bool isDragging { get; private set; }
	public Vector3 currentMomentum { get; set; }

	/// True when the content is taller than the view.
	public virtual bool shouldMoveVertically => ContentHeight() > ViewHeight();

	void Awake()
	{
		mStart = transform.localPosition;
	}

	public void InvalidateBounds()
	{
		mContentHeight = -1f;
	}

	/// Back to the start, the scroll bar at its top.
	public void ResetPosition()
	{
		InvalidateBounds();
		transform.localPosition = mStart;
		if (verticalScrollBar != null) verticalScrollBar.value = 0f;
	}

	/// Moves to where the vertical scroll bar says (0: top, 1: bottom).
	public void UpdatePosition()
	{
		if (verticalScrollBar == null) return;
		Vector3 p = transform.localPosition;
		p.y = mStart.y + verticalScrollBar.value * Mathf.Max(0f, ContentHeight() - ViewHeight());
		transform.localPosition = p;
	}

	public void MoveAbsolute(Vector3 absolute)
	{
		transform.localPosition += absolute;
	}

	float ViewHeight()
	{
		UIPanel panel = GetComponent<UIPanel>();
		return panel != null ? panel.GetViewSize().y : Screen.height;
	}

	float ContentHeight()
	{
		if (mContentHeight >= 0f) return mContentHeight;
		float top = float.MinValue, bottom = float.MaxValue;
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
		{
			float y = transform.InverseTransformPoint(w.transform.position).y;
			top = Mathf.Max(top, y + w.height * 0.5f);
			bottom = Mathf.Min(bottom, y - w.height * 0.5f);
		}
		mContentHeight = top >= bottom ? top - bottom : 0f;
		return mContentHeight;
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}
