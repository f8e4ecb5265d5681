/*
 * Holds tunable game numbers in one ScriptableObject asset, reached through a static instance
 * loaded on first use. Other code reads its fields directly, and GetHealthMultiplier turns
 * HealthGrowthPerLevel into a linear per-level factor.
 */
using UnityEngine;

/// <summary>
/// Game balance values, loaded from Resources under the name "FormulaVariable".
/// </summary>
public class FormulaVariable : ScriptableObject
{
    /// <summary>
    /// Stays null until the first read of instance; if Resources finds no asset named
    /// FormulaVariable, the load gives null and each later read tries the load again.
    /// </summary>
    private static FormulaVariable _instance;

    public static FormulaVariable instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load<FormulaVariable>("FormulaVariable");
            }
            return _instance;
        }
    }

    public int AdCraftLevelThreshold;
    public int AutoShowDialInterval;
    public int AutoShowPartnerInterval;
    public int AutoShowSpeedUpInterval;
    public int ChallengeDailyLvAmount;
    public int DailyCraftInterval_remoteSetting;
    public int DailyDropInterval_remoteSetting;
    public int DebugInfoType;
    public int EndRecycleTut;
    public float EnemyChallengeHealthMultiplier;
    public float HealthGrowthPerLevel;
    public int LeftWeaponSlotUnlockLv;
    public int OnlineDropRwdCraftAmount;
    public int OnlineDropThreshold;
    public float PackageAutoOpenTime;
    public int RightWeaponSlotUnlockLv;
    public int RwdBoxAdCraftMulti;
    public int SameDayAdRwdBoxDropTimes;
    public int ShowPartnerLevelLimit;
    public int ShowRecycleTut;
    public int ShowSpeedUpTut;
    public int ShowStartGame;
    public int SpecialLevelCount;
    public int UnlockForChallenge;
    public int clickedBoxSpawnInterval;
    public int showUnlockNewCar;
    public int unlockAquariumLevel;

    /// <summary>
    /// Level 1 gives 1; each later level adds HealthGrowthPerLevel.
    /// </summary>
    public float GetHealthMultiplier(int level)
    {
        // Linear in level: with HealthGrowthPerLevel 0.1, level 5 gives 1 + 4 x 0.1 = 1.4. Nothing
        // clamps the level, so level 0 gives 1 - 0.1 = 0.9.
        return 1 + (level - 1) * HealthGrowthPerLevel;
    }
}
