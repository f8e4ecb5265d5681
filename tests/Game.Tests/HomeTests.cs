/*
 * Checks the main screen's labels, locks, popups and buttons against the saved player state. Load
 * sets max level, current craft index and playing level, saves a two-cell board as raw JSON, then
 * restarts the program, and 2.1 s of frames let start-up settle. Tests then call MainUI handlers
 * directly, read its non-public members by name through Field, and find popups by name among the
 * visible ones.
 */
using System;
using System.Linq;
using Doozy.Engine.Nody;
using Doozy.Engine.UI;
using MergeAirCraft;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class HomeTests : SceneTest
{
    static PlayerData Player => SaveData.PlayerData;
    static MainUI UI => MainUI.Instance;
    static T Field<T>(string name) => (T)Scenes.Get(UI, name);
    static string Label(string name) => Field<Text>(name).text;
    /// <summary>
    /// Accepts a member that is either a GameObject or a Component, using the component's
    /// GameObject.
    /// </summary>
    static bool Shown(string name) => (Field<object>(name) as GameObject ?? Field<Component>(name).gameObject).activeSelf;
    static UIPopup Popup(string name) => UIPopup.VisiblePopups.SingleOrDefault(p => p.PopupName == name);
    static string[] Popups => UIPopup.VisiblePopups.Select(p => p.PopupName).ToArray();
    /// <summary>
    /// Being in the game scene is detected by the Tutorials object now sitting under GameScene.
    /// </summary>
    static bool InGameScene => Tutorials.Instance.transform.parent.name == "GameScene";

    static void Load(int maxLevel, int playingLevel = 1, int level = 1, int type = 1)
    {
        (Player.CurPlayerMaxLevel, Player.CurUsingAirCraftIndex, Player.CurPlayingLevel) = (maxLevel, maxLevel - 1, playingLevel);
        // Cell 0 is always type 1 at the given level; only cell 1's type varies. With level 2,
        // both cells are level 2 and ready to merge.
        PlayerPrefs.SetString("GridsData", $"{{\"dataList\":[{{\"content\":{{\"level\":{level},\"type\":1}}}},{{\"content\":{{\"level\":{level},\"type\":{type}}}}}]}}");
        // Flushes to the file, so Restart's read-back sees this board.
        PlayerPrefs.Save();
        Restart();
        Scenes.Run(2.1f);
    }

    [Fact]
    public void FreshStartShowsCraftLabelsLocksAndMergeTutorial()
    {
        Scenes.Run(2.1f);
        Assert.Equal("Cub  <color=#FFA874>Lv.1</color>", Label("currentUseName"));
        Assert.Equal(("150", "100", "Earnings 100%", "Speed 100%"), (Label("shootSpeed"), Label("attack"), Label("earning"), Label("accelerate")));
        Assert.Equal(("Level 1", "Pass 5 levels to unlock"), (Label("curPlayingLevel"), Label("curSpecialLevelName")));
        Assert.All(new[] { "challengeLock", "aquariumLock", "leftSlotlock", "rightSlotlock" }, n => Assert.True(Shown(n)));
        Assert.Equal(Tutorials.tutorial_merge, Tutorials.tutorial);
        Assert.Empty(UIPopup.VisiblePopups);
        // The tap hides the merge tutorial without marking it passed.
        Scenes.Tap(UI);
        Assert.False(Tutorials.ShowingTutorial || Tutorials.IsPassed(Tutorials.tutorial_merge));
    }

    [Theory]
    [InlineData(5, 5, false, false, false)]
    [InlineData(6, 6, true, false, false)]
    [InlineData(10, 6, true, true, false)]
    [InlineData(15, 6, true, true, true)]
    public void LocksOpenAtTheirLevels(int maxLevel, int playingLevel, bool aquarium, bool left, bool right)
    {
        Load(maxLevel, playingLevel);
        // The aquarium unlocks at max level 6, the left slot at 10 and the right at 15, while the
        // challenge needs playing level 6. An open aquarium adds a "+" bonus to shoot speed.
        Assert.Equal((!aquarium, !left, !right), (Shown("aquariumLock"), Shown("leftSlotlock"), Shown("rightSlotlock")));
        Assert.Equal((aquarium, aquarium, aquarium), (Shown("aquarium"), Shown("newFish"), Label("shootSpeed").Contains("+")));
        // Only the level 10 row is checked for the +38 suffix, since every string ends with "".
        Assert.EndsWith(maxLevel == 10 ? "+38</size></color>" : "", Label("attack"));
        Assert.Equal((playingLevel < 6, playingLevel >= 6), (Shown("challengeLock"), Shown("startChallenge")));
        Assert.Equal(Tutorials.tutorial_speedup, Tutorials.tutorial);
    }

    [Fact]
    public void AutoPopupsFollowSignInDayAndCountdowns()
    {
        Load(5);
        // Records the popup after the first load, then after each of ten scene reloads.
        var shown = new[] { Popups.SingleOrDefault() }.ToList();
        for (int i = 0; i < 10; i++)
        {
            if (i == 6)
            {
                // After sign-in the pattern repeats every four reloads: dial, speed-up, none,
                // none. This buffer is active on the last reload, so slot 10, where
                // AccelerateIncome would come, stays empty.
                BufferManager.Instance.AddBuffer(BufferType.Accelerate, 0, 1000);
            }
            SceneManager.LoadScene("MergeScene");
            Scenes.Run(0.1f);
            shown.Add(Popups.SingleOrDefault());
        }
        var dial = DrawLottery.Dial;
        Assert.Equal(new[] { "SignIn", dial, PopUp.AccelerateIncome, null, null, dial, PopUp.AccelerateIncome, null, null, dial, null }, shown);
    }

    [Fact]
    public void StartGameOffersThePartnerThenLoadsTheGame()
    {
        // On a fresh save, start sets ClickStartGame to 1 and offers GetPartner. Its first button
        // then enters the game with the partner in use, counting one entry.
        UI.OnClickStartGame(0);
        Assert.False(InGameScene || SaveData.ClickStartGame != 1);
        Popup("GetPartner").Data.Buttons[0]();
        Assert.True(InGameScene && Context.RecentlyUsePartner && MainUI.enterGameTimes == 1);
    }

    [Theory]
    [InlineData(1, false, false, 1, false)]
    [InlineData(1, true, false, 1, true)]
    [InlineData(1, false, true, 1, true)]
    [InlineData(1, false, false, 2, true)]
    [InlineData(4, false, false, 1, true)]
    public void PartnerIsOfferedOnItsBranches(int entered, bool lost, bool used, int maxLevel, bool offered)
    {
        (MainUI.enterGameTimes, Context.RecentlyLoseGame, Context.RecentlyUsePartner, Player.CurPlayerMaxLevel) = (entered, lost, used, maxLevel);
        UI.OnClickStartGame(0);
        // The first entry with nothing else set enters directly. A recent loss, recent partner
        // use, max level 2 or four entries each bring the offer instead.
        Assert.Equal((offered, !offered), (Popup("GetPartner") != null, InGameScene));
        Assert.False(WingmanSystem.UnlockNewWingman());
    }

    [Fact]
    public void SpeedUpOpensItsPopupWhoseVideoStartsTheBuffer()
    {
        // One run with a failing video and one with a finishing video: only the finished video
        // starts the buffer, and the popup closes either way. Two clicks count as 2 and pass the
        // speed-up tutorial.
        foreach (var finish in new[] { false, true })
        {
            Mediation.RewardVideoFinishes = finish;
            UI.OnClickAccelerate();
            Popup(PopUp.AccelerateIncome).GetComponent<AccelerateUI>().OnClickOK();
            Assert.Equal(finish, BufferManager.Instance.HasBuffer(BufferType.Accelerate));
        }
        Assert.Empty(UIPopup.VisiblePopups);
        Assert.True(Tutorials.IsPassed(Tutorials.tutorial_speedup) && SaveData.ClickAccelerate == 2);
    }

    [Fact]
    public void AquariumTipsBelowItsLevelAndOpensFromIt()
    {
        // Below max level 6 the button only shows a tip.
        UI.OnClickAquarium();
        Assert.Equal("Aquarium opens at aircraft level 6", Popup("Tips").Data.Labels[0]);
        Load(6);
        Assert.True(Shown("newFish"));
        // From level 6 it moves the graph to the Fish node and hides both markers, which stay
        // hidden after a restart.
        UI.OnClickAquarium();
        Assert.Equal("Fish", Field<GraphController>("gh").ActiveNodeName);
        Assert.False(Shown("aquarium"));
        Application.Quit();
        Restart();
        Assert.False(Shown("newFish") || Shown("aquarium"));
    }

    [Fact]
    public void ButtonsOpenTheirPopupsViewsAndNodes()
    {
        Load(3);
        UI.OnClickSetting();
        UI.OnClick_SignIn();
        UI.OnClickDrawLottery();
        UI.OnclickStore();
        // All four popups stay visible together, in call order.
        Assert.Equal(new[] { "PopupSetting", "SignIn", DrawLottery.Dial, StoreUI.StorePopup }, Popups);
        UI.OnClickLevelRwd();
        Scenes.Run(0.1f);
        Assert.Equal(("LevelRwd", Tutorials.tutorial_LevelRwd_View), (Field<GraphController>("gh").ActiveNodeName, Tutorials.tutorial));
        var scroll = Field<LevelRwdScrollView>("levelRwdScroll").transform;
        // At max level 3, the Lv3 entry is marked reached and Lv6 is not.
        Assert.Equal((true, false), (scroll.Find("Lv3").Find("Reached").gameObject.activeSelf, scroll.Find("Lv6").Find("Reached").gameObject.activeSelf));
    }

    [Fact]
    public void NewMaxLevelQueuesUnlockPopupsThatMakeTheCraftCurrent()
    {
        Load(2, level: 2);
        // Merging two level 2 aircraft reaches level 3 and opens only NewCraft. The board's
        // raycaster stays enabled and gems read 30.
        Scenes.Drag(AirPort.Instance.Seats[0], AirPort.Instance.Seats[1]);
        Scenes.Run(3);
        Assert.Equal(new[] { "NewCraft" }, Popups);
        Assert.True(Context.showGetNewCraftState && Field<GraphicRaycaster>("graphic").enabled && Player.GEMS == 30);
        // Its button clears the state, makes the new craft current and queues GetNewThings.
        Popup("NewCraft").Data.Buttons[0]();
        Assert.False(Context.showGetNewCraftState);
        Assert.StartsWith("Robin", Label("currentUseName"));
        Assert.Equal(new[] { "GetNewThings" }, Popups);
    }

    [Theory]
    [InlineData(3, 2, true)]
    [InlineData(6, 2, true)]
    [InlineData(7, 2, false)]
    [InlineData(3, 0, false)]
    public void RecycleTipShowsInItsLevelsOnAFullBoard(int maxLevel, int type, bool shown)
    {
        // With cell 1 of type 2, the tip shows for max levels 3 and 6 but not 7. With type 0 it
        // stays hidden.
        Load(maxLevel, type: type);
        GridManager.Instance.CallGridChange();
        Assert.Equal(shown, Shown("recycleTips"));
    }

    [Fact]
    public void DebugPanelSetsLevelGemsAndSpecialProgress()
    {
        // Until DEBUG_INFO is set to 1, a panel press does nothing and gems stay 0.
        GUILayout.Press("钻石");
        EngineLoop.Step(0.02f);
        Assert.Equal(0, Player.GEMS);
        RemoteSettings.Set("DEBUG_INFO", 1);
        (Player.CurSpecialLevel, SaveData.CurrentSpecialLevelRandomSeed) = (2, 5);
        // Once enabled, the typed 7 and three presses set playing level 7 and gems to 100, and
        // zero the special level and seed.
        GUILayout.Type("7");
        GUILayout.Press("修改关卡");
        GUILayout.Press("钻石");
        GUILayout.Press("清除特殊模式进度");
        EngineLoop.Step(0.02f);
        Assert.Equal((7, 100, 0, 0), (Player.CurPlayingLevel, Player.GEMS, Player.CurSpecialLevel, SaveData.CurrentSpecialLevelRandomSeed));
    }
}
