// Stands in for NGUI's UIWidget: colour, alpha, depth and size of a drawn element (nothing is drawn).
using UnityEngine;

public class UIWidget : UIRect
{
	public bool autoResizeBoxCollider;
	public Color color = new Color(1f, 1f, 1f, 1f);
	public int depth;
	int mWidth = 100;
	int mHeight = 100;

	public override float alpha
	{
		get => color.a;
		set { Color c = color; c.a = value; color = c; }
	}

	public int width
	{
		get => mWidth;
		// Unlike NGUI, a width below the minimum is kept, not raised.
		set { mWidth = value; if (autoResizeBoxCollider) NGUITools.UpdateWidgetCollider(gameObject, false); }
	}

	public int height
	{
		get => mHeight;
		set { mHeight = value; if (autoResizeBoxCollider) NGUITools.UpdateWidgetCollider(gameObject, false); }
	}

	protected override Vector2 size => new Vector2(mWidth, mHeight);
}
