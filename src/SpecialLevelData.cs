/*
 * A serialized special level: localized name, localized recommended weapon and its waves, which
 * are read by index.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

[System.Serializable]
public class SpecialLevelData
{
    public LocalizedString levelName;
    public LocalizedString RecommendWeapon;
    public List<SpecialLevelWave> levelWaves;
}
