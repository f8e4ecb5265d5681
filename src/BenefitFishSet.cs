using System;
using System.Collections.Generic;
using UnityEngine;

public enum FishType
{
    AddSpeed,
    AddAtk
}

/// <summary>
/// Aquarium fish, loaded from Resources under the name "BenefitFishSet".
/// </summary>
public class BenefitFishSet : ScriptableObject
{
    private static BenefitFishSet _instance;
    public List<BenefitFish> fishes = new List<BenefitFish>();

    public static BenefitFishSet instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load<BenefitFishSet>("BenefitFishSet");
            }
            return _instance;
        }
    }

    public BenefitFish GetFish(FishType type)
    {
        return fishes.Find(x => x.type == type);
    }

    /// <summary>
    /// The reached fish with the highest unlock level, or null before the first.
    /// </summary>
    public BenefitFish NewestFish()
    {
        BenefitFish newest = null;
        foreach (var fish in fishes)
        {
            if (fish.Reached() && (newest == null || fish.unlockLevel > newest.unlockLevel))
            {
                newest = fish;
            }
        }
        return newest;
    }
}

[Serializable]
public class BenefitFish
{
    public FishType type;
    public int unlockLevel;
    public float value;
    public Sprite icon;

    /// <summary>
    /// The fish's bonus fraction, counted once the max level reaches its unlock level.
    /// </summary>
    public float valueTotal => Reached() ? value : 0;

    public bool Reached()
    {
        return SaveData.PlayerData.CurPlayerMaxLevel >= unlockLevel;
    }
}
