// The Board's flow UI (B10-B25): the HUD's settings button and the settings panel (restart, exit, map preview), the
// map button and its level window (quests, continue, restart, exit), the level-up button, the hero statistics window
// with its rows and buff icons, the enemy card; and holds (long presses):
//   tap BoardHud.Press btnSettings     taps the named button through UICamera (Commands.Press), as a finger on it
//   tap BoardHud.HoldSkill 1           holds skill button 1 (NGUI OnPress) for a second: its item's popup
//   hold x,y [seconds]                 keeps a touch on a board cell (default 1.2 s), then lifts it
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BoardHud : MonoBehaviour
{
	public string Press(GameObject button) => Commands.Press(button);

	public string HoldSkill(int slot)
	{
		var go = MonoBehaviourSingleton<MagicManager>.Instance.skillButtons[slot].gameObject;
		go.SendMessage("OnPress", true);
		Engine.RunSeconds(1f);
		go.SendMessage("OnPress", false);
		return null;
	}

	public static string Hold((int x, int y) cell, float seconds)
	{
		if (Board.CellToScreen == null) return "no board on screen";
		Commands.Hold(Board.CellToScreen(cell), seconds);
		return "held " + cell.x + "," + cell.y;
	}
}

public static partial class Scenes
{
	static UIButton FlowButton(Component parent, string name, EventDelegate.Callback onClick)
	{
		var b = Child<UIButton>(parent, name);
		b.gameObject.AddComponent<BoxCollider>();
		if (onClick != null) b.onClick.Add(new EventDelegate(onClick));
		return b;
	}

	/// The game over screen (the Board's; the town's sleeps): its restart and town buttons, which GameOverScreen.SetButtons shows or hides.
	static GameOverScreen GameOverWindow(Component parent)
	{
		var screen = Child<GameOverScreen>(parent, "GameOverScreen");
		screen.btnRestartGo = FlowButton(screen, "btnRestartGo", screen.OnRestart).gameObject;
		screen.btnTownGo = FlowButton(screen, "btnTownGo", screen.OnTown).gameObject;
		return screen;
	}

	static void BuildBoardFlow(GameLogic logic, InputController input, MainGUI gui, Holder holder)
	{
		gui.gameOverScreen = GameOverWindow(gui);
		gui.gameObject.AddComponent<BoardHud>();
		// the settings panel opened by the HUD's settings button; its map button shows the board preview (B11, B21)
		var settings = gui.settingsContainer; // the one under the Holder (BuildBoardTutorials)
		input.settingsContainer = settings;
		gui.btnSettings = FlowButton(gui, "btnSettings", settings.ToggleContainer);
		// the map button: the level window (BuildBoardTutorials) as the pause overview, its quests' live progress (T12)
		var level = gui.containerLevelSelect;
		gui.btnMap = FlowButton(gui, "btnMap", level.ShowLevelSelecContainer);
		// the HUD's buttons along the screen's top edge and the player's HUD (portrait, skill bar) along its bottom, away from the
		// popups in the middle
		gui.btnSettings.transform.localPosition = new Vector3(250, 550, 0);
		gui.btnMap.transform.localPosition = new Vector3(-250, 550, 0);
		gui.playerHUD.transform.localPosition = new Vector3(0, -550, 0);
		level.RestartBtn.GetComponent<UIButton>().onClick.Add(new EventDelegate(level.OnRestartClicked));
		level.SummaryToTownBtn.GetComponent<UIButton>().onClick.Add(new EventDelegate(level.OnLevelStartCliked)); // the victory summary's way to town
		level.ContinueToGameBtn = FlowButton(level, "ContinueToGameBtn", level.CloseWindow).gameObject;
		level.BackToTownBtn = FlowButton(level, "BackToTownBtn", level.OnLevelStartCliked).gameObject;
		PushQuestion(holder); // asked at the first chest started after its tutorial (T39)
		// the hero statistics window (backpack's statistics button) and its buff icons, each opening the buff popup (B25)
		var stats = StatisticsWindow(holder);
		stats.buffsContainer = new GameObject("Buffs"); stats.buffsContainer.transform.SetParent(stats.transform, false);
		foreach (BuffType t in System.Enum.GetValues(typeof(BuffType)).Cast<BuffType>().Where(t => t != BuffType.None))
		{
			var icon = FlowButton(stats.buffsContainer.transform, "Buff_" + t, null).gameObject.AddComponent<BuffIconElem>();
			icon.type = t; icon.spr = icon.gameObject.AddComponent<UI2DSprite>();
			icon.GetComponent<UIButton>().onClick.Add(new EventDelegate(icon.OnClickBuff));
		}
		holder.buffPopup = Child<BuffPopup>(holder, "BuffPopup");
		FlowButton(holder.buffPopup, "btnClose", holder.buffPopup.Close);
		// a long press's cell help (B22, under the full-screen block it raises) and its close
		holder.popupHelp = Child<PopupHelp>(holder, "PopupHelp");
		FlowButton(holder.popupHelp, "btnClose", holder.popupHelp.ClosePopup);
		// the Holder's popups, as the town's: gold for diamonds, the diamond shop, the VIP pack, the message
		HolderPopups(holder, "noMoneyPopup", "shopDiamondsPopup", "vipPackPopup");
		holder.containerPopupMsg = MessagePopup(holder);
		// the level-up window's button (B23) and the statistics button in the backpack
		SceneManager.sceneLoaded -= WireFlowButtons;
		SceneManager.sceneLoaded += WireFlowButtons;
	}

	// the tutorials' HUD buttons exist once their builder ran: give the level-up and statistics ones their handlers
	static void WireFlowButtons(Scene s, LoadSceneMode m)
	{
		SceneManager.sceneLoaded -= WireFlowButtons;
		var gui = MonoBehaviourSingleton<MainGUI>.Instance;
		var stats = Engine.Components<GameStatisticsContainer>(true).First();
		stats.gameObject.SetActive(false);
		foreach (var b in Engine.Components<UIButton>(true))
			if (b.name == "btnLevelUp") b.onClick.Add(new EventDelegate(gui.levelupContainer.OnOpen));
			else if (b.name == "btnStatistics") b.onClick.Add(new EventDelegate(stats.OnOpen));
	}
}
