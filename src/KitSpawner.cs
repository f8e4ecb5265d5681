using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum ObsKitDifficulty
{
    Level0, Level1, Level2, Level3, Level4, Level5, Level6, Level7, Level8, Level9
}

/// <summary>
/// One enemy of a kit: x across the screen, y above its top edge, time after the kit starts.
/// </summary>
[Serializable]
public class EnemyUnit
{
    public float x;
    public float y;
    public float time;
}

/// <summary>
/// A group of enemies of one prefab; each gets GameController.ExcuteHealth(coefficient, n).
/// </summary>
[Serializable]
public class EnemysKit
{
    public int minLevel;
    public int maxLevel;
    public string prefabStr;
    public float coefficient = 20;
    public float n = 100;
    public List<EnemyUnit> units = new List<EnemyUnit>();

    public void Init()
    {
        units = units.OrderBy(u => u.time).ToList();
    }
}

[Serializable]
public class SpecialLevelWave : EnemysKit
{
}

/// <summary>
/// Lays out the level's kits one after another (kitGap seconds apart) and spawns their units
/// at their times.
/// </summary>
public class KitSpawner : MonoBehaviour
{
    public static KitSpawner Instance;
    public int LevelType;
    public float kitGap = 1;
    public List<EnemysKit> kits = new List<EnemysKit>();
    List<(float time, EnemysKit kit, EnemyUnit unit)> spawns = new List<(float, EnemysKit, EnemyUnit)>();
    int next;
    int kitsOut;
    float timer;
    private void Awake() { Instance = this; }

    public bool IsSpawnDone()
    {
        return next >= spawns.Count;
    }

    /// <summary>
    /// Normal mode: from the seed, 3 + tier/3 kits taking turns center, around, fill; every
    /// fifth level (LevelType 1) then a boss with a boss-summon kit at the same time. Challenge
    /// mode: the waves of today's playing special level.
    /// </summary>
    public void SetGame(ObsKitDifficulty difficulty, int level)
    {
        var controller = KitController.Instance;
        int bossIndex = -1;
        if (GameDontDestroy.instance.CurrentMode == GameMode.Challenge)
        {
            int index = DailyChallenge.PlayingSpecialLevelIndex();
            for (int i = 0; i < controller.specialLevels[index].levelWaves.Count; i++)
            {
                kits.Add(controller.SelectWave(index, i));
            }
        }
        else
        {
            var random = new System.Random(SaveData.CurrentRandomSeed);
            controller.ReSelectEnmeies(difficulty, random);
            for (int i = 0; i < 3 + (int)difficulty / 3; i++)
            {
                kits.Add(i % 3 == 0 ? controller.SelectKitToSpawn(random) : i % 3 == 1 ? controller.SelectAroundKitToSpawn(random) : controller.SelectFillKitToSpawn(random));
            }
            LevelType = level % 5 == 0 ? 1 : 0;
            if (LevelType == 1)
            {
                bossIndex = kits.Count;
                kits.Add(controller.SelectBossToSpawn(level, random));
                kits.Add(controller.SelectBossKitToSpawn(random));
            }
        }
        float start = 0;
        for (int i = 0; i < kits.Count; i++)
        {
            kits[i].Init();
            foreach (var unit in kits[i].units)
            {
                spawns.Add((start + unit.time, kits[i], unit));
            }
            if (i != bossIndex)
            {
                start += kits[i].units[kits[i].units.Count - 1].time + kitGap;
            }
        }
        spawns = spawns.OrderBy(s => s.time).ToList();
    }

    public void UpdateSpawn(float deltaTime)
    {
        timer += deltaTime;
        var bounds = GameController.Instance.GameBounds;
        for (; next < spawns.Count && spawns[next].time <= timer; next++)
        {
            var (_, kit, unit) = spawns[next];
            Vector3 position = new Vector3(unit.x, bounds.yMax + 1 + unit.y);
            Enemy enemy = EnemyController.Instance.AddEnemy(kit.prefabStr, position, Quaternion.identity).GetComponent<Enemy>();
            enemy.Init(GameController.Instance.ExcuteHealth(kit.coefficient, kit.n));
            if (enemy.IsBoss)
            {
                EnemyController.Instance.IntoBoss(true);
            }
            if (unit == kit.units[kit.units.Count - 1])
            {
                kitsOut++;
                GameController.Instance.SetProgress((float)kitsOut / kits.Count);
            }
        }
    }
}
