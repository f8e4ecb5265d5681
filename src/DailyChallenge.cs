/*
 * Static helpers that choose which special levels are played: one maps today's progress to a level
 * index, the others build a random or a sliding, wrapping list of level indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DailyChallenge
{
    public static int PlayingSpecialLevelIndex()
    {
        // CurSpecialLevel is clamped to the daily amount from remote settings, falling back to
        // ChallengeDailyLvAmount, minus one, then used as a position in SpecialLevelsIndex.
        int dailyLevel = Mathf.Clamp(SaveData.PlayerData.CurSpecialLevel, 0, RemoteSettingHandler.GetRemoteSettingINT(RemoteSettingHandler.DailySpecailAmount, FormulaVariable.instance.ChallengeDailyLvAmount) - 1);
        return GameDontDestroy.instance.SpecialLevelsIndex[dailyLevel];
    }

    public static List<int> GetRandomLevel(System.Random random)
    {
        var seq = Enumerable.Range(0, KitController.Instance.specialLevels.Count);
        return Helper.RandomFromList(seq.ToList(), FormulaVariable.instance.SpecialLevelCount, random);
    }

    public static List<int> GetDailyLevel(int startIndex, int total, int stride)
    {
        List<int> allLevels = Enumerable.Range(0, total).ToList();

        List<int> dailyLevels = new List<int>();

        // Takes the stride-sized block at startIndex, wrapping past the end. With total 10 and
        // stride 3, startIndex 1 gives 3,4,5; startIndex 3 gives b_end 2, so 9,0,1; startIndex 4
        // gives b_end 5, not below stride, so the seed is reset to 0 and 0,1,2 is returned.
        int b_start = startIndex * stride;
        int b_end = b_start + stride - total;
        if (b_end > 0)
        {
            if (b_end < stride)
            {
                for (int i = b_start; i < total; i++)
                {
                    dailyLevels.Add(allLevels[i]);
                }

                for (int i = 0; i < b_end; i++)
                {
                    dailyLevels.Add(allLevels[i]);
                }
            }
            else
            {
                SaveData.CurrentSpecialLevelRandomSeed = 0;
                for (int i = 0; i < stride; i++)
                {
                    dailyLevels.Add(allLevels[i]);
                }
            }
        }
        else
        {
            for (int i = b_start; i < b_start + stride; i++)
            {
                dailyLevels.Add(allLevels[i]);
            }
        }

        return dailyLevels;
    }
}
