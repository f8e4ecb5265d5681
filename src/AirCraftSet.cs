using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Aircraft, weapon and wingman data, loaded from Resources under the name "AirCraftSet".
/// data[i] is the aircraft of level i + 1.
/// </summary>
public class AirCraftSet : ScriptableObject
{
    private static AirCraftSet _instance;
    public List<AirCraftInfo> data = new List<AirCraftInfo>();
    public List<WeaponInfo> allWeapons = new List<WeaponInfo>();
    public List<WeaponInfo> appearWeapons = new List<WeaponInfo>();
    public List<WingmanInfo> appearWingmans = new List<WingmanInfo>();

    public static AirCraftSet instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load<AirCraftSet>("AirCraftSet");
                _instance.AssignAllInfo(SaveData.PlayerData.CurPlayerMaxLevel);
            }
            return _instance;
        }
    }

    public AirCraftInfo GetInfo(int playerMaxLevel)
    {
        return data[playerMaxLevel - 1];
    }

    /// <summary>
    /// Marks every aircraft up to the player's max level as unlocked (on sale in the store).
    /// </summary>
    public void AssignAllInfo(int playerMaxLevel)
    {
        foreach (var info in data)
        {
            info.Unlocked = info.Level <= playerMaxLevel;
        }
    }
}

[Serializable]
public class AirCraftInfo
{
    public string Name;
    public int Level;
    public int RewardCraftLevel;
    public double Price;
    public double Earn;
    public Sprite Icon;
    [NonSerialized] public bool Unlocked;
}

[Serializable]
public class WeaponInfo
{
    public int Id;
    public string Name;
    public Sprite Icon;

    public string ShowName()
    {
        return LocalizationManager.GetTermTranslation(Name);
    }
}

[Serializable]
public class WingmanInfo
{
    public int unlockLevel;
}

public class Slot
{
    WeaponInfo weapon;

    public void Apply(WeaponInfo w)
    {
        weapon = w;
    }

    public WeaponInfo GetWeapon()
    {
        return weapon;
    }
}
