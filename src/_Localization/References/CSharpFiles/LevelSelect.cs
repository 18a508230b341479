/*
 * The setters store the state the other methods read. RefreshChests uses levelNumber and
 * starsCount, so it gives the right answer only after SetLevelNumber and SetStarsCount. OnClick
 * uses isLocked and levelNumber.
 */
using UnityEngine;

/// <summary>
/// A dungeon marker on the map (spawned by LevelSelectPosition): number, lock, stars and a mark for uncollected star chests.
/// Tapping it opens the level select window for its dungeon.
/// </summary>
public class LevelSelect : MonoBehaviour
{
	public UILabel labelLevelNumber;
	public GameObject lockGo;
	public GameObject bossGo;
	public GameObject chestRewardGo;
	public GameObject[] stars = new GameObject[0];
	public GameObject particleStars;

	/// <summary>
	/// Stays -1 until SetLevelNumber is called.
	/// </summary>
	private int levelNumber = -1;
	private bool isLocked = true;
	private int starsCount = 0;

	public void SetLevelNumber(int levelNumber)
	{
		this.levelNumber = levelNumber;
		labelLevelNumber.text = levelNumber.ToString();
	}

	public void SetLock(bool locked, bool isBoss)
	{
		isLocked = locked;
		lockGo.SetActive(locked);
		bossGo.SetActive(isBoss);
		labelLevelNumber.gameObject.SetActive(!locked);
	}

	public void SetStarsCount(int completedQuests, int questsCount)
	{
		starsCount = DungeonSO.StarsFor(completedQuests, questsCount);

		// Shows the first starsCount stars; for example, 2 stars from StarsFor light stars[0] and
		// stars[1] and hide stars[2].
		for (int i = 0; i < stars.Length; i++)
		{
			stars[i].SetActive(i < starsCount);
		}
	}

	public void RefreshChests()
	{
		bool rewardToCollect = false;
		// Checks reward indices 0 to starsCount-1, one chest per earned star; any uncollected one
		// shows the mark, and zero stars hides it.
		for (int i = 0; i < starsCount; i++)
		{
			if (!MonoBehaviourSingleton<PersistenceData>.Instance.IsRewardCollected(levelNumber, i))
			{
				rewardToCollect = true;
			}
		}
		chestRewardGo.SetActive(rewardToCollect);
	}

	public void OnClick()
	{
		// A locked marker only plays the blocked-tap sound and opens no window.
		if (isLocked)
		{
			MonoBehaviourSingleton<SndManager>.Instance.PlayTapBlockButton();
			return;
		}

		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		LevelSelectContainer container = MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.containerLevelSelect.GetComponent<LevelSelectContainer>();
		container.LoadCurrentLevelQuests(levelNumber);
		container.OpenWindow();
	}
}
