/*
 * Pairs one difficulty tier with the enemy kits serialized for it.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

[System.Serializable]
public class ObsKitData
{
    public ObsKitDifficulty kitDifficulty;
    public List<EnemysKit> kits;
}
