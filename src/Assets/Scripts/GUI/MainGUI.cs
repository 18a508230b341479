/*
 * Central GUI singleton that holds references to the game's screens, popups and HUD objects and
 * switches them on and off. Awake first unblocks input, finds PopupItem by child name if it wasn't
 * assigned, and closes the win screen. Callers then use ShowHideHUD, BlockInput and OnToggleHUD to
 * change the HUD, the input state and the shared camera offset in Declarations.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainGUI : MonoBehaviourSingleton<MainGUI>
{
	public BoxCollider BoxBlocker;
	public FadeMenu Fade;
	public PopupItem PopupItem;
	public WinGameScreen winGameScreen;
	public GameOverScreen gameOverScreen;
	public LevelSelectContainer containerLevelSelect;
	public SettingsContainer settingsContainer;
	public LevelUpContainer levelupContainer;
	public LevelUpPopup levelupPopup;
	public UIButton btnSettings;
	public UIButton btnMap;
	public GameObject playerHUD;
	public GameObject uiMagicChangeColor;
	public GameObject blockClickPlayerHUD;
	public GameObject DaimondMoneyBread;

	/// <summary>
	/// -1 means the original camera offset hasn't been cached yet.
	/// </summary>
	private float camOffX = -1;
	
	void Awake()
	{
		BlockInput(false);
		if (PopupItem == null)
		{
			Transform pop = transform.Find("ContainerPopItem");
			if (pop != null)
			{
				PopupItem = pop.GetComponent<PopupItem>();
			}
		}

		if (winGameScreen != null)
		{
			winGameScreen.OnClose();
		}

		if (blockClickPlayerHUD != null)
		{
			blockClickPlayerHUD.SetActive(false);
		}
	}

	void Start()
	{
	}

	public void OnToggleHUD()
	{
		// The first call stores the current offset, so toggling back on restores it after an
		// earlier call set it to 0.
		if (camOffX < 0)
		{
			camOffX = Declarations.CAM_OFFSET_X;
		}

		if (UIToggle.current.value == true)
		{
			Declarations.CAM_OFFSET_X = camOffX;
		}
		else
		{
			Declarations.CAM_OFFSET_X = 0;
		}
	}

    public void ShowHideHUD(bool value)
    {
        playerHUD.SetActive(value);
        btnSettings.gameObject.SetActive(value);
        btnMap.gameObject.SetActive(value);

        if (value == true)
        {
            HealthbarManager.Instance.ShowAll();
        }
        else
        {
            HealthbarManager.Instance.HideAll();
        }        
    }

    public void BlockInput(bool value)
    {
		// In the "Town" scene the InputController is left as it is, and only the collider blocker
		// changes.
		if (SceneManager.GetActiveScene().name != "Town") {
            InputController.Instance.enabled = !value;
        }
        
        BoxBlocker.enabled = value;
    }
}
