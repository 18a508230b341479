/*
 * Runs the tavern room, where the player browses heroes, buys a locked hero with diamonds or picks
 * an unlocked one as the saved portrait, and where a character widget slides toward the centre
 * while a dialog is open. OpenContainer detaches that widget's anchors once and starts with the
 * shop hidden. TavernShowShop fills characterItems from the SelectHeroTavern children and paints
 * them. UpdatePlayerFace sets heroIdSelected, which OnClickBuy and OnClickChoose then use to find
 * their tile. The hardware back button reaches TavernShopExit through a HardwareButtonService
 * listener that is added when the shop opens and removed on exit or on disable.
 */
using System.Collections.Generic;
using UnityEngine;

public class TavernContainer : TownRoomBaseContainer
{
    public GameObject btnCharactersGo;
    public GameObject btnTalkGo;
    public GameObject btnCharactersCloseGo;
    public SelectHeroTavern itemHeroPrefab;
    public UI2DSprite playerFace;
    public GameObject containerCharacters;
    public GameObject characterItemsContainer;
    public GameObject btnBuyGo;
    public UILabel labelPrice;
    public GameObject btnChooseGo;
    public GameObject pickedGo;
    public TweenPosition tweenPos;

    public PlayerStatsSO playerStatsSO;
    public GameObject frameHeroInfo;
    public UILabel labelHeroName;
    public UILabel labelHeroInfo;
    public UIScrollView heroInfoScrollView;

    public TalkCloud talkCloud;

    #region Local
    private bool anchorsCleaned;
    private PlayerProfileSet itemSprSet;
    #endregion

    #region Local Cache
    /// <summary>
    /// Only a starting value: OpenContainer overwrites it from the widget's real position on every
    /// open.
    /// </summary>
    private Vector3 baseCharPos = new Vector3(-100, 36, 0);
    /// <summary>
    /// -1 means nothing is selected yet; TavernShowShop replaces it with the saved portrait id
    /// before anything reads it.
    /// </summary>
    private int heroIdSelected = -1;
    #endregion

    public List<SelectHeroTavern> characterItems = new List<SelectHeroTavern>();

    // METHODS ---------------------

    public int GetSelectedHeroId() {
        return heroIdSelected;
    }

    public override void OpenContainer() {
        base.OpenContainer();

        // ResetAndUpdateAnchors first applies the NGUI anchors so the widget sits at its laid-out
        // spot. Clearing the targets then stops the anchors from pulling the widget back while the
        // tween moves it. The flag limits this to the first open.
        if (!anchorsCleaned) {
            var font = tweenPos.GetComponent<UIWidget>();
            font.ResetAndUpdateAnchors();
            font.leftAnchor.target = null;
            font.rightAnchor.target = null;
            font.topAnchor.target = null;
            font.bottomAnchor.target = null;
            anchorsCleaned = true;
        }

        // The base is read again on every open, so it is whatever local position the widget has at
        // that moment; writing it back pins the widget there before any tween runs.
        baseCharPos = tweenPos.cachedTransform.localPosition;
        tweenPos.cachedTransform.localPosition = baseCharPos;

        TavernHideShop();
        talkCloud.Open();
    }

    public override void OnShowTalk() {
        base.OnShowTalk();

        // Both values are x of the left side (GetSides index 0), in the parent's space. One is the
        // root panel's left side, the other is the dialog frame's. For example, with the panel at
        // -480 and the frame at 80, the midpoint is -200, and the +20 gives a target x of -180.
        float leftPanelEdge = NGUITools.GetRoot(gameObject).GetComponent<UIPanel>().GetSides(transform.parent)[0].x;
        float rightDialogMargin = dialogBox.transform.Find("Frame").GetComponent<UIWidget>().GetSides(transform.parent)[0].x;

        Vector3 centralishPosition = tweenPos.cachedTransform.localPosition;
        centralishPosition.x = Mathf.Lerp(leftPanelEdge, rightDialogMargin, 0.5f) + 20;

        // The tween goes from the stored base to the midpoint; OnHideDialog plays it in reverse
        // back to baseCharPos.
        tweenPos.from = baseCharPos;
        tweenPos.to = centralishPosition;
        tweenPos.enabled = true;
        tweenPos.PlayForward();

        talkCloud.Close();
        SndManager.Instance.PlayTapButton();
    }

