/*
 * Walks the player through spending level-up points. It waits for the level-up popup to close and
 * the game to go idle, then points at the HUD level-up icon until the backpack or the level-up
 * container opens. It opens the container if needed and locks its back, reset and background-close
 * controls. A hand points at the draggable level item while nothing is being dragged, and three
 * arrows point at the attack, health and mana glows while it is. Once pointsToSpend reaches zero
 * it cleans up, keeps the back button hidden for one more second, then saves the tutorial and
 * restores input, settings, the popup button and reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tutorial_Levelup : TutorialBase
{
	public override void Initialize()
	{
		base.Initialize();

		MonoBehaviourSingleton<MainGUI>.Instance.btnSettings.gameObject.SetActive(false);
	}

	public override IEnumerator Do_TutorialLogic()
	{
		yield return base.Do_TutorialLogic();

		Debug.Log("Start Tutorial " + tuturialName);

		MonoBehaviourSingleton<InputController>.Instance.enabled = false;

		// An open backpack is closed first so the level-up icon and popup are not covered.
		if(MonoBehaviourSingleton<Holder>.Instance.backpackLogic.gameObject.activeSelf)
		{
			MonoBehaviourSingleton<Holder>.Instance.backpackLogic.ToggleBackpack(false);
		}

		// Only the first UIButton found under the popup, inactive children included, is disabled;
		// it is re-enabled at the end.
		MonoBehaviourSingleton<MainGUI>.Instance.levelupPopup.GetComponentInChildren<UIButton>(true).isEnabled = false;

		while(MonoBehaviourSingleton<MainGUI>.Instance.levelupPopup.gameObject.activeSelf)
		{
			yield return null;
		}

		GameLogic gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;

		while(gameLogic.State != GameLogic.STATE.ST_DONOTHING)
		{
			yield return null;
		}

		GameObject levelupIcon = MonoBehaviourSingleton<MainGUI>.Instance.playerHUD.GetComponent<ContainerPlayer>().iconLevelUp;

		FrameInfoText frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_24"),
		                                                                         MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(0, 0, 0), 182, 92);
		GameObject pointer = MonoBehaviourSingleton<Holder>.Instance.AddPointerArrow(MonoBehaviourSingleton<Holder>.Instance.overlayLayer,
		                                                                              levelupIcon.transform.position, 90 + 45);

		BackpackLogic backpackLogic = MonoBehaviourSingleton<Holder>.Instance.backpackLogic;

		// Either opening the backpack or opening the level-up container ends this wait; the
		// container is opened below if the player chose the backpack.
		while(!backpackLogic.gameObject.activeSelf && !MonoBehaviourSingleton<MainGUI>.Instance.levelupContainer.gameObject.activeSelf)
		{
			yield return null;
		}

		MonoBehaviourSingleton<MainGUI>.Instance.levelupContainer.btnReset.SetActive(false);

		Destroy(frameTextInfo.gameObject);
		Destroy(pointer);

		LevelUpContainer levelupContainer = MonoBehaviourSingleton<MainGUI>.Instance.levelupContainer;
		
		if(!MonoBehaviourSingleton<MainGUI>.Instance.levelupContainer.gameObject.activeSelf)
		{
			levelupContainer.OnOpen();
		}

		levelupContainer.btnBack.SetActive(false);
		levelupContainer.transform.Find("BLACK").GetComponent<OnClickNGUI>().isEnabled = false;

		frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_25"),
		                                                                         MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(151, 89, 0), 140, 84);
		pointer = MonoBehaviourSingleton<Holder>.Instance.AddPointerHand(MonoBehaviourSingleton<Holder>.Instance.overlayLayer,
		                                                                              levelupContainer.dragLevelItem.transform.position);

		GameObject pointer2 = MonoBehaviourSingleton<Holder>.Instance.AddPointerArrow(MonoBehaviourSingleton<Holder>.Instance.overlayLayer,
		                                                                             levelupContainer.glowAttack.transform.position, -45);
		pointer2.SetActive(false);

		GameObject pointer3 = MonoBehaviourSingleton<Holder>.Instance.AddPointerArrow(MonoBehaviourSingleton<Holder>.Instance.overlayLayer,
		                                                                             levelupContainer.glowHealth.transform.position, -45);
		pointer3.SetActive(false);

		GameObject pointer4 = MonoBehaviourSingleton<Holder>.Instance.AddPointerArrow(MonoBehaviourSingleton<Holder>.Instance.overlayLayer,
		                                                                             levelupContainer.glowMana.transform.position, -45);
		pointer4.SetActive(false);

		Transform parentDrag =  levelupContainer.dragLevelItem.transform.parent;
		Transform dragLevelItemClone = null;
		// A drag is detected by a sibling carrying the Unity clone suffix, for example "DragItem"
		// becomes "DragItem(Clone)".
		string nameDrag = levelupContainer.dragLevelItem.name + "(Clone)";

		bool isDragging = false;

		while(true)
		{
			// A found clone is reused until it is destroyed; Unity's null check then turns true,
			// and the next frame searches for a new one.
			if(dragLevelItemClone == null)
			{
				dragLevelItemClone = parentDrag.Find(nameDrag);
			}

			isDragging = dragLevelItemClone != null;

			if(isDragging)
			{
				if(pointer.activeSelf)
				{
					pointer.SetActive(false);
				}

				if(!pointer2.activeSelf)
				{
					pointer2.SetActive(true);
				}

				if(!pointer3.activeSelf)
				{
					pointer3.SetActive(true);
				}

				if(!pointer4.activeSelf)
				{
					pointer4.SetActive(true);
				}
			}
			else
			{
				if(!pointer.activeSelf)
				{
					pointer.SetActive(true);
				}
				
				if(pointer2.activeSelf)
				{
					pointer2.SetActive(false);
				}
				
				if(pointer3.activeSelf)
				{
					pointer3.SetActive(false);
				}
				
				if(pointer4.activeSelf)
				{
					pointer4.SetActive(false);
				}
			}

			// The loop ends only when the container reports zero or fewer points left, with the
			// pointers matching the last frame's drag state.
			if(levelupContainer.pointsToSpend <= 0)
			{
				break;
			}

			yield return null;
		}

		Destroy(frameTextInfo.gameObject);
		Destroy(pointer);
		Destroy(pointer2);
		Destroy(pointer3);
		Destroy(pointer4);

		// The back button is hidden again one frame later and stays hidden for a second before it
		// is shown.
		levelupContainer.btnBack.SetActive(false);
		yield return null;
		levelupContainer.btnBack.SetActive(false);

		yield return new WaitForSeconds(1);

		levelupContainer.btnBack.SetActive(true);

		MonoBehaviourSingleton<PersistenceData>.Instance.SaveTutorial(id, true);

		MonoBehaviourSingleton<InputController>.Instance.enabled = true;
		MonoBehaviourSingleton<MainGUI>.Instance.btnSettings.gameObject.SetActive(true);

		MonoBehaviourSingleton<MainGUI>.Instance.levelupPopup.GetComponentInChildren<UIButton>(true).isEnabled = true;
		MonoBehaviourSingleton<MainGUI>.Instance.levelupContainer.btnReset.SetActive(true);
	}

	public override bool IsCompleted()
	{
		return base.IsCompleted();
	}
}
