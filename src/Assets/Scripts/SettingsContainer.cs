/*
 * Runs the settings panel: it copies saved sound, music, auto-refill and camera-centering values
 * into their toggles, writes toggle changes back to save data, player state or PlayerPrefs, and
 * routes buttons to sound, purchase restore, achievements, credits, language choice, intro replay,
 * level restart and scene exits. Open and close are paired: on the Board scene, OpenContainer
 * blocks full-screen input and registers OnClose with the hardware back button, and OnClose undoes
 * both. Credits and the language panel register their own back-button handlers in the same way and
 * remove them when hidden.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SettingsContainer : TownRoomBaseContainer 
{
	public GameObject containerLanguages;
	public UIToggle soundToggle;
	public UIToggle musicToggle;
	public UIToggle immortalToggle;
	public UIToggle centerCamToggle;
	/// <summary>
	/// Save-data singleton, fetched on first use by Start or OpenContainer; the toggle handlers
	/// read it and expect one of those to have run first.
	/// </summary>
	PersistenceData persistanceData;
    public UIGrid btnsGrid1;
    public UIGrid btnsGrid2;
    public GameObject PopupCredits;
    public GameObject btnRestorePurchase;

    public Sprite SprGameCenter;
    public Sprite SprGooglePlayGames;

    public UI2DSprite SprAchievementIcon;
    public UILabel TxtAchievement;

    public RestartGameQuestion RestartGameQuestion;

    /// <summary>
    /// Seeds every assigned toggle from its stored value and re-lays out both button grids; any
    /// unassigned reference is skipped.
    /// </summary>
    void Start()
	{
		if (persistanceData == null)
		{
			persistanceData = MonoBehaviourSingleton<PersistenceData>.Instance;
		}
		
		if (soundToggle)
		{
			soundToggle.value = persistanceData.SaveData.Sfx;
		}
		if (musicToggle)
		{
			musicToggle.value = persistanceData.SaveData.Music;
		}
		
		if (immortalToggle)
		{
			immortalToggle.value = MonoBehaviourSingleton<PlayerLogic>.Instance.autoRefillLife; 
		}

		if (centerCamToggle)
		{
			centerCamToggle.value = GetCenterCam();
		}

		if (btnsGrid1)
		{
            btnsGrid1.Reposition();
        }
		if (btnsGrid2)
		{
            btnsGrid2.Reposition();
        }
	}

	/// <summary>
	/// Reads the "centercam" PlayerPrefs key, where 1 means on; a missing key falls back to 1, so
	/// camera centering starts enabled.
	/// </summary>
	public bool GetCenterCam()
	{
		return PlayerPrefs.GetInt("centercam", 1) == 0 ? false : true;
	}

	public void SetCenterCam(bool value)
	{
		PlayerPrefs.SetInt("centercam", value ? 1 : 0);
	}

	/// <summary>
	/// On the Board scene the panel refuses to open unless GameLogic is in ST_DONOTHING, so it
	/// cannot appear mid-move. Otherwise it hides credits and the language panel, then re-syncs the
	/// sound and music toggles, because save data may have changed since Start.
	/// </summary>
	public override void OpenContainer()
	{
        if (SceneManager.GetActiveScene().name.Equals("Board") && MonoBehaviourSingleton<GameLogic>.Instance.State != GameLogic.STATE.ST_DONOTHING)
            return;

        if(PopupCredits != null)
            PopupCredits.SetActive(false);

        base.OpenContainer();
        if (containerLanguages)
        {
            containerLanguages.SetActive(false);
        }

		if (persistanceData == null)
		{
			persistanceData = MonoBehaviourSingleton<PersistenceData>.Instance;
		}

		if (soundToggle)
		{
			soundToggle.value = persistanceData.SaveData.Sfx;
		}
		if (musicToggle)
		{
			musicToggle.value = persistanceData.SaveData.Music;
		}	

		// Board-only: input behind the panel is blocked and the back button closes it; OnClose
		// releases both.
		if (SceneManager.GetActiveScene ().name == "Board")
		{
			MonoBehaviourSingleton<InputController>.Instance.SetBlockFullScreen(true);
            HardwareButtonService.AddListener(OnClose);
		}       

        if(btnRestorePurchase != null)
        {
            btnRestorePurchase.SetActive(false);
        }
        // The achievement button always shows the Google Play Games sprite and label here;
        // SprGameCenter is not used in this class.
        if (SprAchievementIcon != null)
        {
            SprAchievementIcon.sprite2D = SprGooglePlayGames;
            TxtAchievement.text = "Google Play Games";
        }
    }

	public override void OnShowTalk()
	{
	}
	
	public override void OnHideDialog()
	{
	}

	public void OnSound()
	{
		// The comparison makes this a no-op when the toggle already matches save data, as it does
		// right after Start or OpenContainer copied the value in, so nothing is saved again.
		if (soundToggle.value != persistanceData.SaveData.Sfx)
		{
			persistanceData.SaveData.Sfx = soundToggle.value;
			MonoBehaviourSingleton<PersistenceData>.Instance.Save();
			// Turning effects off also stops the heartbeat sound, which would otherwise keep
			// playing.
			if (!persistanceData.SaveData.Sfx)
			{
				MonoBehaviourSingleton<SndManager>.Instance.PlayHeartBeat(false);
			}
		}
	}

	public void OnMusic()
	{
		if (musicToggle.value != persistanceData.SaveData.Music)
		{
			persistanceData.SaveData.Music = musicToggle.value;
			MonoBehaviourSingleton<PersistenceData>.Instance.Save();

			// Off silences both themes; on starts only the theme for the current scene, gameplay
			// on Board and menu everywhere else, at 1f.
			if (!musicToggle.value)
			{
				MonoBehaviourSingleton<SndManager>.Instance.ThemeSilence(SndManager.THEME_TYPE.MENU);
                MonoBehaviourSingleton<SndManager>.Instance.ThemeSilence(SndManager.THEME_TYPE.GAMEPLAY);
            }

			else
			{
				if (SceneManager.GetActiveScene().name == "Board")
				{
					MonoBehaviourSingleton<SndManager>.Instance.PlayTheme(SndManager.THEME_TYPE.GAMEPLAY, 1f);
				}
				
				else
				{
					MonoBehaviourSingleton<SndManager>.Instance.PlayTheme(SndManager.THEME_TYPE.MENU, 1f);
				}
			}
		}
	}		

	public void OnImmortal()
	{
		// Writes only to PlayerLogic's flag; nothing here saves it.
		if (immortalToggle.value != MonoBehaviourSingleton<PlayerLogic>.Instance.autoRefillLife)
		{
			MonoBehaviourSingleton<PlayerLogic>.Instance.autoRefillLife = immortalToggle.value; 
		}
	}

	public void OnCenterCamToggle()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		// Stored as 1 or 0 under "centercam", the same key GetCenterCam reads.
		if (centerCamToggle.value != GetCenterCam())
		{
			SetCenterCam(centerCamToggle.value);
		}
	}

	public void OnRestorePurchase()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		ASingleton<IAPurchase>.Instance.RestorePurchases(true);
	}

	public void OnReset()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		ASingleton<AchievementsManager>.Instance.ResetAll();
	}

	public void OnGameCenter()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		ASingleton<AchievementsManager>.Instance.Open();
	}

	public void OnAddMoney()
	{
		// Adds 1000 diamonds directly to save data without calling Save.
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsDiamonds += 1000;
	}

	public void OnCredits()
	{
        // The back button now hides credits; OnHideCredits removes that listener again.
        PopupCredits.SetActive(true);
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
        HardwareButtonService.AddListener(OnHideCredits);
    }
	public void OnHideCredits()
	{
        PopupCredits.SetActive(false);
        MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
        HardwareButtonService.RemoveListener(OnHideCredits);
    }

    /// <summary>
    /// Swaps the button list for the language list; OnHideLanguages reverses the swap and removes
    /// the back-button listener.
    /// </summary>
    public void OnLanguages()
    {
        containerLanguages.SetActive(true);
        buttonsContainer.SetActive(false);
        MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		HardwareButtonService.AddListener(OnHideLanguages);
    }
    public void OnHideLanguages()
    {
        containerLanguages.SetActive(false);
        buttonsContainer.SetActive(true);
        HardwareButtonService.RemoveListener(OnHideLanguages);
    }

	public void OnRestartGame()
	{
        MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();

		RestartGameQuestion.Open();
    }

	public void OnPlayIntro()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		// Clears disableIntro and sets playIntro before the fade, so the Town scene, loaded in the
		// fade-out callback, finds the intro requested.
		ASingleton<GameManager>.Instance.disableIntro = false;
		ASingleton<GameManager>.Instance.playIntro = true;
		MonoBehaviourSingleton<MainGUI>.Instance.Fade.FadeOut(delegate() {
			SceneManager.LoadScene("Town");
		}, Color.black, 10f);
	}

	public void OnExitToMenu()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		SceneManager.LoadScene("Town");
	}

	public void OnRestartLevel()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		// With bread in stock the dungeon is regenerated and started, the player's bread stat is
		// set to the stored count, and Board loads.
		if (MonoBehaviourSingleton<PersistenceData>.Instance.GetBreadCount() > 0)
		{
			ASingleton<GameManager>.Instance.currentDungeon.GenerateDungeon();
			ASingleton<GameManager>.Instance.currentDungeon.StartDungeon();
			MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats.StatsBread = MonoBehaviourSingleton<PersistenceData>.Instance.GetBreadCount();

			SceneManager.LoadScene("Board");
		}
		else
		{
			// With no bread the popup gets two callbacks: accept regenerates and starts the
			// dungeon, adds BREAD_ADD_INTOWN_COUNT bread and loads Board; decline only logs.
			MonoBehaviourSingleton<Holder>.Instance.noLoafsPopup.Open(delegate() {
				ASingleton<GameManager>.Instance.currentDungeon.GenerateDungeon();
				ASingleton<GameManager>.Instance.currentDungeon.StartDungeon();
				MonoBehaviourSingleton<PersistenceData>.Instance.AddBread(Declarations.BREAD_ADD_INTOWN_COUNT, false);
				SceneManager.LoadScene("Board");
			}, delegate() {
				Debug.Log("Cant restart - no breads");
			});
		}
	}

	/// <summary>
	/// Hides the panel, unblocks Board input and drops the back-button listener that OpenContainer
	/// added.
	/// </summary>
	public void OnClose()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();

		gameObject.SetActive(false);
		if (SceneManager.GetActiveScene().name == "Board")
		{
			MonoBehaviourSingleton<InputController>.Instance.SetBlockFullScreen (false);
		}	       
        HardwareButtonService.RemoveListener(OnClose);
    }

	/// <summary>
	/// Uses the panel's active state to choose between OnClose and OpenContainer, so one button
	/// both opens and closes it.
	/// </summary>
	public void ToggleContainer()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();

		if (gameObject.activeSelf)
		{
			OnClose();
		}
		else
		{
			OpenContainer();
		}
	}

	/// <summary>
	/// SetFall, SetFallRot and SetScaleFade each pick the animation GameLogic uses when it removes
	/// board cells.
	/// </summary>
	public void SetFall()
	{
		MonoBehaviourSingleton<GameLogic>.Instance.removeCellType = GemMove.RemoveCellType.Fall;
	}

	public void SetFallRot()
	{
		MonoBehaviourSingleton<GameLogic>.Instance.removeCellType = GemMove.RemoveCellType.Fall_Rot;
	}

	public void SetScaleFade()
	{
		MonoBehaviourSingleton<GameLogic>.Instance.removeCellType = GemMove.RemoveCellType.Scale_Fade;
	}

	public void ClickMapPreview()
	{	
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		MonoBehaviourSingleton<GameLogic>.Instance.ShowBoardPreview();
	}


    /// <summary>
    /// Each Click method sets Localization.language to a full language name, which must match a
    /// language name in the localization data, then returns to the button list through
    /// OnHideLanguages.
    /// </summary>
    public void ClickEnglish()
    {
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
        Localization.language = "English [EN]";
        OnHideLanguages();
    }
    public void ClickGerman()
    {
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		Localization.language = "German [DE]";
        OnHideLanguages();
    }
    public void ClickFrance()
    {
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		Localization.language = "French [FR]";
        OnHideLanguages();
    }    
    public void ClickSpanish()
    {
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		Localization.language = "Spanish [ES]";
        OnHideLanguages();
    }
	public void ClickPolish()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		Localization.language = "Polish [PL]";
		OnHideLanguages();
	}
	public void ClickBrazil()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		Localization.language = "Brazilian Portuguese [PT-BR]";
		OnHideLanguages();
	}
	public void ClickJapan()
	{
		Localization.language = "Japanese [JA]";
        OnHideLanguages();
    }
	public void ClickKorea()
	{
		Localization.language = "Korean [KO]";
        OnHideLanguages();
    }
	public void ClickChina()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		Localization.language = "Chinese Simplified [ZH-HANS]";
        OnHideLanguages();
    }
	public void ClickRussia()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		Localization.language = "Russian [RU]";
        OnHideLanguages();
    }
}
