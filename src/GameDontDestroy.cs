/*
 * Keeps one persistent object that, on its first Awake, rolls the save over when the real-time
 * calendar day changes and builds today's list of special-level indexes from a seed that changes
 * once per new day. Later copies destroy themselves before they touch any save data.
 */
using System.Collections.Generic;
using UnityEngine;

public enum GameMode
{
    Normal = 0,
    Challenge = 1
}

/// <summary>
/// Kept across scenes; the first one made wins. Its Awake runs the daily reset and picks today's
/// special levels.
/// </summary>
public class GameDontDestroy : MonoBehaviour
{
    public static GameDontDestroy instance;
    public GameMode CurrentMode { get; set; }
    public List<int> SpecialLevelsIndex;

    private void Awake()
    {
        // A second copy is destroyed and returns at once, so the daily reset below runs only in
        // the first instance.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);

        string today = TimeValidator.Instance.GetRealTime().ToString("yyyy-MM-dd");
        bool newDay = SaveData.LastPlayDay != today;
        if (newDay)
        {
            SaveData.LastPlayDay = today;
            // The seed changes only here, so every launch within one day passes the same seed to
            // GetDailyLevel.
            SaveData.CurrentSpecialLevelRandomSeed++;
            SaveData.PlayerData.CurSpecialLevel = 0;
            SaveData.SameDayAdRWdBoxDropTimes = FormulaVariable.instance.SameDayAdRwdBoxDropTimes;
        }
        int amount = RemoteSettingHandler.GetRemoteSettingINT(RemoteSettingHandler.DailySpecailAmount, FormulaVariable.instance.ChallengeDailyLvAmount);
        // Runs on every launch, not only on a new day, because SpecialLevelsIndex is kept only in
        // memory.
        SpecialLevelsIndex = DailyChallenge.GetDailyLevel(SaveData.CurrentSpecialLevelRandomSeed, KitController.Instance.specialLevels.Count, amount);
        // Weapons are reassigned only after the index list for the new day's seed has been built.
        if (newDay)
        {
            ChallengeWeapon.AssignWeaponForNewDay();
        }
    }
}
