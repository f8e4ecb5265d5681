/*
 * Checks how boxes, packages and earnings reach the merge board. Load saves a board of aircraft
 * levels to the GridsData pref and reloads MergeScene. Outside a Step, the stub SceneManager
 * builds the scene at once, so SaveData values set after Load are seen from the first frame. The
 * tests then advance time and read back the board through Types, the held-back counters through
 * Held, popups through Popup and MainUI labels through Label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Doozy.Engine.UI;
using MergeAirCraft;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class DropsTests : SceneTest
{
    static List<Grid> Grids => GridManager.Instance.Grids;
    static PlayerData Player => SaveData.PlayerData;

    static ContentType[] Types() => Grids.Select(g => g.M_ContentType).ToArray();

    static Text Label(string field) => (Text)Scenes.Get(MainUI.Instance, field);

    static UIPopup Popup(string name) => UIPopup.VisiblePopups.LastOrDefault(p => p.PopupName == name);

    /// <summary>
    /// Tuple order is drop compensation, break-records reward, then reward box compensation,
    /// matching the tuple assigned in HeldBackBoxesOneAFrameWhileSeatsAreFree.
    /// </summary>
    static (int, int, int) Held() => (SaveData.DropCompensateTimes, SaveData.BreakRecordsRewardDropAmount, SaveData.RwdBoxCompensateTimes);

    // Loads the merge scene again with this max level and board (0 = empty seat, else an aircraft level).
    static void Load(int maxLevel, params int[] levels)
    {
        Player.CurPlayerMaxLevel = maxLevel;
        // Level 0 gives an Empty grid, any other value an AirCraft of that level. For example,
        // Load(3, 1, 0) saves a level-1 craft and an empty seat.
        PlayerPrefs.SetString("GridsData", JsonTool<Grid>.SerializeToJson(levels.Select(l => new Grid(new Content(l, l == 0 ? ContentType.Empty : ContentType.AirCraft))).ToList()));
        SceneManager.LoadScene("MergeScene");
    }

    [Theory]
    [InlineData(2, false)]
    [InlineData(3, true)]
    public void DailyBoxFromLevelThree(int maxLevel, bool drops)
    {
        Load(maxLevel, 1, 0);
        // At 30.5 s the daily box must sit hidden in grid 1 only when the max level is at least 3.
        // Within another 1.5 s it must show in the seat.
        Scenes.Run(30.5f, 0.1f);
        Assert.Equal(drops, Grids[1].M_ContentType == ContentType.Package && Grids[1].HideContent);
        Scenes.Run(1.5f, 0.1f);
        Assert.Equal(drops, AirPort.Instance.Seats[1].Type == ContentType.Package && !Grids[1].HideContent);
    }

    [Theory]
    [InlineData(4, 1, true)]
    [InlineData(4, 0, false)]
    [InlineData(3, 1, false)]
    public void AdBoxWhileAdBoxesAreLeft(int maxLevel, int adBoxes, bool drops)
    {
        Load(maxLevel, 1, 0, 0);
        // Set after Load so the reloaded scene starts with this many ad boxes left for the day.
        SaveData.SameDayAdRWdBoxDropTimes = adBoxes;
        Scenes.Run(46, 0.1f);
        // A drop uses up the single ad box (1 to 0). With none left, or at max level 3, the count
        // is unchanged.
        Assert.Equal(drops ? 0 : adBoxes, SaveData.SameDayAdRWdBoxDropTimes);
        Scenes.Run(46, 0.1f);
        var boxes = Grids.FindAll(g => g.M_ContentType == ContentType.ClickedPackage);
        Assert.Equal(drops ? 1 : 0, boxes.Count);
        // The ad box lands as a ClickedPackage whose level is between 1 and 3.
        Assert.All(boxes, box => Assert.InRange(box.ContentLevel, 1, 3));
    }

    [Fact]
    public void HeldBackBoxesOneAFrameWhileSeatsAreFree()
    {
        Load(1, 1, 1);
        (SaveData.DropCompensateTimes, SaveData.BreakRecordsRewardDropAmount, SaveData.RwdBoxCompensateTimes) = (2, 1, 1);
        // Both seats hold craft, so for a full second no held box is placed and the counters stay
        // at (2, 1, 1).
        Scenes.Run(1);
        Assert.Equal((2, 1, 1), Held());
        Scenes.Drag(AirPort.Instance.Seats[0], AirPort.Instance.Seats[1]);
        EngineLoop.Step(0.02f);
        // In the first 0.02 s step after the merge, two boxes are placed. DropCompensateTimes and
        // BreakRecordsRewardDropAmount each drop by one, while RwdBoxCompensateTimes stays at 1.
        // Types then lists three grids.
        Assert.Equal((1, 0, 1), Held());
        Assert.Equal(new[] { ContentType.Package, ContentType.AirCraft, ContentType.Package }, Types());
    }

    [Theory]
    [InlineData(50, 3)]
    [InlineData(100, 4)]
    [InlineData(0, 0)]
    public void TimeAwayGivesABoxPer15sThatFits(int secondsAway, int boxes)
    {
        Load(1, 1, 0, 0, 0, 0);
        // One box per 15 s away: 50 s gives 3 whole boxes. 100 s would give 6, but only four of
        // the five seats are empty, so 4 are placed.
        SaveData.ExitMergeSceneTimeStamp = secondsAway == 0 ? "" : DateTime.Now.AddSeconds(-secondsAway).ToString();
        EngineLoop.Step(0.02f);
        Assert.Equal(boxes, Types().Count(t => t == ContentType.Package));
    }

    [Fact]
    public void OnlinePackageComesWhenDueSwingsAndGoes()
    {
        Scenes.Run(0.5f);
        Assert.Null(Object.FindObjectOfType<OnlineDropUIPrefab>());
        // A stamp 30 s ahead is not due yet, so no package may appear.
        SaveData.GetOnlineDropTimeStamp = DateTime.Now.AddSeconds(30).ToString();
        Load(3, 1, 1);
        Scenes.Run(0.5f);
        Assert.Null(Object.FindObjectOfType<OnlineDropUIPrefab>());
        SaveData.GetOnlineDropTimeStamp = DateTime.Now.AddSeconds(-1).ToString();
        Load(3, 1, 1);
        Scenes.Run(2.5f);
        var package = Object.FindObjectOfType<OnlineDropUIPrefab>().transform;
        // After 2.5 s the package has moved off x = 0 and its first child is mirrored (scale x of
        // -1), the swing the name refers to.
        Assert.NotEqual(0, package.localPosition.x);
        Assert.Equal(-1, package.GetChild(0).localScale.x);
        Scenes.Run(13);
        // Uses == rather than Assert.Null so the check goes through UnityEngine.Object's equality
        // operator, which in Unity treats a destroyed object as null.
        Assert.True(package == null);
        // Once the package is gone, the next online drop is set about a minute ahead. The 58–61 s
        // window allows for time already run.
        Assert.InRange((Convert.ToDateTime(SaveData.GetOnlineDropTimeStamp) - DateTime.Now).TotalSeconds, 58, 61);
    }

    [Theory]
    [InlineData(PackageType.IncreaseEarn)]
    [InlineData(PackageType.Crafts)]
    public void OnlinePackageTapGivesBoostOrBoxes(PackageType type)
    {
        Load(3, 1, 0, 0);
        Scenes.Run(0.2f);
        var package = Object.FindObjectOfType<OnlineDropUIPrefab>();
        // Seeds 1 and 2 lead GiveReward to the boost and to the boxes, as the asserts below check
        // for each case.
        UnityEngine.Random.InitState(type == PackageType.IncreaseEarn ? 1 : 2);
        package.GiveReward();
        Popup("DropPackage").Data.Buttons[0]();
        EngineLoop.Step(0.02f);
        Assert.True(package == null);
        var boost = type == PackageType.IncreaseEarn;
        // The boost doubles a level-1 craft's earnings from 5 to 10. The boxes case gives three
        // boxes: two fill the empty seats and one is held back in DropCompensateTimes.
        Assert.Equal(boost ? 10 : 5, Grids[0].PerCraftActualEarnUI());
        Assert.Equal(boost ? "Earnings 200%" : "Earnings 100%", Label("earning").text);
        Assert.Equal(boost ? 0 : 1, SaveData.DropCompensateTimes);
        Assert.Equal(boost ? 0 : 2, Types().Count(t => t == ContentType.Package));
        // After 60 s the boost has run out and the label is back to 100%.
        Scenes.Run(60, 0.1f);
        Assert.Equal("Earnings 100%", Label("earning").text);
    }

    [Fact]
    public void AircraftEarnWithFlyTextsFasterUnderSpeedUp()
    {
        Load(1, 1, 1, 1, 1, 1, 1);
        Scenes.Run(2.9f);
        // Six level-1 craft at 5 coins each give 30 coins in the first 2.9 s, with five "+5" fly
        // texts under the container.
        Assert.Equal(30, Player.Coins);
        var texts = FlyTextContainer.Instance.gameObject.GetComponentsInChildren<Text>();
        Assert.Equal(5, texts.Length);
        Assert.All(texts, t => Assert.Equal("+5", t.text));
        // The accelerate buffer lasts 10 s, so the countdown label starts with "00:00:0".
        BufferManager.Instance.AddBuffer(BufferType.Accelerate, 0, 10);
        EngineLoop.Step(0.02f);
        Assert.Equal("Speed 200%", Label("accelerate").text);
        Assert.StartsWith("00:00:0", Label("accelerateCountDown").text);
        double coins = Player.Coins;
        Scenes.Run(4);
        // Under the speed-up, 4 s must earn between 90 and 150 coins.
        Assert.InRange(Player.Coins - coins, 90, 150);
        Scenes.Run(6.5f);
        // 10.5 s after the buffer was added it has ended: speed is back to 100% and the countdown
        // is hidden.
        Assert.Equal("Speed 100%", Label("accelerate").text);
        Assert.False(Label("accelerateCountDown").gameObject.activeSelf);
    }

    [Fact]
    public void OfflineEarningsAreShownOnceAndCredited()
    {
        Application.Quit();
        // Quit time 100 s ago gives 500 coins of offline earnings. The 500–505 range allows for
        // the first frames of earning.
        SaveData.lastTimeQuitGame = DateTime.Now.AddSeconds(-100).Ticks;
        PlayerPrefs.Save();
        Restart();
        Assert.InRange(Player.Coins, 500, 505);
        Assert.Equal("While away you earned 500", Popup("Tips").Data.Labels[0]);
        Popup("Tips").Data.Buttons[0]();
        SceneManager.LoadScene("MergeScene");
        Scenes.Run(0.5f);
        // Reloading the scene must neither credit the earnings again nor reopen the tip.
        Assert.InRange(Player.Coins, 500, 505);
        Assert.Null(Popup("Tips"));
        Player.Coins = 2300;
        PlayerAssetsUI.Instance.RefreshAsset();
        Assert.Equal("2.3K", ((Text)Scenes.Get(PlayerAssetsUI.Instance, "coins")).text);
    }

    [Fact]
    public void QuickBuyPaysOrTipsAndStoreListsUnlocked()
    {
        Scenes.Drag(AirPort.Instance.Seats[0], AirPort.Instance.Seats[1]);
        Scenes.Run(1);
        // Each tuple is coins before, coins after, and whether the craft was placed (no tip). 250
        // to 150 shows a quick buy costs 100, the price in the "Cub 100" store label. With 500
        // coins the fourth buy still changes nothing and shows a tip.
        foreach (var (coins, left, placed) in new[] { (50.0, 50.0, false), (250, 150, true), (250, 150, true), (500, 500, false) })
        {
            Player.Coins = coins;
            MainUI.Instance.QuickllyBuy();
            Assert.Equal((left, placed), (Player.Coins, Popup("Tips") == null));
            Popup("Tips")?.Hide();
        }
        // The merge left a level 2, and the two paid buys added level-1 craft around it.
        Assert.Equal(new[] { 1, 2, 1 }, Grids.Select(g => g.ContentLevel));
        MainUI.Instance.OnclickStore();
        Assert.Equal(new[] { "Cub 100", "Finch 200" }, Popup(StoreUI.StorePopup).Data.Labels);
    }
}
