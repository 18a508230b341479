/*
 * Walks the player through opening the hero screen and ranking up one fixed backpack item at no
 * net cost, then hands the map menu back. Initialize puts a lock element on map menu buttons that
 * lack one and stores tutorial flag 3 as false. Do_TutorialLogic is a coroutine that first
 * disables nearly every control, then advances by polling each frame until the hero container
 * opens, the item popup opens, the item level rises above zero and the final text frame is gone.
 * Shared state lives in the ContainerMapMenuLogic, Holder and PersistenceData singletons, and the
 * controls it disables at the start are switched back on at the end.
 */
using System.Collections;
using UnityEngine;

public class Tutorial_Equipment : TutorialBase
{
		/// <summary>
		/// Scroll view frozen for the whole tutorial and enabled again after the last prompt.
		/// </summary>
		public UIScrollView ScrollView;

		/// <summary>
		/// Runs the base setup first, then adds a lock element to each listed button, skipping any
		/// button that already has a LockItem among its children.
		/// </summary>
		public override void Initialize()
		{
				base.Initialize();
				if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnSettings.GetComponentInChildren<LockItem>() == null)
				{
						MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnSettings.gameObject, 200, 42, 42);
				}
				if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownBaker.GetComponentInChildren<LockItem>() == null)
				{
						MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownBaker.gameObject, 200, 42, 42);
				}
				if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTown.GetComponentInChildren<LockItem>() == null)
				{
						MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTown.gameObject, 200, 42, 42);
				}
				if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownBlacksmith.GetComponentInChildren<LockItem>() == null)
				{
						MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownBlacksmith.gameObject, 200, 42, 42);
				}
				if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownMage.GetComponentInChildren<LockItem>() == null)
				{
						MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownMage.gameObject, 200, 42, 42);
				}
				if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownShop.GetComponentInChildren<LockItem>() == null)
				{
						MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownShop.gameObject, 200, 42, 42);
				}
				if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownTawern.GetComponentInChildren<LockItem>() == null)
				{
						MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownTawern.gameObject, 200, 42, 42);
				}
				if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTrophy.GetComponentInChildren<LockItem>() == null)
				{
						MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTrophy.gameObject, 200, 42, 42);
				}
				if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnDiamondShop.GetComponentInChildren<LockItem>() == null)
				{
						MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnDiamondShop.gameObject, 200, 42, 42);
				}
				if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnChestShop.GetComponentInChildren<LockItem>() == null)
				{
						MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnChestShop.gameObject, 200, 42, 42);
				}
				if (MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownKing.GetComponentInChildren<LockItem>() == null)
				{
						MonoBehaviourSingleton<Holder>.Instance.AddLockElem(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownKing.gameObject, 200, 42, 42);
				}
				MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.toggleArrowBottom.enabled = false;
				// Marks tutorial 3 as not done; a btnTown click after this tutorial finishes is
				// what sets it back to true.
				MonoBehaviourSingleton<PersistenceData>.Instance.SaveTutorial(3, false);
		}

		/// <summary>
		/// The base coroutine is awaited before anything else. Each while loop with yield return
		/// null re-checks once per frame and has no timeout, so a step waits as long as the player
		/// takes.
		/// </summary>
		public override IEnumerator Do_TutorialLogic()
		{
				yield return base.Do_TutorialLogic();
				Debug.Log("Start Tutorial " + tuturialName);

				// Locks the screen down to a single path: map arrows, scroll view, town and map
				// buttons and all bottom buttons are turned off, and btnHero is re-enabled
				// afterwards as the only way forward.
				MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnMap.isEnabled = false;
				MapSelectorsContainer mapSelectorsContainer = MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.viewMap.GetComponentInChildren<MapSelectorsContainer>(includeInactive: true);
				mapSelectorsContainer.arrow_L.GetComponent<UIButton>().enabled = false;
				mapSelectorsContainer.arrow_R.GetComponent<UIButton>().enabled = false;
				ScrollView.enabled = false;
				MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTown.isEnabled = false;
				MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnMap.isEnabled = false;
				MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.containerTown.SetActive(value: false);
				MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.SetAllBottomButtons(value: false);
				MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnHero.isEnabled = true;
				FrameInfoText frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_20"), MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(0f, 0f, 0f), 180, 95);
				GameObject pointer = MonoBehaviourSingleton<Holder>.Instance.AddPointerArrow(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnHero.gameObject, MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnHero.transform.position, -90f);
				// Pointer depth is set ten above btnHero's widget depth so it draws over the
				// button.
				Helpers.SetDepths(pointer, MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnHero.GetComponent<UIWidget>().depth + 10);
				HeroContainer heroContainer = MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.containerHero.GetComponent<HeroContainer>();
				ContainerPlayer containerPlayer = heroContainer.GetComponentInChildren<ContainerPlayer>(includeInactive: true);
				// Hero panel colliders and the statistics button are switched off so nothing
				// inside the hero view reacts during the tutorial; both come back at the end.
				Helpers.SetAllColliders(containerPlayer.gameObject, value: false);
				UIButton btnStatistics = containerPlayer.transform.Find("BtnGameStatistics").GetComponent<UIButton>();
				btnStatistics.gameObject.SetActive(value: false);
				// Step 1: wait until the player opens the hero container through btnHero.
				while (!heroContainer.gameObject.activeSelf)
				{
						yield return null;
				}
				Object.Destroy(frameTextInfo.gameObject);
				Object.Destroy(pointer);
				// Once the hero view is up, bottom buttons are disabled again with only btnHero
				// left on.
				MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.SetAllBottomButtons(value: false);
				MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnHero.isEnabled = true;
				BackpackLogic backpackLogic = MonoBehaviourSingleton<Holder>.Instance.backpackLogic;
				// Finds item 10047: inventory slot 0 is used when it holds that item, else the
				// backpack is searched, else a copy is added with AddItemToBackpack(10047, 0) and
				// looked up again. The code after this reads the item without a null check, so it
				// relies on that lookup succeeding.
				GameItem inventoryItem = backpackLogic.GetInventoryItem(0);
				if (inventoryItem == null || inventoryItem.item.Id != 10047)
				{
						inventoryItem = backpackLogic.GetBackpackItemById(10047);
				}
				if (inventoryItem == null)
				{
						backpackLogic.AddItemToBackpack(10047, 0);
						inventoryItem = backpackLogic.GetBackpackItemById(10047);
				}
				// Forces the item to a known starting point of level 0 with count leveling[0]. For
				// example, an item at level 2 is reset to level 0 and its count to leveling[0],
				// then its container and frame are refreshed to show that.
				if (inventoryItem.itemData.itemCount != ASingleton<GameManager>.Instance.itemsPresetsManager.leveling[inventoryItem.itemData.level] || inventoryItem.itemData.level != 0)
				{
						inventoryItem.itemData.level = 0;
						inventoryItem.itemData.itemCount = ASingleton<GameManager>.Instance.itemsPresetsManager.leveling[inventoryItem.itemData.level];
						inventoryItem.UpdateParentContainer();
						inventoryItem.parentContainer.UpdateFrame();
				}
				BackpackDragAndDropContainer itemContainer = inventoryItem.parentContainer;
				frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_21"), MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(-45f, 80f, 0f), 180, 95);
				// The text frame is moved 0.4 world units above the item, replacing the position
				// passed when it was created.
				frameTextInfo.transform.position = inventoryItem.transform.position + Vector3.up * 0.4f;
				pointer = MonoBehaviourSingleton<Holder>.Instance.AddPointerArrow(MonoBehaviourSingleton<Holder>.Instance.overlayLayer, itemContainer.rankup.transform.position, 45f);
				// Every backpack and inventory collider is turned off, then only those under this
				// item's container are turned on, so that item is the only one the player can tap.
				backpackLogic.SetBackpackColliders(value: false);
				backpackLogic.SetInventoryColliders(value: false);
				Collider[] cols = itemContainer.GetComponentsInChildren<Collider>(includeInactive: true);
				foreach (Collider collider in cols)
				{
						collider.enabled = true;
				}
				PopupItem popupItem = MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.popupItem;
				// Step 2: wait for the item popup to open.
				while (!popupItem.gameObject.activeSelf)
				{
						yield return null;
				}
				Object.Destroy(frameTextInfo.gameObject);
				Object.Destroy(pointer);
				// Close, sell and unequip are blocked so rank-up is the only action left in the
				// popup.
				popupItem.SetCloseColliders(value: false);
				popupItem.btnSell.GetComponent<UIButton>().isEnabled = false;
				popupItem.btnUnEquip.GetComponent<UIButton>().isEnabled = false;
				pointer = MonoBehaviourSingleton<Holder>.Instance.AddPointerHand(MonoBehaviourSingleton<Holder>.Instance.overlayLayer, popupItem.btnRank.transform.position, 0f);
				// The price is read before the click; the button action adds that amount to
				// StatsMoney and the label shows the localized Free text, so if the rank-up spends
				// exactly that price the player's money ends where it started.
				int rankUpPrice = inventoryItem.GetRankUpPrice();
				Helpers.AddActionToButton(popupItem.btnRank.GetComponent<UIButton>(), delegate
				{
						MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsMoney += rankUpPrice;
				}, true, -1);
				popupItem.rankLabel.text = Localization.Get("Free");
				// Step 3: wait until the item level goes above 0, meaning the rank-up has been
				// applied.
				while (inventoryItem.itemData.level <= 0)
				{
						yield return null;
				}
				if (frameTextInfo)
				{
						Object.Destroy(frameTextInfo.gameObject);
				}
				if (pointer)
				{
						Object.Destroy(pointer);
				}
				// The rank button is disabled so the item cannot be ranked again while the closing
				// text is shown.
				popupItem.btnRank.GetComponent<UIButton>().isEnabled = false;
				frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_22"), MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(-180f, 0f, 0f), 170, 95);
				// Accepting destroys the frame and closes the popup; the loop below ends once
				// Unity reports the destroyed frame as false.
				frameTextInfo.SetOnClickAcceptBtn(active: true, delegate
				{
						Object.Destroy(frameTextInfo.gameObject);
						popupItem.SetOpen(enable: false);
				});
				frameTextInfo.SetOnClickBG(active: true, null);
				// Step 4: wait until the frame object has been destroyed.
				while (frameTextInfo)
				{
						yield return null;
				}
				if (frameTextInfo)
				{
						Object.Destroy(frameTextInfo.gameObject);
				}
				if (pointer)
				{
						Object.Destroy(pointer);
				}
				// Restores what was switched off earlier and stores this tutorial's own id as
				// completed.
				MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.containerTown.SetActive(value: true);
				MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.SetAllBottomButtons(value: true);
				backpackLogic.SetBackpackColliders(value: true);
				backpackLogic.SetInventoryColliders(value: true);
				MonoBehaviourSingleton<PersistenceData>.Instance.SaveTutorial(id, value: true);
				ScrollView.enabled = true;
				mapSelectorsContainer.arrow_L.GetComponent<UIButton>().enabled = true;
				mapSelectorsContainer.arrow_R.GetComponent<UIButton>().enabled = true;
				Helpers.SetAllColliders(containerPlayer.gameObject, value: true);
				btnStatistics.gameObject.SetActive(value: true);
				// Map menu locks are cleared once the tutorial has run to its end.
				MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.RemoveAllLocks();
				popupItem.SetCloseColliders(value: true);
				popupItem.btnSell.GetComponent<UIButton>().isEnabled = true;
				popupItem.btnUnEquip.GetComponent<UIButton>().isEnabled = true;
				popupItem.btnRank.GetComponent<UIButton>().isEnabled = true;
				// A btnTown click shows the tutorial_23 text; only accepting it stores tutorial 3
				// as true, the flag cleared in Initialize.
				Helpers.AddActionToButton(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTown, delegate
				{
						FrameInfoText frameTutTxt = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_23"), MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(0f, 0f, 0f), 180, 95);
						frameTutTxt.SetOnClickAcceptBtn(active: true, delegate
						{
								Object.Destroy(frameTutTxt.gameObject);
								MonoBehaviourSingleton<PersistenceData>.Instance.SaveTutorial(3, value: true);
						});
						frameTutTxt.SetOnClickBG(active: true, null);
				}, true, -1);
				btnStatistics.gameObject.SetActive(value: true);
				// When tutorial 4 is done and 6 is not, btnTownMage is wired to start tutorial 6.
				// A pointer arrow at depth 110 is added only when mapLocks[1] reports it can be
				// unlocked, and in that case the click destroys the arrow first if it still
				// exists.
				if (MonoBehaviourSingleton<PersistenceData>.Instance.GetTutorial(4) && !MonoBehaviourSingleton<PersistenceData>.Instance.GetTutorial(6))
				{
						TutorialBase tutorialToStart = MonoBehaviourSingleton<Holder>.Instance.GetTutororial(6);
						MapLock mapLock = MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.mapLocks[1];
						if (mapLock.CanBeUnlocked())
						{
								GameObject pointerr = MonoBehaviourSingleton<Holder>.Instance.AddPointerArrow(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownMage.gameObject, new Vector3(0f, 0f, 0f), -90f);
								Helpers.SetDepths(pointerr, 110);
								Helpers.AddActionToButton(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownMage, delegate
								{
										if (pointerr)
										{
												Object.Destroy(pointerr);
										}
										tutorialToStart.StartTutorial();
								}, true, -1);
						}
						else
						{
								Helpers.AddActionToButton(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.btnTownMage, delegate
								{
										tutorialToStart.StartTutorial();
								}, true, -1);
						}
				}
		}

		/// <summary>
		/// Adds nothing to the base completion check.
		/// </summary>
		public override bool IsCompleted()
		{
				return base.IsCompleted();
		}
}
