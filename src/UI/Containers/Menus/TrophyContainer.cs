/*
 * Runs the trophy room, with panels for friends, achievements, quests and multiplayer. Each Show
 * method hides the button row, opens its panel and tweens the character widget toward the midpoint
 * between the screen's left edge and the panel; each Hide method reverses this. Opening resets the
 * tween, shows the saved portrait, gates multiplayer by player level and starts a Photon
 * connection if needed. ShowMultiPlayer checks the magic items in inventory slots 2–4 and either
 * opens an info panel or goes straight to the PvP menu, which starts a room search.
 */
using UnityEngine;

public class TrophyContainer : TownRoomBaseContainer
{
	public GameObject containerPvPInfo;

	public GameObject containerFriends;
	public GameObject containerAchivs;
	public GameObject containerQuests;
	public GameObject containerMultiplayer;

	public UI2DSprite PlayerPhoto;

	public GameObject BtnBlock;
	public BoxCollider BtnMultiCollider;
	public TalkCloud talkCloud;
	public TweenPosition tweenPos;

	#region Local
	private bool anchorsCleaned;
	#endregion

	#region Local Cache
	/// <summary>
	/// Zero marks "not captured yet", so the base is read only on the first open, unless the widget
	/// really sits at the origin.
	/// </summary>
	private Vector3 baseCharPos = Vector3.zero;
	#endregion

	#region base
	public override void OpenContainer() {
		base.OpenContainer();

		HideMultiPlayer();
		HideContainerPvPInfo();
		containerPvPInfo.SetActive(false);

		var itemSprSet = Resources.Load<PlayerProfileSet>("SpriteSets/PlayerProfileSet");
		PlayerPhoto.sprite2D = itemSprSet.GetSpriteId(PersistenceData.Instance.SaveData.PlayerPortraitId, 2);

		// Stopping the tween and zeroing its factor keeps a forward play from earlier from
		// carrying on once the position is reset below.
		tweenPos.enabled = false;
		tweenPos.tweenFactor = 0f;

		if (!anchorsCleaned) {
			var font = tweenPos.GetComponent<UIWidget>();
			font.ResetAndUpdateAnchors();
			font.leftAnchor.target = null;
			font.rightAnchor.target = null;
			font.topAnchor.target = null;
			font.bottomAnchor.target = null;
			anchorsCleaned = true;
		}

		if (baseCharPos == Vector3.zero) {
			baseCharPos = tweenPos.cachedTransform.localPosition;
		}

		tweenPos.cachedTransform.localPosition = baseCharPos;

		// Reaching MULTI_MIN_LVL switches the king's line to "cloud_king_1", hides the blocker
		// over the button and enables its collider.
		var multiActive = PersistenceData.Instance.SaveData.PlyStats.Level >= Declarations.MULTI_MIN_LVL;
		string replica = Localization.Get("cloud_king_0");
		if (multiActive) {
			replica = Localization.Get("cloud_king_1");
		}
		BtnBlock.SetActive(!multiActive);
		BtnMultiCollider.enabled = multiActive;

		talkCloud.Open(replica);

		checkConnection();
	}

	/// <summary>
	/// Connects only when Photon is not connected and a NetworkManager exists in the scene.
	/// </summary>
	private void checkConnection(){
		if (!PhotonNetwork.connected) {
			var networkMgr = FindObjectOfType<NetworkManager>();
			if (networkMgr != null) {
				networkMgr.Connect();
			}
		}
	}

	public override void OnShowTalk() {
		base.OnShowTalk();
	}

	public override void OnHideDialog() {
		base.OnHideDialog();
	}

	public void ShowFriends() {
		buttonsContainer.SetActive(false);
		containerFriends.SetActive(true);

		float leftPanelEdge = NGUITools.GetRoot(gameObject).GetComponent<UIPanel>().GetSides(transform.parent)[0].x;
		float rightDialogMargin = containerFriends.GetComponent<UIWidget>().GetSides(transform.parent)[0].x;

		Vector3 centralishPosition = tweenPos.cachedTransform.localPosition;
		// For example, with the panel at -480 and the friends panel at 100, the midpoint is -190
		// and the offset makes it -220.
		centralishPosition.x = Mathf.Lerp(leftPanelEdge, rightDialogMargin, 0.5f) - 30;

		tweenPos.from = baseCharPos;
		tweenPos.to = centralishPosition;
		tweenPos.enabled = true;
		tweenPos.PlayForward();
	}

	public void HideFriends() {
		buttonsContainer.SetActive(true);
		containerFriends.SetActive(false);
		tweenPos.PlayReverse();
	}

	public void ShowAchiev() {
		buttonsContainer.SetActive(false);
		containerAchivs.SetActive(true);

		float leftPanelEdge = NGUITools.GetRoot(gameObject).GetComponent<UIPanel>().GetSides(transform.parent)[0].x;
		float rightDialogMargin = containerAchivs.GetComponent<UIWidget>().GetSides(transform.parent)[0].x;

		Vector3 centralishPosition = tweenPos.cachedTransform.localPosition;
		centralishPosition.x = Mathf.Lerp(leftPanelEdge, rightDialogMargin, 0.5f) - 30;

		tweenPos.from = baseCharPos;
		tweenPos.to = centralishPosition;
		tweenPos.enabled = true;
		tweenPos.PlayForward();
	}

	public void HideAchiev() {
		buttonsContainer.SetActive(true);
		containerAchivs.SetActive(false);
		tweenPos.PlayReverse();
	}

