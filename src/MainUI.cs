/*
 * Runs the home merge screen. Start first waits for the game loop to start, then fills the craft,
 * buff and challenge labels, subscribes to buffer and grid events, and shows tutorials and hint
 * bubbles. Once the graph controller is ready, it runs the automatic popups and enables the
 * per-frame countdown in Update. Button handlers move the graph, open popups or load the game
 * scene, and a normal start may first offer a partner based on the static enterGameTimes counter.
 * Unlock popups queued by EnquePopUnlock play one per PopOutUnlock call, and OnDestroy removes the
 * handlers Start added.
 */
using DG.Tweening;
using Doozy.Engine.Nody;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Doozy.Engine.UI;
using I2.Loc;
using MergeAirCraft;

public class MainUI : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it points at the MainUI instance that woke most recently.
    /// </summary>
    public static MainUI Instance;

    [SerializeField] UIView levelRwdView;
    [SerializeField] Image HouseEntry;
    [SerializeField] Text earning;
    [SerializeField] Text accelerate;
    [SerializeField] Text accelerateCountDown;
    [SerializeField] Text currentUseName;
    [SerializeField] GraphicRaycaster graphic;
    [SerializeField] Text curSpecialLevelName;
    [SerializeField] Text curSpecialProgress;
    [SerializeField] GraphController gh;
    [SerializeField] QuickBuyUI quickBuyUI;
    [SerializeField] Text curPlayingLevel;
    [SerializeField] GameObject aquariumLock;
    [SerializeField] GameObject challengeLock;

    [SerializeField] Text shootSpeed;
    [SerializeField] Text attack;
    [SerializeField] FloatingTips recycleTips;
    [SerializeField] FloatingTips startGame;
    [SerializeField] FloatingTips aquarium;
    [SerializeField] FloatingTips startChallenge;
    [SerializeField] NewFishBubble newFish;
    [SerializeField] GameObject[] arrows;

    [SerializeField] GameObject leftSlotlock;
    [SerializeField] GameObject rightSlotlock;

    [SerializeField] GUIStyle TestButton;
    public static bool HasOfflineUI { get; set; } = false;
    /// <summary>
    /// Incremented in OnDestroy, so it counts destroyed MainUI instances; being static it keeps its
    /// value across scene loads.
    /// </summary>
    public static int LeaveMergeScene { get; set; } = 0;

    /// <summary>
    /// True while the Accelerate buffer still has time left; Start and Update use it to show or
    /// hide the countdown label.
    /// </summary>
    private bool IfShowCountDown()
    {
        return BufferManager.Instance.GetBuffer(BufferType.Accelerate).remainingTime > 0;
    }

    private void Awake()
    {
        Instance = this;
        // Runs in Awake, before Start, so the back2Main counters are already set when autoPopup
        // reads and decrements them.
        initAutoShowPopup();
    }

    /// <summary>
    /// Re-arms the auto-show counters for the dial and speed-up popups, each read from remote
    /// settings with the formula value as fallback. A counter that is not yet auto-shown is simply
    /// reloaded. A shown one is reloaded and its autoShowed flag cleared only after the counter has
    /// gone below zero. Example with interval 3: the popup shows and the counter goes to 2, later
    /// visits bring it to 1, 0, -1, and the next Awake reloads 3, so the popup returns on the fifth
    /// visit.
    /// </summary>
    static void initAutoShowPopup()
    {
        if (DrawLottery.autoShowed)
        {
            if (DrawLottery.back2Main < 0)
            {
                int defaultValue = FormulaVariable.instance.AutoShowDialInterval;
                DrawLottery.back2Main = RemoteSettingHandler.GetRemoteSettingINT(RemoteSettingHandler.AutoShowDialInterval, defaultValue);
                DrawLottery.autoShowed = false;
            }
        }
        else
        {
            int defaultValue = FormulaVariable.instance.AutoShowDialInterval;
            DrawLottery.back2Main = RemoteSettingHandler.GetRemoteSettingINT(RemoteSettingHandler.AutoShowDialInterval, defaultValue);
        }

        if (AccelerateUI.autoShowed)
        {
            if (AccelerateUI.back2Main < 0)
            {
                int defaultValue = FormulaVariable.instance.AutoShowSpeedUpInterval;
                AccelerateUI.back2Main = RemoteSettingHandler.GetRemoteSettingINT(RemoteSettingHandler.AutoShowSpeedUpInterval, defaultValue);
                AccelerateUI.autoShowed = false;
            }
        }
        else
        {
            int defaultValue = FormulaVariable.instance.AutoShowSpeedUpInterval;
            AccelerateUI.back2Main = RemoteSettingHandler.GetRemoteSettingINT(RemoteSettingHandler.AutoShowSpeedUpInterval, defaultValue);
        }
     }

    /// <summary>
    /// Pending unlock popups in FIFO order, filled by EnquePopUnlock and drained one entry per
    /// PopOutUnlock call.
    /// </summary>
    Queue<System.Action> unLockPopUps = new Queue<System.Action>();
    /// <summary>
    /// Text of the level field in the OnGUI debug panel; it is parsed into CurPlayingLevel when
    /// that panel's first button is pressed.
    /// </summary>
    private string testLevel = "1";

    [SerializeField] WeaponConsoleUI weaponConsoleUI;
    [SerializeField] LevelRwdScrollView levelRwdScroll;

    /// <summary>
    /// Runs as a coroutine in two waiting phases. The first waits for GameLoops to start, the
    /// second for the graph controller to initialize. startUpdate and initialized are only set
    /// after both waits.
    /// </summary>
    IEnumerator Start()
    {
        SaveData.StopDirectlyLoadLv1();

        weaponConsoleUI.Initial();

        // The steps below read PlayerData and several singletons, so they wait until GameLoops
        // reports it has started.
        yield return new WaitUntil(() => GameLoops.Instance.isStarted);

        SetCurUsingCraftUI(SaveData.PlayerData.CurUsingAirCraftIndex);
        // SetCurUsingCraftUI turns the level-up arrows on, so they are switched off straight after
        // for the first fill.
        showLvUpArrow(false);
        SetEarnPercentage();
        // These handlers and the two below are removed in OnDestroy.
        BufferManager.Instance.OnBufferChange += SetEarnPercentage;
        MergeAirCraft.GridManager.Instance.OnGridChange += ShowRecycleTips;
        // Sets the initial countdown visibility; Update keeps it current only after startUpdate is
        // set further down.
        accelerateCountDown.gameObject.SetActive(IfShowCountDown());
        startGame.hide();
        recycleTips.hide();

        ShowTutMerge();
        ShowTutAccelerate();
        ShowTutStartGame();

        // Both handlers run again whenever the grid reports a higher level, and are also called
        // once directly below so the screen is right from the start.
        MergeAirCraft.GridManager.Instance.OnGetHigherLevelRefershUI += CheckShowAquariumBubbleTips;
        MergeAirCraft.GridManager.Instance.OnGetHigherLevelRefershUI += update_WeaponUI_LevelRwdUI;

        challengeLock.SetActive(!SaveData.UnlockChallenge());
        CheckShowAquariumBubbleTips();
        update_WeaponUI_LevelRwdUI();
        CheckShowUnlockChallenge();
        CheckShowNewFishBubble();

        yield return new WaitUntil(() => gh.Initialized);

        // autoPopup waits for the graph controller because the popups it opens need the UI graph
        // to be ready.
        autoPopup();
        startUpdate = true;

        // Preloads the interstitial ad slot unless it is already on screen.
        if (!Mediation.IsInterstitialVisible(Mediation.config.Slot_ID_Interstitial_1))
        {
            Mediation.LoadInterstitial(Mediation.config.Slot_ID_Interstitial_1);
        }

        if (SaveData.UnlockChallenge())
        {
            curSpecialLevelName.text = KitController.Instance.specialLevels[DailyChallenge.PlayingSpecialLevelIndex()].levelName;
            curSpecialProgress.gameObject.SetActive(true);
            // Daily amount comes from remote settings with the formula value as fallback. With
            // CurSpecialLevel 2 and amount 5 the label reads "( 2/5 )", and from 5 on the level
            // name is replaced by the finish text.
            int amount = RemoteSettingHandler.GetRemoteSettingINT(RemoteSettingHandler.DailySpecailAmount, FormulaVariable.instance.ChallengeDailyLvAmount);
            curSpecialProgress.text = string.Format("( {0}/{1} )", SaveData.PlayerData.CurSpecialLevel, amount);
            if (SaveData.PlayerData.CurSpecialLevel >= amount)
            {
                curSpecialLevelName.text = LocalizationManager.GetTermTranslation("label_Finish");
            }
        }
        else
        {
            // While the challenge is locked, the name label shows the unlock requirement and the
            // progress label is hidden.
            curSpecialLevelName.text = string.Format(LocalizationManager.GetTermTranslation("tips_passNLevel2Unlock"), FormulaVariable.instance.UnlockForChallenge);
            curSpecialProgress.gameObject.SetActive(false);
        }

        initialized = true;
    }

    /// <summary>
    /// Refreshes the level-reward list and shows each weapon slot's lock overlay while WeaponSystem
    /// reports that slot as locked.
    /// </summary>
    void update_WeaponUI_LevelRwdUI()
    {
        levelRwdScroll.UpdateContent();
        leftSlotlock.SetActive(!WeaponSystem.Instance.IfLeftWeaponSlotUnlocked());
        rightSlotlock.SetActive(!WeaponSystem.Instance.IfRightWeaponSlotUnlocked());

        string leftStr = string.Format(LocalizationManager.GetTermTranslation("tips_unlockSlot"), FormulaVariable.instance.LeftWeaponSlotUnlockLv);

        string rightStr = string.Format(LocalizationManager.GetTermTranslation("tips_unlockSlot"), FormulaVariable.instance.RightWeaponSlotUnlockLv);
    }

    void autoPopup()
    {
        // The offline award check runs for every player; all later popups and counter decrements
        // only run from CurPlayerMaxLevel 5 upward.
        UpdateEarn.Instance.CheckOfflineAward();
        if (SaveData.PlayerData.CurPlayerMaxLevel < 5)
        {
            return;
        }
        SignIn.Instance.CheckOpenSignIn();
        DrawLottery.Instance.CheckOpenDial();
        // The speed-up popup is queued only if no popup is already in the scene and no Accelerate
        // buffer is active. It shows when it has not been auto-shown yet or when its counter is
        // below zero.
        if (!PopUp.HasPopupInScene() && !BufferManager.Instance.HasBuffer(BufferType.Accelerate))
        {
            if (!AccelerateUI.autoShowed || AccelerateUI.back2Main < 0)
            {
                PopUp.PopOutInQueue(PopUp.AccelerateIncome);
                AccelerateUI.autoShowed = true;
            }
        }
        
        // Each time MainUI starts past the level gate, one is counted down from both counters, and
        // initAutoShowPopup re-arms them below zero.
        if (AccelerateUI.autoShowed)
            AccelerateUI.back2Main--;

        if (DrawLottery.autoShowed)
            DrawLottery.back2Main--;
    }

    static void ShowTutMerge()
    {
        if (!Tutorials.IsPassed(Tutorials.tutorial_merge))
        {
            Tutorials.Instance.Show(Tutorials.tutorial_merge);
        }
    }

    public void ShowTutStartGame()
    {
        // Shows the start bubble only before the tutorial is passed, from the ShowStartGame level
        // on, and only while start has never been clicked.
        if (!Tutorials.IsPassed(Tutorials.tutorial_startgame) && SaveData.PlayerData.CurPlayerMaxLevel >= FormulaVariable.instance.ShowStartGame && SaveData.ClickStartGame==0)
        {
            startGame.Show();
        }
    }

    public static void ShowTutAccelerate()
    {
        // Besides the level and click checks, the tutorial appears only while lastTimeQuitGame is
        // still 0.
        if (!Tutorials.IsPassed(Tutorials.tutorial_speedup) && SaveData.PlayerData.CurPlayerMaxLevel >= FormulaVariable.instance.ShowSpeedUpTut && SaveData.ClickAccelerate == 0 && SaveData.lastTimeQuitGame==0)
        {
            Tutorials.Instance.Show(Tutorials.tutorial_speedup);
        }
    }

    /// <summary>
    /// index must be valid for AirCraftSet.instance.data. The name label gets a coloured level
    /// suffix, for example the craft name followed by an orange "Lv.3". The index is also stored in
    /// PlayerData before the attribute labels are animated.
    /// </summary>
    public void SetCurUsingCraftUI(int index)
    {
        HouseEntry.sprite = AirCraftSet.instance.data[index].Icon;
        string craftName = LocalizationManager.GetTermTranslation(AirCraftSet.instance.data[index].Name);
        currentUseName.text = string.Format(craftName + "  <color=#FFA874>Lv.{0}</color>", AirCraftSet.instance.data[index].Level);
        SaveData.PlayerData.CurUsingAirCraftIndex = index;
        setAttributesText();
        showLvUpArrow(true);
    }

    private void setAttributesText()
    {
        // Both labels count from their last shown value to the new one over these 2 seconds.
        float duration = 2f;

        int curUsingCraftIndex = SaveData.PlayerData.CurUsingAirCraftIndex;
        int level = AirCraftSet.instance.data[curUsingCraftIndex].Level;

        // Level 3 gives a shoot speed of (15 + 2 × 2) × 10 = 190 and an attack of (1 + 2 × 0.1) ×
        // 100 = 120.
        int baseSpeed = (15 + (level - 1) * 2)*10;

        float baseAtt = (1 + (level - 1) * 0.1f) * 100;

        // On the first call nothing has been shown yet, so the tween starts at its target and the
        // label just appears.
        if (recentBaseSpeed <= 0)
        {
            recentBaseSpeed = baseSpeed;
        }
        if (recentBaseAtt <= 0)
        {
            recentBaseAtt = baseAtt;
        }

        var benefitFishSet = BenefitFishSet.instance;
        // Fish bonuses scale the base value: a speed valueTotal of 0.1 at base 190 gives +19.
        float bufferSpeed = benefitFishSet.GetFish(FishType.AddSpeed).valueTotal * baseSpeed;
        float bufferAtt = benefitFishSet.GetFish(FishType.AddAtk).valueTotal * baseAtt;

        if (bufferSpeed > 0)
        {
            // The bonus shows as a yellow "+n" suffix only when it is positive. OnComplete snaps
            // the stored value to the exact target, so the next tween starts from it.
            DOTween.To(() => recentBaseSpeed, x => recentBaseSpeed = x, Mathf.Clamp( baseSpeed, 0, float.PositiveInfinity), duration)
                .OnUpdate(() => { shootSpeed.text = string.Format("{0}<color=yellow><size=25>+{1:G7}</size></color>", Mathf.RoundToInt(recentBaseSpeed), bufferSpeed); })
                .OnComplete(()=> { recentBaseSpeed = baseSpeed; });
        }
        else
        {
            // Without a speed bonus, only the rounded animated base value is shown.
            DOTween.To(() => recentBaseSpeed, x => recentBaseSpeed = x, Mathf.Clamp(baseSpeed, 0, float.PositiveInfinity), duration)
                .OnUpdate(() => { shootSpeed.text = string.Format("{0}", Mathf.RoundToInt(recentBaseSpeed), bufferSpeed); })
                .OnComplete(() => { recentBaseSpeed = baseSpeed; });
        }
        // Attack follows the same pattern, with its own stored starting value.
        if (bufferAtt > 0)
        {
            DOTween.To(() => recentBaseAtt, x => recentBaseAtt = x, Mathf.Clamp( baseAtt, 0, float.PositiveInfinity), duration)
                .OnUpdate(() => { attack.text = string.Format("{0}<color=yellow><size=25>+{1:G7}</size></color>", Mathf.RoundToInt(recentBaseAtt), bufferAtt); })
                .OnComplete(()=> { recentBaseAtt = baseAtt; });
        }
        else
        {
            DOTween.To(() => recentBaseAtt, x => recentBaseAtt = x, Mathf.Clamp(baseAtt, 0, float.PositiveInfinity), duration)
                .OnUpdate(() => { attack.text = string.Format("{0}", Mathf.RoundToInt(recentBaseAtt), bufferAtt); })
                .OnComplete(() => { recentBaseAtt = baseAtt; });
        }
    }

    private void showLvUpArrow(bool active)
    {
        foreach (var arr in arrows)
        {
            arr.SetActive(active);
        }
    }

    /// <summary>
    /// Re-runs the attribute animation for the current craft without changing the selection, for
    /// example after fish bonuses change.
    /// </summary>
    internal void RefreshAttributeUI()
    {
        setAttributesText();
    }

    /// <summary>
    /// Set at the end of Start; until then Update returns at once.
    /// </summary>
    bool startUpdate;
    bool initialized;

    /// <summary>
    /// Values currently shown on the attribute labels, animated by setAttributesText; 0 means
    /// nothing has been shown yet.
    /// </summary>
    float recentBaseSpeed;
    float recentBaseAtt;

    void Update()
    {
        if (!startUpdate)
        {
            return;
        }

        // 3725 seconds prints as 01:02:05. The hh specifier shows only the hours part of the day,
        // so 90000 seconds prints as 01:00:00.
        TimeSpan timeSpan = TimeSpan.FromSeconds(BufferManager.Instance.GetBuffer(BufferType.Accelerate).remainingTime);
        string accCountTime = timeSpan.ToString(@"hh\:mm\:ss");
        accelerateCountDown.gameObject.SetActive(IfShowCountDown());
        accelerateCountDown.text = accCountTime;
    }

    #region 复用的UI方法

    /// <summary>
    /// 更新收益、加速,由bufferUpdate触发
    /// </summary>
    public void SetEarnPercentage()
    {
        BufferManager manager = BufferManager.Instance;
        // Earning percent is 100 × (1 + Persistent + DoubleTimes), so values 0.5 and 1 give 250.
        // Accelerate percent is 100 × (1 + Accelerate value).
        float earning_value = manager.GetBuffer(BufferType.Persistent).value + manager.GetBuffer(BufferType.DoubleTimes).value;

        float accelerated_value = manager.GetBuffer(BufferType.Accelerate).value;

        float _ratio = 100 * (1 + earning_value);
        earning.text = string.Format(LocalizationManager.GetTermTranslation("buff_shouyisudu"), _ratio);
        accelerate.text = string.Format(LocalizationManager.GetTermTranslation("buff_jiasu"), (1 + accelerated_value) * 100);
    }

    #endregion

    #region scene button methods

    public void OnClickLevelRwd()
    {
        if (!Tutorials.IsPassed(Tutorials.tutorial_LevelRwd_Btn))
        {
            Tutorials.Instance.Finish(Tutorials.tutorial_LevelRwd_Btn);
        }
        // The view tutorial can only show after the graph has moved to LevelRwd, so the check
        // below runs as a coroutine.
        gh.GoToNodeByName("LevelRwd");

        StartCoroutine(checkIfShowLevelRwdTut());
    }

    IEnumerator checkIfShowLevelRwdTut()
    {
        yield return new WaitUntil(() => levelRwdViewIsActive());
        // Waits until the view is enabled and its scroll has finished building. The view tutorial
        // then appears only when CurPlayerMaxLevel is exactly 3.
        if (!Tutorials.IsPassed(Tutorials.tutorial_LevelRwd_View) && SaveData.PlayerData.CurPlayerMaxLevel == 3)
        {
            Tutorials.Instance.Show(Tutorials.tutorial_LevelRwd_View);
        }
    }

    bool levelRwdViewIsActive()
    {
        return levelRwdView.enabled && levelRwdScroll.InitializedFinished;
    }

    // Mode of 0 is normal, Mode of 1 is challenge
    public void OnClickStartGame(int _mode)
    {
        if (_mode == 1)
        {
            // Read first because the lock tip below needs the remote unlock level.
            int number = RemoteSettingHandler.GetRemoteSettingINT(RemoteSettingHandler.UNLOCK_FOR_CHALLENGE, FormulaVariable.instance.UnlockForChallenge);
            if (!SaveData.UnlockChallenge())
            {
                PopUp.PopUpTips(string.Format(LocalizationManager.GetTermTranslation("unlock_for_challenge"), number));
                return;
            }

            // Allowed challenge levels run from 0 to amount − 1; with amount 5, a CurSpecialLevel
            // of 5 shows the daily-limit tip instead.
            if (SaveData.PlayerData.CurSpecialLevel > RemoteSettingHandler.GetRemoteSettingINT(RemoteSettingHandler.DailySpecailAmount, FormulaVariable.instance.ChallengeDailyLvAmount) - 1)
            {
                PopUp.PopUpTips(LocalizationManager.GetTermTranslation("label_dailyChanllengeOut"));
                return;
            }
            PopUp.PopOut("challengeWeaponSelect");
        }

        // The int is cast directly to GameMode. Only Normal loads GameScene here; the challenge
        // branch records an event after opening the weapon select popup.
        GameDontDestroy.instance.CurrentMode = (GameMode)_mode;

        if (GameDontDestroy.instance.CurrentMode == GameMode.Normal)
        {
            EventPush.PushEventWithLabel("Click_StartGame", SaveData.PlayerData.CurPlayingLevel.ToString());
            SaveData.ClickStartGame++;

            if (ifShowPartner())
            {
                // The scene loads only through this callback, which also marks the partner as used
                // so the next start offers it again.
                PopUp.PopUpGetPartner(() =>
                {
                    Context.RecentlyUsePartner = true;
                    enterGameTimes++;
                    SceneTransition.Instance.TransformTo("GameScene");
                });
            }
            else
            {
                SceneTransition.Instance.TransformTo("GameScene");
                enterGameTimes++;
            }
        }
        else
        {
            EventPush.PushEvent("Click_StartChallengeMode");
        }
    }

    /// <summary>
    /// Offers the partner on the first entry after a counter reset, after a recent loss, after it
    /// was recently used, or when a new wingman unlocks. If the partner was not used and
    /// enterGameTimes is above the remote interval, the counter is reset to 0 and the offer is
    /// forced; with interval 3, a count of 4 forces it. The offer also needs at least one wingman
    /// in appearWingmans.
    /// </summary>
    bool ifShowPartner()
    {
        bool show = false;
        if (enterGameTimes == 0)
        {
            show = true;
        }
        else
        {
            if (Context.RecentlyLoseGame)
            {
                show = true;
            }
            else if (Context.RecentlyUsePartner)
            {
                show = true;
            }
            else if (WingmanSystem.UnlockNewWingman())
            {
                show = true;
            }
        }

        if (!Context.RecentlyUsePartner)
        {
            var interval = FormulaVariable.instance.AutoShowPartnerInterval;
            var reviseInterval = RemoteSettingHandler.GetRemoteSettingINT(RemoteSettingHandler.AutoShowPartnerInterval, interval);

            if (enterGameTimes > reviseInterval)
            {
                enterGameTimes = 0;
                show = true;
            }
        }


        var lv = FormulaVariable.instance.ShowPartnerLevelLimit;
        var limit = RemoteSettingHandler.GetRemoteSettingINT(RemoteSettingHandler.Popup_Partner, lv);
        limit = 0;

        return show && SaveData.PlayerData.CurPlayingLevel >= limit && AirCraftSet.instance.appearWingmans.Count > 0;
    }



    public void OnClickAccelerate()
    {
        EventPush.PushEvent("Click_Accelerate");
        PopUp.PopOut(PopUp.AccelerateIncome);
        SaveData.ClickAccelerate++;
        // Clicking the button counts as completing the speed-up tutorial.
        if (!Tutorials.IsPassed(Tutorials.tutorial_speedup))
        {
            Tutorials.Instance.Finish(Tutorials.tutorial_speedup);
        }
    }

    /// <summary>
    /// Passing true disables the canvas raycaster so no UI element gets clicks; PopOutUnlock passes
    /// false again.
    /// </summary>
    public void BlockUIClick(bool active)
    {
        graphic.enabled = !active;
    }

    /// <summary>
    /// Calls finishFun only when the ad finished and a callback was given; otherwise nothing
    /// happens.
    /// </summary>
    void giveRwd(bool adFinish, System.Action finishFun = null)
    {
        if (adFinish && finishFun != null)
        {
            finishFun();
        }
    }

    /// <summary>
    /// Static count of normal game starts, reset to 0 in ifShowPartner when the partner interval is
    /// exceeded.
    /// </summary>
    public static int enterGameTimes = 0;

    void OnEnable()
    {
        // Refreshed on every enable, so the level label is current each time the screen comes
        // back.
        curPlayingLevel.text = string.Format(LocalizationManager.GetTermTranslation("label_diNguan"), SaveData.PlayerData.CurPlayingLevel);
    }

    internal void EnquePopUnlock(int v)
    {
        // Only the closure is queued. The reward check and the lookup by CurPlayerMaxLevel run
        // when the entry is dequeued, not when it is added.
        unLockPopUps.Enqueue(()=> 
        {
            PopUp.PopUpNewCraft(v);
            if (LevelRwdData.Instance.CurLevelHasRwd())
            {
                var pop = PopUp.PopUpGetNewThings();
                var rwd = LevelRwdData.Instance.GetItemByLevel(SaveData.PlayerData.CurPlayerMaxLevel);
                pop.Initialize(rwd);
            }
        });
    }

    public void PopOutUnlock()
    {
        // Clicks are re-enabled even when the queue is empty.
        BlockUIClick(false);
        if (unLockPopUps.Count > 0)
        {
            unLockPopUps.Dequeue().Invoke();
        }
    }

    public void QuickllyBuy()
    {
        EventPush.PushEvent("Click_QuickllyBuy");
        quickBuyUI.QuickBuy();
    }

    public void OnClickSetting()
    {
        PopUp.PopOut("PopupSetting");
    }

    public void OnClick_SignIn()
    {
        PopUp.PopOutInQueue(PopUp.SignIn);
    }

    public void OnclickStore()
    {
        EventPush.PushEvent("Click_Store");

        StoreUI.Instance.OnClickStore();
    }

    public void OnClickAquarium()
    {
        EventPush.PushEvent("Click_Aquarium");

        // While locked, only a tip with the unlock level is shown.
        if (!SaveData.UnlockAquarium())
        {
            PopUp.PopUpTips(string.Format(LocalizationManager.GetTermTranslation("tips_unlockAquarium"), FormulaVariable.instance.unlockAquariumLevel));
            return;
        }

        gh.GoToNodeByName("Fish");

        // Recording the entry makes CheckShowAquariumBubbleTips stop showing the bubble on later
        // checks.
        SaveData.EnteredButton(SaveData.AquariumButton);

        aquarium.hide();
    }

    public void ShowRecycleTips()
    {
        // Runs on every grid change. It shows the tip only inside the inclusive
        // ShowRecycleTut–EndRecycleTut level range and only when the grid has no empty seat.
        if (SaveData.PlayerData.CurPlayerMaxLevel >= FormulaVariable.instance.ShowRecycleTut
            && SaveData.PlayerData.CurPlayerMaxLevel <= FormulaVariable.instance.EndRecycleTut
            && !MergeAirCraft.GridManager.Instance.HasEmptySeat())
        {
            recycleTips.Show();
        }
    }

    public void OnClickDrawLottery()
    {
        EventPush.PushEvent("Click_DrawLottery");
        DrawLottery.Instance.OpenDial();
    }


    void CheckShowAquariumBubbleTips()
    {
        var unlockAquarium = SaveData.UnlockAquarium();
        // The lock overlay follows the unlock state; the bubble is shown only until the aquarium
        // button has been entered once.
        aquariumLock.SetActive(!unlockAquarium);
        if (unlockAquarium && SaveData.NotEntered(SaveData.AquariumButton))
        {
            aquarium.Show();
        }
    }

    void CheckShowUnlockChallenge()
    {
        // Shown after the challenge unlocks and until its button has been entered.
        if (SaveData.UnlockChallenge() && SaveData.NotEntered(SaveData.ChallengeButton))
        {
            startChallenge.Show();
        }
    }

    void CheckShowNewFishBubble()
    {
        // The bubble shows the icon of the most recently unlocked fish, and only once the aquarium
        // itself is unlocked.
        if (SaveData.UnlockNewFish() && SaveData.UnlockAquarium())
        {
            newFish.Show();
            FishType type = SaveData.RecentlyUnlockedFish();
            Sprite icon = BenefitFishSet.instance.GetFish(type).icon;
            newFish.SetIcon(icon);
        }
    }
    /// <summary>
    /// Counts how many times the home scene was left and drops the handlers Start added.
    /// </summary>
    private void OnDestroy()
    {
        LeaveMergeScene++;
        BufferManager.Instance.OnBufferChange -= SetEarnPercentage;
        MergeAirCraft.GridManager.Instance.OnGridChange -= ShowRecycleTips;
        MergeAirCraft.GridManager.Instance.OnGetHigherLevelRefershUI -= CheckShowAquariumBubbleTips;
        MergeAirCraft.GridManager.Instance.OnGetHigherLevelRefershUI -= update_WeaponUI_LevelRwdUI;
    }

    #endregion

    public void OnClickLeaderBoard()
    {
        EventPush.PushEvent("Click_Rank");
        GameCenter.Instance.OpenLeaderboard();
    }

    private void OnGUI()
    {
        // Debug panel shown only while the DEBUG_INFO remote setting is positive, with the formula
        // value as fallback. It sets the playing level from the text field, adds 100 gems, or
        // resets special-mode progress together with its random seed.
        if (RemoteSettingHandler.GetRemoteSettingINT("DEBUG_INFO", FormulaVariable.instance.DebugInfoType) > 0)
        {
            testLevel = GUILayout.TextField(testLevel, GUILayout.Width(200), GUILayout.Height(30));
            if (GUILayout.Button("修改关卡", GUILayout.Width(200), GUILayout.Height(50)))
            {
                SaveData.PlayerData.CurPlayingLevel = int.Parse(testLevel);
            }
            if (GUILayout.Button("钻石", GUILayout.Width(200), GUILayout.Height(150)))
            {
                SaveData.PlayerData.GEMS += 100;
            }
            if (GUILayout.Button("清除特殊模式进度", GUILayout.Width(200), GUILayout.Height(150)))
            {
                SaveData.PlayerData.CurSpecialLevel = 0;                
                SaveData.CurrentSpecialLevelRandomSeed = 0;
            }
        }
    }
}
