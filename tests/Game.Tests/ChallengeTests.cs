/*
 * Drives the daily challenge through the game's own UI and save data. Each test edits PlayerData
 * or SaveData, saves and restarts or reloads, advances time with Scenes.Run, then checks popups,
 * slot weapons and texts. NewDay writes the levels, saves, restarts and runs half a second. Select
 * presses the challenge start button and returns the ChallengeWeaponUI of the weapon-select popup.
 * Popup, Text and Shown read what those steps leave on screen, the last two through private fields
 * fetched by Scenes.Get.
 */
using System.Linq;
using Doozy.Engine.UI;
using MergeAirCraft;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ChallengeTests : SceneTest
{
    static PlayerData Player => SaveData.PlayerData;
    static ChallengeWeapon Weapons => GameLoops.Instance.challengeWeapon;
    /// <summary>
    /// Gives null when no visible popup has that name, which the Assert.Null checks below rely on.
    /// </summary>
    static UIPopup Popup(string name) => UIPopup.VisiblePopups.LastOrDefault(p => p.PopupName == name);
    /// <summary>
    /// Both Text and Shown cast the field value directly, so a field of another type throws
    /// InvalidCastException instead of failing an assert.
    /// </summary>
    static string Text(object owner, string field) => ((Text)Scenes.Get(owner, field)).text;
    static bool Shown(object owner, string field) => ((GameObject)Scenes.Get(owner, field)).activeSelf;

    /// <summary>
    /// The default playingLevel of 6 is the value that gets past the "Pass 5 levels" tip in
    /// StartTipsUntilUnlockedAndUsedUpElseOpensWeaponSelect, so Select can reach weapon select.
    /// </summary>
    static void NewDay(int maxLevel, int playingLevel = 6)
    {
        (Player.CurPlayerMaxLevel, Player.CurPlayingLevel, SaveData.LastPlayDay) = (maxLevel, playingLevel, "");
        PlayerPrefs.Save();
        Restart();
        Scenes.Run(0.5f);
    }

    static ChallengeWeaponUI Select()
    {
        // If the button showed a tip instead, Popup returns null and GetComponent throws, so
        // callers must first set up a state where challenges are open.
        MainUI.Instance.OnClickStartGame(1);
        Scenes.Run(0.1f);
        return Popup("challengeWeaponSelect").GetComponent<ChallengeWeaponUI>();
    }

    [Fact]
    public void EachNewDayMovesToTheNextBlockOfLevels()
    {
        // On a fresh launch the seed is 1 and the block is 3, 4, 5. In these asserts a block
        // starts at three times the seed: seed 0 later gives 0, 1, 2.
        Assert.Equal(1, SaveData.CurrentSpecialLevelRandomSeed);
        Assert.Equal(new[] { 3, 4, 5 }, GameDontDestroy.instance.SpecialLevelsIndex);
        (Player.CurSpecialLevel, SaveData.SameDayAdRWdBoxDropTimes) = (2, 0);
        PlayerPrefs.Save();
        // This restart falls on the same day, so the seed, CurSpecialLevel and ad box count
        // survive, and special level 2 maps to block entry 5.
        Restart();
        Assert.Equal((1, 2, 5, 0), (SaveData.CurrentSpecialLevelRandomSeed, Player.CurSpecialLevel, DailyChallenge.PlayingSpecialLevelIndex(), SaveData.SameDayAdRWdBoxDropTimes));
        NewDay(1);
        // A new day resets the seed and CurSpecialLevel to 0 and refills the same-day ad boxes
        // from FormulaVariable.
        Assert.Equal((0, 0, FormulaVariable.instance.SameDayAdRwdBoxDropTimes), (SaveData.CurrentSpecialLevelRandomSeed, Player.CurSpecialLevel, SaveData.SameDayAdRWdBoxDropTimes));
        Assert.Equal(new[] { 0, 1, 2 }, GameDontDestroy.instance.SpecialLevelsIndex);
    }

    [Fact]
    public void DailyLevelRules()
    {
        // Block 2 of four levels out of ten starts at 2 × 4 = 8, then wraps past 9 to 0 and 1.
        Assert.Equal(new[] { 8, 9, 0, 1 }, DailyChallenge.GetDailyLevel(2, 10, 4));
        var levels = DailyChallenge.GetRandomLevel(new System.Random(7));
        // Two generators with the same seed must give the same six distinct levels.
        Assert.Equal(levels, DailyChallenge.GetRandomLevel(new System.Random(7)));
        Assert.Equal(6, levels.Distinct().Count());
        Player.CurSpecialLevel = 9;
        // CurSpecialLevel 9 is expected to give 5, the same index the first test gets for level 2.
        Assert.Equal(5, DailyChallenge.PlayingSpecialLevelIndex());
    }

    [Fact]
    public void StartTipsUntilUnlockedAndUsedUpElseOpensWeaponSelect()
    {
        MainUI.Instance.OnClickStartGame(1);
        Assert.Equal("Pass 5 levels to unlock challenges", Popup("Tips").Data.Labels[0]);
        (Player.CurPlayingLevel, Player.CurSpecialLevel) = (6, 3);
        MainUI.Instance.OnClickStartGame(1);
        Assert.Equal("Today's challenges are used up", Popup("Tips").Data.Labels[0]);
        Assert.Null(Popup("challengeWeaponSelect"));
        Player.CurSpecialLevel = 0;
        Select().OnClickStart();
        Scenes.Run(0.1f);
        Assert.Equal((GameMode.Challenge, "Frozen Moon"), (GameDontDestroy.instance.CurrentMode, GameUI.Instance.levelText.text));
    }

    [Fact]
    public void OpenSlotsGetTodaysPairAndLockedOnesStayEmpty()
    {
        // The same Grid object is serialized twice, giving a saved board of two level-7 aircraft.
        var craft = new Grid(new Content(7, ContentType.AirCraft));
        PlayerPrefs.SetString("GridsData", JsonTool<Grid>.SerializeToJson(new[] { craft, craft }.ToList()));
        NewDay(7);
        // Right after the new day the left slot has no weapon; the merge and Select come before it
        // is checked again.
        Assert.Null(Weapons.LeftSlot.GetWeapon());
        Scenes.Tap(AirPort.Instance.Seats[0]);
        Scenes.Drag(AirPort.Instance.Seats[0], AirPort.Instance.Seats[1]);
        Scenes.Run(1);
        var ui = Select();
        var left = Weapons.LeftSlot.GetWeapon();
        Assert.Contains(left.Id, new[] { 1, 2 });
        Assert.Equal(left.Id, PlayerPrefs.GetInt("CHALLENGEWEAPONSTATELEFT", 0));
        Assert.Null(Weapons.RightSlot.GetWeapon());
        // The locked right slot has an empty name and its mask showing, while the left mask is
        // hidden.
        Assert.Equal((left.ShowName(), "", false, true), (Text(ui, "weapon1name"), Text(ui, "weapon2name"), Shown(ui, "mask1"), Shown(ui, "mask2")));
        Assert.Equal(("Asteroid Belt", "Recommended weapon: Cannon"), (Text(ui, "curPlayingLevelInfo"), Text(ui, "passLevelTips")));
        // The quit and same-day restart must keep the left weapon, which was stored under
        // CHALLENGEWEAPONSTATELEFT.
        Application.Quit();
        Restart();
        Assert.Equal(left.Id, Weapons.LeftSlot.GetWeapon().Id);
        NewDay(15);
        // With max level 15 both slots are filled, and together they hold weapons 1 and 2.
        Assert.Equal(new[] { 1, 2 }, new[] { Weapons.LeftSlot.GetWeapon().Id, Weapons.RightSlot.GetWeapon().Id }.OrderBy(x => x));
    }

    [Fact]
    public void RerollNeedsAWatchedVideoAndNeverRepeatsASlotWeapon()
    {
        NewDay(15);
        var ui = Select();
        var (left, right) = (Weapons.LeftSlot.GetWeapon(), Weapons.RightSlot.GetWeapon());
        Mediation.RewardVideoFinishes = false;
        // The video does not finish, so the left reroll must not change the weapon.
        ui.OnClickLeft();
        Mediation.RewardVideoReady = false;
        // No video is ready, so a tip appears and the right slot keeps its weapon.
        ui.OnClickRight();
        Assert.Equal("No video ready, try later", Popup("Tips").Data.Labels[0]);
        Assert.Equal((left, right), (Weapons.LeftSlot.GetWeapon(), Weapons.RightSlot.GetWeapon()));
        Mediation.RewardVideoReady = Mediation.RewardVideoFinishes = true;
        for (int i = 0; i < 8; i++)
        {
            ui.OnClickRight();
            var rerolled = Weapons.RightSlot.GetWeapon();
            // The rerolled weapon is compared with the left one and the right one from before this
            // reroll, so each reroll must differ from both slots.
            Assert.DoesNotContain(rerolled, new[] { left, right });
            right = rerolled;
        }
        // The final right weapon must reach the prefs, PlayerData and the slot label.
        Assert.Equal((right.Id, right.Id, right.ShowName()), (PlayerPrefs.GetInt("CHALLENGEWEAPONSTATERIGHT", 0), Player.SpeicalSelectedWeapon2, Text(ui, "weapon2name")));
    }

    [Fact]
    public void ChallengeWinCountsOnTheHomeScreenUntilAllAreDone()
    {
        NewDay(1);
        Select().OnClickStart();
        Scenes.Run(0.1f);
        // Holding the mouse at world (0, -6), the player's spot in GameLevelTests, keeps the fight
        // going. The loop allows up to 5000 frames of 0.02 s, 100 s in all.
        Input.SetMouse(Camera.main.WorldToScreenPoint(new Vector3(0, -6)), true);
        for (int i = 0; i < 5000 && !GameUI.Instance.gameOverPanel.activeSelf; i++)
        {
            EngineLoop.Step(0.02f);
        }
        Input.SetMouse(Vector3.zero, false);
        GameUI.Instance.OnClickHome();
        Scenes.Run(0.5f);
        // After one win the home screen counts 1 of 3 and names the next challenge.
        Assert.Equal(("( 1/3 )", "Ion Storm"), (Text(MainUI.Instance, "curSpecialProgress"), Text(MainUI.Instance, "curSpecialLevelName")));
        Player.CurSpecialLevel = 3;
        SceneManager.LoadScene("MergeScene");
        Scenes.Run(0.5f);
        Assert.Equal(("( 3/3 )", "All done today"), (Text(MainUI.Instance, "curSpecialProgress"), Text(MainUI.Instance, "curSpecialLevelName")));
    }
}
