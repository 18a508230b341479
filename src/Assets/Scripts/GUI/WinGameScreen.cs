using System.Collections;
using UnityEngine;

/// <summary>
/// Victory screen of a finished dungeon: its level, completed quests and stars; then the summary
/// (LevelSelectContainer with the star chests and the way back to town) opens over it.
/// </summary>
public class WinGameScreen : MonoBehaviour
{
	public LevelSelectContainer levelSelectContainer;

	public UILabel labelLevel;
	public UILabel labelQuests;
	public GameObject[] stars = new GameObject[0];

	public GameObject btnAdGo;
	public GameObject btnContinueGo;
	public GameObject btnDiamondsGo;

	public float summaryDelay = 2f;

	public void Open()
	{
		if (ContainerPvPSummary.OpenAtDuelsEnd(true)) return; // a won duel: its summary instead of the dungeon's
		gameObject.SetActive(true);
		ASingleton<GameManager>.Instance.lastDungeonState = (int)Declarations.DungeonState.Victory;

		GameLogic gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;
		DungeonSO dungeon = gameLogic.dungeon;

		labelLevel.text = Localization.Get("stats_lvl") + " " + ASingleton<GameManager>.Instance.currentDungeonLevelNumber;
		int completedQuests = dungeon.GetCompletedQuestsCount(gameLogic.questsPresetManager);
		labelQuests.text = completedQuests + "/" + dungeon.GetQuestCount();
		int starsCount = DungeonSO.StarsFor(completedQuests, dungeon.GetQuestCount());
		for (int i = 0; i < stars.Length; i++)
		{
			stars[i].SetActive(i < starsCount);
		}

		// a won dungeon has nothing to continue for with an ad or diamonds (those are for a lost run)
		btnAdGo.SetActive(false);
		btnDiamondsGo.SetActive(false);
		btnContinueGo.SetActive(true);

		// the first dungeon won: Tutorial_Victory leads through the summary's three star chests
		TutorialBase victory = MonoBehaviourSingleton<Holder>.Instance.GetTutororial("Tutorial_Victory");
		if (victory != null && ASingleton<GameManager>.Instance.GetDungeonId(dungeon) == 0 && !ASingleton<GameManager>.Instance.disableTutorials && !victory.IsCompleted() && !victory.IsWorking())
		{
			victory.StartTutorial();
		}

		MonoBehaviourSingleton<SndManager>.Instance.PlayGameWin();

		StopCoroutine("Do_ShowSummary");
		StartCoroutine("Do_ShowSummary");
	}

	IEnumerator Do_ShowSummary()
	{
		yield return new WaitForSeconds(summaryDelay);
		ShowSummary();
	}

	public void OnContinue()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		StopCoroutine("Do_ShowSummary");
		ShowSummary();
	}

	void ShowSummary()
	{
		if (levelSelectContainer.gameObject.activeSelf)
		{
			return;
		}

		levelSelectContainer.LoadCurrentLevelQuests(ASingleton<GameManager>.Instance.currentDungeonLevelNumber);
		levelSelectContainer.OpenWindow();
		levelSelectContainer.ShowButtons(true);
	}

	public void OnClose()
	{
		StopCoroutine("Do_ShowSummary");
		gameObject.SetActive(false);
	}
}
