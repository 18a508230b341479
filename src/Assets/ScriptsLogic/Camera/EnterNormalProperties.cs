using System;
using UnityEngine;

/// <summary>
/// CamareLogic's entry into a normal floor: the zoom from the whole board to the hero, and the
/// colour look (brightness, saturation, contrast) the board starts in and the map preview uses.
/// </summary>
[Serializable]
public class EnterNormalProperties
{
	public float zoomTime = 1.5f;
	public AnimationCurve zoomCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
	public BSCEffect bscEffect;

	public float brightness = 0.8f;
	public float saturation = 0f;
	public float contrast = 1.1f;

	public void SetBSCProperties()
	{
		if (bscEffect == null)
		{
			// the colour effect sits on the main camera
			bscEffect = Camera.main.GetComponent<BSCEffect>();
			if (bscEffect == null)
			{
				bscEffect = Camera.main.gameObject.AddComponent<BSCEffect>();
			}
		}
		bscEffect.SetColor(brightness, saturation, contrast);
	}
}
