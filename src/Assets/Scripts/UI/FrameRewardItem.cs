/*
 * Shows one reward entry and applies that reward to the save data at the moment it is set up.
 * Initialize handles two cases. A negative itemId is currency: -1 is money and -2 is diamonds, and
 * the balance is credited immediately. Any other itemId is an item, and its copies are added to
 * the backpack. Initialize only sets flags and targets. The count-up or slider animation starts in
 * OnEnable, so Initialize has to run before the object is enabled or re-enabled. The two
 * coroutines share curItemsCount, destValue and toNextLevel with Initialize.
 */
using UnityEngine;
using System.Collections;

public class FrameRewardItem : MonoBehaviour
{
	private ItemReward itemReward;
	public UIWidget frame;
	public GameObject itemMoney;
    public GameObject itemDiamond;
	public GameObject itemFrame;
    public UILabel labelItemCount;
    public UILabel labelText1;     // title
    public UILabel labelText2;     // description
    public UILabel labelTextSet;   // armor set name
    public UISlider slider;        // player item level up info slider
    public UILabel labelLevelUpValue;



    /// <summary>
    /// Progress needed for the item's next level, read from the leveling table; it is the slider's
    /// denominator.
    /// </summary>
    private int toNextLevel = 1;
    private int curItemsCount = 0;

    /// <summary>
    /// Animation target: the reward amount for currency, or the owned count plus the reward for
    /// items.
    /// </summary>
    private float destValue = 0.0f;

    private bool startSliderAnim = false;

    private bool startAnimMoneyDiamond = false;
    /// <summary>
    /// The first UILabel under the money or diamond object, counted up by Do_MoneyDiamondAnim.
    /// </summary>
    private UILabel labelAnim = null;

    public void Initialize(ItemReward itemReward)
    {
        ItemPreset preset = null;
        Sprite iconSprite = null;

        // Detect if this is a currency
        if (itemReward.itemId < 0)
        {
            // Currency

            // Set money and diamonds
            frame.width = 85; // Fixed size for currency
            // Needs a positive count; otherwise neither currency object is switched on.
            if (itemReward.itemId == -1 && itemReward.itemCount > 0)
            {
                itemMoney.SetActive(true);
                itemDiamond.SetActive(false);

                int iconIndex = 1;  
                // Icon tier by amount: 100+ gives 4, 80+ gives 3, 50+ gives 2, otherwise 1. For
                // example, 75 coins picks "icon_shop_coins2".
                if (itemReward.itemCount >= 100)
                {
                    iconIndex = 4;
                }
                else if (itemReward.itemCount >= 80)
                {
                    iconIndex = 3;
                }
                else  if (itemReward.itemCount >= 50)
                {
                    iconIndex = 2;
                }

                iconSprite = MonoBehaviourSingleton<SpriteKeeper>.Instance.GetItemSprite("icon_shop_coins" + iconIndex.ToString());
				MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsMoney += itemReward.itemCount;
				itemMoney.GetComponentInChildren<UILabel>(true).text = "+0";
				labelAnim = itemMoney.GetComponentInChildren<UILabel>(true);
				itemMoney.transform.Find("Icon").GetComponent<UI2DSprite>().sprite2D = iconSprite;
			}
            if (itemReward.itemId == -2 && itemReward.itemCount > 0)
            {
                itemDiamond.SetActive(true);
                itemMoney.SetActive(false);

                int iconIndex = 1;
                // Same tiering at a smaller scale: 10, 8 and 5. For example, 9 diamonds picks tier
                // 3.
                if (itemReward.itemCount >= 10)
                {
                    iconIndex = 4;
                }
                else if (itemReward.itemCount >= 8)
                {
                    iconIndex = 3;
                }
                else if (itemReward.itemCount >= 5)
                {
                    iconIndex = 2;
                }

                iconSprite = MonoBehaviourSingleton<SpriteKeeper>.Instance.GetItemSprite("icon_shop_diamonds" + iconIndex.ToString());
                MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsDiamonds += itemReward.itemCount;
                MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.DiamondsGetTotal += itemReward.itemCount;
                FlurryLogic.Instance.LogDiamondsGet(DiamondsGetPlaceType.ChestReward, itemReward.itemCount,
                    MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.DiamondsGetTotal);

                itemDiamond.GetComponentInChildren<UILabel>(true).text = "+ 0";
				labelAnim = itemDiamond.GetComponentInChildren<UILabel>(true);
                itemDiamond.transform.Find("Icon").GetComponent<UI2DSprite>().sprite2D = iconSprite;
            }

            // Currency always counts up from 0 to the reward amount.
            curItemsCount = 0;
            destValue = itemReward.itemCount;

            itemFrame.SetActive(false);

            labelText1.gameObject.SetActive(false);
            labelText2.gameObject.SetActive(false);
            labelTextSet.gameObject.SetActive(false);

            slider.gameObject.SetActive(false);

            startAnimMoneyDiamond = true;
        }
        else
        {
            // Item

            itemMoney.SetActive(false);
            itemDiamond.SetActive(false);

            itemFrame.SetActive(true);

            labelText1.gameObject.SetActive(true);
            labelText2.gameObject.SetActive(true);

            slider.gameObject.SetActive(true);

            preset = GameManager.Instance.itemsPresetsManager.GetPreset(itemReward.itemId);
            iconSprite = preset.icon;
            int rarity = Helpers.GetItemRarity(preset);
            itemFrame.GetComponent<UI2DSprite>().sprite2D = MonoBehaviourSingleton<SpriteKeeper>.Instance.GetItemFrameSpriteByRarity(rarity);
            itemFrame.transform.Find("ItemIcon").GetComponent<UI2DSprite>().sprite2D = iconSprite;

            // Armor set name label
            if (rarity == 2)
            {
                labelTextSet.gameObject.SetActive(true);
                ItemsSetInfo itemSetInfo = GameManager.Instance.itemsPresetsManager.GetItemSetInfo(preset.setId);
                labelTextSet.text = Localization.Get("set") + " " + itemSetInfo.setName;
            }
            else
            {
                labelTextSet.gameObject.SetActive(false);
            }

            // Title
            labelText1.text = Localization.Get("item_name_" + preset.id);

            // Description
            string itemDescription = Localization.Get("item_desc_" + preset.id);
            PlayerSkillBase playerSkill = GameManager.Instance.playerSkillsPresets.GetSkill(preset.id);
            if (playerSkill != null
            && !string.IsNullOrEmpty(playerSkill.GetStringDmg()))
            {
                // Fills the "#dmg" placeholder only when a skill exists for this item and has a
                // non-empty damage string.
                itemDescription = itemDescription.Replace("#dmg", playerSkill.GetStringDmg());
            }
            labelText2.text = itemDescription;

            labelItemCount.text = "x " + itemReward.itemCount.ToString();

            // Level up
            ItemData itemData = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyPack.itemsData.Find(it => it.itemId == itemReward.itemId);
            if (itemData != null)
            {
                // The item's current level indexes the leveling table; an item not yet owned uses
                // entry 0.
                toNextLevel = GameManager.Instance.itemsPresetsManager.leveling[itemData.level];
                curItemsCount = itemData.itemCount;
            }
            else
            {
                toNextLevel = GameManager.Instance.itemsPresetsManager.leveling[0];
                curItemsCount = 0;
            }
            labelLevelUpValue.text = curItemsCount + "/" + toNextLevel;
            // Example: 3 owned with 10 needed gives 0.3. A reward of 4 sets destValue to 7, and
            // the slider animates from 0.3 to 0.7.
            slider.value = curItemsCount / (float)toNextLevel;
            destValue = curItemsCount + itemReward.itemCount;

            // Add new item
            BackpackLogic backpackLogic = MonoBehaviourSingleton<Holder>.Instance.backpackLogic;
            for (int i = 0; i < itemReward.itemCount; i++)
            {
                // Adds one copy per call, so a count of N means N calls.
                backpackLogic.AddItemToBackpack(itemReward.itemId, 0);
            }
            startSliderAnim = true;
        }
    }

