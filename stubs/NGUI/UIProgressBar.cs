// Stands in for NGUI's UIProgressBar and UISlider: a value from 0 to 1 running onChange when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	float mValue = 1f;

	public Transform cachedTransform => transform;

	public float value
	{
		get => mValue;
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UISlider : UIProgressBar
{
}