    public void OnClickBuy() {
        // Finds the tile for the hero last passed to UpdatePlayerFace.
        var item = characterItems.Find((it) => {
            return it.heroID == heroIdSelected;
        });

        var cash = PersistenceData.Instance.SaveData.PlyStats.StatsDiamonds;
        var price = item.price;

        // The check is inclusive, so 50 diamonds buy a hero priced 50 and leave 0; a price of 0
        // always passes.
        if (cash >= price) {
            Debug.Log("BUY");

            // withdraw cash
            PersistenceData.Instance.SaveData.PlyStats.StatsDiamonds = cash - price;

            // flurry
            PersistenceData.Instance.SaveData.PlyStats.DiamondsSpentTotal += price;
            SndManager.Instance.PlayPayDiamonds();
            FlurryLogic.Instance.LogDiamondsSpent(DiamondsSpentPlaceType.BuyHeroName, price, PersistenceData.Instance.SaveData.PlyStats.DiamondsSpentTotal);

            // set locked = false
            PersistenceData.Instance.SetHeroUnlocked(item.heroID, true, true);

            // пользователь хоть раз отрыл какого-либо героя
            AchievementsManager.TriggerAchievement(AchivementType.UnlockHero);

            item.PickHero();

            // Localization keys are one-based, so heroID 0 reads "hero_name_1".
            var heroName = Localization.Get("hero_name_" + (item.heroID + 1));
            int unlocked = PersistenceData.Instance.GetHeroUnlockedCount();
            FlurryLogic.Instance.LogBuyHero(heroName, unlocked);
        }
        else {
            Debug.Log("Not enough diamonds");
            // Without enough diamonds, the diamond shop popup opens and receives OnClickBuy as its
            // callback.
            Holder.Instance.shopDiamondsPopup.Open(OnClickBuy);
        }

        SndManager.Instance.PlayTapButton();
    }

    public void OnClickChoose() {
        var item = characterItems.Find((it) => {
            return it.heroID == heroIdSelected;
        });

        item.PickHero();

        SndManager.Instance.PlayTapButton();
    }

    public override void OnHideDialog() {
        base.OnHideDialog();
        tweenPos.PlayReverse();
    }

    /// <summary>
    /// Looks up the HeroInfo by heroId, shows that hero's portrait sprite and records the hero as
    /// selected. It then shows exactly one of three states: the picked marker for the saved
    /// portrait, the Choose button for an unlocked hero, or the Buy button with a price for a
    /// locked one.
    /// </summary>
    public void UpdatePlayerFace(int heroId) {
        var heroInfo = playerStatsSO.heroInfos.Find((hr) => {
            return hr.heroId == heroId;
        });

        // The sprite set is loaded from Resources on first use and shared with
        // RebuildCharacterItems.
        if (itemSprSet == null) {
            itemSprSet = Resources.Load<PlayerProfileSet>("SpriteSets/PlayerProfileSet");
        }

        playerFace.sprite2D = itemSprSet.GetSpriteId(heroId, 2);

        heroIdSelected = heroId;
        var isPicked = PersistenceData.Instance.SaveData.PlayerPortraitId == heroId;

        if (isPicked) {
            btnBuyGo.SetActive(false);
            btnChooseGo.SetActive(false);
            pickedGo.SetActive(true);
        }
        else {
            var isUnlocked = PersistenceData.Instance.IsHeroUnlocked(heroId);

            pickedGo.SetActive(false);
            if (isUnlocked) {
                btnBuyGo.SetActive(false);
                btnChooseGo.SetActive(true);
            }
            else {
                btnBuyGo.SetActive(true);
                btnChooseGo.SetActive(false);

                var price = heroInfo.price;
                // A price of zero or below shows the localized "free" text instead of a number.
                if (price > 0) {
                    labelPrice.text = price.ToString();
                }
                else {
                    labelPrice.text = Localization.Get("free");
                }
            }
        }

        labelHeroName.text = Localization.Get("hero_name_" + (heroId + 1));
        labelHeroInfo.text = Localization.Get("hero_desc_" + (heroId + 1));
        heroInfoScrollView.ResetPosition();

        UpdateSkillsFrame(heroInfo);
    }

    public void UpdateSkillsFrame(HeroInfo heroInfo) {
    }


