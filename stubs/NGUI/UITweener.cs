// Stands in for NGUI's UITweener and its TweenPosition/TweenAlpha/TweenScale: a value eased over the frames, then onFinished.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// After the delay, Update moves tweenFactor by deltaTime over duration. Once stops at an end and
/// runs onFinished; Loop wraps around and PingPong turns back, so neither ever finishes. Each
/// frame, Sample passes the factor to OnUpdate, through animationCurve when one is set.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style;
	public AnimationCurve animationCurve;
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	float mFactor;
	float mDelayLeft;
	int mDirection = 1;

	/// How far along the tween is, 0 (from) to 1 (to).
	public float tweenFactor
	{
		get => mFactor;
		set => mFactor = Mathf.Clamp01(value);
	}

	public void PlayForward() => Play(1);
	public void PlayReverse() => Play(-1);

	void Play(int direction)
	{
		mDirection = direction;
		mDelayLeft = delay;
		enabled = true;
	}

	public void ResetToBeginning()
	{
		mFactor = mDirection > 0 ? 0f : 1f;
		Sample();
	}

	public void AddOnFinished(EventDelegate.Callback del)
	{
		onFinished.Add(new EventDelegate(del));
	}

	void Update()
	{
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= Time.deltaTime;
			return;
		}
		mFactor += mDirection * (duration > 0f ? Time.deltaTime / duration : 1f);
		bool finished = false;
		if (style == Style.Loop)
		{
			if (mFactor > 1f || mFactor < 0f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 2f - mFactor; mDirection = -1; }
			else if (mFactor < 0f) { mFactor = -mFactor; mDirection = 1; }
		}
		else if (mDirection > 0 ? mFactor >= 1f : mFactor <= 0f)
		{
			mFactor = Mathf.Clamp01(mFactor);
			finished = true;
		}
		Sample();
		if (!finished) return;
		enabled = false;
		EventDelegate.Execute(onFinished);
	}

	void Sample()
	{
		OnUpdate(animationCurve != null ? animationCurve.Evaluate(mFactor) : mFactor);
	}

	/// Applies the eased factor to the tweened value.
	protected abstract void OnUpdate(float factor);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Transform cachedTransform => transform;

	protected override void OnUpdate(float factor)
	{
		transform.localPosition = Vector3.LerpUnclamped(from, to, factor);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor)
	{
		transform.localScale = Vector3.LerpUnclamped(from, to, factor);
	}
}

/// Tweens the alpha of the object's widget or panel, else of its SpriteRenderer.
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor)
	{
		float a = Mathf.LerpUnclamped(from, to, factor);
		UIRect rect = GetComponent<UIRect>();
		if (rect != null) { rect.alpha = a; return; }
		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		if (sr == null) return;
		Color c = sr.color;
		c.a = a;
		sr.color = c;
	}
}
