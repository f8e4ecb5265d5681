/*
 * Holds serialized enemy kit sets in a ScriptableObject loaded once from Resources. On first
 * access to Instance, AssignKitDictionary initialises the kits and indexes the centre, round, fill
 * and boss-summon sets by difficulty. ReSelectEnmeies then narrows each of those four sets to the
 * kits sharing one randomly chosen prefab. The Select methods draw from these narrowed lists, so
 * ReSelectEnmeies must run before them. Bosses are instead filtered by level range, and special
 * levels are read by direct index.
 */
using System.Collections.Generic;
using UnityEngine;
[CreateAssetMenu(fileName = "EnemyKitsSet", menuName = "EnemyKitsSet")]
public class KitController : ScriptableObject
{
    private static KitController _instance = null;
    [Header("中心阵列")] 
    public List<ObsKitData> allKitData = new List<ObsKitData>();
    [Header("四周阵列")]
    public List<ObsKitData> roundKitData = new List<ObsKitData>();
    [Header("填充阵列")]
    public List<ObsKitData> fillKitData = new List<ObsKitData>();
    [Header("BOSS召唤阵列")]
    public List<ObsKitData> bossKitData = new List<ObsKitData>();
    [Header("BOSS")]
    public List<EnemysKit> bossData = new List<EnemysKit>();
    [Header("金币怪")]
    public EnemysKit coinEnemyKit;
    [Header("特殊关卡配置")]
    public List<SpecialLevelData> specialLevels = new List<SpecialLevelData>();
    Dictionary<ObsKitDifficulty, ObsKitData> kits = new Dictionary<ObsKitDifficulty, ObsKitData>();
    Dictionary<ObsKitDifficulty, ObsKitData> roundKits = new Dictionary<ObsKitDifficulty, ObsKitData>();
    Dictionary<ObsKitDifficulty, ObsKitData> bossKits = new Dictionary<ObsKitDifficulty, ObsKitData>();
    Dictionary<ObsKitDifficulty, ObsKitData> fillKits = new Dictionary<ObsKitDifficulty, ObsKitData>();
    List<EnemysKit> centerEnemies = new List<EnemysKit>();
    List<EnemysKit> aroundEnemies = new List<EnemysKit>();
    List<EnemysKit> bossEnemies = new List<EnemysKit>();
    List<EnemysKit> fillEnemies = new List<EnemysKit>();
    
    /// <summary>
    /// Loads the asset named EnemyKitsSet from Resources on first use and builds its dictionaries
    /// then; later calls reuse the same instance.
    /// </summary>
    public static KitController Instance {
        get {
            if (_instance == null)
            {
                _instance =  Resources.Load<KitController>("EnemyKitsSet");
                _instance.AssignKitDictionary();
            }
            return _instance;
        }
    }
 
    
    private void AssignKitDictionary()
    {
        // Cleared first so that a rebuild does not hit duplicate keys.
        kits.Clear();
        roundKits.Clear();
        bossKits.Clear();
        fillKits.Clear();
        for (int i = 0; i < allKitData.Count; i++)
        {
            ObsKitData _data = allKitData[i];
            for (int j = _data.kits.Count - 1; j >= 0; j--)
            {
                _data.kits[j].Init();
            }
            // Dictionary.Add throws if two entries in one list share a difficulty, so each list
            // needs only one entry per tier.
            kits.Add(allKitData[i].kitDifficulty, allKitData[i]);
        }
        for (int i = 0; i < roundKitData.Count; i++)
        {
            ObsKitData _data = roundKitData[i];
            for (int j = _data.kits.Count - 1; j >= 0; j--)
            {
                _data.kits[j].Init();
            }
            roundKits.Add(roundKitData[i].kitDifficulty, _data);
        }
        for (int i = 0; i < fillKitData.Count; i++)
        {
            ObsKitData _data = fillKitData[i];
            for (int j = _data.kits.Count - 1; j >= 0; j--)
            {
                _data.kits[j].Init();
            }
            fillKits.Add(_data.kitDifficulty, _data);
        }
        for (int i = 0; i < bossKitData.Count; i++)
        {
            ObsKitData _data = bossKitData[i];
            for (int j = _data.kits.Count - 1; j >= 0; j--)
            {
                _data.kits[j].Init();
            }
            bossKits.Add(_data.kitDifficulty, _data);
        }
        // Boss kits and the coin kit are initialised too, though they are not indexed by
        // difficulty.
        for (int i = bossData.Count-1; i >= 0; i--)
        {
            bossData[i].Init();
        }
        coinEnemyKit.Init();
    }

    

