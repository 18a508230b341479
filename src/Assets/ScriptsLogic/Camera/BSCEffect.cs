/*
 * Holds three colour values, brightness, saturation and contrast, and blends them over time in one
 * coroutine. SetColor stores a look and shows it at once, stopping any running blend.
 * PlayBackToColor then fades from neutral (1, 1, 1) to that stored look. PlayBackToNormal fades
 * from whatever values are current back to neutral.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Camera colour effect (brightness, saturation, contrast): blends between the normal look (1, 1, 1)
/// and the look set by SetColor.
/// </summary>
public class BSCEffect : MonoBehaviour
{
	public float brightness = 1f;
	public float saturation = 1f;
	public float contrast = 1f;

	/// <summary>
	/// The look last given to SetColor; PlayBackToColor blends to it.
	/// </summary>
	float colorBrightness = 1f;
	float colorSaturation = 1f;
	float colorContrast = 1f;

	float fromBrightness, fromSaturation, fromContrast;
	float toBrightness, toSaturation, toContrast;

	/// <summary>Sets the look and shows it at once.</summary>
	public void SetColor(float brightness, float saturation, float contrast)
	{
		StopCoroutine("Do_Blend");
		colorBrightness = this.brightness = brightness;
		colorSaturation = this.saturation = saturation;
		colorContrast = this.contrast = contrast;
	}

	public void PlayBackToColor(float time)
	{
		Blend(1f, 1f, 1f, colorBrightness, colorSaturation, colorContrast, time);
	}

	public void PlayBackToNormal(float time)
	{
		Blend(brightness, saturation, contrast, 1f, 1f, 1f, time);
	}

	void Blend(float fromB, float fromS, float fromC, float toB, float toS, float toC, float time)
	{
		fromBrightness = fromB; fromSaturation = fromS; fromContrast = fromC;
		toBrightness = toB; toSaturation = toS; toContrast = toC;
		// Stopping by name first leaves a single blend writing the values; the string overload of
		// StopCoroutine only stops coroutines started by name, which is why the blend is started
		// by name too.
		StopCoroutine("Do_Blend");
		StartCoroutine("Do_Blend", time);
	}

	IEnumerator Do_Blend(float time)
	{
		float t = 0f;
		while (t < 1f)
		{
			// A time of zero or less sets t to 1, so the target is reached in one step. For
			// example, with time 0.5 at 60 fps, t grows by about 0.033 a frame, which takes about
			// 30 frames.
			t = time > 0f ? Mathf.Clamp01(t + Time.deltaTime / time) : 1f;
			brightness = Mathf.Lerp(fromBrightness, toBrightness, t);
			saturation = Mathf.Lerp(fromSaturation, toSaturation, t);
			contrast = Mathf.Lerp(fromContrast, toContrast, t);
			yield return null;
		}
	}
}
