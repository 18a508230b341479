/*
 * Runs a tutorial on the victory screen, and only for dungeon 0. Initialize leaves exactly one
 * item 10047 in inventory slot 0 and none in the backpack, and disables the ad, continue and
 * diamond buttons. Do_TutorialLogic waits for the level-select container, enables the reward
 * chests one at a time in order 0, 1, 2 and waits for each to be collected. It then passes a
 * custom reward list to the chest reward window and waits for that window to close. Finally it
 * shows the to-town button and saves tutorials 0, 1, 2 and its own id as done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tutorial_Victory : TutorialBase {

	WinGameScreen winGameScreen;
	LevelSelectContainer levelSelectContainer;

	public Tutorial_Victory() {
		
	}
	

	public override void Initialize() {
		base.Initialize ();

		// For any other dungeon Initialize returns early, leaving winGameScreen and
		// levelSelectContainer unset. Do_TutorialLogic repeats this check and stops before using
		// those fields.
		int dungeonId = ASingleton<GameManager>.Instance.GetDungeonId(MonoBehaviourSingleton<GameLogic>.Instance.dungeon);
		if(dungeonId != 0) {
			Debug.LogError("Wrong dungeon id " + dungeonId);
			return;
		}

		winGameScreen = MonoBehaviourSingleton<MainGUI>.Instance.winGameScreen;
		levelSelectContainer = winGameScreen.levelSelectContainer;

		BackpackLogic backpack = MonoBehaviourSingleton<Holder>.Instance.backpackLogic;

		// If slot 0 holds a different item, that item is removed. If it holds item 10047 with a
		// count above 1, for example 3, the stack is removed and a single item is added back,
		// leaving a count of 1.
		GameItem itemRed = backpack.GetInventoryItem (0);
		if(itemRed && itemRed.itemData.itemId != 10047) {
			itemRed.RemoveItem();
		}
		if(itemRed && itemRed.itemData.itemId == 10047 && itemRed.itemData.itemCount > 1){
			itemRed.RemoveItem();
			backpack.AddItemPrefab (10047, 0, 0, true);
			itemRed = backpack.GetInventoryItem (0);
			backpack.SaveBackpack(true);
		}

		// Any copy of item 10047 in the backpack is removed, so slot 0 is its only location.
		GameItem itemRedBack = backpack.GetBackpackItemById(10047);
		if(itemRedBack != null){
			itemRedBack.RemoveItem ();
		}
		// An empty slot 0 receives one item 10047 and the backpack is saved.
		if(itemRed == null){
			backpack.AddItemPrefab (10047, 0, 0, true);
			itemRed = backpack.GetInventoryItem (0);
			backpack.SaveBackpack(true);
		}
		
		// The first skill button is refreshed because slot 0 may have changed above.
		MonoBehaviourSingleton<MagicManager>.Instance.skillButtons[0].UpdateSlot();

		// Each button is disabled only if its reference is set.
		if(winGameScreen.btnAdGo)
			winGameScreen.btnAdGo.GetComponent<UIButton>().enabled = false;
		if(winGameScreen.btnContinueGo)
			winGameScreen.btnContinueGo.GetComponent<UIButton>().enabled = false;
		if(winGameScreen.btnDiamondsGo)
			winGameScreen.btnDiamondsGo.GetComponent<UIButton>().enabled = false;
		levelSelectContainer.RestartBtn.SetActive(false);
		levelSelectContainer.SummaryToTownBtn.SetActive(false);

	}
	
	public override IEnumerator Do_TutorialLogic () {
		yield return base.Do_TutorialLogic();
		Debug.Log("Start Tutorial " + tuturialName);

		int dungeonId = ASingleton<GameManager>.Instance.GetDungeonId(MonoBehaviourSingleton<GameLogic>.Instance.dungeon);
		if(dungeonId != 0) {
			Debug.LogError("Wrong dungeon id " + dungeonId);
			yield break;
		}

		levelSelectContainer.RestartBtn.SetActive(false);
		levelSelectContainer.SummaryToTownBtn.SetActive(false);

		// The hidden restart and to-town buttons are set inactive again once the container has
		// become active.
		while(!levelSelectContainer.gameObject.activeSelf)
			yield return null;		

		levelSelectContainer.RestartBtn.SetActive(false);
		levelSelectContainer.SummaryToTownBtn.SetActive(false);

		// The text and the pointer appear 1.5 seconds after the container becomes active.
		yield return new WaitForSeconds(1.5f);
		FrameInfoText frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_19"),
		                                                                        MonoBehaviourSingleton<Holder>.Instance.overlayLayer,
		                                                                        new Vector3(-163, 97, 0),
		                                                                        180,
		                                                                        80);
		GameObject pointer = MonoBehaviourSingleton<Holder>.Instance.AddPointerHand3(MonoBehaviourSingleton<Holder>.Instance.overlayLayer,
		                                                                     levelSelectContainer.starsProgress[2].transform.position,
		                                                                     0f);

		// Only one chest has active colliders at a time, which forces collection in order 0, 1, 2.
		// Each wait polls IsRewardCollected with 0 and the chest's index.
		Helpers.SetAllColliders(levelSelectContainer.chestItems[0].transform.parent.gameObject, true);
		Helpers.SetAllColliders(levelSelectContainer.chestItems[1].transform.parent.gameObject, false);
		Helpers.SetAllColliders(levelSelectContainer.chestItems[2].transform.parent.gameObject, false);

		while(!MonoBehaviourSingleton<PersistenceData>.Instance.IsRewardCollected(0, 0))
			yield return null;

		// The pointer object has child pointers named "pointer" and "pointer2". They are hidden in
		// turn as the first and second chests are collected.
		Transform trans = pointer.transform.Find("pointer");
		trans.gameObject.SetActive(false);
		Helpers.SetAllColliders(levelSelectContainer.chestItems[0].transform.parent.gameObject, false);
		Helpers.SetAllColliders(levelSelectContainer.chestItems[1].transform.parent.gameObject, true);
		Helpers.SetAllColliders(levelSelectContainer.chestItems[2].transform.parent.gameObject, false);

		while(!MonoBehaviourSingleton<PersistenceData>.Instance.IsRewardCollected(0, 1))
			yield return null;

		trans = pointer.transform.Find("pointer2");
		trans.gameObject.SetActive(false);
		Helpers.SetAllColliders(levelSelectContainer.chestItems[0].transform.parent.gameObject, false);
		Helpers.SetAllColliders(levelSelectContainer.chestItems[1].transform.parent.gameObject, false);
		Helpers.SetAllColliders(levelSelectContainer.chestItems[2].transform.parent.gameObject, true);

		while(!MonoBehaviourSingleton<PersistenceData>.Instance.IsRewardCollected(0, 2))
			yield return null;

		// This list is handed to the chest reward window once all three chests have been
		// collected.
		List<ItemReward> itemRewards = new List<ItemReward>{new ItemReward(-1, 600),
															new ItemReward(-2, 30),
															new ItemReward(20036, 2),
															new ItemReward(20067, 2),
															new ItemReward(20099, 2),
															new ItemReward(10008, 5)};

		MonoBehaviourSingleton<Holder>.Instance.chestRewardWindow.SetCustomReward(itemRewards);

		// All chest colliders are turned off so nothing more can be clicked.
		Helpers.SetAllColliders(levelSelectContainer.chestItems[0].transform.parent.gameObject, false);
		Helpers.SetAllColliders(levelSelectContainer.chestItems[1].transform.parent.gameObject, false);
		Helpers.SetAllColliders(levelSelectContainer.chestItems[2].transform.parent.gameObject, false);

		Destroy(frameTextInfo.gameObject);
		Destroy(pointer);

		// The coroutine waits one frame before it starts checking whether the reward window is
		// open.
		yield return null;

		while(MonoBehaviourSingleton<Holder>.Instance.chestRewardWindow.IsOpen())
			yield return null;

		levelSelectContainer.SummaryToTownBtn.SetActive(true);

		// Tutorials 0, 1 and 2 are marked done along with this one.
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveTutorial(0, true);
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveTutorial(1, true);
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveTutorial(2, true);
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveTutorial(id, true);
		
		// The handler uses Unity's destroyed-object test, so it does nothing when the frame and
		// pointer are already gone, as they are after the destroys above.
		Helpers.AddActionToButton(levelSelectContainer.SummaryToTownBtn.GetComponent<UIButton>(), delegate {
				if(frameTextInfo)
					Destroy(frameTextInfo.gameObject);
				if(pointer)
					Destroy(pointer);
			});
	}
	
	/// <summary>
	/// Adds no condition of its own and returns the base result.
	/// </summary>
	public override bool IsCompleted() {
		return base.IsCompleted ();
	}
	
}
