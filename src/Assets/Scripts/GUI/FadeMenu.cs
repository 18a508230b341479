using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Full-screen colour fade of MainGUI. FadeOut covers the screen, FadeIn uncovers it;
/// speed is alpha per second, onFinish runs when the fade is done (scene changes wait on it).
/// </summary>
public class FadeMenu : MonoBehaviour
{
	public UIWidget fadeWidget;

	private Action onFinish;
	private float speed;
	private float targetAlpha;

	public void FadeIn(Action onFinish, Color color, float speed)
	{
		StartFade(onFinish, color, speed, 1f, 0f);
	}

	public void FadeOut(Action onFinish, Color color, float speed)
	{
		StartFade(onFinish, color, speed, 0f, 1f);
	}

	void StartFade(Action onFinish, Color color, float speed, float fromAlpha, float toAlpha)
	{
		StopCoroutine("Do_Fade");

		this.onFinish = onFinish;
		this.speed = speed;
		targetAlpha = toAlpha;

		gameObject.SetActive(true);
		color.a = fromAlpha;
		fadeWidget.color = color;
		fadeWidget.enabled = true;

		StartCoroutine("Do_Fade");
	}

	IEnumerator Do_Fade()
	{
		Color color = fadeWidget.color;
		while (color.a != targetAlpha)
		{
			yield return null;
			color.a = Mathf.MoveTowards(color.a, targetAlpha, speed * Time.deltaTime);
			fadeWidget.color = color;
		}

		if (targetAlpha <= 0f)
		{
			fadeWidget.enabled = false;
		}

		Action finished = onFinish;
		onFinish = null;
		if (finished != null)
		{
			finished();
		}
	}
}
