/*
 * Stat-allocation panel. It copies the player's spare points and their attack, health and mana
 * values into its own fields. The add and minus handlers then move points between that pool and
 * each stat without touching the player. OnAccept writes everything back and saves. OnNoAccept
 * instead spends diamonds to reset the stats. A static list collects effect objects spawned by the
 * drop surfaces, and they are destroyed whenever the panel is disabled. While points remain, an
 * orb circles the draggable point item as a hint.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelUpContainer : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance and filled by OnDropLevelSurface; it is emptied on each OnDisable,
    /// so spawned effects do not outlive the panel being hidden.
    /// </summary>
    public static List<GameObject> objectsToDestroyOnClose = new List<GameObject>();

    public UILabel labelPointsToSpend;
    public UILabel labelAttack;
    public UILabel labelHealth;
    public UILabel labelMana;
    public UILabel labelLevel;
    
    public UILabel resetLabel;

    public UI2DSprite spAttack;
    public UI2DSprite spHealth;
    public UI2DSprite spMana;
    
    public OnDropLevelSurface DropAttack;
    public OnDropLevelSurface DropHealth;
    public OnDropLevelSurface DropMana;
        
    public GameObject glowAttack;
    public GameObject glowHealth;
    public GameObject glowMana;
        
    public GameObject dragLevelItem;
    public GameObject orbIndicator;
    public float distOrb = 0.2f;
    public float speedOrb = 0.2f;

    public GameObject btnReset;
    public GameObject btnBack;

    public GameObject parentToOpen;

	/// <summary>
	/// Pending pool: each add handler takes one point from it and each minus handler returns one,
	/// and the value reaches the player only in OnAccept.
	/// </summary>
	public int pointsToSpend;
	
	/// <summary>
	/// Each cur/max pair moves together by one unit per point, so a spent point raises both the
	/// bar's value and its cap.
	/// </summary>
	public float curAttack;	
	public float maxAttack;	
	public float curHealth;
	public float maxHealth;
	public float curMana;
	public float maxMana;

	/// <summary>
	/// Set by the first pull; it lets Start skip a second pull after OnOpen and makes OnAccept
	/// return early if the fields were never loaded.
	/// </summary>
	public bool wasInit;

    void Start()
    {
        if (!wasInit)
            PullAndRefreshContianer();
    }

    void OnDisable()
    {
        // Runs on every deactivation, including OnClose and OnBack, so spawned particle objects
        // are cleaned up however the panel is hidden.
        DestroyObjectsToDestroyOnClose();
    }

    public static void AddObjectToDestroyOnClose(GameObject go)
    {
        // The Contains check keeps an object from being listed twice.
        if (!objectsToDestroyOnClose.Contains(go))
            objectsToDestroyOnClose.Add(go);
    }

    public void DestroyObjectsToDestroyOnClose()
    {
        for (int i = objectsToDestroyOnClose.Count - 1; i >= 0; i--)
        {
            GameObject go = objectsToDestroyOnClose[i];
            // Unity's overloaded bool conversion is false for already destroyed objects, so
            // entries removed elsewhere are skipped rather than destroyed again.
            if (!go)
                continue;

            DestroyImmediate(go);
        }

        objectsToDestroyOnClose.Clear();
    }

    void PullAndRefreshContianer()
    {
        // Stats must be pulled before the refresh so labels and bars show current values; the flag
        // is set last.
        PullStats();
        RefreshContainer();
        wasInit = true;
    }

    void PullStats()
    {
        pointsToSpend = PlayerLogic.Instance.PlayerStats.PointsToSpend;

        // The level label shows Level + 1, so a stored Level of 0 reads as 1.
        labelLevel.text = (PlayerLogic.Instance.PlayerStats.Level + 1).ToString();

        maxAttack = PlayerLogic.Instance.PlayerStats.MaxAttack;
        curAttack = PlayerLogic.Instance.PlayerStats.StatsAttack;

        curHealth = PlayerLogic.Instance.PlayerStats.StatsHealth;
        maxHealth = PlayerLogic.Instance.PlayerStats.MaxHealth;

        curMana = PlayerLogic.Instance.PlayerStats.StatsMana;
        maxMana = PlayerLogic.Instance.PlayerStats.MaxMana;
    }

    void RefreshContainer()
	{
        // The reset cost is Level times baseResetCostPerLevel, the same formula OnNoAccept
        // charges; for example, level 3 at 5 per level shows 15.
        resetLabel.text = (PlayerLogic.Instance.PlayerStats.Level * PlayerLogic.Instance.playerStatsSO.baseResetCostPerLevel).ToString() + " " + Localization.Get("reset_stats");
        labelPointsToSpend.text = pointsToSpend.ToString();
		
        // Fill is cur/max while the label truncates cur to an int; cur 7.6 with max 10 gives fill
        // 0.76 and the label "7/10".
        spAttack.fillAmount = curAttack/maxAttack;
		labelAttack.text = ((int)curAttack)+"/"+maxAttack.ToString();

		spHealth.fillAmount = curHealth/maxHealth;
        labelHealth.text = ((int)curHealth) + "/" + maxHealth.ToString();
		
		spMana.fillAmount = curMana/maxMana;
		labelMana.text = ((int)curMana)+"/"+maxMana.ToString();

        // With points left, the drag item's collider is enabled. The orb starts only if it isn't
        // already shown and the panel is active, because a coroutine can't start on an inactive
        // object. Stopping the loop before starting it keeps a single orbit loop running.
        if (pointsToSpend > 0)
        {
            dragLevelItem.GetComponent<Collider>().enabled = true;
            if (!orbIndicator.activeSelf && gameObject.activeSelf)
            {
                orbIndicator.SetActive(true);
                StopCoroutine("Do_OrbMove");
                StartCoroutine("Do_OrbMove");
            }
        }
        else
        {
            // With no points, the orb is hidden, its loop is stopped and the drag item can't be
            // picked up.
            orbIndicator.SetActive(false);
            StopCoroutine("Do_OrbMove");
            dragLevelItem.GetComponent<Collider>().enabled = false;
        }
    }

    /// <summary>
    /// Hides the panel without writing pending values back, and removes the back-button listener
    /// added in OnOpen. The next OnOpen pulls again, so unaccepted changes are dropped.
    /// </summary>
    public void OnClose()
    {
        gameObject.SetActive(false);

        if (parentToOpen)
            parentToOpen.SetActive(false);

        if (orbIndicator)
            orbIndicator.SetActive(false);

        if (SceneManager.GetActiveScene().name == "Board")
        {
            InputController.Instance.SetBlockFullScreen(false);
            MainGUI.Instance.DaimondMoneyBread.SetActive(false);
        }

        HardwareButtonService.RemoveListener(OnClose);
    }

    /// <summary>
    /// Hides the panel, its parent and the orb, and on the Board scene also closes the backpack.
    /// </summary>
    public void OnBack()
    {
        if (SceneManager.GetActiveScene().name == "Board")
        {
            Holder.Instance.backpackLogic.ToggleBackpack(false);
        }

        gameObject.SetActive(false);

        if (parentToOpen)
            parentToOpen.SetActive(false);

        if (orbIndicator)
            orbIndicator.SetActive(false);
    }

    /// <summary>
    /// The parent and panel are activated before PullAndRefreshContianer so RefreshContainer sees
    /// an active object and can start the orb loop. The pull also discards edits left from an
    /// earlier visit.
    /// </summary>
    public void OnOpen()
    {
        if (Holder.Instance.containerPopupNote != null)
        {
            Holder.Instance.containerPopupNote.ClosePopup();
        }

        glowAttack.SetActive(false);
        glowHealth.SetActive(false);
        glowMana.SetActive(false);

        if (parentToOpen)
            parentToOpen.SetActive(true);

        gameObject.SetActive(true);

        HardwareButtonService.AddListener(OnClose);
        
        PullAndRefreshContianer();

        if (SceneManager.GetActiveScene().name == "Board")
        {
            if (Holder.Instance.backpackLogic.gameObject.activeSelf)
                Holder.Instance.backpackLogic.ToggleBackpack(false);

            InputController.Instance.SetBlockFullScreen(true);
            MainGUI.Instance.DaimondMoneyBread.SetActive(true);
        }
        else if (SceneManager.GetActiveScene().name == "Town")
        {
            ContainerMapMenuLogic.Instance.notifyBtnHero.SetActive(false);
        }

        // The reset button appears only from saved Level 1 upward, where the reset cost is above
        // zero.
        btnReset.SetActive(PersistenceData.Instance.SaveData.PlyStats.Level >= 1);
    }
	
	/// <summary>
	/// Commits the pending values to PlayerStats, then pulls them back. The pull raises the floors
	/// used by the minus handlers, so accepted points can no longer be taken back. It then
	/// refreshes the player display and saves.
	/// </summary>
	public void OnAccept()
	{
        if (!wasInit)
            return;

        SndManager.Instance.PlayTapButton();

        PlayerLogic.Instance.PlayerStats.PointsToSpend = pointsToSpend;
        PlayerLogic.Instance.PlayerStats.MaxAttack = maxAttack;
        PlayerLogic.Instance.PlayerStats.StatsAttack = curAttack;

        PlayerLogic.Instance.PlayerStats.MaxMana = maxMana;
        PlayerLogic.Instance.PlayerStats.StatsMana = curMana;

        PlayerLogic.Instance.PlayerStats.MaxHealth = maxHealth;
        PlayerLogic.Instance.PlayerStats.StatsHealth = curHealth;

        PullAndRefreshContianer();

        PlayerLogic.Instance.UpdateContainerPlayer();

		PersistenceData.Instance.Save ();
	}
	
    /// <summary>
    /// If the diamond balance covers Level times baseResetCostPerLevel, the cost is charged and the
    /// spend total grows. All three surfaces then play forced particles, stats are reset and pulled
    /// again, and the spend is logged. Otherwise the diamond shop opens with this method as its
    /// callback so the reset can be retried; with a cost of 15 and 10 diamonds, the shop opens.
    /// </summary>
    public void OnNoAccept()
    {
        int hCount = PlayerLogic.Instance.PlayerStats.Level * PlayerLogic.Instance.playerStatsSO.baseResetCostPerLevel;

        if (hCount <= PersistenceData.Instance.SaveData.PlyStats.StatsDiamonds)
        {
            PersistenceData.Instance.SaveData.PlyStats.StatsDiamonds -= hCount;
            PersistenceData.Instance.SaveData.PlyStats.DiamondsSpentTotal += hCount;
            SndManager.Instance.PlayPayDiamonds();

            DropAttack.PlayParicle(true);
            DropHealth.PlayParicle(true);
            DropMana.PlayParicle(true);

            PlayerLogic.Instance.ResetPlayerStats();
            PullAndRefreshContianer();
            
            FlurryLogic.Instance.LogDiamondsSpent(DiamondsSpentPlaceType.ResetLevelPoints, hCount, PersistenceData.Instance.SaveData.PlyStats.DiamondsSpentTotal);
        }
        else
        {
            Holder.Instance.shopDiamondsPopup.Open(OnNoAccept);
        }
    }

	/// <summary>
	/// Moves one point into attack only while the pool is positive; the refresh runs either way so
	/// the display stays in step.
	/// </summary>
	public void OnAddAttack()
	{
        if ( pointsToSpend > 0 )
		{
			pointsToSpend--;
			maxAttack++;
			curAttack++;
            SndManager.Instance.PlayLevelPoint();
		}

		RefreshContainer();
	}
	
	/// <summary>
	/// The floor is the committed PlayerStats.MaxAttack, so only points added since the last pull
	/// can be returned; a committed max of 10 and a local max of 12 allows two presses.
	/// </summary>
	public void OnMinusAttack()
	{
        if ( maxAttack > PlayerLogic.Instance.PlayerStats.MaxAttack )
		{
			pointsToSpend++;
			maxAttack--;
			curAttack--;
		}

		RefreshContainer();
	}
	
	/// <summary>
	/// Same rule as OnAddAttack, applied to health.
	/// </summary>
	public void OnAddHealth()
	{
        if (pointsToSpend > 0)
		{
			pointsToSpend--;
			maxHealth++;
			curHealth++;
            SndManager.Instance.PlayLevelPoint();
		}

		RefreshContainer();
	}
	
	/// <summary>
	/// Same floor rule as OnMinusAttack, checked against the committed MaxHealth.
	/// </summary>
	public void OnMinusHealth()
	{
        if (maxHealth > PlayerLogic.Instance.PlayerStats.MaxHealth)
		{
			pointsToSpend++;
			maxHealth--;
			curHealth--;
		}

		RefreshContainer();
	}
	
	/// <summary>
	/// Same rule as OnAddAttack, applied to mana.
	/// </summary>
	public void OnAddMana()
	{
        if ( pointsToSpend > 0 )
		{
			pointsToSpend--;
			maxMana++;
			curMana++;
            SndManager.Instance.PlayLevelPoint();
		}

		RefreshContainer();
	}
	
	/// <summary>
	/// Same floor rule as OnMinusAttack, checked against the committed MaxMana.
	/// </summary>
	public void OnMinusMana()
	{
        if ( maxMana > PlayerLogic.Instance.PlayerStats.MaxMana )
		{
			pointsToSpend++;
			maxMana--;
			curMana--;
		}

		RefreshContainer();
	}
		
	/// <summary>
	/// Editor context-menu entry that grants 10000 experience through PlayerLogic.AddExp.
	/// </summary>
	[ContextMenu("HAX_ADD_EXP")]
	public void Hack_Add_100Exp()
	{
		PlayerLogic.Instance.AddExp (10000);
	}

    /// <summary>
    /// Moves the orb on a circle of radius distOrb around the drag item's position, which is
    /// captured once at start. The angle advances speedOrb radians per second, so at 0.2 one turn
    /// takes about 31 seconds. The loop runs until RefreshContainer stops it by name.
    /// </summary>
    IEnumerator Do_OrbMove()
    {
        Vector3 basePos = dragLevelItem.transform.position;

        Transform orbT = orbIndicator.transform;

        float angle = 0;
        while (true)
        {
            angle += Time.deltaTime * speedOrb;
            float x = Mathf.Cos(angle);
            float y = Mathf.Sin(angle);

            orbT.position = basePos + (new Vector3(x,y,0)*distOrb);

            yield return null;
        }
    }

}
