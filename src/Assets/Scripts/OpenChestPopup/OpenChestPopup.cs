/*
 * Shows a popup listing a chest's possible rewards and offers ways to open it. OpenPupupBoard and
 * OpenPupupBackpack show an owned or preset chest with a countdown and a diamond speed-up price.
 * OpenPupupInShop shows a chest for sale at a fixed diamond cost. The open methods set
 * curChestItem and curChestId, which OnOpenChest (pay by remaining time, or free), OnBuy (shop
 * price) and the ad callback openOnOpenChestByAd read later. Each path hands the chest to
 * chestRewardWindow and then calls ClosePopup, which restores board input, detaches back-button
 * listeners and stops the timer coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;

/// <summary>
/// Unity component whose GameObject is activated on every open and deactivated in ClosePopup, so
/// Unity stops its coroutines when it is hidden.
/// </summary>
public class OpenChestPopup : MonoBehaviour 
{
	/// <summary>
	/// Holds the per-chest reward group lists; if it is unassigned, both open methods load it from
	/// Resources before reading it.
	/// </summary>
	public ChestRewardLogic chestRewardLogic;
	public UI2DSprite chestIcon;
	/// <summary>
	/// Indexed by chest id in the two open methods, from 0 to 3 on the board path and 0 to 4 in the
	/// shop path, so it needs at least five entries.
	/// </summary>
	public Sprite[] spriteList;
	public UILabel chestLabel;
	public GameObject rewardsContainer;
	public GameObject rewardPrefab;
	public Sprite sprWeapon;
	public UILabel labelChestTimer;
	public UILabel labelDiamonds;
	public UILabel labelOpenNow;
	public UI2DSprite iconDiamond;
	/// <summary>
	/// Null means the popup works from curChestId alone, which is true for the shop and for board
	/// opens without an item. The opening paths reset it to null after handing the chest over.
	/// </summary>
	private GameItem curChestItem = null;
    public GameObject frameTimer;
    public GameObject btnOpenGo;
    public GameObject btnBuyGo;
	private int curChestId = 0;
	public GameObject BtnOpenNow;	//button always visible at the board
	public GameObject BtnOpenNowByAd;	//button visible on accept open this chest
	// for tutorial
	[HideInInspector] private bool isTutorial = false;
	[NonSerialized]
	public bool forceFreeOpen = false;
	[NonSerialized]
	public bool wasOpenedFromBoard = false;

	void Start () 
	{
	}

    /// <summary>
    /// Forces the shown price to 0 at once; the open methods and the timer coroutine keep writing 0
    /// while the flag stays set.
    /// </summary>
    public void SetTutorial(bool val)
    {
        isTutorial = val;
        if (isTutorial)
        {
            labelDiamonds.text = "0";
        }
    }



	/// <summary>
	/// Opens the current chest. It is free if the chest is completed or forceFreeOpen is set;
	/// otherwise it charges diamonds priced from the remaining time. If diamonds are short, it
	/// opens the diamond shop and leaves this popup open.
	/// </summary>
	public void OnOpenChest()
	{
        bool free = false;
        // && binds tighter than ||, so this reads (item exists and is completed) or forceFreeOpen,
        // and a forced open works even with no item.
        if (curChestItem && curChestItem.IsChestCompleted() || forceFreeOpen)
        {
            free = true;
        }
        else
        {
            //speed
            int timeUntilFinish = 86400;
            if (curChestItem != null)
            {
                ChestData chestData = curChestItem.itemData as ChestData;
                // Seconds left until the item's futureTime; for example, futureTime 90 s ahead
                // gives 90.
                timeUntilFinish = (int)(chestData.futureTime - DateTime.Now).TotalSeconds;
            }
            else
            {
                // With no item, the preset's full duration is priced, as if the chest had not
                // started counting down.
                ItemPreset preset = GameManager.Instance.itemsPresetsManager.GetPreset(curChestId);
                timeUntilFinish = preset.value;
            }

            int diamondsUnlock = Helpers.GetDiamondPriceByTime(timeUntilFinish);

            // The tutorial bypasses the balance check, and the branch below skips the deduction.
            if (diamondsUnlock <= PersistenceData.Instance.SaveData.PlyStats.StatsDiamonds || isTutorial)
            {
                if (!isTutorial)
                {
                    PersistenceData.Instance.SaveData.PlyStats.StatsDiamonds -= diamondsUnlock;
                    PersistenceData.Instance.SaveData.PlyStats.DiamondsSpentTotal += diamondsUnlock;

                    SndManager.Instance.PlayPayDiamonds();

                    // Saving is deferred to the next frame rather than done here.
                    PersistenceData.saveOnNextFrame = true;

                    ASingleton<FlurryLogic>.Instance.LogDiamondsSpent(DiamondsSpentPlaceType.SpeedUpChest,
                        diamondsUnlock, PersistenceData.Instance.SaveData.PlyStats.DiamondsSpentTotal);


                }
                
                //SpeedupChest
                if (curChestItem != null)
                {
                    // Speeds up the item itself, so an item-less open has nothing to advance.
                    curChestItem.SpeedupChest();
                }

                // unlocked
                free = true;

                // cancel Notify
                LocalPushNotify.Instance.CancelChestReadyToOpen();

                // Removes the chest from the board only when the Board scene is active.
                if (SceneManager.GetActiveScene().name.Equals("Board"))
                {
                    GameLogic.Instance.DestroyChest();
                }
            }
            else
            {
                Debug.Log("cant - buy");
                // get diamonds
                Holder.Instance.shopDiamondsPopup.Open(OnOpenChest);
                return;
            }
        }

        if (free)
        {
            // If the reward window is already open, nothing is handed over again, but the state is
            // still cleared and the popup still closes.
            if (!Holder.Instance.chestRewardWindow.IsOpen())
            {
                if (curChestItem != null)
                {
                    //Open GUI Chest Unlock
                    Holder.Instance.chestRewardWindow.OpenWindow(curChestItem);
                }
                else
                {
                    Holder.Instance.chestRewardWindow.OpenWindow(this.curChestId);
                }

                if (wasOpenedFromBoard)
                {
                    if (SceneManager.GetActiveScene().name.Equals("Board"))
                    {
                        MonoBehaviourSingleton<GameLogic>.Instance.AddQuestValue(QuestType.Q_CollectGem, 91, 1);
                    }
                }
            }

            curChestItem = null;
            forceFreeOpen = false;

            // Closing with moves skips InputCellsEnded2 and EndChestEvent in ClosePopup.
            ClosePopupWithMoves();
        }
	}

	/// <summary>
	/// Back-button and UI entry that keeps the board move state; see ClosePopup.
	/// </summary>
	public void ClosePopupWithMoves()
	{
		ClosePopup(true);
	}
    
    /// <summary>
    /// Registered as the back-button listener for board opens, so the back button ends board input
    /// and any chest event.
    /// </summary>
    public void ClosePopupWithoutMoves()
    {
		ClosePopup(false);
	}

	public void Hax_OpenChest()
	{
	}

	/// <summary>
	/// Rejects null or non-chest items, then shows the popup for the item's id with the item
	/// attached.
	/// </summary>
	public void OpenPupupBackpack(GameItem chestItem)
	{
		if (chestItem == null || chestItem.item is ItemChest == false)
		{
			Debug.LogError("chestItem is BAD");
			return;
		}

		int chestId = chestItem.item.Id;
		
		OpenPupupBoard(chestId, chestItem);
	}

	/// <summary>
	/// Fills the popup for a board or backpack chest. It rebuilds the reward rows, then sets the
	/// timer and price from the item's countdown, or from the preset when chestItem is null, and
	/// lays out the open buttons.
	/// </summary>
	public void OpenPupupBoard(int chestId, GameItem chestItem = null)
	{
		curChestItem = chestItem;
		curChestId = chestId;

		// On the Board scene this shows the money and diamond bar, unless the backpack or level
		// select is already open.
		OpenClose(true);
	
        btnBuyGo.SetActive(false);
        if (frameTimer)
        {
            frameTimer.SetActive(true);
        }
        if (btnOpenGo)
        {
            btnOpenGo.SetActive(true);
        }

        //HAX
        if (chestRewardLogic == null)
        {
            chestRewardLogic = Resources.Load<ChestRewardLogic>("ChestRewardLogic");
        }


        gameObject.SetActive(true);
		
        // The back button closes this popup without moves; ClosePopup removes this listener along
        // with the others.
        HardwareButtonService.AddListener(this.ClosePopupWithoutMoves);

		int childsCount = rewardsContainer.transform.childCount;
		int lastChildIndex = childsCount - 1;
		
		// Children are destroyed from last to first because DestroyImmediate removes each child at
		// once, so the remaining indices stay valid.
		for (int i = lastChildIndex; i >= 0; i--)
		{
			DestroyImmediate(rewardsContainer.transform.GetChild(i).gameObject);
		}				
		
		GameObject obj = null;

		string itemQuantity = Localization.Get("item_quantity");


		// get groups
		ChestItemGroup moneyGroup = null;
		ChestItemGroup diamondGroup = null;
		List<ChestItemGroup> itemGroups = null;

        // Only these five ids set itemGroups, which the item-count step below needs, so callers
        // must pass one of them.
        if (chestId == 70000)
        {
            chestIcon.sprite2D = spriteList[0];
            chestLabel.text = Localization.Get("chest_old");

            itemGroups = chestRewardLogic.itemGroupsChest_1;
            // Find returns the first group of that type or null; a null group simply adds no row.
            moneyGroup = itemGroups.Find(r => { return r.rewardType == RewardType.Money; });
            diamondGroup = itemGroups.Find(r => { return r.rewardType == RewardType.Diamond; });

            // The money and diamond rows are added before the item row, so the table lists gold,
            // then diamonds, then items.
            this.UpdateMoneyDiamondFields(moneyGroup, diamondGroup);
        }
        else if (chestId == 70001)
        {
            chestIcon.sprite2D = spriteList[1];
            chestLabel.text = Localization.Get("chest_wooden");

            itemGroups = chestRewardLogic.itemGroupsChest_2;
            moneyGroup = itemGroups.Find(r => { return r.rewardType == RewardType.Money; });
            diamondGroup = itemGroups.Find(r => { return r.rewardType == RewardType.Diamond; });

            this.UpdateMoneyDiamondFields(moneyGroup, diamondGroup);
        }
        else if (chestId == 70002)
        {
            chestIcon.sprite2D = spriteList[2];
            chestLabel.text = Localization.Get("chest_silver");

            itemGroups = chestRewardLogic.itemGroupsChest_3;
            moneyGroup = itemGroups.Find(r => { return r.rewardType == RewardType.Money; });
            diamondGroup = itemGroups.Find(r => { return r.rewardType == RewardType.Diamond; });

            this.UpdateMoneyDiamondFields(moneyGroup, diamondGroup);
        }
        else if (chestId == 70003)
        {
            chestIcon.sprite2D = spriteList[3];
            chestLabel.text = Localization.Get("chest_golden");

            itemGroups = chestRewardLogic.itemGroupsChest_4;
			moneyGroup = itemGroups.Find(r => { return r.rewardType == RewardType.Money; });
            diamondGroup = itemGroups.Find(r => { return r.rewardType == RewardType.Diamond; });

            this.UpdateMoneyDiamondFields(moneyGroup, diamondGroup);
        }
        else if (chestId == 70006)
        {
            chestIcon.sprite2D = spriteList[3];
            chestLabel.text = Localization.Get("chest_best");

            itemGroups = chestRewardLogic.itemGroupsChest_5;
			moneyGroup = itemGroups.Find(r => { return r.rewardType == RewardType.Money; });
            diamondGroup = itemGroups.Find(r => { return r.rewardType == RewardType.Diamond; });

            this.UpdateMoneyDiamondFields(moneyGroup, diamondGroup);
        }


		// the item container
		obj = NGUITools.AddChild(rewardsContainer, rewardPrefab);
		obj.transform.Find("iconReward").GetComponent<UI2DSprite>().sprite2D = sprWeapon;
		// A single row summarises every Item-type group, using the shared weapon icon.
		obj.transform.Find("LabelReward").GetComponent<UILabel>().text = itemQuantity;


		int minItemsCount = 0;
		int maxItemsCount = 0;
		// count
		List<ChestItemGroup> itemsRewards = itemGroups.FindAll(r => { return r.rewardType == RewardType.Item; });
		// The row shows the sum of all minimum and maximum counts; for example, groups (1,2) and
		// (0,3) show "1-5".
		for (int j = 0; j < itemsRewards.Count; j++)
		{
			minItemsCount += itemsRewards[j].minCount;
			maxItemsCount += itemsRewards[j].maxCount;
		}
		
		obj.transform.Find("LabelRewardValue").GetComponent<UILabel>().text = minItemsCount.ToString() + "-" + maxItemsCount.ToString();
		
		obj.SetActive(true);
		
		// Hide initial inactive template
		rewardPrefab.SetActive(false);
		
		// Repositions once after all rows exist, so the table lays them out in order.
		rewardsContainer.GetComponent<UITable>().Reposition();
		

		// The coroutine hides this label when a chest completes, so it is shown again on every
		// open.
		this.labelDiamonds.gameObject.SetActive(true);

		// set time unlock
		int timer = 86400;
		// Without an item, the preset's full duration is priced below.
		if (curChestItem != null)
		{
			ChestData chestData = curChestItem.itemData as ChestData;
			// A started countdown gets a live coroutine. Stopping by name first prevents a second
			// loop from running alongside an earlier one.
			if (chestData.wasCountdownStarted)
			{
				this.StopCoroutine("Do_ShowChestTimer");
				this.StartCoroutine("Do_ShowChestTimer");
			}
			else
			{
				// A chest that has not started counting down gets futureTime set to now plus its
				// duration on each open, so the price below covers the full duration.
				chestData.futureTime = System.DateTime.Now.AddSeconds((curChestItem.item as ItemChest).seconds);
				labelChestTimer.text = Localization.Get("chest_another_slot");
			}

			// A future time gives positive seconds; for example, 3600 s ahead gives 3600.
			timer = (int)(chestData.futureTime - System.DateTime.Now).TotalSeconds;
		}
		else
		{
			// presets
			ItemPreset preset =  GameManager.Instance.itemsPresetsManager.GetPreset(chestId);
			timer = preset.value;
			
			labelChestTimer.text = Localization.Get("chest_unlock_slot");
		}

		int diamondsUnlock = Helpers.GetDiamondPriceByTime(timer);

		if (isTutorial)
		{
			labelDiamonds.text = "0";
		}
		else
		{
			labelDiamonds.text = diamondsUnlock.ToString();
		}

		this.iconDiamond.gameObject.SetActive(true);
		
		// The label is shifted left while the price and icon are visible; Do_ShowChestTimer moves
		// it back to 0 once they are hidden.
		labelOpenNow.cachedTransform.localPosition = new Vector3(-19.0f, 0.0f, 0.0f);


        if (SceneManager.GetActiveScene().name == "Board")
        {
            // Board input stays blocked behind the popup until ClosePopup unblocks it.
            MonoBehaviourSingleton<InputController>.Instance.SetBlockFullScreen(true);
        }



        // The open-now button is centred by default, and the ad button is hidden unless the item
        // allows opening by ad. In that case the open-now button shifts to x = 80 to make room.
        Vector3 posBtnOpenNow = BtnOpenNow.transform.localPosition;
        posBtnOpenNow.x = 0.0f;
        BtnOpenNow.transform.localPosition = posBtnOpenNow;
        BtnOpenNowByAd.SetActive(false);
        //if button for open chest by ad visible 
        if (curChestItem != null)
        {
            ChestData cd = curChestItem.itemData as ChestData;
            if (cd.OpenByAd)
            {
                BtnOpenNowByAd.SetActive(true);

                posBtnOpenNow = BtnOpenNow.transform.localPosition;
                posBtnOpenNow.x = 80.0f;
                BtnOpenNow.transform.localPosition = posBtnOpenNow;
            }
        }
    }

    public void ClosePopupInShop()
	{
		ClosePopup(false);
	}

    /// <summary>
    /// Shows a chest for sale by id with a fixed price. It rebuilds the same reward rows as the
    /// board path but sets no timer, does not call OpenClose(true) and does not block board input.
    /// </summary>
    public void OpenPupupInShop(int chestId, int diamCost)
    {
        if (!Helpers.IsChest(chestId))
        {
			Debug.LogError("chest id BAD");
            return;
        }
        
        curChestId = chestId;
        
        // The buy button shows diamCost. OnBuy charges Helpers.GetChestDiamCost instead of this
        // value.
        btnBuyGo.SetActive(true);
        btnBuyGo.transform.Find("Price").GetComponent<UILabel>().text = diamCost.ToString();
        if (frameTimer)
        {
            frameTimer.SetActive(false);
        }
        if (btnOpenGo)
        {
            btnOpenGo.SetActive(false);
        }


        //HAX
        if (chestRewardLogic == null)
        {
            chestRewardLogic = Resources.Load<ChestRewardLogic>("ChestRewardLogic");
        }


        gameObject.SetActive(true);
        
        HardwareButtonService.AddListener(this.ClosePopupInShop);

        // With no item, an open from this popup works by id only.
        curChestItem = null;

        int childsCount = rewardsContainer.transform.childCount;
        int lastChildIndex = childsCount - 1;
        
        for (int i = lastChildIndex; i >= 0; i--)
        {
            DestroyImmediate(rewardsContainer.transform.GetChild(i).gameObject);
        }				
        
        GameObject obj = null;

        string itemQuantity = Localization.Get("item_quantity");
        
        // get groups
        ChestItemGroup moneyGroup = null;
        ChestItemGroup diamondGroup = null;
        List<ChestItemGroup> itemGroups = null;
        
        if (chestId == 70000)
        {
            chestIcon.sprite2D = spriteList[0];
            chestLabel.text = Localization.Get("OLD CHEST");
            
            itemGroups = chestRewardLogic.itemGroupsChest_1;
            moneyGroup = itemGroups.Find(r => { return r.rewardType == RewardType.Money; });
			diamondGroup = itemGroups.Find(r => { return r.rewardType == RewardType.Diamond; });
			
			this.UpdateMoneyDiamondFields(moneyGroup, diamondGroup);
        }
        else if (chestId == 70001)
        {
            chestIcon.sprite2D = spriteList[1];
            chestLabel.text = Localization.Get("WOODEN CHEST");
            
            itemGroups = chestRewardLogic.itemGroupsChest_2;
            moneyGroup = itemGroups.Find(r => { return r.rewardType == RewardType.Money; });
			diamondGroup = itemGroups.Find(r => { return r.rewardType == RewardType.Diamond; });
			
			this.UpdateMoneyDiamondFields(moneyGroup, diamondGroup);
        }
        else if (chestId == 70002)
        {
            chestIcon.sprite2D = spriteList[2];
            chestLabel.text = Localization.Get("SILVER CHEST");
            
            itemGroups = chestRewardLogic.itemGroupsChest_3;
            moneyGroup = itemGroups.Find(r => { return r.rewardType == RewardType.Money; });
			diamondGroup = itemGroups.Find(r => { return r.rewardType == RewardType.Diamond; });
			
			this.UpdateMoneyDiamondFields(moneyGroup, diamondGroup);
        }
        else if (chestId == 70003)
        {
            chestIcon.sprite2D = spriteList[3];
            chestLabel.text = Localization.Get("GOLDEN CHEST");
            
            itemGroups = chestRewardLogic.itemGroupsChest_4;
			moneyGroup = itemGroups.Find(r => { return r.rewardType == RewardType.Money; });
            diamondGroup = itemGroups.Find(r => { return r.rewardType == RewardType.Diamond; });
			
			this.UpdateMoneyDiamondFields(moneyGroup, diamondGroup);
        }
        else if (chestId == 70006)
        {
            // In the shop, id 70006 uses sprite index 4; on the board path it uses index 3.
            chestIcon.sprite2D = spriteList[4];
            chestLabel.text = Localization.Get("AMETHYST CHEST");
            
            itemGroups = chestRewardLogic.itemGroupsChest_5;
			moneyGroup = itemGroups.Find(r => { return r.rewardType == RewardType.Money; });
            diamondGroup = itemGroups.Find(r => { return r.rewardType == RewardType.Diamond; });
			
			this.UpdateMoneyDiamondFields(moneyGroup, diamondGroup);
        }
        
        
        // the other items container
        obj = NGUITools.AddChild(rewardsContainer, rewardPrefab);
        obj.transform.Find("iconReward").GetComponent<UI2DSprite>().sprite2D = sprWeapon;
        obj.transform.Find("LabelReward").GetComponent<UILabel>().text = itemQuantity;
        
        
        int minItemsCount = 0;
        int maxItemsCount = 0;
        // count
        List<ChestItemGroup> itemsRewards = itemGroups.FindAll(r => { return r.rewardType == RewardType.Item; });
        for (int j = 0; j < itemsRewards.Count; j++)
        {
            minItemsCount += itemsRewards[j].minCount;
            maxItemsCount += itemsRewards[j].maxCount;
        }
        
        obj.transform.Find("LabelRewardValue").GetComponent<UILabel>().text = minItemsCount.ToString() + "-" + maxItemsCount.ToString();
        
        obj.SetActive(true);
        
        // Hide initial inactive template
        rewardPrefab.SetActive(false);
        
        rewardsContainer.GetComponent<UITable>().Reposition();




        
        // The ad button is hidden in the shop and the open-now button is re-centred.
        Vector3 posBtnOpenNow = BtnOpenNow.transform.localPosition;
        posBtnOpenNow.x = 0.0f;
        BtnOpenNow.transform.localPosition = posBtnOpenNow;
        BtnOpenNowByAd.SetActive(false);
    }

    /// <summary>
    /// Buys the shop chest if the balance covers its cost, then opens the reward window by id.
    /// Otherwise it opens the diamond shop with OnBuy as the retry callback.
    /// </summary>
    public void OnBuy()
    {
        int chestCost = Helpers.GetChestDiamCost(curChestId);
        
        int diamondsQ = PersistenceData.Instance.SaveData.PlyStats.StatsDiamonds;

        if (diamondsQ >= chestCost)
        {
            Debug.Log("Success use diamonds");
            PersistenceData.Instance.SaveData.PlyStats.StatsDiamonds -= chestCost;
            PersistenceData.Instance.SaveData.PlyStats.DiamondsSpentTotal += chestCost;
            
            SndManager.Instance.PlayPayDiamonds();


			// The analytics place is chosen by matching the cost against known chest prices and
			// stays None if no price matches. The amethyst check is a separate if, so it wins
			// whenever its price equals one already matched.
			DiamondsSpentPlaceType placeType = DiamondsSpentPlaceType.None;
			if (chestCost == Declarations.CHEST_SILVER_DIAM_COST)
			{
				placeType = DiamondsSpentPlaceType.BuyChestMedium;
			}
			else if (chestCost == Declarations.CHEST_GOLD_DIAM_COST)
			{
				placeType = DiamondsSpentPlaceType.BuyChestLarge;
			}
			
			if (chestCost == Declarations.CHEST_AMETHYST_DIAM_COST)
			{
				placeType = DiamondsSpentPlaceType.BuyChestXXL;
			}
			ASingleton<FlurryLogic>.Instance.LogDiamondsSpent(placeType, chestCost,
				PersistenceData.Instance.SaveData.PlyStats.DiamondsSpentTotal);



            // Opened by id, because shop purchases have no item.
            Holder.Instance.chestRewardWindow.OpenWindow(curChestId);
            
            this.ClosePopup(false);
        }
        else
        {
            // get diamonds
            Holder.Instance.shopDiamondsPopup.Open(OnBuy);
        }

        // The tap sound plays after either outcome; a successful buy also plays it once more
        // inside ClosePopup.
        SndManager.Instance.PlayTapButton();
    }

	/// <summary>
	/// Adds a gold row and a diamond row showing each group's range, for example "50-120", and
	/// skips any group that is null.
	/// </summary>
	private void UpdateMoneyDiamondFields(ChestItemGroup moneyRew, ChestItemGroup diamRew)
	{
		GameObject obj = null;
		
		// Money
		if (moneyRew != null)
		{
			obj = NGUITools.AddChild(rewardsContainer, rewardPrefab);
			obj.transform.Find("iconReward").GetComponent<UI2DSprite>().sprite2D = SpriteKeeper.Instance.GetItemSprite("icon_shop_coins1");
			obj.transform.Find("LabelReward").GetComponent<UILabel>().text = Localization.Get("gold");
			obj.transform.Find("LabelRewardValue").GetComponent<UILabel>().text = moneyRew.minCount.ToString() + "-" + moneyRew.maxCount.ToString();
			
			obj.SetActive(true);
		}

		// Diamonds
		if (diamRew != null)
		{
			obj = NGUITools.AddChild(rewardsContainer, rewardPrefab);
			obj.transform.Find("iconReward").GetComponent<UI2DSprite>().sprite2D = SpriteKeeper.Instance.GetItemSprite("icon_shop_diamonds1");
			obj.transform.Find("LabelReward").GetComponent<UILabel>().text = Localization.Get("diamonds");
			obj.transform.Find("LabelRewardValue").GetComponent<UILabel>().text = diamRew.minCount.ToString() + "-" + diamRew.maxCount.ToString();
			
			obj.SetActive(true);
		}
	}

	/// <summary>
	/// Closes the popup. With withMove false on the Board scene, it also ends board input via
	/// InputCellsEnded2 and ends an active chest event; withMove true leaves both alone.
	/// </summary>
	public void ClosePopup(bool withMove = false)
	{
        SndManager.Instance.PlayTapButton();

        if (SceneManager.GetActiveScene().name == "Board")
        {
            if (withMove == false)
            {
                GameLogic.Instance.InputCellsEnded2(false);
            }

            MonoBehaviourSingleton<InputController>.Instance.SetBlockFullScreen(false);
        }
        
		// OpenClose(false) hides the bar again and stops the timer coroutine.
		OpenClose(false);

		gameObject.SetActive(false);

		wasOpenedFromBoard = false;

		// All three listeners are removed whichever was added, so one close detaches every open
		// path.
		HardwareButtonService.RemoveListener(this.ClosePopupInShop);
		HardwareButtonService.RemoveListener(this.ClosePopupWithMoves);
		HardwareButtonService.RemoveListener(this.ClosePopupWithoutMoves);

		if (withMove == false)
		{
			if (SceneManager.GetActiveScene().name == "Board" &&
			    GameLogic.Instance.IsChestEvent())
            {
				GameLogic.Instance.EndChestEvent(false);
			}
		}
	}

	/// <summary>
	/// The Town branch does nothing. On the Board scene, the money and diamond bar is toggled only
	/// while the backpack and level select are both hidden.
	/// </summary>
	public void OpenClose(bool enable)
	{
		if (SceneManager.GetActiveScene().name == "Town")
		{
		}
		else if (SceneManager.GetActiveScene().name == "Board")
		{
			if (!MonoBehaviourSingleton<Holder>.Instance.backpackLogic.gameObject.activeSelf &&
			    !MonoBehaviourSingleton<MainGUI>.Instance.containerLevelSelect.gameObject.activeSelf)
			{
				MonoBehaviourSingleton<MainGUI>.Instance.DaimondMoneyBread.SetActive(enable);
			}
		}

		if (enable == false)
		{
			// Stopped by name, matching how the board path starts it.
			this.StopCoroutine("Do_ShowChestTimer");
		}
	}

	/// <summary>
	/// Refreshes the timer text and speed-up price each second until the item completes. After one
	/// more second it shows 00:00:00 and, if the chest is completed, hides the price and icon and
	/// recentres the open label. It needs curChestItem set when it starts.
	/// </summary>
	private IEnumerator Do_ShowChestTimer()
	{
		ChestData chestData = curChestItem.itemData as ChestData;
		while (curChestItem && chestData != null && !curChestItem.IsChestCompleted())
		{
			labelChestTimer.text = curChestItem.timerStr;
			
			// The price is recomputed from the live remaining time, so it falls as the countdown
			// runs.
			TimeSpan span = chestData.futureTime - System.DateTime.Now;
			int timeLeft = (int)span.TotalSeconds;
			
			int price = Helpers.GetDiamondPriceByTime(timeLeft);

			if (isTutorial)
			{
				labelDiamonds.text = "0";
			}
			else
			{
				labelDiamonds.text = price.ToString();
			}
			
			yield return new WaitForSeconds(1.0f);
		}

		// An extra second elapses before the text is forced to zero.
		yield return new WaitForSeconds(1.0f);
		
		// last wait, visual not updated
		labelChestTimer.text = "00:00:00";

		if (curChestItem && curChestItem.IsChestCompleted())
		{
			this.labelDiamonds.gameObject.SetActive(false);
			this.iconDiamond.gameObject.SetActive(false);

			this.labelOpenNow.cachedTransform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		}
    }

	//chest open by ad
	public void OnClickByAd()
	{
		SndManager.Instance.PlayTapButton();

		// The callback is reset before subscribing, so only one openOnOpenChestByAd is attached
		// even after repeated clicks.
		if (AdsManager.Instance.IsReady())
		{
			AdsManager.Instance.OnAdWatchedChestOpen = null;
			//set callback
			AdsManager.Instance.OnAdWatchedChestOpen += openOnOpenChestByAd;
			//show ad
			AdsManager.Instance.Show(AdsManager.ADS_TYPE.AT_CHEST_OPEN);
		}
		else
		{
			//show error
			Holder.Instance.containerPopupMsg.Open("NoAdsAvailable");
		}
	}

	/// <summary>
	/// Runs when the ad has been watched. It repeats OnOpenChest's free-open handover without
	/// charging, clears the item's ad-open flag, records the time of the last ad open, and saves
	/// immediately.
	/// </summary>
	private void openOnOpenChestByAd()
	{
		//open window with chest rewars - from method OnOpenChest()
		if (!Holder.Instance.chestRewardWindow.IsOpen())
		{
			if (curChestItem != null)
			{
				//Open GUI Chest Unlock
				Holder.Instance.chestRewardWindow.OpenWindow(curChestItem);
			}
			else
			{
				Holder.Instance.chestRewardWindow.OpenWindow(this.curChestId);
			}
			
			if (wasOpenedFromBoard)
			{
				if (SceneManager.GetActiveScene().name.Equals("Board"))
				{
					MonoBehaviourSingleton<GameLogic>.Instance.AddQuestValue(QuestType.Q_CollectGem, 91, 1);
				}
			}
		}
		
		//for accept to make-logic for open by ad
		if (curChestItem != null)
		{
			ChestData cd = curChestItem.itemData as ChestData;
			cd.OpenByAd = false;

			PersistenceData.Instance.SaveData.PlyStats.ChestByAdIs = false;
			PersistenceData.Instance.SaveData.PlyStats.LastChestByAd = DateTime.Now;
			
			PersistenceData.Instance.Save();
		}
		
		curChestItem = null;
		forceFreeOpen = false;

		// The callback can arrive after the popup has already closed, so it closes only if the
		// popup is still active.
		if (this.gameObject.activeSelf)
		{
			ClosePopupWithMoves();
		}
	}

	/// <summary>
	/// Clears the ads callback so the manager holds no delegate to this destroyed popup.
	/// </summary>
	private void OnDestroy()
	{
		AdsManager.Instance.OnAdWatchedChestOpen = null;
	}
}
