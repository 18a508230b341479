/*
 * Shows a popup describing one magic spell and, when the item comes from the shop, lets the player
 * start researching it or pay diamonds to finish it. Show fills the labels from the item's preset
 * and skill and picks the shop buttons from three saved values: whether the spell is unlocked,
 * whether it is the one being researched, and whether any research is running. InventClick and
 * SpeedUpClick write the research state to PersistenceData and then make the town's MageLogic
 * refresh. The popup reads its timer text back from MageLogic once a second through the
 * Do_ResearchTimePopup coroutine, which is always started and stopped by its name string.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class PopupItemMagic : MonoBehaviour
{
    public GameObject itemFrame;

    public UI2DSprite itemIcon;
    
    public UILabel labelResearchTime;
    public UILabel labelDiamondValue;
    
    public UILabel labelName;
    public UILabel labelLevelReq;
    public UILabel labelLevelReqValue;
    public UILabel labelInfo;

    public GameObject frameStats;
    public GameObject apMp;
    public GameObject ap;
    public UILabel labelApValue;
    public GameObject mp;
    public UILabel labelMpValue;
    
    public GameObject ShopButtons;
    public GameObject inventBtn;
    public GameObject speedupBtn;

    public GameObject PvPIcon;

    /// <summary>
    /// The item passed to the latest Show call. InventClick and SpeedUpClick use it to know which
    /// spell to act on.
    /// </summary>
    private GameItem curGameItem;
    /// <summary>
    /// Set only when Show runs for a shop item in the Town scene. The research timer text and the
    /// diamond price both come from its researchTimerStr and researchTimeLeft.
    /// </summary>
    private MageLogic mageLogic;
    private ItemPreset preset;

    [System.NonSerialized]
    public bool blockShow;

    public void OnDisable()
    {
        // The coroutine was started by its string name, so it has to be stopped by that same
        // string.
        StopCoroutine("Do_ResearchTimePopup");
    }

    public void Show(GameItem gameItem)
    {
        // When blockShow is set, the popup stays hidden and none of its fields are touched.
        if (blockShow)
        {
            return;
        }

        gameObject.SetActive(true);
        HardwareButtonService.AddListener(Close);

        curGameItem = gameItem;
        Item item = gameItem.item;
        ItemData itemData = gameItem.itemData;
        int index = item.Id;
        // The popup is shown and the back button is bound before this type check runs, so for a
        // wrong item the popup opens with the previous contents.
        if (!(item is ItemMagic))
        {
            Debug.LogError("Wrong item type to show: " + item);
            return;
        }
        
        preset = GameManager.Instance.itemsPresetsManager.GetPreset(index);

        itemIcon.sprite2D = preset.icon;

        apMp.SetActive(true);
        ap.SetActive(false);
        mp.SetActive(true);
        // Spells show only a mana cost, so the AP widget is hidden and the MP widget is shown.
        labelMpValue.text = (gameItem.GetUseManaPoints()).ToString();

        PvPIcon.SetActive(false);

        labelName.text = Localization.Get("item_name_" + index);

        var desc = Localization.Get("item_desc_" + index);
        var skill = GameManager.Instance.playerSkillsPresets.GetSkill(index );
        // The description text may contain a "#dmg" placeholder. It is replaced only when a skill
        // with a non-empty damage string exists; otherwise the placeholder stays as written.
        if (skill != null && !string.IsNullOrEmpty(skill.GetStringDmg() ))
        {
            desc = desc.Replace("#dmg", skill.GetStringDmg());
        }

        labelInfo.text = desc;

        // levelReq is stored from zero, so a stored 4 is shown as "5".
        labelLevelReqValue.text = (preset.levelReq + 1).ToString();

        if (itemData != null && (itemData.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.SHOP ))
        {
            string sName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            if (sName.Equals("Town"))
            {
				MageContainer container = MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.containerMage.GetComponent<MageContainer>();
				mageLogic = container.containerMageItems.GetComponent<MageLogic>();
            }
            
            // isMagicUnlocked means the spell is already owned. magicUnlocked means its group
            // requirement is met, so it may be researched.
            bool isMagicUnlocked = MonoBehaviourSingleton<PersistenceData>.Instance.IsMagicUnlocked(item.Id);
            bool magicUnlocked   = CanUnlockMagicItem(gameItem);
            bool isResearchItem  = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.currentMagicUnlockId == preset.id;
            // An id of -1 means no research is running; SpeedUpClick writes -1 when it clears the
            // research. Any id of 0 or more hides the invent button for every other spell.
            bool isAnotherResearchInProgress = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.currentMagicUnlockId >= 0;

            ShopButtons.SetActive(true);

            // The first branch applies to the spell being researched: it shows the live timer and
            // the speed-up price. The second applies to a spell that can be researched: it shows
            // the fixed research time. Any other spell gets no shop buttons.
            if (!isMagicUnlocked && isResearchItem)
            {
                labelResearchTime.gameObject.SetActive(true);

                labelResearchTime.text = Localization.Get("spell_time_left") + " " + mageLogic.researchTimerStr;

                int diamondsForSpeedUp = Helpers.GetDiamondPriceByTime(mageLogic.researchTimeLeft);
                labelDiamondValue.text = diamondsForSpeedUp.ToString();

                speedupBtn.SetActive(true);
                inventBtn.SetActive(false);

                StopCoroutine("Do_ResearchTimePopup");
                StartCoroutine("Do_ResearchTimePopup");
            }
            else if (!isMagicUnlocked && magicUnlocked)
			{
				labelResearchTime.gameObject.SetActive(true);

				string researchTimeStr = string.Empty;

				// preset.price is read as minutes. A price of 45 gives 0 hours, so the text is
				// "00h:45m". A price of 120 gives 2 hours, so the text is "02h:00m". A price of 90
				// gives 1 hour, and its leftover minutes are not shown, so the text is "01h:00m".
				int hours = (int)Mathf.Abs (preset.price / 60f);
				if (hours <= 0)
				{
					int min = (int)(preset.price % 60f);
					researchTimeStr = "00h:" + (min < 10 ? "0" : string.Empty) + min.ToString() + "m";
                }
                else
                {
                    researchTimeStr = (hours < 10 ? "0" : string.Empty) + hours.ToString() + "h:00m";
                }

				labelResearchTime.text = Localization.Get("mage_research_time") + " " + researchTimeStr;

				speedupBtn.SetActive(false);
                inventBtn.SetActive (!isAnotherResearchInProgress);
            }
			else
			{
				ShopButtons.SetActive(false);
			}

            // The shop layout is taller so the buttons fit: 220 here, against 170 for the plain
            // info layout below.
            itemFrame.GetComponent<UIWidget>().height = 220;

            // The PvP icon appears on owned spells whose skill is not usable in multiplayer.
            if (isMagicUnlocked && !skill.useInMulti)
            {
                PvPIcon.SetActive(true);
            }
        }
        else
        {
            labelResearchTime.gameObject.SetActive(false);
            ShopButtons.SetActive(false);
            itemFrame.GetComponent<UIWidget>().height = 170;
        }
    }

    /// <summary>
    /// Group 0 can always be researched. Any other group needs at least one magic preset from the
    /// group just below it to be unlocked. For example, groupId 3 passes once any group-2 spell is
    /// unlocked. The preset list is loaded from Resources and copied on every call.
    /// </summary>
    private bool CanUnlockMagicItem(GameItem currentItem)
    {
        ItemsPresetsManager preset = Resources.Load<ItemsPresetsManager>("ItemsPresetsManager");
        int groupId = currentItem.preset.groupId;
        if (groupId == 0)
        {
            return true;
        }

        List<ItemPreset> items = new List<ItemPreset>(preset.magicPresets);

        for (int i = 0; i < items.Count; i++)
        {
            ItemPreset itemPreset = items[i];
            if ((groupId > 0 && (groupId - 1) == itemPreset.groupId))
            {
                var unlocked = MonoBehaviourSingleton<PersistenceData>.Instance.IsMagicUnlocked(itemPreset.id);
                if (unlocked)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void InventClick()
    {
        MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();

        // Saving the spell id and the start time is what marks the research as running. MageLogic
        // works out the remaining time from these values.
        MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.currentMagicUnlockId   = curGameItem.item.Id;
        MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.currentMagicUnlockTime = System.DateTime.Now;
        MonoBehaviourSingleton<PersistenceData>.Instance.Save();

        // MageLogic has to refresh and restart its timer before the labels below read
        // researchTimerStr and researchTimeLeft. Otherwise they would show the old research state.
        mageLogic.RefreshItems ();
		mageLogic.RefreshActiveItems();
        mageLogic.RestartCorutine();

        labelResearchTime.text = Localization.Get("spell_time_left") + " " + mageLogic.researchTimerStr;

        int diamondsForSpeedUp = Helpers.GetDiamondPriceByTime(mageLogic.researchTimeLeft);
        labelDiamondValue.text = diamondsForSpeedUp.ToString();

        speedupBtn.SetActive(true);
        inventBtn.SetActive(false);
        StopCoroutine("Do_ResearchTimePopup");
        StartCoroutine("Do_ResearchTimePopup");

        // push
        if (MonoBehaviourSingleton<PersistenceData>.Instance.GetTutorial(6)
        	&& MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.PushQuestion == 0)
        {
            PushQuestionPopup pushQuestionPopup = Holder.Instance.transform.Find("PushQuestionPanel").gameObject.GetComponent<PushQuestionPopup>();
            pushQuestionPopup.Open(false, mageLogic.researchTimeLeft);
        }
        else if (MonoBehaviourSingleton<PersistenceData>.Instance.GetTutorial(6)
            && MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.PushQuestion == 1)
        {
            ASingleton<LocalPushNotify>.Instance.ScheduleMagicSpellReady(mageLogic.researchTimeLeft);
        }

        // flurry
        string spellName = curGameItem.preset.name;
        int spellsCount = MonoBehaviourSingleton<PersistenceData>.Instance.GetMagicUnlockedCount();
        ASingleton<FlurryLogic>.Instance.LogSpellInvent(spellName, spellsCount);
    }

    public void SpeedUpClick()
    {
        // The price is worked out again on each call from the time left. A retry from the diamond
        // shop therefore charges the current price.
        int diamondsForSpeedUp = Helpers.GetDiamondPriceByTime(mageLogic.researchTimeLeft);

        MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();

        // The spell is unlocked only if the player has enough diamonds. The research slot is then
        // cleared to -1 and MinValue so another spell can be invented.
        if (diamondsForSpeedUp <= MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsDiamonds)
        {
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsDiamonds -= diamondsForSpeedUp;
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.DiamondsSpentTotal += diamondsForSpeedUp;
            MonoBehaviourSingleton<SndManager>.Instance.PlayPayDiamonds();
            MonoBehaviourSingleton<PersistenceData>.Instance.SetMagicUnlocked(curGameItem.item.Id, true, true);
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.currentMagicUnlockId = -1;
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.currentMagicUnlockTime = System.DateTime.MinValue;

            // Flurry
            ASingleton<FlurryLogic>.Instance.LogDiamondsSpent(DiamondsSpentPlaceType.SpellSpeedUp, diamondsForSpeedUp, MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.DiamondsSpentTotal);

            mageLogic.RefreshItems();
			mageLogic.RefreshActiveItems();
            mageLogic.RestartCorutine();

            ShopButtons.SetActive(false);
            labelResearchTime.gameObject.SetActive(false);

            speedupBtn.SetActive(false);
            inventBtn.SetActive(false);

            Close();

            // The all-spells achievement fires once the count of unlocked spells reaches 33.
            if (MonoBehaviourSingleton<PersistenceData>.Instance.GetMagicUnlockedCount() >= 33)
            {
                AchievementsManager.TriggerAchievement(AchivementType.UnlockAllMagicSpells);
            }

            // The spell is already unlocked, so its pending ready notification is cancelled.
            ASingleton<LocalPushNotify>.Instance.CancelMagicSpellReady();
        }
        else
        {
			// When diamonds are short, the diamond shop opens with this method as its callback.
			MonoBehaviourSingleton<Holder>.Instance.shopDiamondsPopup.Open(SpeedUpClick);
        }
    }

    public void Close()
    {
        MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();

        gameObject.SetActive(false);
        HardwareButtonService.RemoveListener(Close);
    }

    /// <summary>
    /// Repeats once a second until it is stopped. Ticks where mageLogic is null are skipped, which
    /// happens when the popup was opened outside the Town scene.
    /// </summary>
    private IEnumerator Do_ResearchTimePopup()
    {
        while (true)
        {
            if (mageLogic != null)
            {
                labelResearchTime.text = Localization.Get("spell_time_left") + " " + mageLogic.researchTimerStr;

                int diamondsForSpeedUp = Helpers.GetDiamondPriceByTime(mageLogic.researchTimeLeft);
                labelDiamondValue.text = diamondsForSpeedUp.ToString();
            }

            yield return new WaitForSeconds(1f);
        }
    }
}
