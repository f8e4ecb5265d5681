/*
 * Spawns reward packages onto the merge grid from several sources. One is a catch-up batch for
 * time spent away. Two are periodic timers driven by Update_DailyDrop. The rest are queued
 * compensation counters, drained one box per source per call once a cell is free. DeliverAdBoxRwd
 * here and OnlineDrop fill those counters when the grid is full, so rewards that cannot be placed
 * wait instead of being discarded. Level-0 packages get their aircraft level only when opened,
 * through ManullyOpenPackage, which GridManager calls when it handles an openPackage request.
 */
using System;
using UnityEngine;

namespace MergeAirCraft
{
    public class DailyDrop : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake; GridManager and LoadDrop reach the component through this field.
        /// </summary>
        public static DailyDrop Instance;
        static bool enteredGame;
        /// <summary>
        /// Seconds accumulated since each box last dropped; they live only in memory, so they start
        /// again from 0 each session.
        /// </summary>
        float dailyBoxTimer, clickOnlyBoxTimer;
        private void Awake() { Instance = this; }

        /// <summary>
        /// Goes through the static Instance rather than this object, so it acts on whichever
        /// DailyDrop woke last.
        /// </summary>
        public void LoadDrop()
        {
            Instance.CompensateDrop();
        }
        /// <summary>
        /// Places one level-0 package for each elapsed 15-second cycle since the stored exit
        /// timestamp. Place fills the first empty cell and returns -1 once the grid is full, so
        /// cycles beyond the free cell count place nothing and no counter records them.
        /// </summary>
        public void CompensateDrop()
        {
            int cycles = CaculateDropLoops(SaveData.ExitMergeSceneTimeStamp);
            for (int i = 0; i < cycles; i++)
            {
                GridManager.Instance.Place(
                    new Content
                    {
                        level = 0,
                        type = ContentType.Package
                    });
            }
        }

        /// <summary>
        /// Counts whole 15-second cycles since the given timestamp. The cast truncates TotalSeconds
        /// to int before the integer division, so 100 seconds gives 100 / 15 = 6. An empty string
        /// yields 0. A timestamp later than the validated current time gives a non-positive count,
        /// which makes the caller's loop do nothing.
        /// </summary>
        int CaculateDropLoops(string lastTimeExitGame)
        {
            if (lastTimeExitGame == string.Empty)
                return 0;
            return (int)(TimeValidator.Instance.GetRealTime() - Convert.ToDateTime(lastTimeExitGame)).TotalSeconds / 15;
        }

        public void Update_DailyDrop(float _t)
        {
            // Two independent timers, one for the daily box and one for the click-only box. Both
            // reset to 0 rather than subtracting the interval, so overshoot is not carried over.
            dailyBoxTimer += _t;
            clickOnlyBoxTimer += _t;
            // Both intervals are read from remote settings on every call, falling back to
            // FormulaVariable defaults, so a changed remote value applies on the next call.
            int interval = RemoteSettingHandler.GetRemoteSettingINT(RemoteSettingHandler.DailyCraftInterval, FormulaVariable.instance.DailyCraftInterval_remoteSetting);
            // Daily boxes start only once the player's highest level reaches 3.
            bool dailyDrop = SaveData.PlayerData.CurPlayerMaxLevel >= 3;
            bool ifAdDrop = ifDropAdBox();
            int clickOnlyBoxIntervalDefaultVal = FormulaVariable.instance.clickedBoxSpawnInterval;
            int clickOnlyBoxInterval = RemoteSettingHandler.GetRemoteSettingINT(RemoteSettingHandler.ClickOnlyBoxSpawnInterval, clickOnlyBoxIntervalDefaultVal);
            // The comparison is strict: with an interval of 30, the box drops on the first call
            // where the accumulated time exceeds 30.
            if (dailyBoxTimer > interval && dailyDrop)
            {
                dailyBoxTimer = 0;
                int rwdAircraftLv = AirCraftSet.instance.GetInfo(SaveData.PlayerData.CurPlayerMaxLevel).RewardCraftLevel;
                GridManager.Instance.DropBox(
                    new Content
                    {
                        level = rwdAircraftLv,
                        type = ContentType.Package
                    }, 0);
            }
            // Click-only boxes use spawn point 2 and manual opening. DropBox returns -1 without
            // placing anything when the grid is full, and the timer reset and the decrement below
            // happen whether or not a cell was free.
            if (clickOnlyBoxTimer > clickOnlyBoxInterval && ifAdDrop)
            {
                clickOnlyBoxTimer = 0;
                int drop_aircraftLv = getAdBoxRwdCraftLevel();
                GridManager.Instance.DropBox(
                    new Content
                    {
                        level =  drop_aircraftLv,
                        type = ContentType.ClickedPackage
                    }, 2, true);
                // This counter gates ifDropAdBox; once it reaches 0, no more click-only boxes drop
                // until it is raised again.
                SaveData.SameDayAdRWdBoxDropTimes--;
            }


            // Each compensation queue releases at most one box per call, and only while an empty
            // cell exists, so a backlog of 3 takes at least three calls. HasEmptySeat is rechecked
            // for each queue because DropBox fills its cell immediately.
            if (SaveData.DropCompensateTimes > 0 && GridManager.Instance.HasEmptySeat())
            {
                int rwdAircraftLv = AirCraftSet.instance.GetInfo(SaveData.PlayerData.CurPlayerMaxLevel).RewardCraftLevel;
                GridManager.Instance.DropBox(
                    new Content
                    {
                        level = rwdAircraftLv,
                        type = ContentType.Package
                    }, 0);
                SaveData.DropCompensateTimes--;
            }

            if (SaveData.BreakRecordsRewardDropAmount > 0 && GridManager.Instance.HasEmptySeat())
            {
                int rwdAircraftLv = SaveData.BreakRecordsRwdLv;
                GridManager.Instance.DropBox(
                    new Content
                    {
                        level = rwdAircraftLv,
                        type = ContentType.Package
                    }, 0);
                Debug.Log($"Drop Reward Submarine");
                SaveData.BreakRecordsRewardDropAmount--;
            }

            // Uses the clicked question box level read at drop time, not the level at the moment
            // the reward was queued.
            if (SaveData.RwdBoxCompensateTimes > 0 && GridManager.Instance.HasEmptySeat())
            {
                int rwdAirCraftLv = Singleton<AirPort>.Instance.GetCurClickedQuestionBoxLevel();
                GridManager.Instance.DropBox(
                    new Content
                    {
                        level = rwdAirCraftLv,
                        type = ContentType.Package
                    }, 0);
                SaveData.RwdBoxCompensateTimes--;
            }

        }

