// The merge scene's drops and earnings: the online package, fly texts, buffers, earnings and store.
using MergeAirCraft;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Built once under the inactive Prefabs root in DropPrefabs, then handed to the scene's
    /// OnlineDrop in Drops.
    /// </summary>
    static OnlineDropUIPrefab onlineDropPrefab;
    static FlyText flyTextPrefab;

    static partial void DropPrefabs()
    {
        var package = new GameObject("OnlineDropPackage");
        package.transform.SetParent(Prefabs.transform);
        onlineDropPrefab = package.AddComponent<OnlineDropUIPrefab>();
        Set(onlineDropPrefab, "endValue", 3f);
        Set(onlineDropPrefab, "duration", 2f);
        Add<RectTransform>(package, "Skeleton");
        flyTextPrefab = Add<FlyText>(Prefabs, "FlyText");
        Fill(flyTextPrefab.gameObject);
    }

    static partial void Drops(GameObject scene)
    {
        // Takes the first OnlineDrop, counting inactive ones; Hangar adds it, and Start runs
        // Hangar before Drops.
        var online = scene.GetComponentsInChildren<OnlineDrop>(true)[0];
        Set(online, "OnlineDropRwd_prefab", onlineDropPrefab.gameObject);
        Set(online, "parent", Add<RectTransform>(scene, "OnlineDropParent"));
        // Reads back the container that Hangar set on AirPort and puts the fly-text spawner on it,
        // with the shared prefab.
        var container = (RectTransform)Get(scene.GetComponentsInChildren<AirPort>(true)[0], "flyTextContainer");
        Set(container.gameObject.AddComponent<FlyTextContainer>(), "flyTextPrefab", flyTextPrefab);
        Add<BufferManager>(scene, "BufferManager");
        Add<UpdateEarn>(scene, "UpdateEarn");
        Add<Store>(scene, "Store");
        Add<StoreUI>(scene, "StoreUI");
    }
}
