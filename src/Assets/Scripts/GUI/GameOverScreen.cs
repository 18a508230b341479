using UnityEngine;

/// <summary>
/// Defeat screen: how far the hero got in the dungeon; restart (costs bread) or back to town.
/// </summary>
public class GameOverScreen : MonoBehaviour
{
	public UILabel labelLevel;
	public UILabel labelFloor;

	public GameObject btnRestartGo;
	public GameObject btnTownGo;

	public void SetButtons(bool canRestart, bool canGoTown)
	{
		btnRestartGo.SetActive(canRestart);
		btnTownGo.SetActive(canGoTown);
	}

	public void Open()
	{
		if (ContainerPvPSummary.OpenAtDuelsEnd(false)) return; // a lost duel: its summary instead of the dungeon's
		gameObject.SetActive(true);

		DungeonSO dungeon = MonoBehaviourSingleton<GameLogic>.Instance.dungeon;
		labelLevel.text = Localization.Get("stats_lvl") + " " + ASingleton<GameManager>.Instance.currentDungeonLevelNumber;
		labelFloor.text = (dungeon.curLevelIndex + 1) + "/" + dungeon.levels.Count;

		MonoBehaviourSingleton<SndManager>.Instance.PlayGameOver();
	}

	public void OnRestart()
	{
		MonoBehaviourSingleton<MainGUI>.Instance.containerLevelSelect.OnRestartClicked();
	}

	public void OnTown()
	{
		MonoBehaviourSingleton<MainGUI>.Instance.containerLevelSelect.OnLevelStartCliked();
	}

	public void OnClose()
	{
		gameObject.SetActive(false);
	}
}
