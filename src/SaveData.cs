/*
 * Saves the game state in PlayerPrefs, where each property reads its own key with a default and
 * writes on every set. Values that PlayerPrefs cannot hold exactly, such as tick counts and coins,
 * are stored as strings and parsed on each read. The unlock checks compare saved levels with
 * thresholds from FormulaVariable, or from a remote setting. Per-button "Entered" flags and a
 * seen-fish level record which features the player has already visited.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Saved game state, one PlayerPrefs key per value.
/// </summary>
public static class SaveData
{
    /// <summary>
    /// The instance holds no fields, so every read goes to PlayerPrefs.
    /// </summary>
    public static PlayerData PlayerData { get; } = new PlayerData();

    /// <summary>
    /// Names passed to EnteredButton and NotEntered, which build keys such as
    /// "EnteredAquariumButton".
    /// </summary>
    public static string AquariumButton => "AquariumButton";
    public static string ChallengeButton => "ChallengeButton";

    /// <summary>
    /// Held only in memory, unlike the values around it, so it is 0 again after a restart.
    /// </summary>
    public static int CombinedCraftLevel { get; set; }

    public static int BreakRecordsRewardDropAmount
    {
        get => PlayerPrefs.GetInt("BreakRecordsRewardDropAmount", 0);
        set => PlayerPrefs.SetInt("BreakRecordsRewardDropAmount", value);
    }

    public static int BreakRecordsRwdLv
    {
        // Starts at 1, not 0, before anything is saved.
        get => PlayerPrefs.GetInt("BreakRecordsRwdLv", 1);
        set => PlayerPrefs.SetInt("BreakRecordsRwdLv", value);
    }

    public static int ClickAccelerate
    {
        get => PlayerPrefs.GetInt("ClickAccelerate", 0);
        set => PlayerPrefs.SetInt("ClickAccelerate", value);
    }

    public static int ClickStartGame
    {
        get => PlayerPrefs.GetInt("ClickStartGame", 0);
        set => PlayerPrefs.SetInt("ClickStartGame", value);
    }

    public static int CurrentRandomSeed
    {
        get => PlayerPrefs.GetInt("CurrentRandomSeed", 0);
        set => PlayerPrefs.SetInt("CurrentRandomSeed", value);
    }

    public static int CurrentSpecialLevelRandomSeed
    {
        get => PlayerPrefs.GetInt("CurrentSpecialLevelRandomSeed", 0);
        set => PlayerPrefs.SetInt("CurrentSpecialLevelRandomSeed", value);
    }

    public static int DropCompensateTimes
    {
        get => PlayerPrefs.GetInt("DropCompensateTimes", 0);
        set => PlayerPrefs.SetInt("DropCompensateTimes", value);
    }

    public static int RwdBoxCompensateTimes
    {
        get => PlayerPrefs.GetInt("RwdBoxCompensateTimes", 0);
        set => PlayerPrefs.SetInt("RwdBoxCompensateTimes", value);
    }

    public static int SameDayAdRWdBoxDropTimes
    {
        get => PlayerPrefs.GetInt("SameDayAdRWdBoxDropTimes", 0);
        set => PlayerPrefs.SetInt("SameDayAdRWdBoxDropTimes", value);
    }

    /// <summary>
    /// Ticks of the last quit; 0 before any recorded quit.
    /// </summary>
    public static long lastTimeQuitGame
    {
        // Stored as a string because PlayerPrefs has no long type; long.Parse throws if the stored
        // text is not a whole number.
        get => long.Parse(PlayerPrefs.GetString("lastTimeQuitGame", "0"));
        set => PlayerPrefs.SetString("lastTimeQuitGame", value.ToString());
    }

    /// <summary>
    /// The lastTimeQuitGame whose offline earnings were credited.
    /// </summary>
    public static long OfflineAwardedQuit
    {
        // UpdateEarn.CheckOfflineAward stores the quit value here before crediting, so one quit
        // pays out once even if the check runs again.
        get => long.Parse(PlayerPrefs.GetString("OfflineAwardedQuit", "0"));
        set => PlayerPrefs.SetString("OfflineAwardedQuit", value.ToString());
    }

    /// <summary>
    /// "" until the merge scene was left once.
    /// </summary>
    public static string ExitMergeSceneTimeStamp
    {
        get => PlayerPrefs.GetString("ExitMergeSceneTimeStamp", "");
        set => PlayerPrefs.SetString("ExitMergeSceneTimeStamp", value);
    }

    public static string GetOnlineDropTimeStamp
    {
        // The default is written with DateTime.ToString in the current culture, so its text
        // depends on the device culture.
        get => PlayerPrefs.GetString("GetOnlineDropTimeStamp", DateTime.MinValue.AddDays(1).ToString());
        set => PlayerPrefs.SetString("GetOnlineDropTimeStamp", value);
    }

    /// <summary>
    /// The day of the last daily reset, as yyyy-MM-dd.
    /// </summary>
    public static string LastPlayDay
    {
        get => PlayerPrefs.GetString("LastPlayDay", "");
        set => PlayerPrefs.SetString("LastPlayDay", value);
    }

    public static bool UnlockChallenge()
    {
        // The remote value wins when it is set, else the FormulaVariable default applies. With a
        // threshold of 3, a player on CurPlayingLevel 4 (three levels done) has it unlocked; one
        // on level 3 does not.
        return PlayerData.CurPlayingLevel - 1 >= RemoteSettingHandler.GetRemoteSettingINT(RemoteSettingHandler.UNLOCK_FOR_CHALLENGE, FormulaVariable.instance.UnlockForChallenge);
    }

    public static bool UnlockAquarium()
    {
        // Uses the highest level reached, not the level being played.
        return PlayerData.CurPlayerMaxLevel >= FormulaVariable.instance.unlockAquariumLevel;
    }

    public static void EnteredButton(string button)
    {
        PlayerPrefs.SetInt("Entered" + button, 1);
        if (button == AquariumButton)
        {
            // Entering the aquarium records the newest fish's unlock level, or 0 with no fish,
            // which keeps UnlockNewFish false until a fish with a higher unlock level becomes the
            // newest.
            PlayerPrefs.SetInt("SeenFishLevel", BenefitFishSet.instance.NewestFish()?.unlockLevel ?? 0);
        }
    }

    public static bool NotEntered(string button)
    {
        return PlayerPrefs.GetInt("Entered" + button, 0) == 0;
    }

    /// <summary>
    /// True while the newest fish the player reached was not seen in the aquarium yet.
    /// </summary>
    public static bool UnlockNewFish()
    {
        var fish = BenefitFishSet.instance.NewestFish();
        return fish != null && fish.unlockLevel > PlayerPrefs.GetInt("SeenFishLevel", 0);
    }

    public static FishType RecentlyUnlockedFish()
    {
        // Needs a newest fish to exist; NewestFish's result is read here without a null check.
        return BenefitFishSet.instance.NewestFish().type;
    }

    public static void StopDirectlyLoadLv1()
    {
        // Only ever set to 1 here; nothing in this code clears it.
        PlayerPrefs.SetInt("StopDirectlyLoadLv1", 1);
    }

    public static void UnlockNewAirCraft(string level)
    {
        // The level is kept as text in the key, so "5" and "05" make different keys.
        PlayerPrefs.SetInt("UnlockedAirCraft" + level, 1);
    }
}

/// <summary>
/// The player's progress and wallet, each property a PlayerPrefs key read or written on every
/// access.
/// </summary>
public class PlayerData
{
    public int CurPlayerMaxLevel
    {
        // Both levels start at 1 before anything is saved.
        get => PlayerPrefs.GetInt("CurPlayerMaxLevel", 1);
        set => PlayerPrefs.SetInt("CurPlayerMaxLevel", value);
    }

    public int CurPlayingLevel
    {
        get => PlayerPrefs.GetInt("CurPlayingLevel", 1);
        set => PlayerPrefs.SetInt("CurPlayingLevel", value);
    }

    public int CurUsingAirCraftIndex
    {
        get => PlayerPrefs.GetInt("CurUsingAirCraftIndex", 0);
        set => PlayerPrefs.SetInt("CurUsingAirCraftIndex", value);
    }

    public int CurSpecialLevel
    {
        get => PlayerPrefs.GetInt("CurSpecialLevel", 0);
        set => PlayerPrefs.SetInt("CurSpecialLevel", value);
    }

    public int GEMS
    {
        get => PlayerPrefs.GetInt("GEMS", 0);
        set => PlayerPrefs.SetInt("GEMS", value);
    }

    public double Coins
    {
        // Saved as invariant-culture text in round-trip "R" format, so the double comes back
        // unrounded and with "." as the decimal point on any device; 1234.5 is stored as "1234.5".
        // PlayerPrefs floats would lose precision.
        get => double.Parse(PlayerPrefs.GetString("Coins", "0"), CultureInfo.InvariantCulture);
        set => PlayerPrefs.SetString("Coins", value.ToString("R", CultureInfo.InvariantCulture));
    }

    public int SpeicalSelectedWeapon1
    {
        get => PlayerPrefs.GetInt("SpeicalSelectedWeapon1", 0);
        set => PlayerPrefs.SetInt("SpeicalSelectedWeapon1", value);
    }

    public int SpeicalSelectedWeapon2
    {
        get => PlayerPrefs.GetInt("SpeicalSelectedWeapon2", 0);
        set => PlayerPrefs.SetInt("SpeicalSelectedWeapon2", value);
    }

    /// <summary>
    /// 1 once the max level reaches the slot's unlock level.
    /// </summary>
    public int UnlockedSlots1 => CurPlayerMaxLevel >= FormulaVariable.instance.LeftWeaponSlotUnlockLv ? 1 : 0;

    /// <summary>
    /// 0 or 1. With RightWeaponSlotUnlockLv at 10, a max level of 9 gives 0 and 10 gives 1.
    /// </summary>
    public int UnlockedSlots2 => CurPlayerMaxLevel >= FormulaVariable.instance.RightWeaponSlotUnlockLv ? 1 : 0;
}
