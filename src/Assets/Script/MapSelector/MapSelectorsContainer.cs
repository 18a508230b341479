/*
 * Picks which map page the map screen opens on, and keeps the location label and arrow buttons
 * matched to whichever page the scroll view centers. Start runs one frame after activation. It
 * finds the highest map whose lock is open and records it in GameManager, which is how a newly
 * opened map is detected. It then chooses a page: the highest unlocked level on the first visit,
 * otherwise the current dungeon. It centers that page through UICenterOnChild and sets
 * CenterOnCheck as the onCenter callback, so later swipes and the arrow handlers also refresh the
 * label and arrows. mapSelectors, maps and locationNames are all indexed by the same map id.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapSelectorsContainer : MonoBehaviour
{
	public GameObject prefabUnlockAnim;
	public UILabel labelLocationName;
	public string[] locationNames = new string[0];
	public List<GameObject> maps = new List<GameObject>();
	public MapSelector[] mapSelectors;
	public UIScrollView scrollView;
	public GameObject arrow_L;
	public GameObject arrow_R;
	public int OpenWorldIndex;

	private IEnumerator Start()
	{
		// Everything below runs on the next frame, not in the frame the component starts.
		yield return null;
		// Falls back to every MapSelector under this object, inactive ones included, when none
		// were assigned.
		if (mapSelectors == null || mapSelectors.Length <= 0) {
			mapSelectors = GetComponentsInChildren<MapSelector>(true);
		}

		LevelSelectPosition lastUnlocked = null;
		MapSelector mapSelector = mapSelectors[0];
		OpenWorldIndex = 0;

		// Pads locationNames with null entries up to maps.Count, so a lookup by any map id below
		// maps.Count stays in range.
		if (locationNames.Length < maps.Count) {
			System.Array.Resize(ref locationNames, maps.Count);
		}

		bool exitLoops = false;
		int mapId = 0;
		int lastMapUnlocked = 0;

		var mapLocks = ContainerMapMenuLogic.Instance.mapLocks;
		// Walks the locks from the last map down and keeps the first index whose lock is missing
		// or can be unlocked. For example, with four locks where only index 3 is still closed,
		// lastMapUnlocked is 2. If no lock qualifies it stays 0.
		for (var i = mapLocks.Count - 1; i >= 0; i--) {
			if (mapLocks[i] == null || mapLocks[i].CanBeUnlocked()) {
				lastMapUnlocked = i;
				break;
			}
		}

		bool isNewMapUnlocked = false;
		// A stored value of 0 never counts, so the first recording cannot trigger the unlock
		// animation; a stored 1 followed by a new 2 does.
		if (GameManager.Instance.lastMapUnlocked > 0 && lastMapUnlocked > GameManager.Instance.lastMapUnlocked) {
			isNewMapUnlocked = true;
		}

		GameManager.Instance.isNewMapUnlocked = isNewMapUnlocked;
		GameManager.Instance.lastMapUnlocked = lastMapUnlocked;
		if (GameManager.Instance.isFirstTimeMapOpen) {
			GameManager.Instance.isFirstTimeMapOpen = false;
			// Searches maps from the last down and stops at the first map holding any unlocked
			// level, so the highest map with progress is opened. If nothing is found, the loop
			// ends with mapSelector and OpenWorldIndex at index 0, mapId stays 0, and the error
			// below is logged.
			for (int j = (mapSelectors.Length - 1); j >= 0; j--) {
				if (exitLoops) {
					break;
				}
				mapSelector = mapSelectors[j];
				OpenWorldIndex = j;
				var levelSelectPositions = mapSelector.centerOn.GetComponentsInChildren<LevelSelectPosition>(true);
				for (int i = 0; i < levelSelectPositions.Length; i++) {

					if (!levelSelectPositions[i].IsLocked()) {
						exitLoops = true;
						lastUnlocked = levelSelectPositions[i];
						mapId = j;
						break;
					}
				}
			}

			if (lastUnlocked != null) {
				mapSelector.GetComponent<UIToggle>().value = true;
				UICenterOnChild centerOnChild = scrollView.GetComponent<UICenterOnChild>();
				centerOnChild.onCenter = CenterOnCheck;
				centerOnChild.CenterOn(mapSelector.centerOn);
			} else {
				Debug.LogError("lastUnlocked == null");
			}
		} else {
			// A negative dungeon id falls back to the first unlocked level, as on the first visit.
			int dungeonId = GameManager.Instance.GetDungeonId(GameManager.Instance.currentDungeon);
			for (int j = (mapSelectors.Length - 1); j >= 0; j--) {
				if (exitLoops) {
					break;
				}
				mapSelector = mapSelectors[j];
				OpenWorldIndex = j;
				var levelSelectPositions = mapSelector.centerOn.GetComponentsInChildren<LevelSelectPosition>(true);
				for (int i = 0; i < levelSelectPositions.Length; i++) {
					if (dungeonId >= 0) {
						if (levelSelectPositions[i].LevelNumber == dungeonId) {
							exitLoops = true;
							lastUnlocked = levelSelectPositions[i];
							mapId = j;
							break;
						}
					} else {
						if (!levelSelectPositions[i].IsLocked()) {
							exitLoops = true;
							lastUnlocked = levelSelectPositions[i];
							mapId = j;
							break;
						}
					}
				}
			}

			// A newly opened map overrides the dungeon-based choice, so the view lands on that
			// map.
			if (isNewMapUnlocked) {
				mapId = lastMapUnlocked;
				mapSelector = mapSelectors[mapId];
				OpenWorldIndex = mapId;
			}

			mapSelector.GetComponent<UIToggle>().value = true;
			UICenterOnChild centerOnChild2 = scrollView.GetComponent<UICenterOnChild>();
			centerOnChild2.onCenter = CenterOnCheck;
			centerOnChild2.CenterOn(mapSelector.centerOn);

		}

		scrollView.centerOnChild.nextPageThreshold = 180f;
		// Jumps the scroll view straight to the chosen page by placing it at the negative of that
		// map's local x. For example, a map at x 1200 puts the scroll view at x -1200. maps must
		// hold an entry at mapId.
		scrollView.gameObject.transform.localPosition = new Vector3(-maps[mapId].gameObject.transform.localPosition.x, 0f, 0f);
		// Passing false keeps the slide sound from playing when the label is first set.
		UpdateLocationLabel(mapId, false);
		if (isNewMapUnlocked) {
			GameObject unlockAnim = NGUITools.AddChild(transform.parent.gameObject, prefabUnlockAnim);
			unlockAnim.SetActive(true);
			SndManager.Instance.PlayPadLock();
		}
	}

	/// <summary>
	/// Translates the key stored for mapId and shows it. The slide sound plays only when requested
	/// and only if the shown text actually changes, so re-centering on the same page stays silent.
	/// </summary>
	public void UpdateLocationLabel(int mapId, bool playMapSlide = true)
	{
		string newLocName = locationNames[mapId];
		newLocName = Localization.Get(newLocName);
		if (playMapSlide && !labelLocationName.text.Equals(newLocName)) {
			SndManager.Instance.PlayMapSlide();
		}
		labelLocationName.text = newLocName;
	}

	/// <summary>
	/// Called by UICenterOnChild when a page is centered. It matches the centered object against
	/// each selector's centerOn, turns that selector's toggle on, and refreshes the label. It hides
	/// the left arrow on the first page and the right arrow on the last. If no selector matches,
	/// page 0 is assumed.
	/// </summary>
	private void CenterOnCheck(GameObject centerOn)
	{
		int mapId = 0;
		for (int i = 0; i < mapSelectors.Length; i++) {
			if (centerOn.transform == mapSelectors[i].centerOn) {
				mapSelectors[i].GetComponent<UIToggle>().value = true;
				mapId = i;
				break;
			}
		}

		if (mapId >= 0 && mapId <= (locationNames.Length - 1)) {
			UpdateLocationLabel(mapId);
		}
		if (mapId == 0) {
			arrow_L.SetActive(false);
		} else {
			arrow_L.SetActive(true);
		}
		if (mapId == (mapSelectors.Length - 1)) {
			arrow_R.SetActive(false);
		} else {
			arrow_R.SetActive(true);
		}
	}

	/// <summary>
	/// Finds the current page through the maps list, not mapSelectors. IndexOf gives -1 when the
	/// centered object is not in maps; in that case the right arrow centers maps[0] and the left
	/// arrow does nothing.
	/// </summary>
	public void OnArrow_R()
	{
		GameObject centerOn = scrollView.centerOnChild.centeredObject;
		int mapId = maps.IndexOf(centerOn);
		if ((mapId) < (maps.Count - 1)) {
			scrollView.centerOnChild.CenterOn(maps[mapId + 1].transform);
		}
	}

	public void OnArrow_L()
	{
		GameObject centerOn = scrollView.centerOnChild.centeredObject;
		int mapId = maps.IndexOf(centerOn);
		if (mapId > 0) {
			scrollView.centerOnChild.CenterOn(maps[mapId - 1].transform);
		}
	}
}
