/*
 * Pools sprite renderers for score pop-ups. PlayScore reuses an inactive renderer or creates a new
 * child one, then places and tints it. A coroutine moves it up and fades it out over lifeTime,
 * then deactivates it, which returns it to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A collected gem's score effect: a pooled sprite (scoreSprite), tinted by the gem's type, rising and fading where the gem was.
/// </summary>
public class ScoreEffectManager : MonoBehaviourSingleton<ScoreEffectManager>
{
	public Sprite scoreSprite;
	public float lifeTime = 0.6f;
	public float riseSpeed = 1.5f;

	List<SpriteRenderer> pool = new List<SpriteRenderer>();

	public void PlayScore(Cell.TYPE cellType, Vector3 position)
	{
		// A renderer is free when its object is inactive, so the pool only grows while several
		// effects run at once.
		SpriteRenderer effect = pool.Find(e => !e.gameObject.activeSelf);
		if (effect == null)
		{
			GameObject go = new GameObject("ScoreEffect");
			go.transform.parent = transform;
			effect = go.AddComponent<SpriteRenderer>();
			// The sprite is set only when the renderer is created, so later changes to scoreSprite
			// do not reach renderers already in the pool.
			effect.sprite = scoreSprite;
			pool.Add(effect);
		}

		effect.transform.position = position;
		effect.color = GetColor(cellType);
		effect.gameObject.SetActive(true);
		StartCoroutine(Do_Score(effect));
	}

	Color GetColor(Cell.TYPE cellType)
	{
		switch (cellType)
		{
		case Cell.TYPE.T_ATTACK: return new Color(1f, 0.3f, 0.25f, 1f);
		case Cell.TYPE.T_HEALTH: return new Color(0.35f, 1f, 0.35f, 1f);
		case Cell.TYPE.T_MANA: return new Color(0.35f, 0.55f, 1f, 1f);
		case Cell.TYPE.T_MONEY: return new Color(1f, 0.85f, 0.2f, 1f);
		case Cell.TYPE.T_EXP: return new Color(0.8f, 0.45f, 1f, 1f);
		}
		// Any other cell type is shown in white.
		return Color.white;
	}

	IEnumerator Do_Score(SpriteRenderer effect)
	{
		float t = 0f;
		Color color = effect.color;
		while (t < lifeTime)
		{
			// Yielding before the first update shows one frame at full opacity.
			yield return null;
			t += Time.deltaTime;
			effect.transform.position += Vector3.up * riseSpeed * Time.deltaTime;
			// For example, lifeTime 0.6 and t 0.3 give an alpha of 0.5.
			color.a = 1f - Mathf.Clamp01(t / lifeTime);
			effect.color = color;
		}
		effect.gameObject.SetActive(false);
	}
}
