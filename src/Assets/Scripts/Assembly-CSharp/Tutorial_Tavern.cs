/*
 * Runs the tavern tutorial. Initialize sets the player portrait to hero 0, unlocks hero 0 and
 * locks hero 1, adds lock overlays to town and shop buttons, and removes any lock from the tavern
 * button. Do_TutorialLogic then opens the tavern and checks UI state once per frame until the
 * player opens the character list, selects hero 1 and buys it. If the player has too few diamonds,
 * it raises the balance to the hero's price. Afterwards it leads the player to the mage button,
 * records this tutorial as done, restores the tavern controls it disabled and starts the next
 * tutorial from Holder.
 */
using UnityEngine;
using System.Collections;

public class Tutorial_Tavern : TutorialBase
{

	public Tutorial_Tavern()
	{
	}

	public override void Initialize()
	{
		base.Initialize();

		// The purchase step in Do_TutorialLogic waits for PlayerPortraitId to become the chosen
		// hero's id. The first hero lookup also searches by this id, so resetting it to 0 here
		// matters to both steps.
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlayerPortraitId = 0;
		MonoBehaviourSingleton<PersistenceData>.Instance.SetHeroUnlocked(0, true, false);
		MonoBehaviourSingleton<PersistenceData>.Instance.SetHeroUnlocked(1, false, false);
		// Each of these checks adds a lock only when the button has no LockItem child yet, so
		// running Initialize more than once does not stack overlays.
		if(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnSettings.GetComponentInChildren<LockItem>() == null)
			MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnSettings.gameObject, 200, 42, 42);
		if(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownBaker.GetComponentInChildren<LockItem>() == null)
			MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownBaker.gameObject, 200, 42, 42);
		if(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownBlacksmith.GetComponentInChildren<LockItem>() == null)
			MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownBlacksmith.gameObject, 200, 42, 42);
		if(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownMage.GetComponentInChildren<LockItem>() == null)
			MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownMage.gameObject, 200, 42, 42);
		if(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownShop.GetComponentInChildren<LockItem>() == null)
			MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownShop.gameObject, 200, 42, 42);
		// The tavern is the only town button whose lock is removed rather than added, because the
		// tutorial sends the player into it.
		if(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownTawern.GetComponentInChildren<LockItem>() != null)
			Object.Destroy(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownTawern.GetComponentInChildren<LockItem>().gameObject);

		if(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTrophy.GetComponentInChildren<LockItem>() == null)
			MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTrophy.gameObject, 200, 42, 42);

		if(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnDiamondShop.GetComponentInChildren<LockItem>() == null)
			MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnDiamondShop.gameObject, 200, 42, 42);
		if(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnChestShop.GetComponentInChildren<LockItem>() == null)
			MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnChestShop.gameObject, 200, 42, 42);
		if(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownKing.GetComponentInChildren<LockItem>() == null)
			MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownKing.gameObject, 200, 42, 42);
		MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.toggleArrowBottom.enabled = false;
		
	}

	public override IEnumerator Do_TutorialLogic ()
	{
		// The base coroutine runs to completion before any tutorial step starts.
		yield return base.Do_TutorialLogic();
		
		Debug.Log ("Start Tutorial " + tuturialName);

		// Unity's bool test on lockItem is false when no lock exists, so nothing is destroyed in
		// that case.
		var lockItem = MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownTawern.GetComponentInChildren<LockItem>();
		if(lockItem)
			Destroy(lockItem.gameObject);
		// The tavern is opened through the same handler its button uses. The bottom HUD is then
		// hidden, so the player can only follow the tutorial steps.
		MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.containerTown.SetActive(false);
		MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.OnTownTawernBtnClick();
		MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.menuHudBottom.SetActive(false);
		// The tavern container can become active after the click handler returns, so the coroutine
		// checks it once per frame.
		while(!MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.containerTawern.activeSelf)
			yield return null;
		TavernContainer tavernContainer = MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.containerTawern.GetComponent<TavernContainer>();

		// Hiding the talk button and closing the talk cloud leaves the characters button as the
		// only way forward.
		tavernContainer.btnTalkGo.SetActive(false);
		tavernContainer.talkCloud.Close();
		FrameInfoText frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_6_1"),
				                                                                               MonoBehaviourSingleton<Holder>.Instance.overlayLayer,
				                                                                               new Vector3(0, -30, 0),
				                                                                               180,
				                                                                               95);
		GameObject pointer = MonoBehaviourSingleton<Holder>.Instance.AddPointerHand(MonoBehaviourSingleton<Holder>.Instance.overlayLayer,
			                                                                        tavernContainer.btnCharactersGo.transform.position,
			                                                                        0f);
		// A scale of -1 on x mirrors the hand horizontally.
		pointer.transform.localScale = new Vector3(-1f, 1f, 1f);
		// This continues only after the player has opened the character list.
		while(!tavernContainer.containerCharacters.activeSelf)
			yield return null;
		Destroy(frameTextInfo.gameObject);
		Destroy(pointer);
		// The scroll view and the close button are disabled so the list cannot be scrolled or left
		// while the arrows point at fixed items.
		tavernContainer.containerCharacters.GetComponentInChildren<UIScrollView>(true).enabled = false;
		tavernContainer.btnCharactersCloseGo.SetActive(false);
		// List.Find returns the first item whose heroID equals the current portrait, which is 0
		// after Initialize. The arrow below points at that item's picked marker.
		SelectHeroTavern tavernSelectHero = tavernContainer.characterItems.Find((SelectHeroTavern it) => 
			                                                                             {
				return it.heroID == MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlayerPortraitId;
				} );

		frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_6_2"),
		                                                                         MonoBehaviourSingleton<Holder>.Instance.overlayLayer,
		                                                                         new Vector3(-50f, -30f, 0f),
		                                                                         180,
		                                                                         92);
		pointer = MonoBehaviourSingleton<Holder>.Instance.AddPointerArrow(MonoBehaviourSingleton<Holder>.Instance.overlayLayer,
			                                                               tavernSelectHero.picked.transform.position,
			                                                               135f);
		// The accept delegate destroys both the frame and the arrow. The loop below ends once
		// Unity's bool test on frameTextInfo turns false, which happens after the destroy.
		frameTextInfo.SetOnClickAcceptBtn(true, delegate { Destroy(frameTextInfo.gameObject); Destroy(pointer);});
		frameTextInfo.SetOnClickBG(true);
		while(frameTextInfo)
			yield return null;
		// Only items with heroID 1 stay unlocked and clickable. tavernSelectHero is switched to
		// hero 1's item, which every remaining step targets.
		foreach(var item in tavernContainer.characterItems)
		{
			if(item.heroID == 1)
			{
				item.SetUnlocked(true);
				item.button.enabled = true;
				tavernSelectHero = item;
			}
			else
			{
				item.SetUnlocked(false);
				item.button.enabled = false;
			}
		}
		frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_6_3"),
		                                                                         MonoBehaviourSingleton<Holder>.Instance.overlayLayer,
		                                                                         new Vector3(30f, -50f, 0f),
		                                                                         180,
		                                                                         92);
		pointer = MonoBehaviourSingleton<Holder>.Instance.AddPointerHand(MonoBehaviourSingleton<Holder>.Instance.overlayLayer,
		                                                                tavernSelectHero.transform.position,
		                                                                0f);
		// This continues only when the tavern reports hero 1 as the selected hero.
		while(tavernContainer.GetSelectedHeroId() != tavernSelectHero.heroID)
			yield return null;
		Destroy(frameTextInfo.gameObject);
		Destroy(pointer);

		yield return null;
		// The buy button is turned off and back on across two frames after the selection.
		tavernContainer.btnBuyGo.SetActive(false);
		yield return null;
		tavernContainer.btnBuyGo.SetActive(true);

		frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_6_5"),
		                                                                         MonoBehaviourSingleton<Holder>.Instance.overlayLayer,
		                                                                         new Vector3(100f, 0f, 0f),
		                                                                         180,
		                                                                         92);
		pointer = MonoBehaviourSingleton<Holder>.Instance.AddPointerHand(MonoBehaviourSingleton<Holder>.Instance.overlayLayer,
		                                                                 tavernContainer.btnBuyGo.transform.position,
		                                                                 0f);
		// The balance is raised to exactly the price when it is lower, so the purchase cannot fail
		// for lack of diamonds. For example, 40 diamonds with a price of 100 becomes 100, while a
		// balance of 150 is left unchanged.
		if(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsDiamonds < tavernSelectHero.price)
			MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsDiamonds = tavernSelectHero.price;
		// The purchase is detected when the portrait id changes to hero 1. This depends on
		// Initialize having reset the portrait to 0.
		while(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlayerPortraitId != tavernSelectHero.heroID)
			yield return null;
		Destroy(frameTextInfo.gameObject);
		Destroy(pointer);
		yield return null;

		MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.menuHudBottom.SetActive(true);
		// The HUD comes back with every bottom button disabled. The mage button is then unlocked
		// and enabled on its own, so it is the only target left.
		MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.SetAllBottomButtons(false);
		// Passing true makes the search include an inactive LockItem.
		lockItem = MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownMage.GetComponentInChildren<LockItem>(true);
		if(lockItem)
			Destroy(lockItem.gameObject);
		MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownMage.isEnabled = true;
		yield return null;

		frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_6_6"),
		                                                                         MonoBehaviourSingleton<Holder>.Instance.overlayLayer,
		                                                                         new Vector3(0f, 0f, 0f),
		                                                                         180,
		                                                                         92);
		pointer = MonoBehaviourSingleton<Holder>.Instance.AddPointerArrow(MonoBehaviourSingleton<Holder>.Instance.overlayLayer,
		                                                                 MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownMage.transform.position,
		                                                                 -90f);
		// Parenting the arrow to the mage button and zeroing its local position keeps the arrow on
		// the button if the button moves.
		pointer.transform.parent = MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownMage.transform;
		pointer.transform.localPosition = Vector3.zero;
		Helpers.SetDepths(pointer, 110);
		// The tutorial is saved as done before the wait below, so completion is recorded even if
		// the coroutine never gets past that wait.
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveTutorial(id, true);
		// This continues only once the tavern container is no longer active.
		while(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.containerTawern.activeSelf)
			yield return null;
		Destroy(frameTextInfo.gameObject);
		Destroy(pointer);

		// Re-enables every control that was disabled earlier in the tutorial: the character
		// buttons, the scroll view, the talk and close buttons, and the bottom buttons.
		foreach(var item in tavernContainer.characterItems)
			item.button.enabled = true;
		tavernContainer.containerCharacters.GetComponentInChildren<UIScrollView>(true).enabled = true;
		tavernContainer.btnTalkGo.SetActive(true);
		tavernContainer.btnCharactersCloseGo.SetActive(true);
		MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.SetAllBottomButtons(true);

		// The next tutorial is whatever Holder returns for index 6, and it is started once this
		// one finishes.
		TutorialBase tutorialMage = MonoBehaviourSingleton<Holder>.Instance.GetTutororial(6);

		Debug.Log ("Start next tutorial");
		tutorialMage.StartTutorial ();
	}

	/// <summary>
	/// Adds no condition of its own and returns the base result.
	/// </summary>
	public override bool IsCompleted()
	{
		return base.IsCompleted();
	}

}
