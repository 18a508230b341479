/*
 * Runs the town shop room: a character slides aside while the dialog shows, and the shop list
 * offers one item per ItemShopTime slot for a limited period. Offer data and its expiry time live
 * in save data; ShopShowShop loads them, regenerating when missing or mismatched, and
 * Do_CheckShopTimeItems ticks once a second, showing the remaining time and a diamond price from
 * it and rolling new items when time runs out. Paying diamonds or watching an ad resets the expiry
 * to now and restarts the coroutine, which then rolls the offer at once. ShopDiamondContainer
 * refreshes every diamond-purchase tab before starting the purchase service.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ShopContainer : TownRoomBaseContainer 
{
	/// <summary>
	/// Length of one offer period in seconds; each new expiry is now plus this value.
	/// </summary>
	public int ShopItemsTimeSeconds;

	public GameObject containerShopItems;
	
	public UIScrollView scrollViewShop;
	public TweenPosition tweenPos;

	public GameObject newOfferGo;
	public UILabel labelTimeOfferValue;
	public UILabel labelDiamondsValue;
	public GameObject fireGo;

	/// <summary>
	/// Set once the character widget's anchors are detached, so later opens skip that step.
	/// </summary>
	private bool anchorsCleaned;

	public List<ItemShopTime> itemsShopTimeSlots = new List<ItemShopTime>(); 
	public TalkCloud talkCloud;

	/// <summary>
	/// Resting local position of the character; the tween starts here and OpenContainer resets to
	/// it.
	/// </summary>
	Vector3 baseCharPos = new Vector3(-70f, 0f, 0f);

	/// <summary>
	/// Whole seconds left in the current offer; the coroutine updates it and RefreshShopItems
	/// prices the refresh from it.
	/// </summary>
	int timeLeft;
	/// <summary>
	/// True after the first ShopShowShop, so the scroll view is reset only once.
	/// </summary>
	bool wasShopOpen;

	public override void OpenContainer()
	{
		base.OpenContainer();
		fireGo.SetActive(true);

		tweenPos.enabled = false;
		tweenPos.tweenFactor = 0f;
		// Anchors are applied once, then their targets are cleared; otherwise NGUI anchoring would
		// keep repositioning the widget and override the tweened position.
		if (!anchorsCleaned)
		{
			UIWidget w = tweenPos.GetComponent<UIWidget>();
			w.ResetAndUpdateAnchors();
			w.leftAnchor.target = null;
			w.rightAnchor.target = null;
			w.topAnchor.target = null;
			w.bottomAnchor.target = null;

			anchorsCleaned = true;
		}
		
		tweenPos.cachedTransform.localPosition = baseCharPos;

		talkCloud.Open();

		// Removing before adding keeps one subscription even when the shop opens repeatedly.
		ASingleton<AdsManager>.Instance.OnAdWatchedRefreshOffer -= refreshOfferByAd;
		ASingleton<AdsManager>.Instance.OnAdWatchedRefreshOffer += refreshOfferByAd;
	}

	/// <summary>
	/// Setting expiry to now makes the restarted coroutine compute timeLeft of 0 or less on its
	/// first pass, so it rolls new items straight away. Coroutines started by name can only be
	/// stopped by name, hence the string form.
	/// </summary>
	void refreshOfferByAd()
	{
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.itemsShopExpirationTime = DateTime.Now;
		PersistenceData.saveOnNextFrame = true;

		StopCoroutine("Do_CheckShopTimeItems");
		StartCoroutine("Do_CheckShopTimeItems");
	}
	
	public override void OnShowTalk()
	{
		base.OnShowTalk();

		// Left edges, in the parent's space, of the screen root and of the dialog frame; the
		// character slides to the x midway between them, e.g. root -600 and frame -200 give -400.
		float rootX = NGUITools.GetRoot(gameObject).GetComponent<UIPanel>().GetSides(transform.parent)[0].x;
		float frameX = dialogBox.transform.Find("Frame").GetComponent<UIWidget>().GetSides(transform.parent)[0].x;

		Vector3 adjustedPos = tweenPos.cachedTransform.localPosition;
		adjustedPos.x = Mathf.Lerp(rootX, frameX, 0.5f);

		tweenPos.from = baseCharPos;
		tweenPos.to = adjustedPos;
		tweenPos.enabled = true;
		tweenPos.PlayForward();

		talkCloud.Close();
	}
	
	public override void OnHideDialog()
	{
		base.OnHideDialog();
		tweenPos.PlayReverse();
	}

	public void ShopShowShop()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		containerShopItems.SetActive(true);
		buttonsContainer.SetActive(false);
		if (dialogBox.gameObject.activeSelf)
		{
			dialogBox.HideWindow();
		}
		talkCloud.Close();
		if(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.popupItem.gameObject.activeSelf)
			MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.popupItem.SetOpen (false);
		
		List<ItemShopTimeData> datas = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.itemsShopTimeDatas;
		// Regenerates when nothing is saved or the saved count differs from the slot count, e.g.
		// after slots were added to the scene.
		if (datas.Count <= 0 || datas.Count != itemsShopTimeSlots.Count)
		{
			LoadItemsFirstTime();
			datas = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.itemsShopTimeDatas;
		}
		for (int i = 0; i < itemsShopTimeSlots.Count; i++) 
		{
			ItemShopTime slot = itemsShopTimeSlots[i];
			// Each slot gets the saved entry whose id equals its index.
			slot.LoadItem(datas.Find(it => it.id == i));
		}


		StopCoroutine("Do_CheckShopTimeItems");
		StartCoroutine("Do_CheckShopTimeItems");
		MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.notifyBtnShop.SetActive(false);

		// The reset waits one frame so it runs after the just-activated items are laid out.
		if (!wasShopOpen)
		{
			wasShopOpen = true;
			StartCoroutine("Do_ShopScrollViewResetPos");
		}
        HardwareButtonService.AddListener(ShopHideShop);
    }

	IEnumerator Do_ShopScrollViewResetPos()
	{
		yield return null;
		scrollViewShop.ResetPosition();
	}

	/// <summary>
	/// Replaces the saved offer with fresh items, one per slot while items last, starts a full
	/// period and flags a save on the next frame.
	/// </summary>
	public void LoadItemsFirstTime()
	{
		List<ItemShopTimeData> datas = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.itemsShopTimeDatas;
		datas.Clear();
		List<ItemReward> items = GetNewTimeItems();
        for (int i = 0; i < itemsShopTimeSlots.Count; i++)
		{
			if (items.Count > i)
			{
				ItemShopTimeData data = new ItemShopTimeData(i, items[i].itemId);
                datas.Add(data);
            }
		}

		MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.itemsShopExpirationTime = DateTime.Now.AddSeconds(ShopItemsTimeSeconds);
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.itemsShopTimeDatas = datas;
		PersistenceData.saveOnNextFrame = true;
	}

	List<ItemReward> GetNewTimeItems()
	{
		ItemsPresetsManager itemsPresetManager = ASingleton<GameManager>.Instance.itemsPresetsManager;
		List<ChestItemGroup> groups = new List<ChestItemGroup>();
		// One group per slot, each asking for 1 to 2 items, so the picked list can be longer than
		// the slot count.
		for (int i = 0; i < itemsShopTimeSlots.Count; i++)
		{
			ChestItemGroup group = new ChestItemGroup();
			group.minCount = 1;
			group.maxCount = 2;
			group.rewardType = RewardType.Item;

			groups.Add(group);
		}
		List<ItemReward> items = ASingleton<GameManager>.Instance.chestRewardLogic.PickRewards(groups, MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.Level, 0, 0, false);
		// Drops entries without a valid item id, then trims from the end down to the slot count;
		// trimming happens before sorting, so which items survive follows PickRewards' order.
		items.RemoveAll(r => r.itemId <= 0);
		while (items.Count > itemsShopTimeSlots.Count)
		{
			items.RemoveAt(items.Count - 1);
		}

		// Orders the kept items by their preset's group id, so slots fill in group order.
		items.Sort((lhs, rhs) => {
			return itemsPresetManager.GetPreset(lhs.itemId).groupId.CompareTo(itemsPresetManager.GetPreset(rhs.itemId).groupId);
		});
		return items;
	}

	IEnumerator Do_CheckShopTimeItems()
	{
		List<ItemShopTimeData> itemsShopTimeDatas = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.itemsShopTimeDatas;
		DateTime expirationTime = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.itemsShopExpirationTime;
        TimeSpan span = expirationTime - DateTime.Now;
        timeLeft = (int)span.TotalSeconds;

		string hours = "00";
		string minutes = "00";
		string seconds = "00";
		// Time parts are zero-padded to two digits, e.g. 1 h 5 min 9 s shows "01:05:09";
		// span.Hours excludes whole days.
		string timerStr = hours + ":" + minutes + ":" + seconds;

		while (true)
		{
			hours = span.Hours < 10 ? "0" + span.Hours.ToString() : span.Hours.ToString();
            minutes = span.Minutes < 10 ? "0" + span.Minutes.ToString() : span.Minutes.ToString();
            seconds = span.Seconds < 10 ? "0" + span.Seconds.ToString() : span.Seconds.ToString();
            timerStr = hours + ":" + minutes + ":" + seconds;
			labelTimeOfferValue.text = timerStr;
			labelDiamondsValue.text = Helpers.GetDiamondPriceByTime(timeLeft).ToString();

			// When the period has ended, a new expiry is saved, the saved list is refilled with
			// new items, each slot is reloaded, and the labels are redrawn right away instead of
			// waiting a second.
			if (timeLeft <= 0)
			{
				expirationTime = DateTime.Now.AddSeconds(ShopItemsTimeSeconds);
				MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.itemsShopExpirationTime = expirationTime;
                span = expirationTime - DateTime.Now;
                timeLeft = (int)span.TotalSeconds;
				itemsShopTimeDatas.Clear();

				List<ItemReward> items = GetNewTimeItems();
                items.RemoveAll(r => r.itemId <= 0);
                for (int i = 0; i < itemsShopTimeSlots.Count; i++)
				{
					if (items.Count <= i)
						continue;
					ItemShopTimeData data = new ItemShopTimeData(i, items[i].itemId);
                    itemsShopTimeDatas.Add(data);
					itemsShopTimeSlots[i].LoadItem(data);
				}

				hours = span.Hours < 10 ? "0" + span.Hours.ToString() : span.Hours.ToString();
				minutes = span.Minutes < 10 ? "0" + span.Minutes.ToString() : span.Minutes.ToString();
				seconds = span.Seconds < 10 ? "0" + span.Seconds.ToString() : span.Seconds.ToString();
				timerStr = hours + ":" + minutes + ":" + seconds;
				labelTimeOfferValue.text = timerStr;
				labelDiamondsValue.text = Helpers.GetDiamondPriceByTime(timeLeft).ToString();

				MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.itemsShopTimeDatas = itemsShopTimeDatas;
				PersistenceData.saveOnNextFrame = true;

				// Closes an open item popup, since its item may no longer be on offer.
				if(MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.popupItem.gameObject.activeSelf)
					MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.popupItem.SetOpen (false);
			}
			yield return new WaitForSeconds(1f);

            // Recomputed from the local expiry, which the rollover branch updates too.
            span = expirationTime - DateTime.Now;
			timeLeft = (int)span.TotalSeconds;
		}
	}

	public void ShopHideShop()
	{
		containerShopItems.SetActive(false);
		buttonsContainer.SetActive(true);
		fireGo.SetActive(true);


        HardwareButtonService.RemoveListener(ShopHideShop);
    }

	public void RefreshShopItems()
	{
		Debug.Log("RefreshShopItems; NO COST");
		var diamondPrice = Helpers.GetDiamondPriceByTime(timeLeft);
		// Charges the current time-based price, records total spend and logs it, then forces an
		// immediate rollover as in refreshOfferByAd.
		if (diamondPrice <= MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsDiamonds)
		{
			MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsDiamonds -= diamondPrice;
			MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.DiamondsSpentTotal += diamondPrice;

			MonoBehaviourSingleton<SndManager>.Instance.PlayPayDiamonds();

			ASingleton<FlurryLogic>.Instance.LogDiamondsSpent(DiamondsSpentPlaceType.ResetShopOffer, diamondPrice, MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.DiamondsSpentTotal);

			MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.itemsShopExpirationTime = DateTime.Now;
			PersistenceData.saveOnNextFrame = true;

			StopCoroutine("Do_CheckShopTimeItems");
			StartCoroutine("Do_CheckShopTimeItems");
		}
		else
		{
			// Without enough diamonds the diamond shop opens with this method as its callback, so
			// the refresh can be retried from there.
			MonoBehaviourSingleton<Holder>.Instance.shopDiamondsPopup.Open(RefreshShopItems);
		}
	}

	public void OnRefreshAd()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		ASingleton<AdsManager>.Instance.Show(AdsManager.ADS_TYPE.AT_REFRESH_OFFER);
	}

    /// <summary>
    /// Drops both back-button handlers so a hidden shop does not react to the button; the isPlaying
    /// check skips this outside play mode.
    /// </summary>
    void OnDisable()
    {
        talkCloud.Close();
        if (Application.isPlaying)
        {
            HardwareButtonService.RemoveListener(ShopHideShop);
            HardwareButtonService.RemoveListener(OnHideDialog);
        }
    }
}

public class ShopDiamondContainer : MonoBehaviour
{
    public BuyDiamonds[] BuyTab;

	/// <summary>
	/// Refreshes each purchase tab before StartManually is called on the purchase service.
	/// </summary>
	public void Open()
    {
		for (int i = 0; i < BuyTab.Length; i++)
		{
            BuyTab[i].Refresh();
        }

		ASingleton<IAPurchase>.Instance.StartManually();
    }
}