        /// <summary>
        /// Random.Range with int arguments returns 0 to 99. That gives a 10% chance of two levels
        /// above the reward level, 30% of one above and 60% of the base. With base 4, rolls 0-9
        /// give 6, rolls 10-39 give 5 and the rest give 4.
        /// </summary>
        public int getAdBoxRwdCraftLevel()
        {
            int currentPlayerLv = SaveData.PlayerData.CurPlayerMaxLevel;
            int rwdAirCraftLevel = AirCraftSet.instance.GetInfo(currentPlayerLv).RewardCraftLevel;
            int rand = UnityEngine.Random.Range(0, 100);
            if(rand >= 0 && rand < 10) {
                return rwdAirCraftLevel + 2;
            }
            else if (rand >= 10 && rand < 40){
                return rwdAirCraftLevel + 1;
            }
            return rwdAirCraftLevel;
        }

        /// <summary>
        /// True only when the player's highest level meets the ad-craft threshold and boxes remain
        /// for the day.
        /// </summary>
        static bool ifDropAdBox()
        {
            return SaveData.PlayerData.CurPlayerMaxLevel >= FormulaVariable.instance.AdCraftLevelThreshold &&
                 SaveData.SameDayAdRWdBoxDropTimes > 0;
        }

        /// <summary>
        /// Drops RwdBoxAdCraftMulti packages. Each one that finds no empty cell increments
        /// RwdBoxCompensateTimes instead, for Update_DailyDrop to release later.
        /// </summary>
        public void DeliverAdBoxRwd()
        {
            int rwdAirCraftLevel = Singleton<AirPort>.Instance.GetCurClickedQuestionBoxLevel();
            for (int i = 0; i < FormulaVariable.instance.RwdBoxAdCraftMulti; i++)
            {
                if (!GridManager.Instance.HasEmptySeat())
                {
                    SaveData.RwdBoxCompensateTimes++;
                }
                else
                {
                    GridManager.Instance.DropBox(
                    new Content
                    {
                        level = rwdAirCraftLevel,
                        type = ContentType.Package
                    }, 0);
                }
            }

        }

        /// <summary>
        /// Runs when GridManager handles an openPackage request. A non-package cell is left
        /// untouched, and a package becomes an aircraft in the same cell.
        /// </summary>
        public void ManullyOpenPackage(int selected)
        {
            if (GridManager.Instance.Grids[selected].M_ContentType == ContentType.Package ||
                GridManager.Instance.Grids[selected].M_ContentType == ContentType.StorePackage ||
                GridManager.Instance.Grids[selected].M_ContentType == ContentType.ClickedPackage)
            {
                int level = getAirCraftLevel(GridManager.Instance.Grids[selected]);
                GridManager.Instance.Grids[selected].SetContent(new Content
                {
                    level = level,
                    type = ContentType.AirCraft
                });
            }
        }

        /// <summary>
        /// Level 0 marks a package without a fixed level and resolves to the reward level for the
        /// current highest level; any other stored level is kept.
        /// </summary>
        int getAirCraftLevel(Grid _grid)
        {
            if (_grid.ContentLevel == 0)
            {
                return AirCraftSet.instance.GetInfo(SaveData.PlayerData.CurPlayerMaxLevel).RewardCraftLevel;
            }
            return _grid.ContentLevel;
        }
    }
}
