// Stands in for NGUI's UIPanel: a group of widgets with its own alpha and depth; its view is the screen unless given a clip size.
using UnityEngine;

public class UIPanel : UIRect
{
	public int depth;
	public Vector2 clipSize;
	float mAlpha = 1f;

	public override float alpha
	{
		get => mAlpha;
		set => mAlpha = Mathf.Clamp01(value);
	}

	public Vector2 GetViewSize() => clipSize.x > 0f && clipSize.y > 0f ? clipSize : new Vector2(Screen.width, Screen.height);

	protected override Vector2 size => GetViewSize();
}
