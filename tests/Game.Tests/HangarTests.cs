/*
 * Drives the merge board through input and frame steps, then checks what the seats show, what the
 * grids hold and what is saved. Each test begins from the base class's fresh save. Load replaces
 * the saved grid list and max level, reloads the scene and taps once to clear the opening
 * tutorial. Drag and Tap each add one 0.02 s frame after the input, so the game's reaction is
 * there for the next assertion. Board turns every seat into type name plus level, so one string
 * covers the whole board in seat order.
 */
using System;
using System.IO;
using System.Linq;
using Doozy.Engine.UI;
using MergeAirCraft;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class HangarTests : SceneTest
{
    const ContentType A = ContentType.AirCraft, P = ContentType.Package, E = ContentType.Empty;

    static AirCraftSeatUI Seat(int i) => AirPort.Instance.Seats[i];
    static Grid Cell(int i) => GridManager.Instance.Grids[i];
    /// <summary>
    /// Reads seat Type and Level, so two level 1 aircraft give "AirCraft1 AirCraft1", and an empty
    /// seat prints as Empty0.
    /// </summary>
    static string Board() => string.Join(" ", AirPort.Instance.Seats.Select(s => $"{s.Type}{s.Level}"));

    /// <summary>
    /// Saves a board and a max level, loads the scene again and taps the start tutorials away.
    /// </summary>
    static void Load(int maxLevel, params (int level, ContentType type)[] cells)
    {
        SaveData.PlayerData.CurPlayerMaxLevel = maxLevel;
        // Each tuple becomes one Grid in the saved list, in order, so seat i starts with tuple i.
        // The list is written under GridsData before the scene loads, so the load picks up this
        // board.
        PlayerPrefs.SetString("GridsData", JsonTool<Grid>.SerializeToJson(cells.Select(c => new Grid(new Content(c.level, c.type))).ToList()));
        SceneManager.LoadScene("MergeScene");
        Scenes.Run(0.1f);
        // A press and release at the screen origin, each followed by a frame, stand in for the tap
        // that clears the start tutorial.
        Input.SetMouse(Vector3.zero, true);
        EngineLoop.Step(0.02f);
        Input.SetMouse(Vector3.zero, false);
        EngineLoop.Step(0.02f);
    }

    /// <summary>
    /// A drag, then the frame in which GridManager applies it.
    /// </summary>
    static void Drag(Component from, Component to)
    {
        Scenes.Drag(from, to);
        EngineLoop.Step(0.02f);
    }

    /// <summary>
    /// Same pattern as Drag: one frame after the tap lets the game handle it.
    /// </summary>
    static void Tap(Component target)
    {
        Scenes.Tap(target);
        EngineLoop.Step(0.02f);
    }

    [Fact]
    public void SavedBoardComesBackAfterReloadAndRestart()
    {
        // A fresh save holds two level 1 aircraft, so this drag merges them into a level 2 in seat
        // 1.
        Drag(Seat(0), Seat(1));
        Scenes.Run(1);
        // Three seats, not two, because reaching a new max level adds a seat, as
        // NewMaxLevelMakesTheCraftCurrentAndGrowsTheBoard checks.
        Assert.Equal("Empty0 AirCraft2 Empty0", Board());
        // First a scene reload in the same process, then a restart. Restart resets statics and
        // reads PlayerPrefs back from its file, so the board must have been saved.
        SceneManager.LoadScene("MergeScene");
        Scenes.Run(0.1f);
        Assert.Equal("Empty0 AirCraft2 Empty0", Board());
        Application.Quit();
        Restart();
        Assert.Equal("Empty0 AirCraft2 Empty0", Board());
    }

    [Fact]
    public void MergeHidesTheNewLevelUntilTheEffectEnds()
    {
        Drag(Seat(0), Seat(1));
        Assert.True(Cell(0).IsEmpty);
        // In the merge frame the grid already holds A2 with HideContent set, and the seat has no
        // craft object yet. The saved JSON already has the level 2 entry.
        Assert.Equal((A, 2, true), (Cell(1).M_ContentType, Cell(1).ContentLevel, Cell(1).HideContent));
        Assert.Null(Seat(1).GetCraftInSeat());
        Assert.Contains("{\"level\":2,\"type\":1}", PlayerPrefs.GetString("GridsData"));
        // After 0.6 s of frames the effect is over, the content is unhidden and the craft object
        // exists.
        Scenes.Run(0.6f);
        Assert.False(Cell(1).HideContent);
        Assert.NotNull(Seat(1).GetCraftInSeat());
    }

    [Theory]
    [InlineData(49, "Empty0 AirCraft50")]
    [InlineData(50, "AirCraft50 AirCraft50")]
    public void LevelFiftyIsTheMergeCeiling(int level, string board)
    {
        // At 49 the two merge into a level 50 and seat 0 empties. At 50 nothing merges, and the
        // grid first read from index 0 is now at index 1, so the two cells swapped.
        Load(50, (level, A), (level, A));
        var first = Cell(0);
        Drag(Seat(0), Seat(1));
        Scenes.Run(0.6f);
        Assert.Equal(board, Board());
        Assert.Equal(level == 50, first == Cell(1));
    }

    [Fact]
    public void DragMovesSwapsOrBouncesOffABox()
    {
        // Seats hold A1, A2, A1, an empty cell and a level 1 package, with max level 2.
        Load(2, (1, A), (2, A), (1, A), (0, E), (1, P));
        Input.SetMouse(Scenes.Screen(Seat(0)), true);
        EngineLoop.Step(0.02f);
        // While the press is held on seat 0, the lifted craft turns half transparent. Only seat 2,
        // the other level 1 aircraft, shows its ring as a merge target, not the level 2 craft or
        // the box.
        Assert.Equal(0.5f, Seat(0).GetCraftInSeat().GetComponent<Image>().color.a);
        Assert.Equal(new[] { false, false, true, false, false }, AirPort.Instance.Seats.Select(s => s.transform.Find("ring").gameObject.activeSelf));
        // The press is moved to empty seat 3 and released, then frames run. The craft moves there
        // and every ring goes out.
        Input.SetMouse(Scenes.Screen(Seat(3)), true);
        EngineLoop.Step(0.02f);
        Input.SetMouse(Scenes.Screen(Seat(3)), false);
        EngineLoop.Step(0.02f);
        EngineLoop.Step(0.02f);
        Assert.DoesNotContain(AirPort.Instance.Seats, s => s.transform.Find("ring").gameObject.activeSelf);
        Assert.Equal("Empty0 AirCraft2 AirCraft1 AirCraft1 Package1", Board());
        // A1 dropped on A2 of another level swaps them: seat 1 gets A1 and seat 3 gets A2.
        Drag(Seat(3), Seat(1));
        Assert.Equal("Empty0 AirCraft1 AirCraft1 AirCraft2 Package1", Board());
        // Dropping on the package leaves the board as it was, and the craft's alpha is back to 1.
        Drag(Seat(3), Seat(4));
        Assert.Equal("Empty0 AirCraft1 AirCraft1 AirCraft2 Package1", Board());
        Assert.Equal(1f, Seat(3).GetCraftInSeat().GetComponent<Image>().color.a);
    }

    [Fact]
    public void RecycleBinEmptiesTheSeatUnlessATutorialShows()
    {
        var bin = UnityEngine.Object.FindObjectOfType<Recycle>();
        // Dropping seat 0's craft on the bin empties that seat.
        Drag(Seat(0), bin);
        Assert.Equal("Empty0 AirCraft1", Board());
        Input.SetMouse(Scenes.Screen(Seat(1)), true);
        EngineLoop.Step(0.02f);
        Input.SetMouse(Scenes.Screen(bin), true);
        EngineLoop.Step(0.02f);
        // A tutorial shown between the press over the bin and the release makes the release do
        // nothing, so seat 1 keeps its craft.
        Tutorials.Instance.Show(Tutorials.tutorial_merge);
        Input.SetMouse(Scenes.Screen(bin), false);
        Scenes.Run(0.04f);
        Assert.Equal("Empty0 AirCraft1", Board());
    }

    [Fact]
    public void TappedOrWaitingBoxesOpenIntoAircraft()
    {
        Load(5, (3, P), (0, P), (1, ContentType.StorePackage), (4, ContentType.ClickedPackage));
        // The two tapped packages open in their frames, into AirCraft3 and AirCraft2 here, and
        // seat 0 gets a BoxAnima child.
        Tap(Seat(0));
        Tap(Seat(1));
        Assert.Equal("AirCraft3 AirCraft2 StorePackage1 ClickedPackage4", Board());
        Assert.NotNull(Seat(0).GetComponentInChildren<BoxAnima>());
        // Within 8 s of frames the store package opens on its own into AirCraft1, while the
        // clicked package stays.
        Scenes.Run(8);
        Assert.Equal("AirCraft3 AirCraft2 AirCraft1 ClickedPackage4", Board());
    }

    [Fact]
    public void FallingBoxIgnoresTaps()
    {
        Load(2, (1, A), (0, E));
        // The box lands in empty seat 1. While it falls the cell is already a hidden Package, and
        // a tap on it does nothing.
        GridManager.Instance.DropBox(new Content(2, P), 0);
        Tap(Seat(1));
        Assert.Equal((P, true), (Cell(1).M_ContentType, Cell(1).HideContent));
        // After 1.5 s it is visible, and the next tap opens it into AirCraft2.
        Scenes.Run(1.5f);
        Assert.Equal("AirCraft1 Package2", Board());
        Tap(Seat(1));
        Assert.Equal("AirCraft1 AirCraft2", Board());
    }

    [Fact]
    public void QuestionBoxOffersAdBoxesThatLandOrWait()
    {
        Load(5, (4, ContentType.ClickedPackage), (1, A), (0, E));
        // Tapping the clicked package raises the ADGetMoreCraft popup, and its first button's
        // action is then invoked.
        Tap(Seat(0));
        UIPopup.VisiblePopups.Single(p => p.PopupName == "ADGetMoreCraft").Data.Buttons[0]();
        Scenes.Run(2);
        // Seat 0 becomes AirCraft4, the empty seat 2 receives a Package4, and the compensation
        // counter reaches 1.
        Assert.Equal("AirCraft4 AirCraft1 Package4", Board());
        Assert.Equal(1, SaveData.RwdBoxCompensateTimes);
    }

    [Fact]
    public void NewMaxLevelMakesTheCraftCurrentAndGrowsTheBoard()
    {
        // Merging to level 2 raises max level to 2 and makes index 1 the current craft. The label
        // shows Lv.2, grids and seats grow to 3, and store goods to 2.
        Drag(Seat(0), Seat(1));
        Assert.Equal((2, 1), (SaveData.PlayerData.CurPlayerMaxLevel, SaveData.PlayerData.CurUsingAirCraftIndex));
        Assert.Contains("Lv.2", ((Text)Scenes.Get(MainUI.Instance, "currentUseName")).text);
        Assert.Equal((3, 3, 2), (GridManager.Instance.Grids.Count, AirPort.Instance.Seats.Count, Store.Instance.Goods.Count));
    }

    [Fact]
    public void UnlockPopupHoldsTheBoardUntilClosed()
    {
        // With max level 2, merging the two level 2 crafts reaches the new level 3 and opens the
        // NewCraft popup.
        Load(2, (2, A), (2, A), (1, A), (1, A));
        Drag(Seat(0), Seat(1));
        Scenes.Run(0.6f);
        var popup = UIPopup.VisiblePopups.Single(p => p.PopupName == "NewCraft");
        // While the popup is open this drag is ignored, so seats 2 and 3 keep their A1s on what is
        // now a five-seat board.
        Drag(Seat(2), Seat(3));
        Assert.Equal("Empty0 AirCraft3 AirCraft1 AirCraft1 Empty0", Board());
        // The popup's first button makes level 3 current, and the same drag then merges.
        popup.Data.Buttons[0]();
        Assert.Contains("Lv.3", ((Text)Scenes.Get(MainUI.Instance, "currentUseName")).text);
        Drag(Seat(2), Seat(3));
        Assert.Equal("Empty0 AirCraft3 Empty0 AirCraft2 Empty0", Board());
    }

    [Theory]
    [InlineData(11, 12)]
    [InlineData(12, 12)]
    public void BoardGrowsUpToTwelveSeats(int seats, int grown)
    {
        // All seats hold level 7 crafts, and the merge reaches level 8. A board of 11 grows to 12,
        // while a board of 12 stays at 12.
        Load(7, Enumerable.Repeat((7, A), seats).ToArray());
        Drag(Seat(0), Seat(1));
        Assert.Equal((8, grown, grown), (SaveData.PlayerData.CurPlayerMaxLevel, GridManager.Instance.Grids.Count, AirPort.Instance.Seats.Count));
    }

    [Theory]
    [InlineData(4, true)]
    [InlineData(5, false)]
    public void ReviewIsRequestedOnReachingLevelFive(int level, bool asked)
    {
        // Merging 4 into 5 writes "request review" to the console, but merging 5 into 6 does not.
        Load(level, (level, A), (level, A));
        // Console output is captured only around the drag and restored before the assertion.
        var console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        Drag(Seat(0), Seat(1));
        Console.SetOut(console);
        Assert.Equal(asked, log.ToString().Contains("request review"));
    }
}
