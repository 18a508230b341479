// Stands in for NGUI's UIButtonColor and UIButton: a clickable widget running its onClick delegates when enabled.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	Color mDefaultColor = new Color(1f, 1f, 1f, 1f);

	/// The colour of the button's widget in its normal state.
	public Color defaultColor
	{
		get => mDefaultColor;
		set
		{
			mDefaultColor = value;
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) w.color = value;
		}
	}
}

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public bool isEnabled = true;
	Sprite mNormalSprite2D;

	public Sprite normalSprite2D
	{
		get => mNormalSprite2D;
		set
		{
			mNormalSprite2D = value;
			UI2DSprite s = GetComponent<UI2DSprite>();
			if (s != null) s.sprite2D = value;
		}
	}

	/// The click message (sent by the input or the start's tap).
	protected virtual void OnClick()
	{
		if (isEnabled && enabled) EventDelegate.Execute(onClick);
	}
}
