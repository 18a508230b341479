/*
 * Open first destroys traps from an earlier call, then fades in a black cover and one trap sprite
 * per given position. Each clone gets its own alpha tween that copies the cover tween's curve and
 * duration. OnFinishClose removes the traps, hides the cover, runs onFinish and only then clears
 * isOpen.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MinesTrapCover : MonoBehaviour
{
	public GameObject prefabTrap;
	public TweenAlpha tweenAlpha;
	public GameObject black;

	public List<GameObject> traps = new List<GameObject>();
	[NonSerialized]
	public bool isOpen = false;

	public System.Action onFinish;

	public void Open(List<Vector3> trapPosition)
	{
		isOpen = true;
		gameObject.SetActive (true);

		for (int i = traps.Count -1;i >= 0; i--) {
			DestroyImmediate (traps[i]);
			traps.RemoveAt (i);
		}
		// The prefab stays inactive as a template; each clone is activated on its own.
		prefabTrap.SetActive (false);
		tweenAlpha.ResetToBeginning ();
		tweenAlpha.tweenFactor = 0;
		tweenAlpha.enabled = true;
		tweenAlpha.PlayForward ();
		black.SetActive (true);
		black.GetComponent<SpriteRenderer> ().color = new Color (0, 0, 0, 0);

		for(int i=0;i < trapPosition.Count;i++)
			AddTrap (trapPosition[i]);
	}

	void AddTrap(Vector3 pos)
	{
		GameObject trap = Instantiate (prefabTrap, pos, Quaternion.identity) as GameObject;
		trap.GetComponent<SpriteRenderer> ().color = new Color (1,1,1,0);
		trap.SetActive (true);
		trap.transform.parent = transform;

		TweenAlpha tw = trap.AddComponent<TweenAlpha> ();
		tw.animationCurve = tweenAlpha.animationCurve;
		tw.from = 0;
		tw.to = 1;
		tw.duration = tweenAlpha.duration;
		tw.PlayForward ();

		traps.Add (trap);
	}

	public void OnFinishClose()
	{
		black.SetActive (false);
		for(int i = traps.Count -1; i >= 0; i --) {
			DestroyImmediate (traps[i]);
			traps.RemoveAt (i);
		}

		// isOpen is cleared after the callback, so onFinish still sees it as true.
		if (onFinish != null)
			onFinish();
		isOpen = false;
	}
}
