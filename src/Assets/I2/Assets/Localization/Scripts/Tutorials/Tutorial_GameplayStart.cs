/*
 * Builds a fixed opening board for the first-play tutorial, then walks the player through opening
 * the backpack, inspecting the first backpack item and dragging it into an inventory slot.
 * Initialize turns the four cells right of the player into attack cells, swaps each map enemy for
 * one of two presets and clears their skills, and hides or blocks the settings, map and HUD
 * controls. The gameLogic field is set only in Initialize and read by Do_TutorialLogic, so
 * Initialize must run first. Do_TutorialLogic waits for the game to reach ST_DONOTHING and runs
 * the guided backpack sequence only when inventory slot 0 is empty. It locks every other collider
 * and button for that sequence and unlocks them afterwards. In both cases it then saves the
 * tutorial as done, restores input and HUD, and starts tutorials[1] if that one is not completed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tutorial_GameplayStart : TutorialBase
{
	/// <summary>
	/// Cached in Initialize and polled by the coroutine for its ST_DONOTHING waits.
	/// </summary>
	GameLogic gameLogic;
	public GameObject btnBackpack;
	public GameObject btnCloseBackpack;
	public GameObject btnQuests;
	public GameObject btnStatistics;
	public GameObject btnLevelUp;
	/// <summary>
	/// Their colliders, including those on inactive children, are switched off while the weapon is
	/// dragged; element 1 also anchors a text frame, so the array needs at least two entries.
	/// </summary>
	public GameObject[] chestsSlots;
	public GameObject frameItems;
	public GameObject dragItemsArea;
	/// <summary>
	/// Disabled during the guided steps so the item list cannot scroll while only the weapon is
	/// meant to be touched.
	/// </summary>
	public UIScrollView itemsScrollView;

	public override void Initialize()
	{
		base.Initialize();

		MonoBehaviourSingleton<MainGUI>.Instance.btnSettings.gameObject.SetActive(false);

		MonoBehaviourSingleton<MainGUI>.Instance.blockClickPlayerHUD.SetActive(true);

		// World input stays off until the end of the coroutine; canDrag is set here and again when
		// input is re-enabled.
		MonoBehaviourSingleton<InputController>.Instance.enabled = false;
		MonoBehaviourSingleton<InputController>.Instance.canDrag = true;

		gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;
		PlayerLogic playerLogic = MonoBehaviourSingleton<PlayerLogic>.Instance;

		Cell player = gameLogic.FindPlayer();

		Vector2 playerPos = player.GetPos();

		// Walks the four cells right of the player on the same row: with the player at (2,5) it
		// visits (3,5), (4,5), (5,5) and (6,5).
		for (int i = 0; i < 4; ++i)
		{
			Vector2 pos = playerPos + new Vector2(i + 1, 0);

			Cell cell = gameLogic.getCell((int)pos.x, (int)pos.y);

			// Only regular cells and chests are replaced; a null result from getCell skips the
			// position, and other cell types keep their contents.
			if (cell != null && (cell.IsRegularType() || cell.Type == Cell.TYPE.T_CHEST))
			{
				// The old cell is removed silently, and a fresh cell from CellManager is written
				// straight into BoardArr before being initialised as an attack cell at the same
				// coordinates.
				gameLogic.DestroySilentlyCell(cell);

				cell = MonoBehaviourSingleton<CellManager>.Instance.GetCell();
				gameLogic.BoardArr[(int)pos.x, (int)pos.y] = cell;
				cell.InitRegular((int)pos.x, (int)pos.y, false, Cell.TYPE.T_ATTACK);
			}
		}

		List<EnemyBeh> enemies = gameLogic.EnemyMan.GetEnemies();

		EnemyPresetsManager enemyPM = gameLogic.enemyPresetManager;
		List<EnemyInstance> enemyInstances = gameLogic.dungeon.GetCurLevelMapInfo().enemies;
		// Each enemy listed in the current level's map info is matched to a live enemy by
		// comparing truncated positions with the instance's X and Y.
		for ( int i=0 ; i<enemyInstances.Count ; ++i)
		{
			EnemyInstance enemyInst = enemyInstances[i];
			EnemyBeh enemy = enemies.Find((EnemyBeh e) =>
				{
					Vector2 epos = e.GetPos();
					if ((int)epos.x == enemyInst.X && (int)epos.y == enemyInst.Y)
						return true;
					return false;
				});

			// The enemy at (9,6) is forced to preset 19 and given damage 1, zero armour and 1 max
			// health. Every other listed enemy is forced to preset 20. A match that already has
			// the right id is kept rather than respawned.
			if(enemyInst.X == 9 && enemyInst.Y == 6)
			{
				if(enemy.id != 19)
				{
					gameLogic.EnemyMan.KillSilently(enemy);
					enemy = gameLogic.SpawnEnemy(enemyPM.GetPreset(19), enemyInst.X, enemyInst.Y);
				}
				enemy.SetDamage(1, 0, 0, 0, 0);
				enemy.SetArmor(0, 0, 0, 0, 0);
				enemy.SetMaxHelath(1);
			}
			else
			{
				if(enemy.id != 20)
				{
					gameLogic.EnemyMan.KillSilently(enemy);
					enemy = gameLogic.SpawnEnemy(enemyPM.GetPreset(20), enemyInst.X, enemyInst.Y);
				}
			}
		}
		// The list is fetched again after the kills and spawns above, so the clearing below
		// reaches the new enemies too.
		enemies = gameLogic.EnemyMan.GetEnemies();
		for(int i = 0; i < enemies.Count; i++)
		{
			enemies[i].skillsInUse.Clear();
		}
		// The map button is both hidden and disabled; the coroutine repeats this after its first
		// wait and restores both at the very end.
		MonoBehaviourSingleton<MainGUI>.Instance.btnMap.gameObject.SetActive(false);
		MonoBehaviourSingleton<MainGUI>.Instance.btnMap.isEnabled = false;
	}

	public override IEnumerator Do_TutorialLogic()
	{
		yield return base.Do_TutorialLogic();

		MonoBehaviourSingleton<InputController>.Instance.enabled = false;

		FrameInfoText frameTextInfo = null;
		GameObject pointer = null;

		// Nothing is shown until the board has settled into ST_DONOTHING.
		while (gameLogic.State != GameLogic.STATE.ST_DONOTHING)
		{
			yield return null;
		}

		MonoBehaviourSingleton<MainGUI>.Instance.btnMap.gameObject.SetActive(false);
		MonoBehaviourSingleton<MainGUI>.Instance.btnMap.isEnabled = false;

		MonoBehaviourSingleton<InputController>.Instance.enabled = false;

		// The guided sequence runs only when inventory slot 0 is empty. If it already holds an
		// item, everything up to the final idle wait is skipped and the tutorial is simply marked
		// done.
		GameItem gameItem = MonoBehaviourSingleton<Holder>.Instance.backpackLogic.GetInventoryItem(0);

		if(gameItem == null)
		{
			////Open backpack
			frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_3_1"),
			                                                                         MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(0, 0, 0), 162, 91);

			// The accept button destroys the frame, and the loop below polls it: Unity's
			// overloaded bool turns false once the object is destroyed.
			frameTextInfo.SetOnClickAcceptBtn(true, () =>
			                                  {
				Destroy(frameTextInfo.gameObject);
			});

			while(frameTextInfo)
			{
				yield return null;
			}

			// The HUD click blocker is moved for the backpack step.
			MonoBehaviourSingleton<MainGUI>.Instance.blockClickPlayerHUD.transform.localPosition = new Vector3(47, -117, 0);

			frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_3_2"),
			                                                                         MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(0, 0, 0), 162, 91);

			pointer = MonoBehaviourSingleton<Holder>.Instance.AddPointerArrow(MonoBehaviourSingleton<Holder>.Instance.overlayLayer, btnBackpack.transform.position, 180);

			// The pointer at the backpack button stays up until the backpack's GameObject becomes
			// active.
			while(!MonoBehaviourSingleton<Holder>.Instance.backpackLogic.gameObject.activeSelf)
			{
				yield return null;
			}

			Destroy(frameTextInfo.gameObject);
			Destroy(pointer);

			///Lock other elements
			btnCloseBackpack.GetComponent<UIButton>().isEnabled = false;
			btnLevelUp.GetComponent<UIButton>().isEnabled = false;
			btnLevelUp.SetActive(false);
			btnQuests.GetComponent<UIButton>().isEnabled = false;
			btnStatistics.GetComponent<UIButton>().isEnabled = false;

			// One frame passes before the backpack's colliders are switched off.
			yield return null;

			dragItemsArea.GetComponent<Collider>().enabled = false;
			itemsScrollView.enabled = false;

			// The true argument includes inactive children, so hidden colliders are disabled as
			// well and cannot become clickable later in the sequence.
			for(int i = 0; i < chestsSlots.Length; i++)
			{
				chestsSlots[i].GetComponent<Collider>().enabled = false;
				Collider[] colliders = chestsSlots[i].GetComponentsInChildren<Collider>(true);

				for(int j = 0; j < colliders.Length; j++)
				{
					colliders[j].enabled = false;
				}
			}

			BackpackDragAndDropContainer[] inventorySlots = MonoBehaviourSingleton<Holder>.Instance.backpackLogic.InventorySlotsContainer.GetComponentsInChildren<BackpackDragAndDropContainer>();

			for(int i = 0; i < inventorySlots.Length; i++)
			{
				inventorySlots[i].GetComponent<Collider>().enabled = false;
				Collider[] colliders = inventorySlots[i].GetComponentsInChildren<Collider>(true);

				for(int j = 0; j < colliders.Length; j++)
				{
					colliders[j].enabled = false;
				}
			}

			Collider[] intemsColls = frameItems.GetComponentsInChildren<Collider>(true);
			
			for(int i = 0; i < intemsColls.Length; i++)
			{
				intemsColls[i].enabled = false;
			}
			
			// Backpack item 0 and its parent slot get their colliders back, leaving them as the
			// only interactive items in the backpack.
			GameItem weaponItem = MonoBehaviourSingleton<Holder>.Instance.backpackLogic.GetBackpackItem(0);

			weaponItem.GetComponent<Collider>().enabled = true;
			weaponItem.transform.parent.GetComponent<Collider>().enabled = true;

			frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_3_3"),
			                                                                         MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(0, 0, 0), 152, 71);
			frameTextInfo.transform.position = weaponItem.transform.position + new Vector3(-0.8f, 0, 0);

			pointer = MonoBehaviourSingleton<Holder>.Instance.AddPointerArrow(MonoBehaviourSingleton<Holder>.Instance.overlayLayer, weaponItem.transform.position, -90);


			Vector3 startWeaponPos = weaponItem.transform.position;

			// Until the item popup opens, any drag of the weapon is undone each frame by snapping
			// it back to its start position, so only a tap can move the tutorial on.
			while(!MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.gameObject.activeSelf)
			{
				if(startWeaponPos != weaponItem.transform.position)
				{
					weaponItem.transform.position = startWeaponPos;
				}

				yield return null;
			}

			////Lock Close Btn
			UIButton btnClosePopup = MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.transform.Find("frame/btnClose").GetComponent<UIButton>();
			btnClosePopup.isEnabled = false;

			////Lock close by click
			OnClickNGUI btnCloseBlack = MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.transform.Find("BLACK").GetComponent<OnClickNGUI>();
			btnCloseBlack.isEnabled = false;

			MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.nextItemArrows[0].SetActive(false);
			MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.nextItemArrows[1].SetActive(false);

			Helpers.SetButton(MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.btnRank.GetComponent<UIButton>(), false);
			Helpers.SetButton(MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.btnSell.GetComponent<UIButton>(), false);
			Helpers.SetButton(MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.btnEquip.GetComponent<UIButton>(), false);

			Destroy(frameTextInfo.gameObject);
			Destroy(pointer);

			yield return null;
		
			frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_3_4"),
			                                                                         MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(0, 0, 0), 142, 92);

			frameTextInfo.SetOnClickAcceptBtn(true, () =>
			                                  {
				Destroy(frameTextInfo.gameObject);
			});

			frameTextInfo.transform.position = weaponItem.transform.position + new Vector3(-1f, 0.2f, 0);

			while(frameTextInfo)
			{
				yield return null;
			}

			// Only the close button is unlocked here; the background click and the action buttons
			// stay locked until the popup has closed.
			btnClosePopup.isEnabled = true;

			frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_3_5"),
			                                                                         MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(0, 0, 0), 122, 62);
			frameTextInfo.transform.localPosition = MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.btnCloseGo.transform.localPosition + new Vector3(60, -50, 0);

			pointer = MonoBehaviourSingleton<Holder>.Instance.AddPointerArrow(MonoBehaviourSingleton<Holder>.Instance.overlayLayer, btnClosePopup.transform.position, 0);

			while(MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.gameObject.activeSelf)
			{
				yield return null;
			}

			Destroy(frameTextInfo.gameObject);
			Destroy(pointer);

			btnCloseBlack.isEnabled = true;

			Helpers.SetButton(MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.btnRank.GetComponent<UIButton>(), true);
			Helpers.SetButton(MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.btnSell.GetComponent<UIButton>(), true);
			Helpers.SetButton(MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.btnEquip.GetComponent<UIButton>(), true);

			yield return null;

			BackpackLogic backpackLogic = MonoBehaviourSingleton<Holder>.Instance.backpackLogic;

			frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_3_6"),
			                                                                         MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(0, 0, 0), 142, 92);

			frameTextInfo.transform.position = chestsSlots[1].transform.position + new Vector3(0, -0.1f, 0);

			// A hand pointer plays its drag animation over the weapon, and a hidden arrow marks
			// the weapon slot returned by GetInventoryWeaponCloseSlot.
			pointer = MonoBehaviourSingleton<Holder>.Instance.AddPointerHand(MonoBehaviourSingleton<Holder>.Instance.overlayLayer, weaponItem.transform.position);
			pointer.GetComponent<Animator>().Play("Anim_PointerHand_drag", 0, 0f);

			GameObject pointer2 = MonoBehaviourSingleton<Holder>.Instance.AddPointerArrow(MonoBehaviourSingleton<Holder>.Instance.overlayLayer, 
			                                                                              backpackLogic.GetInventoryWeaponCloseSlot().transform.position, -90);
			pointer2.SetActive(false);

			startWeaponPos = weaponItem.transform.position;

			// Among the inventory slots, only this slot's collider is re-enabled, so the drop can
			// only land there.
			backpackLogic.GetInventoryWeaponCloseSlot().GetComponent<Collider>().enabled = true;

			// Each frame this loop closes the item popup if it reopens and shows the hand while
			// the weapon sits at its start position, or the slot arrow once it has moved. It exits
			// as soon as inventory slot 0 holds an item.
			while(true)
			{
				if(MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.gameObject.activeSelf)
				{
					MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.SetOpen(false);
				}

				if(weaponItem.transform.position == startWeaponPos)
				{
					if(!pointer.activeSelf)
					{
						pointer.SetActive(true);
						pointer.GetComponent<Animator>().Play("Anim_PointerHand_drag", 0, 0f);
					}

					if(pointer2.activeSelf)
					{
						pointer2.SetActive(false);
					}
				}
				else
				{
					if(!pointer2.activeSelf)
					{
						pointer2.SetActive(true);
					}
					
					if(pointer.activeSelf)
					{
						pointer.SetActive(false);
					}
				}

				gameItem = MonoBehaviourSingleton<Holder>.Instance.backpackLogic.GetInventoryItem(0);

				if(gameItem != null)
				{
					break;
				}

				yield return null;
			}

			Destroy(frameTextInfo.gameObject);
			Destroy(pointer);
			Destroy(pointer2);

			gameItem = MonoBehaviourSingleton<Holder>.Instance.backpackLogic.GetInventoryItem(0);

			while(gameItem == null)
			{
				gameItem = MonoBehaviourSingleton<Holder>.Instance.backpackLogic.GetInventoryItem(0);
				yield return null;
			}

			// Particle objects under the weapon slot, inactive ones included, are destroyed
			// immediately rather than at the end of the frame.
			ParticleSystem[] particles = backpackLogic.GetInventoryWeaponCloseSlot().GetComponentsInChildren<ParticleSystem>(true);
	
			for(int i = 0; i < particles.Length; i++)
			{
				if(particles[i])
				{
					GameObject.DestroyImmediate(particles[i].gameObject);
				}
			}

			btnCloseBackpack.GetComponent<UIButton>().isEnabled = true;

			// The weapon's collider is turned off, so it cannot be dragged again while the player
			// is told to close the backpack.
			weaponItem.GetComponent<Collider>().enabled = false;
	
			frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_3_7"),
			                                                                         MonoBehaviourSingleton<Holder>.Instance.overlayLayer, new Vector3(0, 0, 0), 162, 92);

			pointer = MonoBehaviourSingleton<Holder>.Instance.AddPointerArrow(MonoBehaviourSingleton<Holder>.Instance.overlayLayer, btnCloseBackpack.transform.position);

			while(MonoBehaviourSingleton<Holder>.Instance.backpackLogic.gameObject.activeSelf)
			{
				yield return null;
			}

			Destroy(frameTextInfo.gameObject);
			Destroy(pointer);

			// Everything locked for the sequence is restored now that the backpack is closed.
			MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.nextItemArrows[0].SetActive(true);
			MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.nextItemArrows[1].SetActive(true);

			btnCloseBackpack.GetComponent<UIButton>().isEnabled = true;
			btnLevelUp.GetComponent<UIButton>().isEnabled = true;
			btnLevelUp.SetActive(false);
			btnQuests.GetComponent<UIButton>().isEnabled = true;
			btnStatistics.GetComponent<UIButton>().isEnabled = true;
			
			yield return null;

			dragItemsArea.GetComponent<Collider>().enabled = true;
			itemsScrollView.enabled = true;
			
			for(int i = 0; i < chestsSlots.Length; i++)
			{
				chestsSlots[i].GetComponent<Collider>().enabled = true;
				Collider[] colliders = chestsSlots[i].GetComponentsInChildren<Collider>(true);
				
				for(int j = 0; j < colliders.Length; j++)
				{
					colliders[j].enabled = true;
				}
			}

			for(int i = 0; i < inventorySlots.Length; i++)
			{
				inventorySlots[i].GetComponent<Collider>().enabled = true;
				Collider[] colliders = inventorySlots[i].GetComponentsInChildren<Collider>(true);
				
				for(int j = 0; j < colliders.Length; j++)
				{
					colliders[j].enabled = true;
				}
			}
			
			// The item colliders are collected again instead of reusing the earlier array, so the
			// children present now are the ones re-enabled.
			intemsColls = frameItems.GetComponentsInChildren<Collider>(true);
			
			for(int i = 0; i < intemsColls.Length; i++)
			{
				intemsColls[i].enabled = true;
			}
		}

		// Both paths meet here and wait for the board to be idle before the tutorial is saved and
		// input is unlocked.
		while(gameLogic.State != GameLogic.STATE.ST_DONOTHING)
		{
			yield return null;
		}

		///Unlock input
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveTutorial(id, true);

		MonoBehaviourSingleton<InputController>.Instance.enabled = true;
		MonoBehaviourSingleton<InputController>.Instance.canDrag = true;

		MonoBehaviourSingleton<MainGUI>.Instance.btnSettings.gameObject.SetActive(true);

		MonoBehaviourSingleton<MainGUI>.Instance.blockClickPlayerHUD.SetActive(false);

		MonoBehaviourSingleton<MainGUI>.Instance.btnMap.gameObject.SetActive(true);
		MonoBehaviourSingleton<MainGUI>.Instance.btnMap.isEnabled = true;

		// Element 1 of the holder's tutorial list is started next, unless it is already completed.
		if(!MonoBehaviourSingleton<Holder>.Instance.tutorials[1].IsCompleted())
		{
			MonoBehaviourSingleton<Holder>.Instance.tutorials[1].StartTutorial();
		}

	}

	/// <summary>
	/// Completion is decided entirely by the base class; the local variable adds nothing.
	/// </summary>
	public override bool IsCompleted()
	{
		bool result = base.IsCompleted();

		return result;
	}
}
