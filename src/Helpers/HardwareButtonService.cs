/*
 * Singleton that turns Escape key presses, which Unity also raises for the Android back button,
 * into a call to the most recently added listener, or to OnBackWhileEmptyListeners when none are
 * registered. Presses are ignored while an ad, an open chest reward window, an unfinished working
 * tutorial or the Town intro is showing. Listeners live in a static list that is cleared, along
 * with the fallback, each time a scene loads, so screens must register again after loading.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class HardwareButtonService : ASingleton<HardwareButtonService> 
{
	/// <summary>
	/// Back button listeners; only the most recently added one is called
	/// </summary>
	public static List<Action> OnBackButtonClickedListeners = new List<Action> ();
	public Action OnBackWhileEmptyListeners;

	protected override void Awake ()
	{
		// Outside play mode the base singleton check is skipped, so no object gets destroyed in
		// the editor.
		if (!Application.isPlaying)
			return;
		
		base.Awake ();
		
		if (this != null)
		{
			this.name = "HardwareButtonService";
		}
	}
			

	void Update ()
	{
		// is android hardwarebutton
		if (Input.GetKeyDown(KeyCode.Escape) && CanUseBackButton())
		{
			if(OnBackButtonClickedListeners.Count > 0)
			{
				// Only the last entry runs, so listeners behave like a stack where the newest
				// screen handles back.
				int index = OnBackButtonClickedListeners.Count - 1;
				OnBackButtonClickedListeners[index]();
			}
			else
			{
				if (OnBackWhileEmptyListeners != null) 
				{
					OnBackWhileEmptyListeners ();
				}
			}
		}
	}

	public bool CanUseBackButton ()
	{
		if (EccAd.isOpen) 
		{
			return false;
		}

		if (MonoBehaviourSingleton<Holder>.Instance.chestRewardWindow && MonoBehaviourSingleton<Holder>.Instance.chestRewardWindow.IsOpen ())
		{
			return false;
		}

		// if tutorial is active, dont allow back
		TutorialBase[] tutorials = MonoBehaviourSingleton<Holder>.Instance.tutorials;
		for (int i = 0; i < tutorials.Length; i++) 
		{
			if (tutorials [i] && tutorials [i].IsWorking () && !tutorials [i].IsCompleted ()) 
			{
				return false;
			}
		}
		// if intro is open
		if (SceneManager.GetActiveScene ().name.Equals ("Town") && MonoBehaviourSingleton<IntroScenesManager>.Instance.isIntroOpen) 
		{
			return false;
		}

		return true;
	}

	public static void AddListener (Action onBackButtonCallback)
	{
		if (!Application.isPlaying)
			return;
		
		// Reading Instance creates the service if none exists yet; a delegate already in the list
		// is not added twice.
		if (HardwareButtonService.Instance) 
		{
			int index = HardwareButtonService.OnBackButtonClickedListeners.FindIndex ((p) => {
				return p == onBackButtonCallback;
			});
			if (index == -1)
			{
				HardwareButtonService.OnBackButtonClickedListeners.Add (onBackButtonCallback);
			}
			Helpers.Log ("After AddListener: " +  HardwareButtonService.OnBackButtonClickedListeners.Count, Color.yellow);
		}

	}

	public static void RemoveListener (Action onBackButtonCallback = null)
	{
		if (!Application.isPlaying)
			return;
		if (HardwareButtonService.Instance)
		{
			// A null argument clears every listener instead of removing one.
			if (onBackButtonCallback != null) 
			{
				HardwareButtonService.OnBackButtonClickedListeners.Remove (onBackButtonCallback);
			}
			else
			{
				HardwareButtonService.OnBackButtonClickedListeners.Clear ();
			}
			Helpers.Log ("After RemoveListener: " + HardwareButtonService.OnBackButtonClickedListeners.Count, Color.red);
		}
	}

	void OnEnable ()
	{
		SceneManager.sceneLoaded += OnLevelFinishedLoading;
	}

	void OnDisable ()
	{
		SceneManager.sceneLoaded -= OnLevelFinishedLoading;
	}

	void OnLevelFinishedLoading (Scene scene, LoadSceneMode mode)
	{
		if (!Application.isPlaying)
			return;
		
		if (HardwareButtonService.Instance) 
		{
			HardwareButtonService.OnBackButtonClickedListeners.Clear ();
			OnBackWhileEmptyListeners = null;
		}
	} 
}