	public void ShowQuests() {
		buttonsContainer.SetActive(false);
		containerQuests.SetActive(true);

		float leftPanelEdge = NGUITools.GetRoot(gameObject).GetComponent<UIPanel>().GetSides(transform.parent)[0].x;
		float rightDialogMargin = containerQuests.GetComponent<UIWidget>().GetSides(transform.parent)[0].x;

		Vector3 centralishPosition = tweenPos.cachedTransform.localPosition;
		centralishPosition.x = Mathf.Lerp(leftPanelEdge, rightDialogMargin, 0.5f) - 30;

		tweenPos.from = baseCharPos;
		tweenPos.to = centralishPosition;
		tweenPos.enabled = true;
		tweenPos.PlayForward();
	}

	public void HideQuests() {
		buttonsContainer.SetActive(true);
		containerQuests.SetActive(false);
		tweenPos.PlayReverse();
	}

	/// <summary>
	/// Returns true when at least one of slots 2, 3 and 4 holds an item whose skill is missing or
	/// not marked useInMulti. Empty slots never cause true.
	/// </summary>
	private bool isMultiSkillAllow() {
		BackpackLogic BL = Holder.Instance.backpackLogic;
		bool mag1 = multiSkill(BL.GetInventoryItem(2));
		bool mag2 = multiSkill(BL.GetInventoryItem(3));
		bool mag3 = multiSkill(BL.GetInventoryItem(4));
		if (!mag1 || !mag2 || !mag3) {
			return true;
		}
		else {
			return false;
		}
	}

	/// <summary>
	/// An empty slot passes, an item with no preset skill fails, and otherwise the skill's
	/// useInMulti flag decides.
	/// </summary>
	private bool multiSkill(GameItem magicItem) {
		if (magicItem == null) {
            return true;
        }
        else {
            PlayerSkillBase skill = GameManager.Instance.playerSkillsPresets.GetSkill(magicItem.item.Id);
            if (skill != null) {
                return skill.useInMulti;
            }
            else {
                return false;
            }
        }
    }

	public void ShowMultiPlayer() {
		SndManager.Instance.PlayTapButton();
		checkConnection();
		// True leads to the info panel, where ClickContinue still opens the PvP menu and
		// ClickMagic goes to the mage.
		if (isMultiSkillAllow()) {
			ShowContainerPvPInfo();
		}
		else {
			OpenPvPMenu();
		} //выбор всех магий
	}
	public void ShowContainerPvPInfo(){
		containerPvPInfo.SetActive(true);
		HardwareButtonService.AddListener(HideContainerPvPInfo);
	}

	public void OpenPvPMenu() {
		buttonsContainer.SetActive(false);
		containerMultiplayer.SetActive(true);

        float leftPanelEdge = NGUITools.GetRoot(gameObject).GetComponent<UIPanel>().GetSides(transform.parent)[0].x;
		float rightDialogMargin = containerMultiplayer.GetComponent<UIWidget>().GetSides(transform.parent)[0].x;

		Vector3 centralishPosition = tweenPos.cachedTransform.localPosition;
		centralishPosition.x = Mathf.Lerp(leftPanelEdge, rightDialogMargin, 0.5f) - 60;

		tweenPos.from = baseCharPos;
		tweenPos.to = centralishPosition;
		tweenPos.enabled = true;
		tweenPos.PlayForward();

		// While searching, the back button both hides the menu and stops the search.
		HardwareButtonService.AddListener(HideMultiPlayer);

		HardwareButtonService.AddListener(ClickStopSearching);

		// Searching needs a ready connection, a lobby and a detailed state at or past JoinedLobby;
		// otherwise an error popup appears, the menu closes, the stop listener is dropped and the
		// room is left.
		if (PhotonNetwork.connectedAndReady && PhotonNetwork.lobby != null && PhotonNetwork.connectionStateDetailed >= ClientState.JoinedLobby) {
			//Connection is Ok
			var network = FindObjectOfType<NetworkManager>();
			network.StartFindRoom();
		}
		else {
			Holder.Instance.containerPopupMsg.Open("MultiError");
			// HideMultiPlayer removes only its own listener, so ClickStopSearching is removed on
			// the next line.
			HideMultiPlayer();
			HardwareButtonService.RemoveListener(ClickStopSearching);
			PhotonNetwork.LeaveRoom();
		}
	}

	public void HideMultiPlayer() {
		buttonsContainer.SetActive(true);
		containerMultiplayer.SetActive(false);
		tweenPos.PlayReverse();
		
		HardwareButtonService.RemoveListener(HideMultiPlayer);
	}

	public void ClickStopSearching() {
		SndManager.Instance.PlayTapButton();
		HideMultiPlayer();
		var network = FindObjectOfType<NetworkManager>();
		network.StopFindRoom();

		HardwareButtonService.RemoveListener(ClickStopSearching);
	}

	public void ClickContinue() {
		SndManager.Instance.PlayTapButton();
		// Closes the info panel and enters the PvP menu even though some equipped skill is not
		// marked for multiplayer.
		HideContainerPvPInfo();
		OpenPvPMenu();
	}

	public void HideContainerPvPInfo() {
		containerPvPInfo.SetActive(false);
		HardwareButtonService.RemoveListener(HideContainerPvPInfo);
	}

	public void ClickMagic() {
		SndManager.Instance.PlayTapButton();
		HideContainerPvPInfo();
		ContainerMapMenuLogic.Instance.OnTownMageBtnClick();
	}

	#endregion

	/// <summary>
	/// Drops the back button listeners that this room adds, guarded so it only runs in play mode.
	/// </summary>
	private void OnDisable() {
		if (Application.isPlaying) {
			HardwareButtonService.RemoveListener(HideMultiPlayer);
			HardwareButtonService.RemoveListener(ClickStopSearching);
			HardwareButtonService.RemoveListener(HideContainerPvPInfo);
			HardwareButtonService.RemoveListener(OnHideDialog);
		}
	}
}