    public EnemysKit SelectAroundKitToSpawn(System.Random randomSystem)
    {
        // Next(0, n) returns a value from 0 to n−1; with an empty list it returns 0 and the
        // indexer throws.
        int _index = randomSystem.Next(0, aroundEnemies.Count);
        return aroundEnemies[_index];
    }
    public EnemysKit SelectFillKitToSpawn(System.Random randomSystem)
    {
        int _index = randomSystem.Next(0, fillEnemies.Count);
        return fillEnemies[_index];
    }
    public EnemysKit SelectKitToSpawn(System.Random randomSystem)
    {
        int _index = randomSystem.Next(0, centerEnemies.Count);
        return centerEnemies[_index];
    }
    public EnemysKit SelectBossKitToSpawn(System.Random randomSystem)
    {
        int _index = randomSystem.Next(0, bossEnemies.Count);
        return bossEnemies[_index];
    }
    public EnemysKit SelectBossToSpawn(int _level,System.Random randomSystem)
    {
        List<EnemysKit> _data = new List<EnemysKit>();
        for (int i = 0; i < bossData.Count; i++)
        {
            // Both bounds are inclusive: a boss with levels 5–10 is eligible at both 5 and 10. If
            // none matches, _data is empty and indexing throws.
            if (_level>=bossData[i].minLevel && _level <= bossData[i].maxLevel)
            {
                _data.Add(bossData[i]);
            }
        }
        int _index = randomSystem.Next(0, _data.Count);
        return _data[_index];
    }

    public SpecialLevelWave SelectWave(int _leveIndex,int _waveIndex)
    {
        // Indexes directly; out-of-range level or wave indices throw.
        return specialLevels[_leveIndex].levelWaves[_waveIndex];
    }
    /// <summary>
    /// Prefab keys chosen by the last ReSelectEnmeies call, one per group.
    /// </summary>
    string centerStr;
    string aroundStr;
    string fillStr;
    string bossStr;
    /// <summary>
    /// For each group it collects the distinct prefabStr values, picks one uniformly and keeps
    /// every kit that uses it. For example, kits with prefabs A, A, B give [A, B]; drawing 0 keeps
    /// both A kits. Each prefab gets equal odds however many kits use it. The difficulty must exist
    /// in all four dictionaries, or the lookup throws.
    /// </summary>
    public void ReSelectEnmeies(ObsKitDifficulty _difficulty,System.Random randomSystem)
    {
        centerEnemies.Clear();
        aroundEnemies.Clear();
        fillEnemies.Clear();
        bossEnemies.Clear();
        // Reused across the four groups and cleared between them.
        List<string> _dataStr = new List<string>();
        for (int i = 0; i < kits[_difficulty].kits.Count; i++)
        {
            if (!_dataStr.Contains(kits[_difficulty].kits[i].prefabStr))
            {
                _dataStr.Add(kits[_difficulty].kits[i].prefabStr);
            }
        }
        // Draws come from the caller's System.Random in a fixed order (centre, round, boss, fill),
        // so the same seed and the same data reproduce the same choices.
        int _index = randomSystem.Next(0, _dataStr.Count);
        centerStr = _dataStr[_index];
        for (int i = 0; i < kits[_difficulty].kits.Count; i++)
        {
            if (centerStr == kits[_difficulty].kits[i].prefabStr)
            {
                centerEnemies.Add(kits[_difficulty].kits[i]);
            }
        }
        _dataStr.Clear();
        for (int i = 0; i < roundKits[_difficulty].kits.Count; i++)
        {
            if (!_dataStr.Contains(roundKits[_difficulty].kits[i].prefabStr))
            {
                _dataStr.Add(roundKits[_difficulty].kits[i].prefabStr);
            }
        }
        _index = randomSystem.Next(0, _dataStr.Count);
        aroundStr = _dataStr[_index];
        for (int i = 0; i < roundKits[_difficulty].kits.Count; i++)
        {
            if (aroundStr == roundKits[_difficulty].kits[i].prefabStr)
            {
                aroundEnemies.Add(roundKits[_difficulty].kits[i]);
            }
        }
        _dataStr.Clear();
        for (int i = 0; i < bossKits[_difficulty].kits.Count; i++)
        {
            if (!_dataStr.Contains(bossKits[_difficulty].kits[i].prefabStr))
            {
                _dataStr.Add(bossKits[_difficulty].kits[i].prefabStr);
            }
        }
        _index = randomSystem.Next(0, _dataStr.Count);
        bossStr = _dataStr[_index];
        for (int i = 0; i < bossKits[_difficulty].kits.Count; i++)
        {
            if (bossStr == bossKits[_difficulty].kits[i].prefabStr)
            {
                bossEnemies.Add(bossKits[_difficulty].kits[i]);
            }
        }
        _dataStr.Clear();
        for (int i = 0; i < fillKits[_difficulty].kits.Count; i++)
        {
            if (!_dataStr.Contains(fillKits[_difficulty].kits[i].prefabStr))
            {
                _dataStr.Add(fillKits[_difficulty].kits[i].prefabStr);
            }
        }
        _index = randomSystem.Next(0, _dataStr.Count);
        fillStr = _dataStr[_index];
        for (int i = 0; i < fillKits[_difficulty].kits.Count; i++)
        {
            if (fillStr == fillKits[_difficulty].kits[i].prefabStr)
            {
                fillEnemies.Add(fillKits[_difficulty].kits[i]);
            }
        }
    }
}
