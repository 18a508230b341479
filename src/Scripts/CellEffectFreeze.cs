/*
 * Freeze effect. Init registers it on the cell, drops any special force on that cell and sets
 * dontDestroyOnRemove. Adding it fades the sprite in over 0.5 seconds and plays a freeze sound.
 * PlayRemoveEffect fades the sprite out over 0.25 seconds and then destroys the object itself.
 */
using UnityEngine;
using System.Collections;

public class CellEffectFreeze : CellEffect {

	private SpriteRenderer sr;

	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.freezeEffect = this;
		effectType = CellEffectType.Freeze;
		sr = GetComponent<SpriteRenderer>();
		dontDestroyOnRemove = true;

		// remove special force if exist
		if (addOn.powerEffect != null)
		{
			addOn.RemoveSpecialForce();
		}
	}
	
	public void RemoveEffect()
	{
		if (addedOnCell)
			addedOnCell.RemoveEffect(this);
		else
			Remove();
	}
	
	public override void Remove()
	{
		base.Remove();
		if (addedOnCell)
			addedOnCell.freezeEffect = null;
		PlayRemoveEffect();
	}
	
	public override void PlaAddEffect()
	{
		StartCoroutine(Do_AlphaFade(0f, 1f, 0.5f, sr, null));
		MonoBehaviourSingleton<SndManager>.Instance.PlayFreez();
	}
	
	public override void PlayRemoveEffect()
	{
		StartCoroutine(Do_AlphaFade(1f, 0f, 0.25f, sr, () =>
		                             {
			Destroy(gameObject);
		}));
	}
	
	private IEnumerator Do_AlphaFade(float from, float to, float duration, SpriteRenderer sRend, System.Action onFinish = null)
	{
		// This falls back to any child renderer, and ends silently if none is found.
		SpriteRenderer sr = sRend != null ? sRend : GetComponentInChildren<SpriteRenderer>(true) as SpriteRenderer;
		if (sr == null)
			yield break;
		Color col = sr.color;
		col.a = from;
		sr.color = col;
		for (float t = 0f; true; )
		{
			col.a = Mathf.Lerp(from, to, t);
			sr.color = col;
			// t advances by the frame's share of duration; at 60 fps and 0.5 seconds, each frame
			// adds about 0.033, so the fade takes about 30 frames.
			t += Time.deltaTime / duration;
			if (t >= 1)
				break;
			yield return null;
		}
		if (onFinish != null)
			onFinish();
	}
}
