// Stands in for NGUI's UIBasicSprite and UI2DSprite: a widget showing a Sprite, with a fill amount.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	float mFillAmount = 1f;

	public float fillAmount
	{
		get => mFillAmount;
		set => mFillAmount = Mathf.Clamp01(value);
	}
}

public class UI2DSprite : UIBasicSprite
{
	public Sprite sprite2D;

	/// Sizes the widget to the sprite's own pixels.
	public void MakePixelPerfect()
	{
		if (sprite2D == null) return;
		width = Mathf.RoundToInt(sprite2D.rect.width);
		height = Mathf.RoundToInt(sprite2D.rect.height);
	}
}
