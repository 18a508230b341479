/*
 * Plays the intro scenes in order with the HUD hidden, lets a held button skip the rest, then
 * waits for a tap before restoring the HUD, starting the menu theme and calling onFinishIntro.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  The town's first-visit intro: shows the intro scenes one after another (hold to skip), then waits for "tap to play"
/// </summary>
public class IntroScenesManager : MonoBehaviourSingleton<IntroScenesManager>
{
	public List<GameObject> introScenes = new List<GameObject>();
	public float sceneDuration = 4f;
	public float holdToSkipTime = 1f;

	[HideInInspector]
	public bool isIntroOpen = false;
	public Action onFinishIntro;

	bool tapped;

	public void Initialize()
	{
		isIntroOpen = true;
		tapped = false;
		// The callback is cleared here, so a caller sets onFinishIntro after Initialize.
		onFinishIntro = null;

		MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.HideAllHUD();
		// Stopping by name first keeps a repeated Initialize from running two intros at once.
		StopCoroutine("Do_Intro");
		StartCoroutine("Do_Intro");
	}

	IEnumerator Do_Intro()
	{
		ContainerMapMenuLogic menu = MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance;
		menu.holdToSkip.SetActive(true);

		float held = 0f;
		for (int i = 0; i < introScenes.Count && held < holdToSkipTime; i++)
		{
			introScenes[i].SetActive(true);
			float time = 0f;
			while (time < sceneDuration && held < holdToSkipTime)
			{
				// The hold only counts while unbroken: releasing resets it, and reaching
				// holdToSkipTime ends both loops, skipping any remaining scenes.
				held = Input.GetMouseButton(0) ? held + Time.deltaTime : 0f;
				time += Time.deltaTime;
				yield return null;
			}
			introScenes[i].SetActive(false);
		}

		menu.holdToSkip.SetActive(false);
		menu.tapToPlay.SetActive(true);
		// Waiting a frame means a press in the frame the scenes end is not taken as the tap to
		// play.
		yield return null;

		while (!tapped && !Input.GetMouseButtonDown(0))
		{
			yield return null;
		}
		menu.tapToPlay.SetActive(false);

		FinishIntro();
	}

	public void TapToPlay()
	{
		tapped = true;
	}

	void FinishIntro()
	{
		ContainerMapMenuLogic menu = MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance;
		menu.menuHudTop.SetActive(true);
		menu.menuHudBottom.SetActive(true);
		menu.OnTownBtnClick();
		MonoBehaviourSingleton<SndManager>.Instance.ThemeSilence(SndManager.THEME_TYPE.INTRO);
		MonoBehaviourSingleton<SndManager>.Instance.ThemeSilence(SndManager.THEME_TYPE.INTRO_MUSIC);
		MonoBehaviourSingleton<SndManager>.Instance.PlayTheme(SndManager.THEME_TYPE.MENU, 1f);

		isIntroOpen = false;

		if (onFinishIntro != null)
		{
			// Cleared before the call so the callback runs once and may set a new one.
			Action onFinish = onFinishIntro;
			onFinishIntro = null;
			onFinish();
		}
	}
}