    void OnEnable()
    {
        if (startSliderAnim)
        {
            // Stopping by name first keeps a re-enable from running two copies. This only works
            // because the coroutine was started by name too.
            StopCoroutine("Do_SliderAnim");
            StartCoroutine("Do_SliderAnim");
            startSliderAnim = false;
        }
        if (startAnimMoneyDiamond)
        {
            StopCoroutine("Do_MoneyDiamondAnim");
            // The name-based StartCoroutine passes labelAnim as the coroutine's single argument.
            StartCoroutine("Do_MoneyDiamondAnim", labelAnim);
            startAnimMoneyDiamond = false;
        }
    }

    IEnumerator Do_SliderAnim()
    {
        float curRealVal = curItemsCount;
        float dist = destValue - curRealVal;
        // Speed is the distance divided by 2, so the fill takes about two seconds whatever the
        // reward size.
        float speed = dist / 2;
        int prevVal = (int)curRealVal;
        TweenScale ts = slider.GetComponent<TweenScale>();

        while (curRealVal < destValue)
        {
            curRealVal += Time.deltaTime * speed;
            slider.value = curRealVal / toNextLevel;

            // Each time the whole-number count changes, the label updates and the TweenScale pulse
            // restarts from its beginning.
            if ((int)curRealVal != prevVal)
            {
                curItemsCount = (int)curRealVal;
                labelLevelUpValue.text = curItemsCount + "/" + toNextLevel;

                ts.tweenFactor = 0.0f;
                ts.PlayForward();
                ts.enabled = true;
            }

            prevVal = (int)curRealVal;

            yield return null;
        }
    }

    IEnumerator Do_MoneyDiamondAnim(UILabel label)
    {
        float curRealVal = 0.0f;
        float dist = destValue - curRealVal;
        // Covers the whole amount in about one second. For example, 75 coins at 60 fps adds about
        // 1.25 per frame.
        float speed = dist / 1;
        int prevVal = (int)curRealVal;

        while (curRealVal < destValue)
        {
            curRealVal += Time.deltaTime * speed;
            if ((int)curRealVal != prevVal)
            {
                // Mathf.Min clamps the overshoot on the last frame, so the label never shows more
                // than the reward.
                curItemsCount = (int)Mathf.Min(destValue, curRealVal);
                label.text = "+ " + curItemsCount.ToString();
            }

            prevVal = (int)curRealVal;

            yield return null;
        }
    }
}
