/*
 * Runs the town menu scene's UI. Awake hides every panel and refreshes its anchors. Start then
 * sizes the map pages, refreshes saved progress and picks either the intro path or the return
 * path, which decides which tutorial hooks run. Start also begins a once-a-second badge refresh
 * and a chain of startup popups. Each button handler closes everything through
 * ContainersSetActive, looks up a camera target in townElemsPosZooms by name, and moves the camera
 * through TownCameraControl. It plays the town fade and slides the bottom menu, and the shared
 * curTownElemPosZoom field records where the camera currently sits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene-wide singleton whose fields are wired in the inspector. Most handlers call SetActive or
/// GetComponent on these references directly, so each listed container and button must be assigned.
/// </summary>
public class ContainerMapMenuLogic : MonoBehaviourSingleton<ContainerMapMenuLogic> 
{
	public TweenAlpha townFadeTween;
	public DungeonsManager dungeonManager;
	public QuestPresetsSO questPresets;

    // LISTS //
    public List<TownElemPosZoom> townElemsPosZooms = new List<TownElemPosZoom>();
    /// <summary>
    /// Start indexes element 1 in the tutorial 6 branch, so the list needs at least two entries
    /// whenever that branch runs.
    /// </summary>
    public List<MapLock> mapLocks = new List<MapLock>();
    //---------//

	// Containers //
    public GameObject containerDiamondsShop;
    public GameObject containerChestsShop;
    public GameObject containerTown;
    public GameObject containerMage;
    public GameObject containerBlacksmith;
    public GameObject containerShop;
    public GameObject containerShopItems;
    public GameObject containerTawern;
    public GameObject containerBaker;
    public GameObject containerHero;
    public GameObject containerSettings;
    public GameObject containerTrophy;
    public GameObject containerTrophyFriends;
    public GameObject containerTrophyAchiev;
    public GameObject containerTrophyQuests;

    public ShopDiamondContainer shopDiamondContainer;
    public RateFacebookPopup RateFacebook;
    public GameObject KingIconNotify;

    public GameObject containerTalk;
    public GameObject viewMap;
    public GameObject containerLevelSelect;

    public GameObject containerBackpack; // Backpack
    public GameObject containerInventory; // Backpack

    // Blacksmith Containers //
    public BlacksmithLogic BlacksmithLogic;
    public BackpackLogic BackpackLogic;

    public GameObject blacksmithButtonsContainer;
    public GameObject blacksmithItems;
    public GameObject blacksmithUpgrade;
    public GameObject shopButtonsContainer;
    public GameObject mageButtonsContainer;
    public GameObject containerMageItems;
    public GameObject containerTavernItems;
    public GameObject tavernButtonsContainer;
    public GameObject monstersContainer;
    public GameObject notesContainer;
    public GameObject containerLanguages;
    ///////////////////

    public PopupItem popupItem;
    public PopupItemMagic popupItemMagic;
	//--------------//


	//HUD
	public GameObject menuHudBottom;
    public GameObject menuHudTop;
	public GameObject holdToSkip;
	public GameObject tapToPlay;

    // Bottom Buttons //
    public UIButton btnDiamondShop;
    public UIButton btnChestShop;
    public UIButton btnSettings;
    public UIButton btnTrophy;
    public UIButton btnHero;
    public UIButton btnMap;
    public UIButton btnTown;
    public UIButton btnTownBlacksmith;
    public UIButton btnTownShop;
    public UIButton btnTownMage;
    public UIButton btnTownBaker;
    public UIButton btnTownTawern;
    public UIButton btnTownKing;
    public UIToggle toggleArrowBottom;
	///////////////////

	public UIGrid mapGrid;
	public MapSelectorsContainer mapSelectorsContainer;
	public GameObject notifyBtnHero;
	public GameObject notifyBtnShop;
	public GameObject notifyBtnMage;
	/// <summary>
	/// -2 skips all tutorial startup in Start. A value of 0 or more forces that tutorial after the
	/// intro, but only on the intro path. The default -1 falls back to the saved tutorial flags.
	/// </summary>
	public int forceTutorialId = -1;

	/// <summary>
	/// Null means the camera is at the base town view. Room handlers set it to their target, and
	/// OnTownBtnClick clears it again. A second click on the same place compares equal here and
	/// opens the room without moving the camera.
	/// </summary>
	TownElemPosZoom curTownElemPosZoom = null;
	/// <summary>
	/// X targets for the bottom menu slide. ShowTownMenuBottom(true) moves it to -193.10, and
	/// ShowTownMenuBottom(false) moves it to -3.
	/// </summary>
	const float slideSize1 = -193.10f;
	const float slideSize2 = -3f;
	/// <summary>
	/// Last slide target chosen by ShowTownMenuBottom or ShowMap_BackFromLevel.
	/// </summary>
	float maxShowMenuBottom = slideSize2;
	

	#region INIT UI FUNCTIONS
    /// <summary>
    /// Runs before Start, so everything is hidden before Start decides what to show.
    /// ContainersSetActive also closes popups through Holder.Instance, so Holder's singleton must
    /// already be reachable at this point.
    /// </summary>
    void Awake()
    {
		// Fallback search includes inactive children, because the selectors may sit under a hidden
		// panel.
		if(mapSelectorsContainer == null)
		{
			mapSelectorsContainer = GetComponentInChildren<MapSelectorsContainer>(true);
		}

		if(notifyBtnHero != null)
		{
			notifyBtnHero.SetActive(false);
		}

		if(notifyBtnShop != null)
		{
			notifyBtnShop.SetActive(false);
		}

		if(notifyBtnMage != null)
		{
			notifyBtnMage.SetActive(false);
		}

        //**********************************************************//
        ContainersSetActive();
        // Recomputes the NGUI anchor layout of each panel root while it is hidden, so its anchored
        // size matches the current screen when it is first shown.
        containerTavernItems.GetComponent<UIWidget>().ResetAndUpdateAnchors();
        containerTalk.transform.Find("Frame").GetComponent<UIWidget>().ResetAndUpdateAnchors();
        blacksmithItems.GetComponent<UIWidget>().ResetAndUpdateAnchors();
        containerShopItems.GetComponent<UIWidget>().ResetAndUpdateAnchors();
        containerMageItems.GetComponent<UIWidget>().ResetAndUpdateAnchors();
        blacksmithUpgrade.GetComponent<UIWidget>().ResetAndUpdateAnchors();

        containerTrophyFriends.GetComponent<UIWidget>().ResetAndUpdateAnchors();
        containerTrophyAchiev.GetComponent<UIWidget>().ResetAndUpdateAnchors();
        containerTrophyQuests.GetComponent<UIWidget>().ResetAndUpdateAnchors();

    }

    void Start()
    {
		// The tutorial-disable button is pointless once tutorials are off, so it is hidden.
		if(btnDisableTut && GameManager.Instance.disableTutorials)
		   btnDisableTut.SetActive(false);

        // Clears forcePick on every skill preset each time the town scene starts.
        List<PlayerSkillBase> allSkills = GameManager.Instance.playerSkillsPresets.GetAllSkills();
        for (int i = 0; i < allSkills.Count; i++)
            allSkills[i].forcePick = false;

        // Each map page is stretched to the scroll panel's visible width, and the grid cell uses
        // the same width. For example, a view 1280 wide gives every page width 1280 and cellWidth
        // 1280, so one page fills the view. Anchors are updated first so GetViewSize reports the
        // current screen.
        mapGrid.GetComponent<UIPanel>().ResetAndUpdateAnchors();
        int curSize = (int)mapGrid.GetComponent<UIPanel>().GetViewSize().x;
		for(int i=0; i<mapGrid.transform.childCount;i++)
		{
            UI2DSprite mapChild = mapGrid.transform.GetChild(i).GetComponent<UI2DSprite>();

            mapChild.width = curSize;

            // The lock overlay's black widget is resized to cover the whole page. Its collider is
            // rebuilt because a widget collider keeps its old size until updated.
            MapLock mapChildLock = mapChild.GetComponentInChildren<MapLock>(true);
            if(mapChildLock)
            {
                mapChildLock.widgetBlack.width = mapChild.width;
                mapChildLock.widgetBlack.height = mapChild.height;
                NGUITools.UpdateWidgetCollider(mapChildLock.widgetBlack.gameObject, true);
            }
            NGUITools.UpdateWidgetCollider(mapChild.gameObject, true);
        }
        mapGrid.cellWidth = curSize;
        mapGrid.Reposition();
		// Reposition lays out the pages with the new cellWidth. ResetPosition then scrolls back to
		// the start.
		mapGrid.GetComponent<UIScrollView>().ResetPosition();

		holdToSkip.SetActive(false);
		tapToPlay.SetActive(false);

		// Backpack initialization runs only once across scene loads, guarded by wasInit.
		if(!BackpackLogic.wasInit)
			BackpackLogic.Initialize();

	    // Refresh Saves
		MonoBehaviourSingleton<PersistenceData>.Instance.RefreshSaveStarsUnlocked(dungeonManager, questPresets);

        KingIconNotify.SetActive(false);
        // The King badge shows when the player level has reached MULTI_MIN_LVL and MultiTutState
        // is still 0. OnTownKingBtnClick sets the state to 1 and saves, so the badge stays visible
        // until the first King visit.
        if (MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.Level >= Declarations.MULTI_MIN_LVL
            && MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.MultiTutState == 0)
        {
            KingIconNotify.SetActive(true);
        }

        // Purchase restore runs only on later visits to this scene, not on the first one.
        if (!GameManager.Instance.isFirstTimeTownScene)
        {
			//Refresh IAP Purchases, to check Ad Free IAP
            IAPurchase.Instance.RestoreIAP();
        }

		//Intro / FirstTime Start Gameplay
		if(GameManager.Instance.isFirstTimeTownScene || GameManager.Instance.playIntro)
		{
            MonoBehaviourSingleton<SndManager>.Instance.PlayTheme(SndManager.THEME_TYPE.INTRO, 1f);
            MonoBehaviourSingleton<SndManager>.Instance.PlayTheme(SndManager.THEME_TYPE.INTRO_MUSIC, 0.5f);

            MonoBehaviourSingleton<IntroScenesManager>.Instance.Initialize();
			
			// A forceTutorialId of -2, or the global disable flag, skips every tutorial hook.
			if(forceTutorialId != -2 && !GameManager.Instance.disableTutorials)
			{
				// Start Tutorial Intro
				if(forceTutorialId >= 0)
				{
					// GetTutororial can return null here, in which case nothing is queued.
					TutorialBase tutorialToStart = MonoBehaviourSingleton<Holder>.Instance.GetTutororial(forceTutorialId);
					if(tutorialToStart != null)
					{
                        MonoBehaviourSingleton<IntroScenesManager>.Instance.onFinishIntro = () =>
                        {
							tutorialToStart.StartTutorial();
                        };
					}
                }
				else
				{
					// Saved tutorial flags select the step. If flag 0 is unset, tutorial 0 runs.
					// Otherwise, if flag 2 is set and flag 4 is not, tutorial 4 runs.
					TutorialBase tutorialToStart = null;
					if(!PersistenceData.Instance.GetTutorial(0)) // First
					{
						tutorialToStart = Holder.Instance.GetTutororial(0);
                        MonoBehaviourSingleton<IntroScenesManager>.Instance.onFinishIntro = () =>
                        {
                            tutorialToStart.StartTutorial();
                        };
                    }
					else
					if(PersistenceData.Instance.GetTutorial(2) && !PersistenceData.Instance.GetTutorial(4)) // after first dungeon finished
					{
						tutorialToStart = Holder.Instance.GetTutororial(4);
                        MonoBehaviourSingleton<IntroScenesManager>.Instance.onFinishIntro = () =>
                        {
                            tutorialToStart.StartTutorial();
                        };
					}

					// Once flag 4 is set and flag 3 is not, an info frame with localization key
					// "tutorial_23" is queued. Accepting it destroys the frame and saves flag 3,
					// so it never appears again.
					if(PersistenceData.Instance.GetTutorial(4) && !PersistenceData.Instance.GetTutorial(3))
					{
						MonoBehaviourSingleton<IntroScenesManager>.Instance.onFinishIntro = () =>
                        {
							FrameInfoText frameTutTxt = Holder.Instance.AddFrameInfoText(Localization.Get("tutorial_23"), Holder.Instance.overlayLayer, new Vector3(0,0,0), 180, 95);
							frameTutTxt.SetOnClickAcceptBtn(true, () =>
							{
                                Destroy(frameTutTxt.gameObject);
								PersistenceData.Instance.SaveTutorial(3, true);
							});
							frameTutTxt.SetOnClickBG(true, null);
                        };
					}

					// Picks the boss level with the lowest LevelNumber on map index 1. For
					// example, bosses numbered 10 and 5 yield 5. If that level is unlocked, an
					// arrow points at the mage button and is removed on click. Either way,
					// clicking the mage button starts tutorial 6.
					if(PersistenceData.Instance.GetTutorial(4) && !PersistenceData.Instance.GetTutorial(6)) // after first mage start
					{
						tutorialToStart = Holder.Instance.GetTutororial(6);

						MapLock mapLock = mapLocks[1];

						LevelSelectPosition[] levels = mapSelectorsContainer.maps[1].GetComponentsInChildren<LevelSelectPosition>(true);
						LevelSelectPosition levelCheck = null;
						for(int i=0; i<levels.Length; i++)
						{
							if(levels[i].IsBoss)
							{
								if(levelCheck == null || levelCheck.LevelNumber > levels[i].LevelNumber)
								{
									levelCheck = levels[i];
								}
							}
						}

                        MonoBehaviourSingleton<IntroScenesManager>.Instance.onFinishIntro = () =>
                        {
							if(!levelCheck.IsLocked())
							{
								GameObject pointer = Holder.Instance.AddPointerArrow(btnTownMage.gameObject, new Vector3(0, 0, 0), -90);
								pointer.transform.localPosition = Vector3.zero;
								Helpers.SetDepths(pointer, 110, true);

								Helpers.AddActionToButton(btnTownMage, () => {
									if(pointer)
									{
										Destroy(pointer);
									}

									tutorialToStart.StartTutorial();
								}, true, -1);
							}
							else
							{
								Helpers.AddActionToButton(btnTownMage, () => {
									tutorialToStart.StartTutorial();
								}, true, -1);
							}							
                        };
					}
				}
			}
			
			// Clearing both flags sends every later load of this scene down the else branch.
			GameManager.Instance.isFirstTimeTownScene = false;
			GameManager.Instance.playIntro = false;
        }
		else // Not First TIme
		{
			// Return path. A currentDungeonLevelNumber of 0 or more means the player just left a
			// level, so it is reset to -1 and the map is shown; otherwise the town view opens.
			MonoBehaviourSingleton<SndManager>.Instance.PlayTheme(SndManager.THEME_TYPE.MENU, 1f);

			if(GameManager.Instance.currentDungeonLevelNumber >= 0)
			{
				GameManager.Instance.currentDungeonLevelNumber = -1;
                ShowMap_BackFromLevel();
			}
			else
			{
				OnTownBtnClick();
			}
			
			// Same flag checks as the intro path, but they run immediately with no onFinishIntro.
			// Here the tutorial_23 frame and the tutorial 6 hooks can both appear in the same
			// load.
			if(forceTutorialId != -2 && !GameManager.Instance.disableTutorials)
			{
				TutorialBase tutorialToStart = null;
				if(!PersistenceData.Instance.GetTutorial(0)) // First
				{
					tutorialToStart = Holder.Instance.GetTutororial(0);
					tutorialToStart.StartTutorial();
				}
				else if(PersistenceData.Instance.GetTutorial(2) && !PersistenceData.Instance.GetTutorial(4)) // after first dungeon finished
				{
					tutorialToStart = Holder.Instance.GetTutororial(4);
					tutorialToStart.StartTutorial();
				}

				if(PersistenceData.Instance.GetTutorial(4) && !PersistenceData.Instance.GetTutorial(3))
				{
					var frameTutTxt = Holder.Instance.AddFrameInfoText(Localization.Get("tutorial_23"), Holder.Instance.overlayLayer, new Vector3(0,0,0), 180, 95);
					frameTutTxt.SetOnClickAcceptBtn(true, () =>
					{
						Destroy(frameTutTxt.gameObject);
						PersistenceData.Instance.SaveTutorial(3, true);
					});
					frameTutTxt.SetOnClickBG(true, null);
				}

				if(PersistenceData.Instance.GetTutorial(4) && !PersistenceData.Instance.GetTutorial(6)) // after first mage start
				{
					tutorialToStart = Holder.Instance.GetTutororial(6);

					MapLock mapLock = mapLocks[1];

					LevelSelectPosition[] levels = mapSelectorsContainer.maps[1].GetComponentsInChildren<LevelSelectPosition>(true);
					LevelSelectPosition levelCheck = null;
					for(int i=0; i<levels.Length; i++)
					{
						if(levels[i].IsBoss)
						{
							if(levelCheck == null || levelCheck.LevelNumber > levels[i].LevelNumber)
							{
								levelCheck = levels[i];
							}
						}
					}
					
					// Same lowest-numbered boss check as the intro path, then the same
					// pointer-or-direct hook on the mage button.
					if(!levelCheck.IsLocked())
					{
						GameObject pointer = Holder.Instance.AddPointerArrow(btnTownMage.gameObject, new Vector3(0, 0, 0), -90);
						pointer.transform.localPosition = Vector3.zero;
						Helpers.SetDepths(pointer, 110, true);

						Helpers.AddActionToButton(btnTownMage, () => {
							if(pointer)
							{
								Destroy(pointer);
							}

							tutorialToStart.StartTutorial();
						}, true, -1);

						// When neither the mage room nor the town view is open, for example after
						// returning to the map from a level, a second arrow on the town button
						// leads the player there first. It is removed when that button is pressed.
						if(!containerMage.activeSelf && !containerTown.activeSelf)
						{
							GameObject pointer2 = Holder.Instance.AddPointerArrow(btnTown.gameObject, new Vector3(0, 0, 0), -90);
							pointer2.transform.localPosition = Vector3.zero;
							Helpers.SetDepths(pointer2, 110, true);

							Helpers.AddActionToButton(btnTown, () => {
								if(pointer2)
								{
									Destroy(pointer2);
								}
							}, true, -1);
						}
					}
					else
					{
						Helpers.AddActionToButton(btnTownMage, () => {
							tutorialToStart.StartTutorial();
						}, true, -1);
					}							
				}
			}

		}

		// Mage slots are set up once, guarded by the container's wasInit.
		if(!containerHero.GetComponent<HeroContainer>().wasInit)
		{
			containerHero.GetComponent<HeroContainer>().InitMageSlots();
		}

		// Stopping by name before starting keeps a single badge loop running. Both calls use the
		// method's name as a string, so renaming the coroutine breaks them.
		StopCoroutine("UpdateNotify_Corutine");
		StartCoroutine("UpdateNotify_Corutine");

        // Start LocalPushNotify
        Invoke("StartNotifications", 2f);

        // Try Open Popup VIPPackBuy
        bool isOpenVipPack = MonoBehaviourSingleton<Holder>.Instance.vipPackPopup.TestOpenPopup();
        if (!isOpenVipPack)
        {
            bool isOpenRateFB = RateFacebook.OpenPopup();

            //try start open chests
            if (!isOpenRateFB)
            {
                GameManager.Instance.StartChestCorutine();
            }
        }
        }

	/// <summary>
	/// Target of the string Invoke in Start, so its name must stay in step with that call.
	/// </summary>
	void StartNotifications()
	{
		ASingleton<LocalPushNotify>.Instance.ScheduleDays();
	}

	/// <summary>
	/// Refreshes all three badges once a second for as long as this behaviour runs coroutines.
	/// </summary>
	IEnumerator UpdateNotify_Corutine()
	{
		while(true)
		{
			UpdateNotifyBtnHero();
			UpdateNotifyBtnShop();
			UpdateNotifyBtnMage();

			yield return new WaitForSeconds(1);
		}
	}

	/// <summary>
	/// The hero badge is on when there are stat points to spend or any backpack chest reports
	/// completed. The loop stops at the first completed chest.
	/// </summary>
	public void UpdateNotifyBtnHero()
	{
		bool showHero = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.PointsToSpend > 0;

        BackpackLogic backpackLogic = MonoBehaviourSingleton<Holder>.Instance.backpackLogic;
		List<GameItem> chests = backpackLogic.GetChestsGameItems();
		bool showChests = false;

		for(int i=0; i<chests.Count; i++)
		{
			GameItem chest = chests[i];
			if(chest.IsChestCompleted())
			{
				showChests = true;
				break;
			}
		}

		if(showHero || showChests)
		{
			notifyBtnHero.SetActive(true);
		}
		else
		{
			notifyBtnHero.SetActive(false);
		}
	}

	public void UpdateNotifyBtnMage()
	{
		// FixCurrentUnlockSpell runs before the saved unlock fields are read, so the check below
		// sees its result.
		MonoBehaviourSingleton<PersistenceData>.Instance.FixCurrentUnlockSpell();

		// The badge is hidden while currentMagicUnlockId is above 0 or the unlock time is still
		// DateTime.MinValue. It is shown only when the id is 0 or less and a time has been set.
		if(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.currentMagicUnlockId > 0 ||
			MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.currentMagicUnlockTime == DateTime.MinValue)
		{
			notifyBtnMage.SetActive(false);
		}
		else
		{
			notifyBtnMage.SetActive(true);
		}
	}

	/// <summary>
	/// Shop badge logic.
	/// </summary>
	public void UpdateNotifyBtnShop()
	{
		List<ItemShopTimeData> mItemShopTimeData = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.itemsShopTimeDatas;
		
		// With saved shop items, the badge turns on once the expiration time has passed. The cast
		// truncates toward zero, so 0.6 s remaining becomes 0 and the badge already shows. An
		// expiration 30 s in the past gives -30, which also shows it.
		if(mItemShopTimeData.Count > 0)
		{
			DateTime itemsShopExpirationTime = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.itemsShopExpirationTime;
			TimeSpan ts = itemsShopExpirationTime - DateTime.Now;
			int secRefreshTime = (int)ts.TotalSeconds;

			if(secRefreshTime <= 0)
			{
				notifyBtnShop.SetActive(true);
			}
			else
			{
				notifyBtnShop.SetActive(false);
			}
		}
		else
		{
			// With no saved shop items, the badge turns on after tutorial 2 or when tutorials are
			// disabled. Otherwise it is left as it was; Awake starts it hidden.
			bool didShopTutor = MonoBehaviourSingleton<PersistenceData>.Instance.GetTutorial(2) || GameManager.Instance.disableTutorials;

			if(didShopTutor)
			{
				notifyBtnShop.SetActive(true);
			}
		}
	}


	/// <summary>
	/// Both branches run the 0.25 s bottom-menu tween. With false, from is -193.10 and to is the
	/// current x, and reversing from factor 1 slides from the current x back to -193.10. With true,
	/// it slides from the current x to -351.3, starting 60% of the way along.
	/// </summary>
	public void HideMenuBottom(bool show)
	{
		Debug.Log("Tween");
		TweenPosition tweenPosBottom = menuHudBottom.GetComponent<TweenPosition>();
		
		if(!show)
		{
			tweenPosBottom.from.x = slideSize1;
			tweenPosBottom.to.x = tweenPosBottom.transform.localPosition.x;
			tweenPosBottom.duration = 0.25f;
			tweenPosBottom.tweenFactor = 1f;
			tweenPosBottom.PlayReverse();
		}
		else
		{
			tweenPosBottom.from.x = tweenPosBottom.transform.localPosition.x;
			tweenPosBottom.to.x = -351.3f;
			tweenPosBottom.duration = 0.25f;
			tweenPosBottom.tweenFactor = 0.6f;
			tweenPosBottom.PlayForward();
		}
	}

	/// <summary>
	/// True targets slideSize1 (-193.10) and false targets slideSize2 (-3). The 0.5 s tween starts
	/// at the current x with factor 0, so it animates from wherever the menu stands.
	/// </summary>
	public void ShowTownMenuBottom(bool show)
	{
		TweenPosition tweenPosBottom = menuHudBottom.GetComponent<TweenPosition>();
		
		if(show)
		{
			maxShowMenuBottom = slideSize1;
		}
		else
		{
			maxShowMenuBottom = slideSize2;
		}

		tweenPosBottom.duration = 0.5f;
		tweenPosBottom.from.x = tweenPosBottom.transform.localPosition.x;
		tweenPosBottom.to.x = maxShowMenuBottom;
		tweenPosBottom.tweenFactor = 0f;

		tweenPosBottom.PlayForward();
	}

	public void ToggleMenuBottom() {
	}

	/// <summary>
	/// The default false hides every panel. True activates the same set. The trophy container's
	/// search is stopped before it is hidden, and only if it was active. The enemy stats, note
	/// popup and magic item popup close whatever value is passed, while popupItem receives the
	/// value.
	/// </summary>
	void ContainersSetActive(Boolean value = false)
	{
		containerDiamondsShop.SetActive(value);
		containerChestsShop.SetActive(value);
		//***************************//
		containerTown.SetActive(value);
		containerMage.SetActive(value);
		containerBlacksmith.SetActive(value);
		containerShop.SetActive(value);
		containerTawern.SetActive(value);
        containerBaker.SetActive(value);

        viewMap.SetActive(value);
		containerLevelSelect.SetActive(value);
		//***************************//
		containerHero.SetActive(value);
		containerInventory.SetActive(value); // Backpack

		containerBackpack.SetActive(value);

		blacksmithButtonsContainer.SetActive(value);
		blacksmithItems.SetActive(value);
		containerTalk.SetActive(value);
		shopButtonsContainer.SetActive(value);
		containerShopItems.SetActive(value);
		mageButtonsContainer.SetActive(value);
		containerMageItems.SetActive(value);
		containerTavernItems.SetActive(value);
		tavernButtonsContainer.SetActive(value);
		monstersContainer.SetActive(value);
		notesContainer.SetActive(value);
		blacksmithUpgrade.SetActive(value);
		containerSettings.SetActive(value);
		containerLanguages.SetActive(value);
        if (containerTrophy.gameObject.activeSelf)
        {
            containerTrophy.GetComponent<TrophyContainer>().ClickStopSearching();
        }
		containerTrophy.SetActive(value);
		containerTrophyFriends.SetActive(value);
		containerTrophyAchiev.SetActive(value);
		containerTrophyQuests.SetActive(value);

		Holder.Instance.enemyStatsContainer.Close();
		Holder.Instance.containerPopupNote.ClosePopup();
		popupItem.SetOpen(value);
        popupItemMagic.Close();
    }

	/// <summary>
	/// Moves the camera instantly to the "map" target, fades the town instantly over 0.7 s, slides
	/// the menu to -193.10 and opens the diamond shop. curTownElemPosZoom becomes the map target,
	/// so a later room click takes the "from another place" branch.
	/// </summary>
	public void OnDiamondsShopClick()
	{
		ContainersSetActive(false);
		containerDiamondsShop.SetActive(true);
		btnDiamondShop.GetComponent<UIToggle>().value = true;
		TownElemPosZoom elemToMoveTo = townElemsPosZooms.Find((TownElemPosZoom e) => {
			return e.name.ToLower().Contains("map");
		});

        curTownElemPosZoom = elemToMoveTo;

        MonoBehaviourSingleton<TownCameraControl>.Instance.CamMoveZoom(elemToMoveTo.transf.position,
		                                                               elemToMoveTo.destZoom,
		                                                               () => {}, true);

		PlayTownTweenFade(0.7f, true);

		ShowTownMenuBottom(true);
		shopDiamondContainer.Open();
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
	}

	/// <summary>
	/// Same camera, fade and menu steps as the diamond shop, but it only activates the chests
	/// container, with no Open call.
	/// </summary>
	public void OnChestsShopClick()
	{
		ContainersSetActive(false);
		containerChestsShop.SetActive(true);
		btnChestShop.GetComponent<UIToggle>().value = true;

		TownElemPosZoom elemToMoveTo = townElemsPosZooms.Find((TownElemPosZoom e) => {
			return e.name.ToLower().Contains("map");
		});
		
		curTownElemPosZoom = elemToMoveTo;

		MonoBehaviourSingleton<TownCameraControl>.Instance.CamMoveZoom(elemToMoveTo.transf.position,
		                                                               elemToMoveTo.destZoom,
		                                                               () => {}, true);

		PlayTownTweenFade(0.7f, true);

		ShowTownMenuBottom(true);
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
	}

	/// <summary>
	/// Returns to the base town view. The zoom-out and reverse fade run only when the camera was at
	/// a place, so repeated town clicks do not replay them.
	/// </summary>
	public void OnTownBtnClick()
	{
		ContainersSetActive(false);
		ShowTownMenuBottom(false);
		containerTown.SetActive(true);
		btnTown.GetComponent<UIToggle>().value = true;

		if(curTownElemPosZoom != null)
		{
            curTownElemPosZoom = null;
			MonoBehaviourSingleton<TownCameraControl>.Instance.ZoomOut(null, false);
			PlayTownTweenFadeReverse(0.6f);
		}

		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
	}

    /// <summary>
    /// Resets the camera to the base position instantly and reverses the fade, but leaves
    /// curTownElemPosZoom unchanged.
    /// </summary>
    public void OnTownTrophyBtnClick()
    {
        ContainersSetActive(false);
        containerTrophy.GetComponent<TownRoomBaseContainer>().OpenContainer();
        btnTrophy.GetComponent<UIToggle>().value = true;

        MonoBehaviourSingleton<TownCameraControl>.Instance.ResetBaseZoomPosInstant();
        PlayTownTweenFadeReverse(1f, true);

        ShowTownMenuBottom(true);
        MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
    }

	/// <summary>
	/// Shared pattern of the room handlers. If the target exists and differs from the current one,
	/// the camera moves there and the room opens in the camera callback, so it appears once the
	/// camera arrives.
	/// </summary>
	public void OnTownBlacksmithBtnClick()
	{
		ContainersSetActive(false);

		TownElemPosZoom elemToMoveTo = townElemsPosZooms.Find((TownElemPosZoom e) => {
			return e.name.ToLower().Contains("blacksmith");
		});
		
		if(elemToMoveTo != null && curTownElemPosZoom != elemToMoveTo)
		{
			// The current target is treated as "another place" when it is set and its name lacks
			// "town". This check is case-sensitive, unlike the lowercase lookup. In that case the
			// camera jump and fade are instant; coming from town they animate. The blacksmith uses
			// a 1 s fade here, while the other rooms use 0.7 s.
			if(curTownElemPosZoom != null && !curTownElemPosZoom.name.Contains("town")) // from another place
			{
				MonoBehaviourSingleton<TownCameraControl>.Instance.CamMoveZoom(elemToMoveTo.transf.position,
				                                                               elemToMoveTo.destZoom,
				                                                               () => {
					containerBlacksmith.GetComponent<TownRoomBaseContainer>().OpenContainer();
				}, true);

				PlayTownTweenFade(1f, true);
			}
			else // from town
			{
				MonoBehaviourSingleton<TownCameraControl>.Instance.CamMoveZoom(elemToMoveTo.transf.position,
				                                                               elemToMoveTo.destZoom,
				                                                               () => {
					containerBlacksmith.GetComponent<TownRoomBaseContainer>().OpenContainer();
				}, false);
				PlayTownTweenFade(0.7f, false);
			}
			
			curTownElemPosZoom = elemToMoveTo;
		}
		else
		{
			// The target is missing or already current, so the room opens at once without moving
			// the camera.
			containerBlacksmith.GetComponent<TownRoomBaseContainer>().OpenContainer();
		}

		btnTownBlacksmith.GetComponent<UIToggle>().value = true;
		ShowTownMenuBottom(false);
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
	}

	/// <summary>
	/// Same flow as the blacksmith handler, targeting the "shop" element and the shop container.
	/// </summary>
	public void OnTownShopBtnClick()
	{
		ContainersSetActive(false);
		
		TownElemPosZoom elemToMoveTo = townElemsPosZooms.Find((TownElemPosZoom e) => {
			return e.name.ToLower().Contains("shop");
		});
		
		if(elemToMoveTo != null && curTownElemPosZoom != elemToMoveTo)
		{
			if(curTownElemPosZoom != null && !curTownElemPosZoom.name.Contains("town")) // from another place
			{
				MonoBehaviourSingleton<TownCameraControl>.Instance.CamMoveZoom(elemToMoveTo.transf.position,
				                                                               elemToMoveTo.destZoom,
				                                                               () => {
					containerShop.GetComponent<TownRoomBaseContainer>().OpenContainer();
				}, true);

				PlayTownTweenFade(0.7f, true);
			}
			else // from town
			{
				MonoBehaviourSingleton<TownCameraControl>.Instance.CamMoveZoom(elemToMoveTo.transf.position,
				                                                               elemToMoveTo.destZoom,
				                                                               () => {
					containerShop.GetComponent<TownRoomBaseContainer>().OpenContainer();
				}, false);

				PlayTownTweenFade(0.7f, false);
			}
			
			curTownElemPosZoom = elemToMoveTo;
		}
		else
		{
			containerShop.GetComponent<TownRoomBaseContainer>().OpenContainer();
		}

		btnTownShop.GetComponent<UIToggle>().value = true;
		ShowTownMenuBottom(false);
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
	}

	/// <summary>
	/// Same flow, targeting the "mage" element and the mage container.
	/// </summary>
	public void OnTownMageBtnClick()
	{
		ContainersSetActive(false);
		
		TownElemPosZoom elemToMoveTo = townElemsPosZooms.Find((TownElemPosZoom e) => {
			return e.name.ToLower().Contains("mage");
		});
		
		if(elemToMoveTo != null && curTownElemPosZoom != elemToMoveTo)
		{
			if(curTownElemPosZoom != null && !curTownElemPosZoom.name.Contains("town")) // from another place
			{
				MonoBehaviourSingleton<TownCameraControl>.Instance.CamMoveZoom(elemToMoveTo.transf.position,
				                                                               elemToMoveTo.destZoom,
				                                                               () => {
					containerMage.GetComponent<TownRoomBaseContainer>().OpenContainer();
				}, true);

				PlayTownTweenFade(0.7f, true);
			}
			else // from town
			{
				MonoBehaviourSingleton<TownCameraControl>.Instance.CamMoveZoom(elemToMoveTo.transf.position,
				                                                               elemToMoveTo.destZoom,
				                                                               () => {
					containerMage.GetComponent<TownRoomBaseContainer>().OpenContainer();
				}, false);
				PlayTownTweenFade(0.7f, false);
			}
			
			curTownElemPosZoom = elemToMoveTo;
		}
		else
		{
			containerMage.GetComponent<TownRoomBaseContainer>().OpenContainer();
		}

		btnTownMage.GetComponent<UIToggle>().value = true;
		ShowTownMenuBottom(false);
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
	}

	/// <summary>
	/// Same flow, targeting the "baker" element and the baker container.
	/// </summary>
	public void OnTownBakerBtnClick()
	{
        ContainersSetActive(false);

        TownElemPosZoom elemToMoveTo = townElemsPosZooms.Find((TownElemPosZoom e) => {
            return e.name.ToLower().Contains("baker");
        });

        if (elemToMoveTo != null && curTownElemPosZoom != elemToMoveTo)
        {
            if (curTownElemPosZoom != null && !curTownElemPosZoom.name.Contains("town")) // from another place
            {
                MonoBehaviourSingleton<TownCameraControl>.Instance.CamMoveZoom(elemToMoveTo.transf.position,
                                                                               elemToMoveTo.destZoom,
                                                                               () => {
                                                                                   containerBaker.GetComponent<TownRoomBaseContainer>().OpenContainer();
                                                                               }, true);

                PlayTownTweenFade(0.7f, true);
            }
            else // from town
            {
                MonoBehaviourSingleton<TownCameraControl>.Instance.CamMoveZoom(elemToMoveTo.transf.position,
                                                                               elemToMoveTo.destZoom,
                                                                               () => {
                                                                                   containerBaker.GetComponent<TownRoomBaseContainer>().OpenContainer();
                                                                               }, false);
                PlayTownTweenFade(0.7f, false);
            }

            curTownElemPosZoom = elemToMoveTo;
        }
        else
        {
            containerBaker.GetComponent<TownRoomBaseContainer>().OpenContainer();
        }

        btnTownBaker.GetComponent<UIToggle>().value = true;
        ShowTownMenuBottom(false);
        MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
    }

    /// <summary>
    /// Clears the King badge on first visit and saves MultiTutState 1, which stops Start from
    /// showing the badge again. It then opens the trophy container at the "king" target and, unlike
    /// the other rooms, leaves the bottom menu where it is.
    /// </summary>
    public void OnTownKingBtnClick()
    {
        ContainersSetActive(false);

        if (KingIconNotify.activeSelf)
        {
            KingIconNotify.SetActive(false);
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.MultiTutState = 1;
            MonoBehaviourSingleton<PersistenceData>.Instance.Save();
        }

		TownElemPosZoom elemToMoveTo = townElemsPosZooms.Find((TownElemPosZoom e) => {
			return e.name.ToLower().Contains("king");
		});
		
		if(elemToMoveTo != null && curTownElemPosZoom != elemToMoveTo)
		{
			if(curTownElemPosZoom != null && !curTownElemPosZoom.name.Contains("town")) // from another place
			{
				MonoBehaviourSingleton<TownCameraControl>.Instance.CamMoveZoom(elemToMoveTo.transf.position,
				                                                               elemToMoveTo.destZoom,
				                                                               () => {
					containerTrophy.GetComponent<TownRoomBaseContainer>().OpenContainer();
				}, true);

				PlayTownTweenFade(0.7f, true);
			}
			else // from town
			{
				MonoBehaviourSingleton<TownCameraControl>.Instance.CamMoveZoom(elemToMoveTo.transf.position,
				                                                               elemToMoveTo.destZoom,
				                                                               () => {
					containerTrophy.GetComponent<TownRoomBaseContainer>().OpenContainer();
				}, false);
				PlayTownTweenFade(0.7f, false);
			}
			
			curTownElemPosZoom = elemToMoveTo;
		}
		else
		{
			containerTrophy.GetComponent<TownRoomBaseContainer>().OpenContainer();
		}

		btnTownKing.GetComponent<UIToggle>().value = true;
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
	}

	/// <summary>
	/// Same flow, targeting the "tawern" element and the tavern container.
	/// </summary>
	public void OnTownTawernBtnClick()
	{
		ContainersSetActive(false);
		
		TownElemPosZoom elemToMoveTo = townElemsPosZooms.Find((TownElemPosZoom e) => {
			return e.name.ToLower().Contains("tawern");
		});
		
		if(elemToMoveTo != null && curTownElemPosZoom != elemToMoveTo)
		{
			if(curTownElemPosZoom != null && !curTownElemPosZoom.name.Contains("town")) // from another place
			{
				MonoBehaviourSingleton<TownCameraControl>.Instance.CamMoveZoom(elemToMoveTo.transf.position,
				                                                               elemToMoveTo.destZoom,
				                                                               () => {
					containerTawern.GetComponent<TownRoomBaseContainer>().OpenContainer();
				}, true);

				PlayTownTweenFade(0.7f, true);
			}
			else // from town
			{
				MonoBehaviourSingleton<TownCameraControl>.Instance.CamMoveZoom(elemToMoveTo.transf.position,
				                                                               elemToMoveTo.destZoom,
				                                                               () => {
					containerTawern.GetComponent<TownRoomBaseContainer>().OpenContainer();
				}, false);
				PlayTownTweenFade(0.7f, false);
			}
			
			curTownElemPosZoom = elemToMoveTo;
		}
		else
		{
			containerTawern.GetComponent<TownRoomBaseContainer>().OpenContainer();
		}

		btnTownTawern.GetComponent<UIToggle>().value = true;
		ShowTownMenuBottom(false);
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
	}

	/// <summary>
	/// typeView is read before ContainersSetActive, because that call hides containerTown. It is
	/// true when the player is not in the town view, which makes the camera jump and fade instant.
	/// The settings room opens after the camera reaches the "statue" target.
	/// </summary>
	public void OnTownSettingsBtnClick()
	{
		bool typeView = IsOptionsTypeView();
		
		ContainersSetActive(false);
		btnSettings.GetComponent<UIToggle>().value = true;
		TownElemPosZoom elemToMoveTo = townElemsPosZooms.Find((TownElemPosZoom e) => {
				return e.name.ToLower().Contains("statue");
		});
		
		curTownElemPosZoom = elemToMoveTo;
		MonoBehaviourSingleton<TownCameraControl>.Instance.CamMoveZoom(elemToMoveTo.transf.position,
		                                                               elemToMoveTo.destZoom,
		                                                               () => {
			containerSettings.GetComponent<TownRoomBaseContainer>().OpenContainer();
		}, typeView);

		PlayTownTweenFade(0.6f, typeView);
		ShowTownMenuBottom(true);
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
	}

    /// <summary>
    /// Called from Start after leaving a level. It shows the map without any camera move but
    /// records the map target as current. Tween factor 0.99 puts the bottom menu almost straight at
    /// -193.10.
    /// </summary>
    void ShowMap_BackFromLevel()
    {
        ContainersSetActive();
        viewMap.SetActive(true);

        // Move Camera
        TownElemPosZoom elemToMoveTo = townElemsPosZooms.Find((TownElemPosZoom e) => {
            return e.name.ToLower().Contains("map");
        });

        curTownElemPosZoom = elemToMoveTo;
        btnMap.GetComponent<UIToggle>().value = true;

        // Menu Slides
        TweenPosition tweenPosBottom = menuHudBottom.GetComponent<TweenPosition>();

        maxShowMenuBottom = slideSize1;

        tweenPosBottom.from.x = tweenPosBottom.transform.localPosition.x;
        tweenPosBottom.to.x = maxShowMenuBottom;
        tweenPosBottom.tweenFactor = 0.99f;

        tweenPosBottom.PlayForward();
    }

	/// <summary>
	/// Opens the map page. ContainersSetActive has just hidden viewMap, and it is re-shown either
	/// after the camera move or immediately when the camera is already at the map target. The fade
	/// is 0.5 s from another place and 0.7 s from town.
	/// </summary>
	public void OnMapBtnClick()
	{
		ContainersSetActive(false);
		ShowTownMenuBottom(true);
		
		if(!viewMap.activeSelf)
		{
			TownElemPosZoom elemToMoveTo = townElemsPosZooms.Find((TownElemPosZoom e) => {
				return e.name.ToLower().Contains("map");
			});
			
			if(elemToMoveTo != null && curTownElemPosZoom != elemToMoveTo)
			{
				if(curTownElemPosZoom != null && !curTownElemPosZoom.name.Contains("town")) // from another place
				{
					MonoBehaviourSingleton<TownCameraControl>.Instance.CamMoveZoom(elemToMoveTo.transf.position,
					                                                               elemToMoveTo.destZoom,
					                                                               () => {
						viewMap.SetActive(true);
					}, true);

					PlayTownTweenFade(0.5f, true);
				}
				else // from town
				{
					MonoBehaviourSingleton<TownCameraControl>.Instance.CamMoveZoom(elemToMoveTo.transf.position,
					                                                               elemToMoveTo.destZoom,
					                                                               () => {
						viewMap.SetActive(true);
					}, false);

					PlayTownTweenFade(0.7f, false);
				}
				curTownElemPosZoom = elemToMoveTo;
			}
			else
			{
				viewMap.SetActive(true);
			}

			btnMap.GetComponent<UIToggle>().value = true;
			MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		}
	}

	/// <summary>
	/// True when the town view is not active, meaning the player is coming from a room or the map.
	/// Callers then move the camera and fade instantly.
	/// </summary>
	bool IsOptionsTypeView()
	{
		bool typeView = !containerTown.activeSelf;

		return typeView;
	}

	/// <summary>
	/// Same statue target as settings. The hero container, player refresh and toggle state wait for
	/// the camera callback, while the backpack text and layout are refreshed immediately.
	/// </summary>
	public void OnHeroBtnClick()
	{
		bool typeView = IsOptionsTypeView();
		
		ContainersSetActive(false);
		TownElemPosZoom elemToMoveTo = townElemsPosZooms.Find((TownElemPosZoom e) => {
			return e.name.ToLower().Contains("statue");
		});

		curTownElemPosZoom = elemToMoveTo;
		MonoBehaviourSingleton<TownCameraControl>.Instance.CamMoveZoom(elemToMoveTo.transf.position,
		                                                               elemToMoveTo.destZoom,
		                                                               () => {
			containerHero.GetComponent<TownRoomBaseContainer>().OpenContainer();
			MonoBehaviourSingleton<PlayerLogic>.Instance.UpdateContainerPlayer();
			btnHero.GetComponent<UIToggle>().value = true;
		}, typeView);

		PlayTownTweenFade(0.6f, typeView);
		
		BackpackLogic.refreshText();
		BackpackLogic.ForceReposition();

		//************************//
		ShowTownMenuBottom(true);
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
    }

	/// <summary>
	/// Room sub-views below each hide the room's button row and show one panel. The blacksmith item
	/// and upgrade views also show the backpack and inventory.
	/// </summary>
	public void BlacksmithShowItems()
	{
		containerBackpack.SetActive(true);
        containerInventory.SetActive(true);
        blacksmithItems.SetActive(true);
		blacksmithButtonsContainer.SetActive(false);
	}

	public void BlacksmithShowUpgrade()
	{
		containerBackpack.SetActive(true);
		containerInventory.SetActive(true);
		blacksmithUpgrade.SetActive(true);
		blacksmithButtonsContainer.SetActive(false);
	}

	/// <summary>
	/// The talk view hides the backpack and inventory so only the dialogue frame remains.
	/// </summary>
	public void BlacksmithShowTalk()
	{
        containerInventory.SetActive(false);
        containerBackpack.SetActive(false);
		containerTalk.SetActive(true);
		blacksmithButtonsContainer.SetActive(false);
	}

	public void ShopShowShop()
	{
		shopButtonsContainer.SetActive(false);
		containerShopItems.SetActive(true);
	}
	
	public void ShopShowTalk()
	{
		containerTalk.SetActive(true);
		shopButtonsContainer.SetActive(false);
	}

	/// <summary>
	/// The mage shop view shows the inventory next to the mage items.
	/// </summary>
	public void MageShowShop()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		mageButtonsContainer.SetActive(false);
		containerInventory.SetActive(true);
		containerMageItems.SetActive(true);
	}
	
	public void MageShowTalk()
	{
		mageButtonsContainer.SetActive(false);
		containerTalk.SetActive(true);
	}

	public void TavernShowShop()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		tavernButtonsContainer.SetActive(false);
		containerTavernItems.SetActive(true);
	}

	/// <summary>
	/// Registers the tavern's exit method with HardwareButtonService, so the device back button can
	/// close the monsters view.
	/// </summary>
	public void TavernShowMonsters()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		tavernButtonsContainer.SetActive(false);
		monstersContainer.SetActive(true);
		HardwareButtonService.AddListener(containerTawern.GetComponent<TavernContainer>().TavernMonstersExit);
	}

	/// <summary>
	/// Same back-button registration as the monsters view, for the notes view.
	/// </summary>
	public void TavernShowNotes()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		tavernButtonsContainer.SetActive(false);
		notesContainer.SetActive(true);
		HardwareButtonService.AddListener(containerTawern.GetComponent<TavernContainer>().TavernNotesExit);
	}

	public void TavernShowTalk()
	{
		tavernButtonsContainer.SetActive(false);
		containerTalk.SetActive(true);
	}

	/// <summary>
	/// Hides every panel plus both HUD bars and the skip prompt.
	/// </summary>
	public void HideAllHUD()
	{
		ContainersSetActive(false);
		menuHudBottom.SetActive(false);
        menuHudTop.SetActive(false);
		holdToSkip.SetActive(false);
	}

	/// <summary>
	/// Enables or disables every bottom UIButton field (13 in all), for example to lock input while
	/// something else runs.
	/// </summary>
	public void SetAllBottomButtons(bool value)
	{
		btnHero.isEnabled = value;
		btnMap.isEnabled = value;
		btnSettings.isEnabled = value;
		btnTown.isEnabled = value;
		btnTownBlacksmith.isEnabled = value;
		btnTownMage.isEnabled = value;
		btnTownBaker.isEnabled = value;
		btnTownShop.isEnabled = value;
		btnTownTawern.isEnabled = value;

        btnTrophy.isEnabled = value;
        btnDiamondShop.isEnabled = value;
        btnChestShop.isEnabled = value;
        btnTownKing.isEnabled = value;
    }

    /// <summary>
    /// Destroys the LockItem object under 12 of the bottom buttons, all except btnMap.
    /// GetComponentInChildren returns only the first match, so each button loses at most one lock
    /// per call.
    /// </summary>
    public void RemoveAllLocks()
    {
        if (btnHero.GetComponentInChildren<LockItem>() != null)
            Destroy(btnHero.GetComponentInChildren<LockItem>().gameObject);
        if (btnSettings.GetComponentInChildren<LockItem>() != null)
            Destroy(btnSettings.GetComponentInChildren<LockItem>().gameObject);
        if (btnTownBaker.GetComponentInChildren<LockItem>() != null)
            Destroy(btnTownBaker.GetComponentInChildren<LockItem>().gameObject);
        if (btnTown.GetComponentInChildren<LockItem>() != null)
            Destroy(btnTown.GetComponentInChildren<LockItem>().gameObject);
        if (btnTownBlacksmith.GetComponentInChildren<LockItem>() != null)
            Destroy(btnTownBlacksmith.GetComponentInChildren<LockItem>().gameObject);
        if (btnTownMage.GetComponentInChildren<LockItem>() != null)
            Destroy(btnTownMage.GetComponentInChildren<LockItem>().gameObject);
        if (btnTownShop.GetComponentInChildren<LockItem>() != null)
            Destroy(btnTownShop.GetComponentInChildren<LockItem>().gameObject);
        if (btnTownTawern.GetComponentInChildren<LockItem>() != null)
            Destroy(btnTownTawern.GetComponentInChildren<LockItem>().gameObject);
        if (btnTrophy.GetComponentInChildren<LockItem>() != null)
            Destroy(btnTrophy.GetComponentInChildren<LockItem>().gameObject);

        if (btnDiamondShop.GetComponentInChildren<LockItem>() != null)
            Destroy(btnDiamondShop.GetComponentInChildren<LockItem>().gameObject);
        if (btnChestShop.GetComponentInChildren<LockItem>() != null)
            Destroy(btnChestShop.GetComponentInChildren<LockItem>().gameObject);
        if (btnTownKing.GetComponentInChildren<LockItem>() != null)
            Destroy(btnTownKing.GetComponentInChildren<LockItem>().gameObject);
    }

	/// <summary>
	/// With instant, the factor is set to 1 before PlayForward, so the fade lands on its end state
	/// at once instead of animating for the given duration.
	/// </summary>
	public void PlayTownTweenFade(float duration = 1, bool instant = false)
	{
		townFadeTween.duration = duration;
		townFadeTween.enabled = true;

		if(instant)
		{
			townFadeTween.tweenFactor = 1;
		}

		townFadeTween.PlayForward();
	}
	
	/// <summary>
	/// Mirror of PlayTownTweenFade. With instant, the factor is set to 0 before PlayReverse, so the
	/// fade snaps to its start state.
	/// </summary>
	public void PlayTownTweenFadeReverse(float duration = 1, bool instant = false)
	{
		townFadeTween.duration = duration;
		townFadeTween.enabled = true;
		
		if(instant)
		{
			townFadeTween.tweenFactor = 0;
		}
		
		townFadeTween.PlayReverse();
	}

    // HAX BTNS //
    public void HAX_Add_Gold()
    {
        MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsMoney += 100;
    }

    /// <summary>
    /// Adds one diamond to the saved stats, again without calling Save.
    /// </summary>
    public void HAX_Add_Diamonds()
    {
        MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsDiamonds++;
    }

    /// <summary>
    /// Adds the in-town bread amount through PersistenceData.AddBread with false as its second
    /// argument.
    /// </summary>
    public void HAX_Add_Breads()
    {
        MonoBehaviourSingleton<PersistenceData>.Instance.AddBread(Declarations.BREAD_ADD_INTOWN_COUNT, false);
    }
    //
    public void OpenShopDiamonds()
	{
		ShopContainer shopContainer = containerShop.GetComponent<ShopContainer>();

		if(!containerShop.activeSelf)
		{
			OnTownShopBtnClick();
			shopContainer.OpenContainer();
		}

		shopContainer.ShopShowShop();

		InvokeAfterTime(0.01f, () => {
			SpringPanel.Begin(shopContainer.scrollViewShop.gameObject, new Vector3(-169, 0, 0), 8);
		});
	}

    #endregion

    #region HELPERS FUNCTIONS
    /// <summary>
    /// Runs onFinish after waitTime seconds on this behaviour's coroutines, so the callback does
    /// not run if this object is disabled or destroyed first.
    /// </summary>
    public void InvokeAfterTime(float waitTime, Action onFinish)
    {
        StartCoroutine(Do_InvokeAfterTime(waitTime, onFinish));
    }

    IEnumerator Do_InvokeAfterTime(float waitTime, Action onFinish)
    {
        yield return new WaitForSeconds(waitTime);

        if (onFinish != null)
            onFinish();
    }
    #endregion

    #region COROUTINES
    public GameObject btnDisableTut;
	/// <summary>
	/// Sets the global disable flag and reloads the "Town" scene, so Start runs again with
	/// tutorials off. It does nothing when tutorials are already disabled.
	/// </summary>
	public void Hax_DisableTutorial()
	{
		if(!GameManager.Instance.disableTutorials)
		{
			GameManager.Instance.disableTutorials = true;
			SceneManager.LoadScene("Town");
		}
	}

	#endregion

	#region NEW GOOGLE PLAY GAMES

	/// <summary>
	/// Flips the stored "GP_LOGIN" preference between 0 and 1, treating a missing key as 0 and so
	/// setting it to 1. It then initializes the achievements manager.
	/// </summary>
	public void OnGooglePlayClick(){

		if (PlayerPrefs.HasKey("GP_LOGIN")){
			if (PlayerPrefs.GetInt("GP_LOGIN") == 0){
				PlayerPrefs.SetInt("GP_LOGIN",1);
			}else {
				PlayerPrefs.SetInt("GP_LOGIN",0);
			}
		}else{
			PlayerPrefs.SetInt("GP_LOGIN",1);
		}

		ASingleton<AchievementsManager>.Instance.Initialize ();
	}


	#endregion
}
