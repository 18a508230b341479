using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChestRewardWindow : MonoBehaviour
{
	public UILabel labelChestName;
	public UI2DSprite chestIcon;
	public GameObject rewardsContainer;		// UIGrid the rewards are added to
	public GameObject rewardPrefab;			// inactive FrameRewardItem template
	public GameObject btnCloseGo;
	public float openTime = 1.0f;			// chest opening animation before the rewards show

	private bool isOpen = false;
	private List<ItemReward> customRewards = null;

	public bool IsOpen()
	{
		return isOpen;
	}

	/// <summary>
	/// Rewards given by the next (or the currently opening) chest instead of rolled ones.
	/// </summary>
	public void SetCustomReward(List<ItemReward> rewards)
	{
		customRewards = rewards;
	}

	public void OpenWindow(GameItem chestItem)
	{
		Open(chestItem, chestItem.item.Id);
	}

	public void OpenWindow(int chestId)
	{
		Open(null, chestId);
	}

	void Open(GameItem chestItem, int chestId)
	{
		isOpen = true;
		gameObject.SetActive(true);
		btnCloseGo.SetActive(false);

		labelChestName.text = Localization.Get("item_name_" + chestId);
		ItemPreset preset = ASingleton<GameManager>.Instance.itemsPresetsManager.GetPreset(chestId);
		if (preset != null)
		{
			chestIcon.sprite2D = preset.icon;
		}

		for (int i = rewardsContainer.transform.childCount - 1; i >= 0; i--)
		{
			DestroyImmediate(rewardsContainer.transform.GetChild(i).gameObject);
		}

		MonoBehaviourSingleton<SndManager>.Instance.PlayChestOpen();
		StartCoroutine(Do_OpenChest(chestItem, chestId));
	}

	IEnumerator Do_OpenChest(GameItem chestItem, int chestId)
	{
		yield return new WaitForSeconds(openTime);

		List<ItemReward> rewards = customRewards;
		customRewards = null;

		if (chestItem != null)
		{
			List<ItemReward> rolled = chestItem.OpenChest();
			if (rewards == null)
			{
				rewards = rolled;
			}
		}
		else if (rewards == null)
		{
			int level = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.Level;
			rewards = ASingleton<GameManager>.Instance.chestRewardLogic.GetRewardsFromChest(chestId, level);
		}

		// FrameRewardItem.Initialize grants each reward (money, diamonds, backpack items)
		rewardPrefab.SetActive(false);
		for (int i = 0; i < rewards.Count; i++)
		{
			GameObject obj = NGUITools.AddChild(rewardsContainer, rewardPrefab);
			obj.GetComponent<FrameRewardItem>().Initialize(rewards[i]);
			obj.SetActive(true);
		}
		rewardsContainer.GetComponent<UIGrid>().Reposition();

		MonoBehaviourSingleton<SndManager>.Instance.PlayChestOpenItem();
		PersistenceData.saveOnNextFrame = true;

		btnCloseGo.SetActive(true);
	}

	public void CloseWindow()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		isOpen = false;
		gameObject.SetActive(false);

		// a chest opened now from the board's question ends the chest event, so the round goes on
		if (SceneManager.GetActiveScene().name == "Board" && GameLogic.Instance.IsChestEvent())
		{
			GameLogic.Instance.EndChestEvent(false);
		}
	}
}
