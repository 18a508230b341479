/*
 * Drives the level-select window used in both the Town and Board scenes. It fills a scrollable
 * quest list, star and chest progress for one dungeon level, and picks which buttons are visible
 * from the active scene. ShowLevelSelecContainer, or a caller using LoadCurrentLevelQuests and
 * then OpenWindow, fills and opens the window; CloseWindow hides it. Starting or restarting fades
 * the screen and then runs StartLevel, which builds the dungeon and loads Board; leaving the Board
 * fades into Town or Outro. OpenWindow registers hardware back-button handlers and board input
 * blocking that CloseWindow and OnDisable release.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// Class for the level select container.
/// </summary>
public class LevelSelectContainer : MonoBehaviour
{
    /// <summary>
    /// Opened instead of this window during an online game. If it is left unassigned, it is found
    /// under the "UI Root" object the first time it is needed.
    /// </summary>
    public ContainerPvPSurrender SurrenderMenu;

    #region Inspector variables

    /// <summary>
    /// The level name text UI.
    /// </summary>
    public UILabel levelName = null;
	/// <summary>
	/// Quest rows created by LoadCurrentLevelQuests. Each reload destroys them and empties the
	/// list, so rows never pile up across levels.
	/// </summary>
	List<GameObject> questsAdded = new List<GameObject>();
	
	/// <summary>
	/// Quest item prefab
	/// </summary>
	public GameObject	QuestItemPrefab = null;
	
	/// <summary>
	/// Parent for all quest intems
	/// </summary>
	public GameObject 	QuestsParent = null;
	/// <summary>
	/// The table and scroll view are repositioned after the quest list is rebuilt and again
	/// whenever the window opens.
	/// </summary>
	public UITable 		table = null;
	public UIScrollView questScrollView = null;
	/// <summary>
	/// Reset to 0 on every open and close.
	/// </summary>
	public UISlider Slider = null;
	
	/// <summary>
	/// ShowButtons sets the visibility of these per scene, and buttonsTable lays out whichever are
	/// active.
	/// </summary>
	public GameObject	StartBtn = null;
    public GameObject	RestartBtn = null;
    public GameObject SummaryToTownBtn = null;
    public GameObject	BackToTownBtn = null;
    public GameObject ContinueToGameBtn = null;
    public GameObject SettingsBtn = null;
	public GameObject 	CloseButton = null;

	/// <summary>
	/// Holder of the OnClickNGUI component that SetCloseButtons toggles. If unassigned, it is found
	/// among the children, inactive ones included, on first use.
	/// </summary>
	public GameObject background = null;
	/// <summary>
	/// Current level id to load the quests
	/// </summary>
	private int currentLevelId = -10;

	/// <summary>
	/// chestItems, stars, chestRewardIcons and the three sprite arrays are indexed in parallel by
	/// chest slot. LoadCurrentLevelQuests reads each of them for every i below
	/// chestRewardIcons.Length, so they need at least that many entries.
	/// </summary>
	public GameObject[] chestItems = new GameObject[] {};
	
	public GameObject[] stars = new GameObject[]{};
	
	public GameObject[] chestRewardIcons = new GameObject[]{};
	
	/// <summary>
	/// LoadCurrentLevelQuests writes entries 0, 1 and 2, so at least three labels are required.
	/// </summary>
	public UILabel[] starsProgress = new UILabel[]{};
	
	/// <summary>
	/// Sprite for a chest already collected; chestsGet is for one earned but not collected,
	/// chestsClose for one not yet earned.
	/// </summary>
	public Sprite[] chestsOpen = new Sprite[] {};
	
	public Sprite[] chestsGet = new Sprite[] {};

	public Sprite[] chestsClose = new Sprite[] {};
	
	/// <summary>
	/// Shows completed quests over the total quest count, e.g. "4/9".
	/// </summary>
	public UILabel starsTotal = null;

	/// <summary>
	/// Grid
	/// </summary>
	public UITable buttonsTable;

	/// <summary>
	/// Roots that CloseWindow searches in Town for LevelSelect components whose chests it
	/// refreshes.
	/// </summary>
	public GameObject[] mapElems = new GameObject[0];
	#endregion
	
	void Start()
	{
	
	}
	
	/// <summary>
	/// Online games open the surrender window instead. Offline, it loads the current dungeon
	/// level's quests, opens the window and shows the in-game button set.
	/// </summary>
	public void ShowLevelSelecContainer()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		if (MonoBehaviourSingleton<GameLogic>.Instance.IsOnlineGame())
		{
		    if (SurrenderMenu == null)
		    {
		        SurrenderMenu = GameObject.Find("UI Root").GetComponentInChildren<ContainerPvPSurrender>(true);
		    }
            SurrenderMenu.OpenWindow();
		}
		else
		{
			// On the Board the window opens only in ST_DONOTHING or ST_GAMEOVER. The early return
			// also skips closing the enemy stats panel.
			if(SceneManager.GetActiveScene().name.Equals("Board") &&  (MonoBehaviourSingleton<GameLogic>.Instance.State != GameLogic.STATE.ST_DONOTHING &&  MonoBehaviourSingleton<GameLogic>.Instance.State != GameLogic.STATE.ST_GAMEOVER) )
			{
				return;	
			}
			
			LoadCurrentLevelQuests(ASingleton<GameManager>.Instance.currentDungeonLevelNumber);
			
			OpenWindow();
			
			// false selects the non-Town layout: back-to-town, continue, settings and close
			// instead of the summary button.
			ShowButtons(false);
		}
        MonoBehaviourSingleton<Holder>.Instance.enemyStatsContainer.Close();
	}
	

	/// <summary>
	/// In Town, show toggles only Start and Close, hides every other button and enables
	/// AspectScale. Elsewhere Restart is always on, show switches between the summary button and
	/// the back/continue/settings/close group, and AspectScale is disabled with the scale reset to
	/// 1.
	/// </summary>
	public void ShowButtons(bool show = true)
	{
		if(SceneManager.GetActiveScene().name.Equals("Town"))
		{
			RestartBtn.SetActive(false);			
			SummaryToTownBtn.SetActive(false);
            ContinueToGameBtn.SetActive(false);
            BackToTownBtn.SetActive(false);
			StartBtn.SetActive(show);
			CloseButton.SetActive(show);
		    SettingsBtn.SetActive(false);
	    	gameObject.GetComponent<AspectScale>().enabled = true;
			gameObject.GetComponent<AspectScale>().UpdateScale();
		}
		else
		{
			RestartBtn.SetActive(true);
            SummaryToTownBtn.SetActive(show);
			BackToTownBtn.SetActive(!show);
		    ContinueToGameBtn.SetActive(!show);
		    SettingsBtn.SetActive(!show);
            StartBtn.SetActive(false);
			CloseButton.SetActive(!show);
			gameObject.GetComponent<AspectScale>().enabled = false;
			transform.localScale = new Vector3(1, 1,1);
		}
		
		// The set of active buttons has changed, so the table is laid out again.
		buttonsTable.Reposition();
		
	}
	
	#region Private methods	
	
	/// <summary>
	/// Fills the window for levelId with its title, quest rows, earned stars, completed count and
	/// chest states. Only in Town does it make levelId GameManager's current dungeon. On the Board
	/// it shows whatever currentDungeon already holds, and levelId affects only the title and which
	/// saved reward flags are read.
	/// </summary>
	public void LoadCurrentLevelQuests(int levelId)
	{
		currentLevelId = levelId;
        levelName.text = string.Concat(Localization.Get("stats_lvl"), " ", currentLevelId.ToString());

		// Stores the dungeon and level number in GameManager, where StartLevel later reads them.
		if(SceneManager.GetActiveScene().name.Equals("Town"))
		{
			ShowButtons(true);
			DungeonSO dungeon = MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.dungeonManager.GetDungeon(levelId);
			ASingleton<GameManager>.Instance.currentDungeon = dungeon;
			ASingleton<GameManager>.Instance.currentDungeonLevelNumber = levelId;
		}
		
		DungeonSO dungeonToShow =  ASingleton<GameManager>.Instance.currentDungeon;
		
		
		// With no current dungeon, the window deactivates itself and nothing else is updated.
		if(dungeonToShow == null)
		{
			Debug.LogError("dungeon == null");
			this.gameObject.SetActive(false);
			return;	
		}
		
		QuestPresetsSO questPresets = Resources.Load<QuestPresetsSO>("QuestPresetsSO");
		
		// Removing from the end avoids shifting the remaining entries on each RemoveAt.
		while(questsAdded.Count > 0)
		{
			DestroyImmediate(questsAdded[questsAdded.Count - 1]);
			questsAdded.RemoveAt(questsAdded.Count - 1);
		}
		
		// The template is active only while it is being cloned, so the clones start active while
		// the template itself stays hidden.
		QuestItemPrefab.SetActive(true);
		for(int i = 0; i < dungeonToShow.questIds.Length; i++)
		{
			int questId = dungeonToShow.questIds[i];
		    Debug.Log("Q id: " + questId);
			// Ids with no preset are skipped, so the list can hold fewer rows than questIds.
			QuestPreset questPreset = questPresets.GetPreset(questId);
			if(questPreset != null)
			{
				GameObject questItem = NGUITools.AddChild(QuestsParent, QuestItemPrefab);
				questItem.transform.localPosition = Vector3.zero;
				questsAdded.Add(questItem);
				
				QuestItemContainer questCont = questItem.GetComponent<QuestItemContainer>();
				questCont.InitQuestItem(questPreset);
				
			}
		}
		QuestItemPrefab.SetActive(false);
		
		table.Reposition();
		questScrollView.ResetPosition();	
		
		int starsCount = 0;
		
		starsCount = dungeonToShow.GetStarsCount(null, questPresets);
		
		// Turns on the first starsCount slots and turns off the rest. For example, 2 stars with 3
		// slots shows slots 0 and 1.
		for(int i = 0; i < stars.Length; i++)
		{
			if(i < starsCount)
				stars[i].SetActive(true);
			else
				stars[i].SetActive(false);
		}
		
		int startsMax = dungeonToShow.GetQuestCount();
		
		int user = dungeonToShow.GetCompletedQuestsCount(questPresets);
		
		starsTotal.text = user.ToString() + "/" + startsMax.ToString();
		

		// These are the quest counts shown for each chest: a third, two thirds and all quests,
		// rounded up. With 9 quests: ceil(2.97)=3, ceil(5.94)=6, and 9. With 0 quests, all three
		// read "0x".
		int boxOneQuests = Mathf.CeilToInt(startsMax * 0.33f);
        int boxTwoQuests = Mathf.CeilToInt(startsMax * 0.66f);
		int boxThreeQuests =  Mathf.CeilToInt(startsMax * 1f);
		
		starsProgress[0].text = boxOneQuests.ToString() + "x";
		starsProgress[1].text = boxTwoQuests.ToString() + "x";
		starsProgress[2].text = boxThreeQuests.ToString() + "x";
		
		PersistenceData persistence = MonoBehaviourSingleton<PersistenceData>.Instance;
		// Each chest gets one of three states from the saved flag for (currentLevelId, i) and from
		// whether star i is on. A collected chest shows the open sprite with its animator stopped.
		// An earned chest shows its reward icon and the get sprite and plays its animator from
		// state 0. Any other chest is closed and still. The animator is on the icon's parent.
		for(int i=0; i<chestRewardIcons.Length; i++)
		{
			Animator currentAnimator = chestRewardIcons[i].transform.parent.gameObject.GetComponent<Animator>();

			
			
			bool isRewardCollected =  persistence.IsRewardCollected(currentLevelId, i);
			
			if(isRewardCollected)
			{//Collected
				chestRewardIcons[i].SetActive(false);	
				chestItems[i].GetComponent<UI2DSprite>().sprite2D = chestsOpen[i];
				currentAnimator.StopPlayback();
				currentAnimator.enabled = false;
			}
			else if(stars[i].activeSelf && !isRewardCollected)
			{// COLLECT ME!
				chestRewardIcons[i].SetActive(true);
				chestItems[i].GetComponent<UI2DSprite>().sprite2D = chestsGet[i];
				currentAnimator.Play(0);
				currentAnimator.enabled = true;
			}
			else
			{
				chestItems[i].GetComponent<UI2DSprite>().sprite2D = chestsClose[i];
				chestRewardIcons[i].SetActive(false);
				currentAnimator.StopPlayback();
				currentAnimator.enabled = false;
			}
		}
		
	}
	
	/// <summary>
	/// The three chest buttons pass their slot index and a chest id. The id is forwarded to the
	/// reward window and picks the sound.
	/// </summary>
	public void OnCollectReward1()
	{
		CollectReward(0, 70004);
	}
	
	
	public void OnCollectReward2()
	{
		CollectReward(1, 70005);
	}
	
	
	public void OnCollectReward3()
	{
		CollectReward(2, 70003);
	}
	
	/// <summary>
	/// Collecting works only while the slot's reward icon is active, which LoadCurrentLevelQuests
	/// allows only for earned, uncollected chests. Hiding the icon first makes a second tap fall
	/// into the else branch. The chest animator is stopped and its transform reset to unit scale
	/// and zero rotation. The open sprite is shown, the reward window opens, and collection is
	/// saved for this level and slot.
	/// </summary>
	private void CollectReward(int rewardId, int chestId)
	{
		if(chestRewardIcons[rewardId].activeSelf)
		{
			chestRewardIcons[rewardId].SetActive(false);
			Animator anim = chestRewardIcons[rewardId].transform.parent.gameObject.GetComponent<Animator>();
			anim.StopPlayback();
			anim.enabled = false;
			anim.transform.localScale = new Vector3(1f, 1f, 1f);
			anim.transform.eulerAngles = Vector3.zero;
			chestItems[rewardId].GetComponent<UI2DSprite>().sprite2D = chestsOpen[rewardId];
			MonoBehaviourSingleton<Holder>.Instance.chestRewardWindow.OpenWindow(chestId);
			MonoBehaviourSingleton<PersistenceData>.Instance.CollectStarReward(currentLevelId, rewardId, false);

			if(chestId == 70005)
				MonoBehaviourSingleton<SndManager>.Instance.PlayBagDiamond();
			else if(chestId == 70004)
				MonoBehaviourSingleton<SndManager>.Instance.PlayBagMoney();
			else
				MonoBehaviourSingleton<SndManager>.Instance.PlayMoneySnd();
			
		}
		else
		{
			//can't collect yet
			Debug.Log("Cant collect yet");
		}
	}

	

	/// <summary>
	/// Called when play button is clicked.
	/// </summary>
	public void OnLevelStartCliked()
	{
		// In Town, it starts the selected level if at least one bread is available. It saves the
		// level number and the completed quest count, which LevelSelectPosition compares on return
		// to animate new stars. With no bread, the no-loafs popup opens with this method as its
		// retry. In other scenes, it leaves the level: to Outro when wasLastDiabloKilled is set,
		// otherwise to Town.
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		if(SceneManager.GetActiveScene().name.Equals("Town"))
		{			
			if( MonoBehaviourSingleton<PersistenceData>.Instance.GetBreadCount() > 0)
			{                
                MonoBehaviourSingleton<MainGUI>.Instance.BlockInput(true);
				ASingleton<GameManager>.Instance.lastDungeonId = ASingleton<GameManager>.Instance.currentDungeonLevelNumber;
				ASingleton<GameManager>.Instance.lastStarsCount = MonoBehaviourSingleton<PersistenceData>.Instance.GetCompletedQuestsCount();
                MonoBehaviourSingleton<MainGUI>.Instance.Fade.FadeOut(StartLevel, Color.black, 10.0f);
			}
			else 
				MonoBehaviourSingleton<Holder>.Instance.noLoafsPopup.Open(OnLevelStartCliked, null);
			
			return;
		}
		
		// OpenWindow registers this method as the back-button handler after a game over, so it is
		// removed before leaving.
		HardwareButtonService.RemoveListener(OnLevelStartCliked);
		
		//close UI continue
		MonoBehaviourSingleton<MainGUI>.Instance.BlockInput(true);
		if ( MonoBehaviourSingleton<GameLogic>.Instance.wasLastDiabloKilled == true )
		{
			MonoBehaviourSingleton<MainGUI>.Instance.Fade.FadeOut(openOutro, Color.black, 10.0f);		
		} else
		{
			MonoBehaviourSingleton<MainGUI>.Instance.Fade.FadeOut(openTown, Color.black, 10.0f);
			
			if (SceneManager.GetActiveScene().name.Equals("Board") &&  (MonoBehaviourSingleton<GameLogic>.Instance.State != GameLogic.STATE.ST_GAMEOVER) )
			{					
				if (!MonoBehaviourSingleton<GameLogic>.Instance.IsOnlineGame())
				{
					int dungeonId =  ASingleton<GameManager>.Instance.GetDungeonId(MonoBehaviourSingleton<GameLogic>.Instance.dungeon);
					int worldId = ASingleton<GameManager>.Instance.GetWorldId(dungeonId);
					
					// The exit is logged only on the Board for offline games that are not over.
					ASingleton<FlurryLogic>.Instance.LogExitLevel(worldId, dungeonId, ASingleton<GameManager>.Instance.breadsUsedOnLevel, LevelExitType.Exit);
				}
			
				
			}
		}
		
	}
			
	/// <summary>
	/// Fade-out callbacks. The scene loads only once the fade finishes.
	/// </summary>
	private void openTown()
	{
		SceneManager.LoadScene("Town");	
	}
			
	private void openOutro()
	{
		SceneManager.LoadScene("Outro");	
	}

	/// <summary>
	/// Called when restart button is clicked.
	/// </summary>
	public void OnRestartClicked()
	{
		// Restarting needs at least one bread. It logs a restart exit for the dungeon being
		// played, then after the fade StartLevel regenerates GameManager.currentDungeon and
		// reloads Board. Without bread, the no-loafs popup retries this method, and its cancel
		// callback only logs.
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		if(MonoBehaviourSingleton<PersistenceData>.Instance.GetBreadCount() > 0)
		{
			//close UI continue
			MonoBehaviourSingleton<MainGUI>.Instance.BlockInput(true);
			
			
			int dungeonId =  ASingleton<GameManager>.Instance.GetDungeonId(MonoBehaviourSingleton<GameLogic>.Instance.dungeon);
			int worldId = ASingleton<GameManager>.Instance.GetWorldId(dungeonId);
			ASingleton<FlurryLogic>.Instance.LogExitLevel(worldId, dungeonId, ASingleton<GameManager>.Instance.breadsUsedOnLevel, LevelExitType.Restart);


            MonoBehaviourSingleton<MainGUI>.Instance.Fade.FadeOut(StartLevel, Color.black, 10.0f);		
		}
		else 
            MonoBehaviourSingleton<Holder>.Instance.noLoafsPopup.Open(OnRestartClicked, ()=>{ Debug.Log("Cant restart - no breads"); });
	}
	
	

    /// <summary>
    /// Runs as a fade-out callback. It generates and starts the current dungeon and copies the
    /// saved bread count into the player's stats. It records an attempt and pushes all data through
    /// CloudManager before Board is loaded.
    /// </summary>
    private void StartLevel()
    {
        ASingleton<GameManager>.Instance.currentDungeon.GenerateDungeon();
        ASingleton<GameManager>.Instance.currentDungeon.StartDungeon();
        MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats.StatsBread = MonoBehaviourSingleton<PersistenceData>.Instance.GetBreadCount();
        

        DungeonSO dungeonSo = ASingleton<GameManager>.Instance.currentDungeon;
        int dungeonIdForLog = ASingleton<GameManager>.Instance.GetDungeonId(dungeonSo);


        //log the level start
        int worldId = ASingleton<GameManager>.Instance.GetWorldId(dungeonIdForLog);
        // A negative id from GetDungeonId skips both the attempt count and the start log.
        if (dungeonIdForLog >= 0)
        {
            MonoBehaviourSingleton<PersistenceData>.Instance.AddDungeonAttempt(dungeonIdForLog, 1, true);
            ASingleton<FlurryLogic>.Instance.LogLevelStart(worldId, dungeonIdForLog);
        }


        ASingleton<CloudManager>.Instance.SendAllData();

        SceneManager.LoadScene("Board");
    }

	
	/// <summary>
	/// Sets close buttons via the boolean value
	/// </summary>
	/// <param name="value">If set to <c>true</c> value.</param>
	public void SetCloseButtons(bool value)
	{
		// The background's click component is switched on or off together with the close button.
		CloseButton.SetActive(value);
		
		if(background == null)
		{
			background = GetComponentInChildren<OnClickNGUI>(true).gameObject;
		}
		background.GetComponent<OnClickNGUI>().isEnabled = value;
	}
	
	/// <summary>
	/// Closes the level select container
	/// </summary>
	public void CloseWindow()
	{
		// In Town, every LevelSelect under mapElems refreshes its chests, so rewards collected
		// here show on the map. On the Board, full-screen blocking is released only when the game
		// is idle, and the currency bar is hidden. Board dragging is unblocked after the window is
		// deactivated.
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		if(SceneManager.GetActiveScene().name.Equals("Town"))
		{
			for(int i=0; i<mapElems.Length; i++)
			{
				LevelSelect[] selects = mapElems[i].GetComponentsInChildren<LevelSelect>(true);
				for(int j=0; j<selects.Length; j++)
				{
					selects[j].RefreshChests();
				}
			}
		}
		else if(SceneManager.GetActiveScene().name == "Board") 
		{
			if(MonoBehaviourSingleton<GameLogic>.Instance.State == GameLogic.STATE.ST_DONOTHING)
			{
				MonoBehaviourSingleton<InputController>.Instance.SetBlockFullScreen(false);
			}
			MonoBehaviourSingleton<MainGUI>.Instance.DaimondMoneyBread.SetActive(false);
		}

		Slider.value = 0;
		
		gameObject.SetActive(false);
		
		HardwareButtonService.RemoveListener(CloseWindow);
		if(SceneManager.GetActiveScene().name == "Board")
		{
			MonoBehaviourSingleton<InputController>.Instance.BlockDrag = false;
		}
	}
	
	/// <summary>
	/// Activates the window and resets the slider and quest layout. In Town, the back button closes
	/// the window, and the map's bottom menu is told HideMenuBottom(false).
	/// </summary>
	public void OpenWindow()
	{
		if(SceneManager.GetActiveScene().name == "Board")
		{
			MonoBehaviourSingleton<InputController>.Instance.BlockDrag = true;
		}
		gameObject.SetActive(true);
		Slider.value = 0;
		table.Reposition();
		questScrollView.ResetPosition();	
		
		if(SceneManager.GetActiveScene().name == "Board")
		{
		    // On the Board, an open backpack is closed, and full-screen input is blocked behind
		    // the window.
		    if (MonoBehaviourSingleton<Holder>.Instance.backpackLogic.gameObject.activeSelf)
		    {
                MonoBehaviourSingleton<Holder>.Instance.backpackLogic.ToggleBackpack(false);
		    }
            MonoBehaviourSingleton<InputController>.Instance.SetBlockFullScreen(true);
			MonoBehaviourSingleton<MainGUI>.Instance.DaimondMoneyBread.SetActive(true);
			
			// After a game over, the back button runs OnLevelStartCliked instead of closing. Each
			// branch removes the other handler first, so only one of the two stays registered.
			if (MonoBehaviourSingleton<GameLogic>.Instance.State == GameLogic.STATE.ST_GAMEOVER)
			{
				HardwareButtonService.RemoveListener(CloseWindow);
				HardwareButtonService.AddListener(OnLevelStartCliked); //workaround to make satrt when game over
			}
			else
			{
				HardwareButtonService.RemoveListener(OnLevelStartCliked);
				HardwareButtonService.AddListener(CloseWindow);
			
			}

		}
		else
		{
			HardwareButtonService.AddListener(CloseWindow);
			MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.HideMenuBottom(false);
		}
	}
	
	/// <summary>
	/// Invokes the given callback on the next frame.
	/// </summary>
	IEnumerator Do_NextFrame(Action onNextFrame)
	{
		yield return null;
		if(onNextFrame != null) 
			onNextFrame();
	}
	
	#endregion 

    /// <summary>
    /// Removes the back-button handler even when the object is deactivated by something other than
    /// CloseWindow. The check limits this to play mode.
    /// </summary>
    private void OnDisable()
    {
        if (Application.isPlaying == true)
        {
            HardwareButtonService.RemoveListener(CloseWindow);
        }
    }
}
