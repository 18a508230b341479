// The Board scene's PvP parts (B135/T33): the turn HUD (MenuPvP), the surrender window the map button opens in an
// online game and the duel's summary. Called by BuildBoard; an offline floor keeps them hidden.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	static void BuildBoardPvp(GameLogic game, MainGUI gui)
	{
		var menu = Child<MenuPvP>(gui, "MenuPvP");
		menu.MyTurn = new GameObject("MyTurn"); menu.MyTurn.transform.SetParent(menu.transform, false);
		menu.OpponentTurn = new GameObject("OpponentTurn"); menu.OpponentTurn.transform.SetParent(menu.transform, false);
		menu.Text0 = Child<UILabel>(menu, "Text0");
		menu.Text1 = Child<UILabel>(menu, "Text1");
		menu.SprBar = Child<UI2DSprite>(menu, "SprBar");
		menu.gameObject.SetActive(false);
		game.menuPvP = menu;
		surrender = Child<ContainerPvPSurrender>(gui, "ContainerPvPSurrender");
		FlowButton(surrender, "btnYes", surrender.ClickYes);
		FlowButton(surrender, "btnNo", surrender.ClickNo);
		surrender.gameObject.SetActive(false);
		// the duel's summary that WinGameScreen/GameOverScreen open at its end (its avatars, marks and scores: blanks), its two buttons
		var summary = Child<ContainerPvPSummary>(gui, "ContainerPvPSummary");
		FlowButton(summary, "btnBackToTown", summary.ClickBackToTown);
		FlowButton(summary, "btnPlayAgain", summary.ClickPlayAgain);
		summary.gameObject.SetActive(false);
		// the duel's logic is the town's persistent PUN object (GameLogic.Awake finds it); no blank one from the fill
		game.networkGame = GameObject.Find("PUN")?.GetComponentInChildren<NetworkGameLogic>();
		SceneManager.sceneLoaded -= AfterBoardPvpLoaded;
		SceneManager.sceneLoaded += AfterBoardPvpLoaded;
	}

	static ContainerPvPSurrender surrender;

	static void AfterBoardPvpLoaded(Scene s, LoadSceneMode m)
	{
		SceneManager.sceneLoaded -= AfterBoardPvpLoaded;
		var levelSelect = MonoBehaviourSingleton<MainGUI>.Instance.containerLevelSelect;
		if (levelSelect.SurrenderMenu != null) Object.Destroy(levelSelect.SurrenderMenu.gameObject);
		levelSelect.SurrenderMenu = surrender;
	}
}
