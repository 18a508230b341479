/*
 * Drives one inventory or backpack item shown as an NGUI sprite. It pairs the shared Item
 * definition with this instance's saved ItemData, and for chests it runs a timer state flow. The
 * flow is start, then InitCountdown stamps and saves futureTime, then a Do_Countdown coroutine
 * ticks each second, then ready to open. ChestLogic, run from OnEnable and Start, resumes that
 * flow from the saved futureTime. Only the object's active state and the non-persisted
 * isCountDownStarted flag say whether a timer is ticking right now. Clicks go to reward, chest,
 * magic or item popups, stat getters forward to Item, and RemoveItem deletes the save records
 * before destroying the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Awake reads a UI2DSprite from this same object, so the component must sit on a sprite widget.
/// </summary>
public class GameItem : MonoBehaviour
{
    /// <summary>
    /// Shared item definition, looked up by id in SetItem or assigned from outside; most stat and
    /// chest methods dereference it without a null check.
    /// </summary>
    private Item item_;
    private UI2DSprite itemSpr;
    /// <summary>
    /// Awake calls SetItem only when this is above zero, so the default of -1 leaves the definition
    /// to be assigned from outside.
    /// </summary>
    public int ItemID = -1;
    public bool ActiveSort = true;

    //preset used for prices
    private ItemPreset _preset;

    //chest
    public UISlider chestSlider;
    public UILabel chestLabelOpen;

    public GameObject diamond;
    public GameObject chestStart;
    public GameObject chestTimer;
    public GameObject completeIcon;
    public GameObject chestGlow;
    public GameObject chestAd;
    /// <summary>
    /// Created under this object by ChestLogic and destroyed two seconds later; Unity then compares
    /// the destroyed object equal to null, so the next new-chest effect builds a fresh one.
    /// </summary>
    GameObject chestParticles;

    public Item item
    {
        get
        {
            return item_;
        }
        set
        {
            item_ = value;
        }
    }

    /// <summary>
    /// Per-instance saved state such as level, count, slot, container type and the isNew flag; for
    /// chests it is a ChestData carrying futureTime and the persisted wasCountdownStarted flag.
    /// </summary>
    private ItemData itemData_;
    /// <summary>
    /// In-memory only: true while a Do_Countdown coroutine is meant to be running for this object,
    /// unlike ChestData.wasCountdownStarted, which survives saves; OnDisable, SpeedupChest and the
    /// end of the coroutine reset it.
    /// </summary>
    private bool isCountDownStarted = false;

    /// <summary>
    /// Not serialized by Unity, so it starts null in every session and is filled in Start or by
    /// UpdateParentContainer.
    /// </summary>
    [NonSerialized]
    public BackpackDragAndDropContainer parentContainer;

    /// <summary>
    /// Caches the sprite on first use, so it also works if called before Awake has run.
    /// </summary>
    public Sprite GetSprite()
    {
        if (itemSpr == null)
        {
            itemSpr = transform.GetComponent<UI2DSprite>();
        }

        return itemSpr.sprite2D;
    }

    /// <summary>
    /// Looks the preset up by item.Id on first read, so item must be set first; if the lookup
    /// returns null it is repeated on every read.
    /// </summary>
    public ItemPreset preset
    {
        get
        {
            if (_preset == null)
            {
                _preset = GameManager.Instance.itemsPresetsManager.GetPreset(item.Id);
            }
            return _preset;
        }
        set
        {
            _preset = value;
        }
    }

    public ItemData itemData
    {
        get
        {
            return itemData_;
        }
        set
        {
            itemData_ = value;
        }
    }

    public System.Action onSelect;
    public System.Action onDeselect;

    /// <summary>
    /// Last hh:mm:ss string written by Do_Countdown; it stays null until the first tick of a
    /// countdown.
    /// </summary>
    private string _timerStr;
    public string timerStr
    {
        get
        {
            return _timerStr;
        }
    }

    void Awake()
    {
        if (itemSpr == null)
        {
            itemSpr = transform.GetComponent<UI2DSprite>();
        }

        // Resizes the widget to the sprite's native pixel size before any item data is applied.
        itemSpr.MakePixelPerfect();

        if (ItemID > 0)
        {
            SetItem(ItemID);
        }
    }

    /// <summary>
    /// Looks only at the direct parent, so the result is null when that parent has no container
    /// component.
    /// </summary>
    public void UpdateParentContainer()
    {
        parentContainer = transform.parent.GetComponent<BackpackDragAndDropContainer>();
    }


    /// <summary>
    /// Unity calls OnEnable before Start, so ChestLogic runs twice on first activation; the
    /// isCountDownStarted check inside it keeps the second pass from starting a second countdown.
    /// </summary>
    void Start()
    {


        if (transform.parent != null)
        {
            BackpackDragAndDropContainer par = transform.parent.GetComponent<BackpackDragAndDropContainer>();
            // Marking the data as inventory here, before ChestLogic, makes GetIsInventory and set
            // bonuses see the item as equipped from the first frame.
            if (par != null && par.ContainerType == BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY)
            {
                SetIsInInventory(true);
            }

            if (parentContainer == null)
            {
                UpdateParentContainer();
            }
        }

        ChestLogic();
    }

    /// <summary>
    /// Asks player stats whether this chest id may be opened by an ad, writes the answer into both
    /// the save stats and ChestData.OpenByAd through one chained assignment, saves at once, and
    /// shows or hides the ad button to match.
    /// </summary>
    void chestAdLogic()
    {
        ChestData chestData = itemData as ChestData;
        MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.ChestByAdIs = chestData.OpenByAd =
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.CanUseChestByAd(chestData.itemId);
        MonoBehaviourSingleton<PersistenceData>.Instance.Save();

        chestAd.SetActive(chestData.OpenByAd);
    }

    /// <summary>
    /// Puts a not-yet-started chest back to its idle look; futureTime is pushed to
    /// DateTime.MaxValue so IsChestCompleted stays false, while the persisted wasCountdownStarted
    /// flag is left as it is.
    /// </summary>
    public void SetChestState_Starting()
    {
        ChestData chestData = itemData as ChestData;
        isCountDownStarted = false;
        // Callers must ensure itemData is a ChestData, because the cast result is used without a
        // null check.
        chestData.futureTime = DateTime.MaxValue;

        completeIcon.SetActive(false);
        chestGlow.SetActive(false);
        chestSlider.gameObject.SetActive(false);
        chestSlider.value = 0;

        diamond.SetActive(false);
        chestLabelOpen.gameObject.SetActive(false);
        chestTimer.SetActive(false);
        chestStart.SetActive(true);
        chestAdLogic();
    }

    /// <summary>
    /// Sets up the countdown widgets once; later calls do nothing while isCountDownStarted is true,
    /// which keeps a second Do_Countdown coroutine from starting.
    /// </summary>
    public void SetChestState_Countdown()
    {
        ChestData chestData = itemData as ChestData;

        if (!isCountDownStarted)
        {
            chestTimer.SetActive(true);

            completeIcon.SetActive(false);
            chestSlider.gameObject.SetActive(false);

            diamond.SetActive(true);
            UILabel diamondLabel = diamond.GetComponentInChildren<UILabel>(true);
            if (diamondLabel != null)
            {
                // Initial label is the preset's flat price; Do_Countdown overwrites it each second
                // with a price based on the remaining time.
                diamondLabel.text = preset.price.ToString();
            }

            TutorialBase tutorial = MonoBehaviourSingleton<Holder>.Instance.GetTutororial("Tutorial_GameplayPlay");
            if (tutorial != null)
            {
                if (GameManager.Instance.disableTutorials == false)
                {
                    if (tutorial.IsCompleted() == false)
                    {
                        // Chest cost zero durring first tutorial
                        if (tutorial.IsWorking())
                        {
                            // Checked after the preset price is set so the tutorial value wins
                            // while that tutorial is running.
                            diamond.GetComponentInChildren<UILabel>(true).text = "0";
                        }
                    }
                }
            }

            chestLabelOpen.gameObject.SetActive(true);

            chestStart.SetActive(false);
            chestSlider.gameObject.SetActive(true);
            // The slider shows the elapsed fraction. Example: seconds = 3600 with 900 s left gives
            // 900/3600 = 0.25, so the value is 0.75; a futureTime already past gives a negative
            // ratio, which clamps to 0 and fills the slider.
            chestSlider.value = 1f-Mathf.Clamp01((int)(chestData.futureTime - DateTime.Now).TotalSeconds / (float)(item as ItemChest).seconds);

            //rozpoczynamy count down tylko w momencie kiedy wyswietlamy chest
            if (gameObject.activeInHierarchy)
            {
                // Unity cannot run coroutines on an inactive object, so an inactive chest leaves
                // the flag false and ChestLogic in OnEnable retries when it is shown.
                isCountDownStarted = true;

                // Grays the start button on every chest to show that a countdown is running; the
                // loop runs only if this item is in the backpack's chest list.
                List<GameItem> chests = MonoBehaviourSingleton<Holder>.Instance.backpackLogic.GetChestsGameItems();
                if (chests.Contains(this))
                {
                    for (int i = 0; i < chests.Count; i++)
                    {
                        GameItem chest = chests[i];

                        chest.chestStart.GetComponent<UIWidget>().color = Color.gray;
                        chest.chestStart.GetComponentInChildren<UILabel>(true).color = Color.gray;
                    }
                }

                // Started by name so StopCoroutine("Do_Countdown") in OnDisable and SpeedupChest
                // can stop it, since Unity's string overload stops only coroutines started by
                // string.
                StartCoroutine("Do_Countdown", chestData);
            }
            chestAdLogic();
        }
    }

    /// <summary>
    /// The persisted wasCountdownStarted guard stamps futureTime only on the first start, so
    /// calling this again, or after a reload, never extends the timer. Example: seconds = 600
    /// stamps now plus 10 minutes.
    /// </summary>
    public void SetChestState_InitCountdown()
    {
        ChestData chestData = itemData as ChestData;

        if (!chestData.wasCountdownStarted)
        {
            chestData.wasCountdownStarted = true;
            chestData.futureTime = DateTime.Now.AddSeconds((item as ItemChest).seconds);

            // With GetTutorial(9) true, a PushQuestion of 0 opens the question popup and 1
            // schedules a local notification for the chest's duration; any other value does
            // neither.
            if (MonoBehaviourSingleton<PersistenceData>.Instance.GetTutorial(9) &&
                MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.PushQuestion == 0) //pierwszy chest po tutorialu
            {
                PushQuestionPopup pushQuestionPopup = MonoBehaviourSingleton<Holder>.Instance.transform.Find("PushQuestionPanel").gameObject.GetComponent<PushQuestionPopup>();
                pushQuestionPopup.Open(true, (item as ItemChest).seconds);
            }
            else if (MonoBehaviourSingleton<PersistenceData>.Instance.GetTutorial(9) &&
                    MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.PushQuestion == 1)
            {
                LocalPushNotify.Instance.ScheduleChestReadyToOpen((item as ItemChest).seconds);
            }

            // Saving before SetChestState_Countdown means the stamped futureTime survives even if
            // the view is inactive and no coroutine starts.
            MonoBehaviourSingleton<PersistenceData>.Instance.Save();
        }

        SetChestState_Countdown();
    }

    //chest czeka az go otworzymy
    public void SetChestState_ReadyToOpen()
    {
        completeIcon.SetActive(true);
        chestGlow.SetActive(true);
        chestSlider.gameObject.SetActive(false);

        diamond.SetActive(false);
        chestLabelOpen.gameObject.SetActive(false);
        chestStart.SetActive(false);
        chestTimer.SetActive(false);
        chestAd.SetActive(false);

        ContainerPlayer containerPlayer = MonoBehaviourSingleton<MainGUI>.Instance.playerHUD.GetComponent<ContainerPlayer>();
        containerPlayer.UpdateChest(true, this);

        // Turns every chest's start button white again so another chest can be started.
        List<GameItem> chests = MonoBehaviourSingleton<Holder>.Instance.backpackLogic.GetChestsGameItems();
        if (chests.Contains(this))
        {
            for (int i = 0; i < chests.Count; i++)
            {
                GameItem item = chests[i];

                item.chestStart.GetComponent<UIWidget>().color = Color.white;
                item.chestStart.GetComponentInChildren<UILabel>(true).color = Color.white;
            }
        }
    }

    /// <summary>
    /// Stops any earlier watcher on this object first, so at most one animation watcher runs at a
    /// time; the three values travel in one object array because the string overload of
    /// StartCoroutine passes a single argument.
    /// </summary>
    void CheckAnimChest(Animator anim, string animName, System.Action onAnimFinish)
    {
        StopCoroutine("Do_CheckAnimChest");
        StartCoroutine("Do_CheckAnimChest", new object[] { anim, animName, onAnimFinish });
    }

    /// <summary>
    /// Polls layer 0 once per frame until the state named animName reaches 99% of its normalized
    /// time, then runs the callback; if that state is never reached, it keeps polling while the
    /// object stays active.
    /// </summary>
    IEnumerator Do_CheckAnimChest(object[] elemsArgs)
    {
        Animator anim = (Animator)elemsArgs[0];
        string animName = (string)elemsArgs[1];
        System.Action onAnimFinish = (System.Action)elemsArgs[2];

        if (anim == null)
        {
            yield break;
        }

        AnimatorStateInfo animInfo = anim.GetCurrentAnimatorStateInfo(0);

        while (true)
        {
            animInfo = anim.GetCurrentAnimatorStateInfo(0);
            if (animInfo.IsName(animName) && animInfo.normalizedTime >= 0.99f)
            {
                break;
            }

            yield return null;
        }

        // koniec animacji
        if (onAnimFinish != null)
        {
            onAnimFinish();
        }
    }

    /// <summary>
    /// Does nothing unless item is an ItemChest and itemData is a ChestData. Otherwise it plays the
    /// one-time new-chest effect, resumes a timer started in an earlier session or enable, and
    /// grays or whitens this chest's start button.
    /// </summary>
    void ChestLogic()
    {
        ItemChest itemChest = item as ItemChest;
        ChestData chestData = itemData as ChestData;

        if (itemChest != null && chestData != null)
        {
            //wykonuj raz, animacja i efekt otrzymania nowego chesta
            if (chestData.isNew == true)
            {
                // The flag is cleared before the effects and saved on the next frame, so the
                // effect plays only once per chest even across reloads.
                chestData.isNew = false;
                // The Animator is read from the parent slot, not from this object; without one,
                // only the particles and the save happen.
                Animator animChest = transform.parent.GetComponent<Animator>();

                PersistenceData.saveOnNextFrame = true;

                if (MonoBehaviourSingleton<Holder>.Instance.backpackLogic.chestParticlePrefab)
                {
                    if (chestParticles == null)
                    {
                        chestParticles = NGUITools.AddChild(gameObject, MonoBehaviourSingleton<Holder>.Instance.backpackLogic.chestParticlePrefab);
                    }

                    chestParticles.SetActive(true);
                    chestParticles.name = "stars_chest_particle";
                    Destroy(chestParticles, 2.0f);
                }

                if (animChest)
                {
                    animChest.enabled = true;
                    // Plays from time 0 on layer 0 so the effect restarts cleanly, and the watcher
                    // turns the animator off again when the clip ends.
                    animChest.Play("Anim_ChestFound", 0, 0);

                    CheckAnimChest(animChest, "Anim_ChestFound", () =>
                    {
                        animChest.enabled = false;
                    });

                    MonoBehaviourSingleton<SndManager>.Instance.PlayChestFall();
                }
            }

            //update time countdown
            if (!isCountDownStarted && chestData.wasCountdownStarted)
            {
                if (DateTime.Now < chestData.futureTime)
                {
                    SetChestState_Countdown();
                }
                else
                {
                    SetChestState_ReadyToOpen();
                }
            }

            //zablokowac rozpoczecie nowego chesta
            bool shouldBlockChest = false;

            // Every chest in the backpack list is assumed to carry a ChestData, because the cast
            // result is read without a null check.
            List<GameItem> chests = MonoBehaviourSingleton<Holder>.Instance.backpackLogic.GetChestsGameItems();
            for (int i = 0; i < chests.Count; i++)
            {
                GameItem item = chests[i];
                ChestData chestData_ = item.itemData as ChestData;

                // One started but unfinished chest anywhere is enough to gray this chest's start
                // button.
                if (chestData_.wasCountdownStarted == true && item.IsChestCompleted() == false)
                {
                    shouldBlockChest = true;
                    break;
                }
            }

            if (shouldBlockChest)
            {
                chestStart.GetComponent<UIWidget>().color = Color.gray;
                chestStart.GetComponentInChildren<UILabel>(true).color = Color.gray;
            }
            else
            {
                chestStart.GetComponent<UIWidget>().color = Color.white;
                chestStart.GetComponentInChildren<UILabel>(true).color = Color.white;
            }
        }
    }

    /// <summary>
    /// Finishes a chest at once: futureTime set to now makes IsChestCompleted true, and the named
    /// coroutine is stopped before the view switches to ready.
    /// </summary>
    public void SpeedupChest()
    {
        ChestData chestData = itemData as ChestData;

        chestData.futureTime = DateTime.Now;
        isCountDownStarted = false;
        StopCoroutine("Do_Countdown");

        SetChestState_ReadyToOpen();
    }

    void OnEnable()
    {
        ChestLogic();
    }

    /// <summary>
    /// Unity halts coroutines on deactivation anyway; clearing the flag here lets OnEnable's
    /// ChestLogic start a fresh countdown from the saved futureTime.
    /// </summary>
    void OnDisable()
    {
        StopCoroutine("Do_Countdown");
        isCountDownStarted = false;
    }

    /// <summary>
    /// Builds hh:mm:ss from the remaining TimeSpan, padding each part to two digits. Example: 1 h 5
    /// min 30 s gives "01:05:30". TimeSpan.Hours holds only 0 to 23, so whole days drop out: 1 day
    /// 2 h 3 min 4 s shows "02:03:04".
    /// </summary>
    public string GetTimerStr()
    {
        string ret;
        ChestData chestData = itemData as ChestData;
        System.TimeSpan diff = chestData.futureTime - DateTime.Now;

        string hour = "00";
        string minute = "00";
        string second = "00";

        hour = diff.Hours < 10 ? "0" + diff.Hours.ToString() : diff.Hours.ToString();
        minute = diff.Minutes < 10 ? "0" + diff.Minutes.ToString() : diff.Minutes.ToString();
        second = diff.Seconds < 10 ? "0" + diff.Seconds.ToString() : diff.Seconds.ToString();

        ret = hour + ":" + minute + ":" + second;

        return ret;
    }

    /// <summary>
    /// Ticks about once a second and recomputes the remaining time from the wall clock on each
    /// pass, so time spent with the app paused is counted; it ends in the ready state once the
    /// whole seconds left reach zero.
    /// </summary>
    private IEnumerator Do_Countdown(ChestData chestData)
    {
        ItemChest itemChest = item as ItemChest;

        if (chestData == null)
        {
            Debug.LogError("chestData == null");
            isCountDownStarted = false;
            yield break;
        }

        //wyswietla tylko info ze gotowy, zmiany stanu nie wykonujac
        if (DateTime.Now > chestData.futureTime)
        {
            Debug.Log("Can Collect Chest");
            SetChestState_ReadyToOpen();
            isCountDownStarted = false;
            yield break;
        }

        // Set again because this coroutine can also be entered from a path where the flag was not
        // yet true.
        isCountDownStarted = true;

        UILabel labelTimeLeft = chestTimer.GetComponentInChildren<UILabel>(true);

        TimeSpan span = chestData.futureTime - DateTime.Now;
        // Truncated to whole seconds, so 0.7 s left gives 0; the loop is skipped and the chest
        // shows as ready even though IsChestCompleted stays false for that fraction of a second.
        int timeLeft = (int)span.TotalSeconds;

        while (timeLeft > 0)
        {
            // Same elapsed-fraction formula as in SetChestState_Countdown, here using the whole
            // seconds left that were just computed.
            chestSlider.value = 1f-Mathf.Clamp01( (float)timeLeft / (float)itemChest.seconds);

            _timerStr = GetTimerStr();
            labelTimeLeft.text = _timerStr;

            // The cost to finish now is worked out by Helpers from the seconds left and shrinks as
            // the timer runs down.
            int diomontLeft = Helpers.GetDiamondPriceByTime(timeLeft);
            diamond.GetComponentInChildren<UILabel>(true).text = diomontLeft.ToString();

            TutorialBase tutorial = MonoBehaviourSingleton<Holder>.Instance.GetTutororial("Tutorial_GameplayPlay");
            if (tutorial != null)
            {
                if (GameManager.Instance.disableTutorials == false)
                {
                    if (tutorial.IsCompleted() == false)
                    {
                        // Chest cost zero durring first tutorial
                        if (tutorial.IsWorking())
                        {
                            diamond.GetComponentInChildren<UILabel>(true).text = "0";
                        }
                    }
                }
            }
                

            yield return new WaitForSeconds(1);

            span = chestData.futureTime - DateTime.Now;
            timeLeft = (int)span.TotalSeconds;
        }

        Debug.Log("timeLeft " + timeLeft + " COMPLETED!!");

        SetChestState_ReadyToOpen();
        isCountDownStarted = false;
    }

    /// <summary>
    /// Logs an error and leaves item null when the id is unknown; the cached preset is not cleared
    /// here.
    /// </summary>
    public void SetItem(int itemId)
    {
        item = MonoBehaviourSingleton<ItemsLogic>.Instance.GetItem(itemId);
        if (item == null)
        {
            Debug.LogError("GameItem.SetItem() item == null");
        }
    }

    /// <summary>
    /// Every click plays the tap sound and clears a NEW marker. Chests then branch on completion
    /// and timer state, magic items open their popup, and other items open the item popup for the
    /// "Board" or "Town" scene.
    /// </summary>
    public void GameItemOnClick()
    {
        MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();

        ItemChest itemChest = item as ItemChest;
        ChestData chestData = itemData as ChestData;
        bool isChestItem = (itemChest != null);

        // Deactivate NEW label
        if (itemData != null && itemData.isNew == true)
        {
            // Refreshes the frame of the nearest parent container so the NEW marker disappears,
            // and defers the save to the next frame.
            itemData.isNew = false;

            BackpackDragAndDropContainer cont0 = this.GetComponentInParent<BackpackDragAndDropContainer>();
            if (cont0)
            {
                cont0.UpdateFrame();
            }

            //save on next frame
            PersistenceData.saveOnNextFrame = true;
        }

        // Obsługa przedmiotu Chest
        if (isChestItem == true)
        {
            if (IsChestCompleted() == true)
            {
                // A finished chest opens the reward window unless it is already open, so repeated
                // taps do not reopen it.
                Debug.Log("Slot Available - wylosuj nagrode");
                
                if (MonoBehaviourSingleton<Holder>.Instance.chestRewardWindow.IsOpen() == false)
                {
                    MonoBehaviourSingleton<Holder>.Instance.chestRewardWindow.OpenWindow(this);
                }
            }
            else if (chestData.wasCountdownStarted == false)
            {
                // Only a running coroutine (isCountDownStarted) counts here, not the persisted
                // flag, so a started chest whose object is inactive does not block this check.
                bool anyStarted = false;
                List<GameItem> chests = MonoBehaviourSingleton<Holder>.Instance.backpackLogic.GetChestsGameItems();
                for (int i = 0; i < chests.Count; i++)
                {
                    GameItem item = chests[i];
                    if (item.isCountDownStarted)
                    {
                        anyStarted = true;
                        break;
                    }
                }

                if (anyStarted == false)
                {
                    // After starting, every chest's start button is grayed to show that a
                    // countdown is now running.
                    SetChestState_InitCountdown();
                    if (chests.Contains(this))
                    {
                        for (int i = 0; i < chests.Count; i++)
                        {
                            GameItem item = chests[i];

                            item.chestStart.GetComponent<UIWidget>().color = Color.gray;
                            item.chestStart.GetComponentInChildren<UILabel>(true).color = Color.gray;
                        }
                    }
                }
                //grasz aktualnie innym chestem i czeka zakonczenie, a kolejny chcesz otworzyc, ktos czeka i uzupelnia:
                //na otwarcie z mozliwoscia skipa
                else
                {
                    Debug.Log("OPEN POPUP - other is started");
                    // With another countdown already running, this chest opens the chest popup
                    // instead of starting.
                    MonoBehaviourSingleton<Holder>.Instance.openChestPopup.OpenPupupBackpack(this);
                }
            }
            else if (isCountDownStarted && !IsChestCompleted())
            {
                // Tapping a chest whose own countdown is running also opens the chest popup.
                MonoBehaviourSingleton<Holder>.Instance.openChestPopup.OpenPupupBackpack(this);
            }
            else
            {
                // Reached when the saved flag says the timer was started, the chest is not
                // finished, and no coroutine is running for this object.
                Debug.LogError("GameItem: Czy kiedykolwiek tu wejdzie ??");
            }
        }
        else if (item is ItemMagic)
        {
            MonoBehaviourSingleton<Holder>.Instance.popupItemMagic.Show(this);
        }
        //chest jest crafting czy item zwykly:
        else
        {
            // Scenes other than "Board" and "Town" show nothing for plain items.
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Board")
            {
                MonoBehaviourSingleton<MainGUI>.Instance.PopupItem.Show(this, true);
            }
            else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Town")
            {
                MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.popupItem.Show(this, true);
            }
        }
    }

    /// <summary>
    /// Charges the time-based diamond price, computed the same way as the countdown label, and
    /// returns without any change when StatsMoney is short; on success it opens the reward window
    /// by chest id.
    /// </summary>
    public void OnBuyChest()
    {
        UnityEngine.Debug.Log("Try buy chest");
        PlayerStats ssPlayer = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats;
        ChestData chestData = itemData as ChestData;
        TimeSpan diff = chestData.futureTime - DateTime.Now;
        int timeLeft = (int)diff.TotalSeconds;
        // Helpers receives the whole seconds left; for a chest already past its time this is zero
        // or negative.
        int price = Helpers.GetDiamondPriceByTime(timeLeft);

        // Only if enough diamonds
        if (ssPlayer.StatsMoney < price)
        {
            UnityEngine.Debug.Log("Cant buy chest - no money");
            return;
        }

        UnityEngine.Debug.Log("Buy chest - success");
        // Chest finished, thanks for money
        ssPlayer.StatsMoney -= price;

        // Finish chest
        MonoBehaviourSingleton<Holder>.Instance.chestRewardWindow.OpenWindow((item as ItemChest).Id);

    }

    /// <summary>
    /// Picks rewards at the chest's own level when it is above zero, or otherwise at the player's
    /// level, then destroys this object through RemoveItem, so callers must use only the returned
    /// list afterwards.
    /// </summary>
    public List<ItemReward> OpenChest()
    {
        List<ItemReward> rewards = null;

        ChestData chestData = itemData as ChestData;
        if (chestData != null)
        {
            int chestLevel = chestData.level > 0 ? chestData.level : MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats.Level;
            rewards = GameManager.Instance.chestRewardLogic.GetRewardsFromChest(chestData.itemId, chestLevel);
        }
        else
        {
            // Without ChestData the chest is rolled by definition id at the player's level.
            rewards = GameManager.Instance.chestRewardLogic.GetRewardsFromChest((item as ItemChest).Id, MonoBehaviourSingleton<PlayerLogic>.Instance.PlayerStats.Level);
        }

        RemoveItem();
        return rewards;
    }

    /// <summary>
    /// False when there is no ChestData, and false in the starting state because futureTime is then
    /// DateTime.MaxValue.
    /// </summary>
    public bool IsChestCompleted()
    {
        ChestData chestData = itemData as ChestData;
        if (chestData == null)
        {
            return false;
        }

        return (DateTime.Now >= chestData.futureTime);
    }

    /// <summary>
    /// Only ever marks the item as inventory: false, or a null itemData, leaves the container type
    /// unchanged.
    /// </summary>
    public void SetIsInInventory(bool value = true)
    {
        if (value && itemData != null)
        {
            itemData.containerType = BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY;
        }
    }

    /// <summary>
    /// Requires itemData to be set, since it is read without a null check.
    /// </summary>
    public bool GetIsInventory()
    {
         return itemData.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY;
    }

    /// <summary>
    /// Removes this item's save records, destroys the object, then asks the owning container's
    /// logic to save and refresh.
    /// </summary>
    public void RemoveItem()
    {
        if(this.gameObject != null)
        {
            ChestData chestData = itemData as ChestData;
            // The containers are collected from the parent before the object is destroyed, because
            // the hierarchy can no longer be walked afterwards; par[0] is then treated as the
            // owning container.
            BackpackDragAndDropContainer[] par = this.gameObject.transform.parent.GetComponentsInParent<BackpackDragAndDropContainer>(true);
            if (chestData!=null)
            {
                // Entries matching this slot and container type are removed first, then the exact
                // instance, so a stale duplicate record for the same slot is cleared as well.
                MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyPack.chestsData.RemoveAll
                (c => c.slotId == chestData.slotId && c.containerType == chestData.containerType);

                MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyPack.chestsData.Remove(chestData);
            }
            if (itemData!=null)
            {
                MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyPack.itemsData.RemoveAll
                (it => it.slotId == itemData.slotId && it.containerType == itemData.containerType);

                MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyPack.itemsData.Remove(itemData);
            }
            // DestroyImmediate removes the object before the container saves below, so those saves
            // no longer include this item.
            GameObject.DestroyImmediate(this.gameObject);

            if (par.Length>0)
            {
                BackpackDragAndDropContainer p = par[0];
                if (p.logicParent is BlacksmithLogic)
                {
                    UnityEngine.Debug.Log(" BlacksmithLogic remove item");
                    BlacksmithLogic blacksmithLogic = p.logicParent as BlacksmithLogic;
                    blacksmithLogic.SaveBlacksmith();
                }
                if (p.logicParent is BlacksmithUpgradeLogic)
                {
                    UnityEngine.Debug.Log(" BlacksmithUpgradeLogic remove item");
                    BlacksmithUpgradeLogic blacksmithLogic = p.logicParent as BlacksmithUpgradeLogic;
                    blacksmithLogic.SaveBlacksmithUpgrade();
                }
                if (p.logicParent is BackpackLogic)
                {
                    UnityEngine.Debug.Log(" BackpackLogic remove item");
                    BackpackLogic blacksmithLogic = p.logicParent as BackpackLogic;
                    blacksmithLogic.SaveBackpack(true);
                    blacksmithLogic.UpdateItemsCount();

                    p.UpdateFrame();
                    // Taking an item out of the inventory on the "Board" scene refreshes every
                    // skill button so they reflect the change.
                    if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Board" && p.ContainerType == BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY)
                    {
                        for (int i = 0; i < MonoBehaviourSingleton<MagicManager>.Instance.skillButtons.Count; i++)
                        {
                            MonoBehaviourSingleton<MagicManager>.Instance.skillButtons[i].UpdateSlot();
                        }
                    }

                }
            }

        }

    }

    /// <summary>
    /// Without itemData the price is asked for a null preset at level 0.
    /// </summary>
    public int GetRankUpPrice()
    {
        if (itemData != null)
        {
            return Helpers.GetRankUpPrice(preset, itemData.level);
        }
        else
        {
            return Helpers.GetRankUpPrice(null, 0);
        }
    }

    /// <summary>
    /// Adds the current itemCount to the experience spent on all earlier levels. Example: level 2,
    /// itemCount 3 and leveling {10, 20, ...} give 3 + 10 + 20 = 33. The leveling list must hold at
    /// least level entries.
    /// </summary>
    public int GetSellPrice()
    {
        if (itemData != null)
        {
            ItemsPresetsManager ipm = GameManager.Instance.itemsPresetsManager;
               
            int usedLevelExp = itemData.itemCount;

            for (int i = 0; i < itemData.level; i++)
            {
                usedLevelExp += ipm.leveling[i];
            }

            return Helpers.GetItemSellPrice(preset, usedLevelExp, itemData.level);
        }
        else
        {
            return Helpers.GetItemSellPrice(preset, 0,0);
        }
    }

    /// <summary>
    /// Counts how many of the six equipped slots (amulet, armor, helmet, LeftRight, pants and ring)
    /// hold an item with this item's setId, this item included when it is worn; a setId of zero or
    /// below always gives 0.
    /// </summary>
    public int GetActiveSetCount()
    {
        if (item.setId <= 0)
        {
            return 0;
        }

        BackpackLogic bl = MonoBehaviourSingleton<Holder>.Instance.backpackLogic;

        int setCount = 0;



        GameItem slotAmulet = bl.GetInventoryItem((int)ItemSlot.Amulet);

        // Unity's implicit bool check treats an empty or destroyed slot as false before setId is
        // read.
        if (slotAmulet && slotAmulet.item.setId == item.setId)
        {
            setCount++;
        }

        GameItem slotArmor = bl.GetInventoryItem((int)ItemSlot.Armor);

        if (slotArmor && slotArmor.item.setId == item.setId)
        {
            setCount++;
        }


        GameItem slotHelmet = bl.GetInventoryItem((int)ItemSlot.Helmet);

        if (slotHelmet && slotHelmet.item.setId == item.setId)
        {
            setCount++;
        }

        GameItem slotLeft = bl.GetInventoryItem((int)ItemSlot.LeftRight);

        if (slotLeft && slotLeft.item.setId == item.setId)
        {
            setCount++;
        }

        GameItem slotPants = bl.GetInventoryItem((int)ItemSlot.Pants);

        if (slotPants && slotPants.item.setId == item.setId)
        {
            setCount++;
        }

        GameItem slotRight = bl.GetInventoryItem((int)ItemSlot.Ring);

        if (slotRight && slotRight.item.setId == item.setId)
        {
            setCount++;
        }

        return setCount;
    }

    /// <summary>
    /// Gives a bonus only to an equipped item with setId above zero when at least two set pieces
    /// are worn. It scans from the end and returns the first entry whose itemsCount does not exceed
    /// the count. Example: entries 2, 4 and 6 with 5 pieces worn return the 4 entry; null when none
    /// match.
    /// </summary>
    public ItemSetBonusInfo GetItemSetBonusInfo()
    {
        if (item.setId <= 0)
        {
            return null;
        }

        bool isInventory = (itemData.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY);
        if (isInventory == false)
        {
            return null;
        }

        int setCount = GetActiveSetCount();
        if (setCount < 2)
        {
            return null;
        }

        ItemSetBonusInfo ret = null;
        List<ItemSetBonusInfo> sbList = GameManager.Instance.itemsPresetsManager.setBonuses;
		for (int i = sbList.Count - 1; i >= 0; i--)
        {
            if (setCount >= sbList[i].itemsCount)
            {
                ret = sbList[i];
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Lists only elemental damages above zero, in fire, poison, ice, lightning order; with
    /// sortByDmg the list is sorted ascending by value, and List.Sort does not keep the order of
    /// equal values.
    /// </summary>
    public List<DamageTypeInfo> GetAllSpecialDamages(bool sortByDmg = false)
    {
        var dmgFire = GetDamageFire();
        var dmgPoison = GetDamagePoison();
        var dmgIce = GetDamageIce();
        var dmgLighting = GetDamageLighting();
        var returnValue = new List<DamageTypeInfo>();

        if (dmgFire > 0)
        {
            returnValue.Add(new DamageTypeInfo(DamageType.Fire, dmgFire));
        }

        if (dmgPoison > 0)
        {
            returnValue.Add(new DamageTypeInfo(DamageType.Poison, dmgPoison));
        }

        if (dmgIce > 0)
        {
            returnValue.Add(new DamageTypeInfo(DamageType.Ice, dmgIce));
        }

        if (dmgLighting > 0)
        {
            returnValue.Add(new DamageTypeInfo(DamageType.Lighting, dmgLighting));
        }

        if (returnValue.Count > 0 && sortByDmg)
        {
            returnValue.Sort(
                delegate(DamageTypeInfo lhs, DamageTypeInfo rhs)
                {
                    return lhs.value.CompareTo(rhs.value);
                }
            );
        }

        return returnValue;
    }



    /// <summary>
    /// Same rules as GetAllSpecialDamages, applied to the four resistances.
    /// </summary>
    public List<DamageTypeInfo> GetAllSpecialResistances(bool sortByDmg = false)
    {
        var resFire = GetResFire();
        var resPoison = GetResPoison();
        var resIce = GetResIce();
        var resLighting = GetResLighting();
        var returnValue = new List<DamageTypeInfo>();

        if (resFire > 0)
        {
            returnValue.Add(new DamageTypeInfo(DamageType.Fire, resFire));
        }

        if (resPoison > 0)
        {
            returnValue.Add(new DamageTypeInfo(DamageType.Poison, resPoison));
        }

        if (resIce > 0)
        {
            returnValue.Add(new DamageTypeInfo(DamageType.Ice, resIce));
        }

        if (resLighting > 0)
        {
            returnValue.Add(new DamageTypeInfo(DamageType.Lighting, resLighting));
        }

        if (returnValue.Count > 0 && sortByDmg)
        {
            returnValue.Sort(
                delegate(DamageTypeInfo lhs, DamageTypeInfo rhs)
                {
                    return lhs.value.CompareTo(rhs.value);
                }
            );
        }

        return returnValue;
    }

    /// <summary>
    /// Each damage bonus is the set's damage percent of the base value, rounded and raised to at
    /// least 1, but forced to 0 when the base is 0. Example: base 37 with 10% gives 3.7, so 4; base
    /// 3 gives 0.3, so 0 and then 1. Without an active set bonus all fields keep their defaults.
    /// </summary>
    public DamageInfo GetItemSetBonusDamage()
    {
        DamageInfo dmg = new DamageInfo();
        ItemSetBonusInfo setBonusInfo = GetItemSetBonusInfo();
        if (setBonusInfo != null)
        {
            dmg.damage = Mathf.Max(1, Mathf.RoundToInt(GetDamage() *
                                (setBonusInfo.damage * 0.01f)));
            if (GetDamage() == 0) { dmg.damage = 0; }

            dmg.fireDmg = Mathf.Max(1, Mathf.RoundToInt(GetDamageFire() *
                                (setBonusInfo.damage * 0.01f)));
            if (GetDamageFire() == 0) { dmg.fireDmg = 0; }

            dmg.iceDmg = Mathf.Max(1, Mathf.RoundToInt(GetDamageIce() *
                                (setBonusInfo.damage * 0.01f)));
            if (GetDamageIce() == 0) { dmg.iceDmg = 0; }

            dmg.lightingDmg = Mathf.Max(1, Mathf.RoundToInt(GetDamageLighting() *
                                (setBonusInfo.damage * 0.01f)));
            if (GetDamageLighting() == 0) { dmg.lightingDmg = 0; }

            dmg.poisonDmg = Mathf.Max(1, Mathf.RoundToInt(GetDamagePoison() *
                                (setBonusInfo.damage * 0.01f)));
            if (GetDamagePoison() == 0) { dmg.poisonDmg = 0; }
        }
        return dmg;
    }

    /// <summary>
    /// Same rounding and minimum-of-1 rule as GetItemSetBonusDamage, using the set's armor percent
    /// on armor and the four resistances.
    /// </summary>
    public ArmorInfo GetItemSetBonusArmor()
    {
        ArmorInfo dmg = new ArmorInfo();
        ItemSetBonusInfo setBonusInfo = GetItemSetBonusInfo();
        if (setBonusInfo != null)
        {
            dmg.armor = Mathf.Max(1, Mathf.RoundToInt(GetArmor() *
                                (setBonusInfo.armor * 0.01f)));
            if (GetArmor() == 0) { dmg.armor = 0; }

            dmg.fireRes = Mathf.Max(1, Mathf.RoundToInt(GetResFire() *
                                (setBonusInfo.armor * 0.01f)));
            if (GetResFire() == 0) { dmg.fireRes = 0; }

            dmg.iceRes = Mathf.Max(1, Mathf.RoundToInt(GetResIce() *
                                (setBonusInfo.armor * 0.01f)));
            if (GetResIce() == 0) { dmg.iceRes = 0; }

            dmg.lightingRes = Mathf.Max(1, Mathf.RoundToInt(GetResLighting() *
                                (setBonusInfo.armor * 0.01f)));
            if (GetResLighting() == 0) { dmg.lightingRes = 0; }

            dmg.poisonRes = Mathf.Max(1, Mathf.RoundToInt(GetResPoison() *
                                (setBonusInfo.armor * 0.01f)));
            if (GetResPoison() == 0) { dmg.poisonRes = 0; }
        }
        return dmg;
    }

    /// <summary>
    /// Plain sum of the five damage and five armor or resistance values for this item's data, with
    /// no set bonuses; higher means more total stats.
    /// </summary>
    public int GetComparePoints()
    {                                                                     
        int points = item.GetDamage(itemData) + item.GetDamageFire(itemData) + item.GetDamagePoison(itemData) + item.GetDamageIce(itemData) + item.GetDamageLighting(itemData)
                   + item.GetArmor(itemData) + item.GetResFire(itemData) + item.GetResPoison(itemData) + item.GetResIce(itemData) + item.GetResLighting(itemData);

        return points;
    }

    public bool IsCountDownStarted()
    {
        return isCountDownStarted;
    }

    /// <summary>
    /// Without itemData the cost is asked for level 0.
    /// </summary>
    public int GetUseAttackPoints()
    {
        if (itemData != null)
        {
            return item.GetUseAttackPoints(itemData.level);
        }
        else
        {
            return item.GetUseAttackPoints(0);
        }
    }

    public int GetUseManaPoints()
    {
        if(itemData != null)
        {
            return item.GetUseManaPoints(itemData.level);
        }
        else
        {
            return item.GetUseManaPoints(0);
        }
    }

    /// <summary>
    /// These getters pass itemData straight to the definition, so a null itemData is handled, or
    /// not, by Item.
    /// </summary>
    public int GetDamage()
    {
        return item.GetDamage(itemData);
    }

    public int GetDamageFire()
    {
        return item.GetDamageFire(itemData);
    }

    public int GetDamagePoison()
    {
        return item.GetDamagePoison(itemData);
    }

    public int GetDamageIce()
    {
        return item.GetDamageIce(itemData);
    }

    public int GetDamageLighting()
    {
        return item.GetDamageLighting(itemData);
    }

    public int GetArmor()
    {
        return item.GetArmor(itemData);
    }

    public int GetResFire()
    {
        return item.GetResFire(itemData);
    }

    public int GetResPoison()
    {
        return item.GetResPoison(itemData);
    }

    public int GetResIce()
    {
        return item.GetResIce(itemData);
    }

    public int GetResLighting()
    {
        return item.GetResLighting(itemData);
    }

    /// <summary>
    /// Null when the definition is not an ItemMagic.
    /// </summary>
    public ItemMagic GetItemMagic()
    {
        return item as ItemMagic;
    }
}