    // BUTTONS ---------------------
    public void TavernShowShop() {
        // The first time the shop opens, the selection starts on the hero already saved as the
        // portrait.
        if (heroIdSelected == -1) {
            heroIdSelected = PersistenceData.Instance.SaveData.PlayerPortraitId;
        }

        buttonsContainer.SetActive(false);
        containerCharacters.SetActive(true);
        playerFace.gameObject.SetActive(true);

        // UpdatePlayerFace runs before the tiles are painted, so heroIdSelected is settled when
        // RefreshCharacterItems marks the selected tile.
        UpdatePlayerFace(heroIdSelected);
        RebuildCharacterItems();
        RefreshCharacterItems();

        talkCloud.Close();

        SndManager.Instance.PlayTapButton();

        // The back button now leaves the shop; TavernShopExit removes this listener itself.
        HardwareButtonService.AddListener(TavernShopExit);
    }

    public void TavernShopExit() {
        HardwareButtonService.RemoveListener(TavernShopExit);
        // Leaves by calling the map menu's tavern button handler.
        ContainerMapMenuLogic.Instance.OnTownTawernBtnClick();
    }

    public void TavernMonstersExit() {
        HardwareButtonService.RemoveListener(TavernMonstersExit);
        ContainerMapMenuLogic.Instance.OnTownTawernBtnClick();
    }

    public void TavernNotesExit() {
        HardwareButtonService.RemoveListener(TavernNotesExit);
        ContainerMapMenuLogic.Instance.OnTownTawernBtnClick();
    }

    public void TavernShowMonsters() {
        talkCloud.Close();
        ContainerMapMenuLogic.Instance.TavernShowMonsters();
    }

    public void TavernShowNotes() {
        talkCloud.Close();
        ContainerMapMenuLogic.Instance.TavernShowNotes();
    }

    private void RebuildCharacterItems() {
        if (itemSprSet == null) {
            itemSprSet = Resources.Load<PlayerProfileSet>("SpriteSets/PlayerProfileSet");
        }

        // The list is rebuilt from the children on every shop open, inactive children included, so
        // it never holds stale entries.
        characterItems.Clear();
        // create hero items data
        characterItems.AddRange(characterItemsContainer.GetComponentsInChildren<SelectHeroTavern>(true));

        for (int i = 0; i < characterItems.Count; i++) {
            var item = characterItems[i];
            // Tiles are paired with heroInfos by position, not by heroID, so the child order must
            // match heroInfos and there must be no more tiles than entries.
            var heroInfo = playerStatsSO.heroInfos[i];

            item.Initialize(this, itemSprSet);
            item.price = heroInfo.price;
        }
    }

    /// <summary>
    /// Sets three flags on every tile: picked if it is the saved portrait, selected if it matches
    /// heroIdSelected, and unlocked per the saved data.
    /// </summary>
    public void RefreshCharacterItems() {
        var chosenHeroId = PersistenceData.Instance.SaveData.PlayerPortraitId;

        for (int i = 0; i < characterItems.Count; i++) {
            var item = characterItems[i];
            // paint one current item as picked
            if (item.heroID == chosenHeroId) {
                item.SetPicked(true);
            }
            else {
                item.SetPicked(false);
            }

            if (item.heroID == heroIdSelected) {
                item.SetSelected(true);
            }
            else {
                item.SetSelected(false);
            }


            if (PersistenceData.Instance.IsHeroUnlocked(item.heroID)) {
                item.SetUnlocked(true);
            }
            else {
                item.SetUnlocked(false);
            }
        }
    }

    public void TavernHideShop() {
        buttonsContainer.SetActive(true);
        containerCharacters.SetActive(false);
        playerFace.gameObject.SetActive(false);

        HardwareButtonService.RemoveListener(TavernHideShop);
    }

    /// <summary>
    /// Closes the talk cloud and drops every exit listener. The isPlaying guard keeps
    /// HardwareButtonService from being touched when the object is disabled outside play mode.
    /// </summary>
    void OnDisable() {
        talkCloud.Close();
        if (Application.isPlaying) {
            HardwareButtonService.RemoveListener(TavernShopExit);
            HardwareButtonService.RemoveListener(TavernMonstersExit);
            HardwareButtonService.RemoveListener(TavernNotesExit);
        }
    }
}
