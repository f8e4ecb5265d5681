/*
 * Holds the two weapon slots of the daily challenge. Load reads the stored weapon ids and seeds a
 * System.Random from the special-level seed; InitWeaponSlots then fills each unlocked slot lacking
 * an id (<= 0) with a randomly appearing weapon, applies both slots and writes the selections into
 * player data. The change methods swap one slot for a random weapon not in either slot, notify the
 * UI through the slot actions, and save. AssignWeaponForNewDay writes fresh ids straight to
 * PlayerPrefs, -1 for locked slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = System.Random;

public class ChallengeWeapon
{
    static readonly int slots = 2;

    static readonly string key_left = "CHALLENGEWEAPONSTATELEFT";
    static readonly string key_right = "CHALLENGEWEAPONSTATERIGHT";

    Random random;

    public Action<WeaponInfo> LeftSlotUIRefesh;

    public Action<WeaponInfo> rightSlotUIRefesh;

    Slot left;

    public Slot LeftSlot
    {
        get { return left; }
    }

    Slot right;

    public Slot RightSlot
    {
        get { return right; }
    }

    int leftWeaponId;

    int rightWeaponId;

    public void InitWeaponSlots()
    {
        left = new Slot();

        right = new Slot();

        // The two draws are made even when neither slot needs one, so every Refresh also advances
        // random.
        var appearWeapons = Helper.RandomFromList(AirCraftSet.instance.appearWeapons, slots, random);
        if (SaveData.PlayerData.UnlockedSlots1 == 1 && leftWeaponId <= 0)
        {
            leftWeaponId = appearWeapons[0].Id;
            Save();
        }
        if (SaveData.PlayerData.UnlockedSlots2 == 1 && rightWeaponId <= 0)
        {
            rightWeaponId = appearWeapons[1].Id;
            Save();
        }
        
        // An id of -1 or one not in allWeapons finds nothing, so Apply gets null and player data
        // is left unchanged for that slot.
        var lw = AirCraftSet.instance.allWeapons.Find(x => x.Id == leftWeaponId);
        var rw = AirCraftSet.instance.allWeapons.Find(x => x.Id == rightWeaponId);

        left.Apply(lw);
        applyLeftWeapon(lw);

        right.Apply(rw);
        applyRigtWeapon(rw);
    }

    public void Refresh()
    {
        InitWeaponSlots();
    }

    public static void AssignWeaponForNewDay()
    {
        var random = new Random(SaveData.CurrentSpecialLevelRandomSeed);

        var appearWeapons = Helper.RandomFromList(AirCraftSet.instance.appearWeapons, slots, random);
        var leftWeapon = -1;
        var rightWeapon = -1;
        if (SaveData.PlayerData.UnlockedSlots1 == 1)
        {
            leftWeapon = appearWeapons[0].Id;
        }

        if (SaveData.PlayerData.UnlockedSlots2 == 1)
        {
            rightWeapon = appearWeapons[1].Id;
        }

        PlayerPrefs.SetInt(key_left, leftWeapon);
        PlayerPrefs.SetInt(key_right, rightWeapon);
    }

    void applyRigtWeapon(WeaponInfo w)
    {
        if (w != null)
        {
            SaveData.PlayerData.SpeicalSelectedWeapon2 = w.Id;
        }
    }

    void applyLeftWeapon(WeaponInfo w)
    {
        if (w != null)
        {
            SaveData.PlayerData.SpeicalSelectedWeapon1 = w.Id;
        }
    }

    public void ChangeLeftWeapon()
    {
        var curApply = curAppliedWeapon();
        // Except removes the weapons in both slots, so a change never returns either current
        // weapon; the index is drawn in 0..Count-1.
        var except = AirCraftSet.instance.allWeapons.Except(curApply);
        var index = random.Next(0,except.Count());
        var newWeapon = except.ElementAt(index);
        left.Apply(newWeapon);
        applyLeftWeapon(newWeapon);
        leftWeaponId = newWeapon.Id;
        LeftSlotUIRefesh?.Invoke(newWeapon);
        Save();
    }

    public void ChangeRightWeapon()
    {
        var curApply = curAppliedWeapon();
        var except = AirCraftSet.instance.allWeapons.Except(curApply);
        var index = random.Next(0,except.Count());
        var newWeapon = except.ElementAt(index);
        right.Apply(newWeapon);
        applyRigtWeapon(newWeapon);
        rightWeaponId = newWeapon.Id;
        rightSlotUIRefesh?.Invoke(newWeapon);
        Save();
    }

    /// <summary>
    /// Lazily yields left then right; Except enumerates it when queried.
    /// </summary>
    IEnumerable<WeaponInfo> curAppliedWeapon()
    {
        yield return left.GetWeapon();
        yield return right.GetWeapon();
    }

    /// <summary>
    /// Must run before InitWeaponSlots or any change, since it creates random; missing keys read as
    /// -1, which InitWeaponSlots treats as unassigned.
    /// </summary>
    public void Load()
    {
        leftWeaponId = PlayerPrefs.GetInt(key_left, -1);
        rightWeaponId = PlayerPrefs.GetInt(key_right, -1);
        random = new Random(SaveData.CurrentSpecialLevelRandomSeed);
    }

    public void Save()
    {
        PlayerPrefs.SetInt(key_left, leftWeaponId);
        PlayerPrefs.SetInt(key_right, rightWeaponId);
    }
}
