// The merge scene's board: GameLoops, the grid, the seats laid out by AirPort, the drag follower,
// the merge effect, the recycle bin and the assets bar.
using System.Linq;
using MergeAirCraft;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// These prefabs are built under Prefabs in HangarPrefabs and handed to AirPort in Hangar,
    /// which Start runs later.
    /// </summary>
    static AirCraftSeatUI seatPrefab;
    static AirCraftUI craftPrefab;
    static PackageUI packagePrefab;

    static partial void HangarPrefabs()
    {
        craftPrefab = Add<AirCraftUI>(Prefabs, "AirCraft");
        Set(craftPrefab, "image", craftPrefab.gameObject.AddComponent<Image>());
        seatPrefab = Add<AirCraftSeatUI>(Prefabs, "Seat");
        // Layer 8 with a 2×2×1 collider; AirPort's seat mask, 1 << 8 = 256, selects exactly this
        // layer.
        seatPrefab.gameObject.layer = SeatLayer;
        seatPrefab.gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
        Set(seatPrefab, "craft", craftPrefab);
        // Three blank Image objects under Prefabs fill the boxes array, in the order Box,
        // StoreBox, QuestionBox.
        Set(seatPrefab, "boxes", new[] { "Box", "StoreBox", "QuestionBox" }.Select(n => Add<Image>(Prefabs, n).gameObject).ToArray());
        var anima = Add<Animator>(Prefabs, "BoxAnima");
        Set(seatPrefab, "boxAnima", anima.gameObject.AddComponent<BoxAnima>());
        // ring and effect are inactive Image children of the seat prefab, each stored in the seat
        // field of the same name.
        foreach (var part in new[] { "ring", "effect" })
        {
            var go = Add<Image>(seatPrefab.gameObject, part).gameObject;
            go.SetActive(false);
            Set(seatPrefab, part, go);
        }
        Set(seatPrefab, "coinEffect", Add<ParticleSystem>(seatPrefab.gameObject, "CoinEffect"));
        packagePrefab = Add<PackageUI>(Prefabs, "Package");
        Set(packagePrefab, "_image", packagePrefab.gameObject.AddComponent<Image>());
        Set(packagePrefab, "packageSkin", new[] { new Sprite(), new Sprite(), new Sprite() });
    }

    static partial void Hangar(GameObject scene)
    {
        Add<GameLoops>(scene, "GameLoops");
        Add<GridManager>(scene, "GridManager");
        var airPort = Add<AirPort>(scene, "AirPort");
        // AirPort sits at y 5; its layout has 3 columns of 2×2 cells with 0.4 gaps, so columns are
        // 2.4 units apart.
        airPort.transform.localPosition = new Vector3(0, 5, 0);
        var layout = airPort.gameObject.AddComponent<GridLayoutGroup>();
        layout.cellSize = new Vector2(2, 2);
        layout.spacing = new Vector2(0.4f, 0.4f);
        layout.constraintCount = 3;
        var bin = Add<Recycle>(scene, "Recycle");
        bin.transform.localPosition = new Vector3(0, -6, 0);
        // Layer 9 matches the recycle mask, 1 << 9 = 512, set on AirPort below.
        bin.gameObject.layer = RecycleLayer;
        bin.gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
        Set(bin, "anima", bin.gameObject.AddComponent<Animator>());
        Set(airPort, "AirCraft_Prefab", craftPrefab.gameObject);
        Set(airPort, "Seat_prefab", seatPrefab.gameObject);
        Set(airPort, "package_prefab", packagePrefab);
        Set(airPort, "package_prefabParent", Add<Transform>(scene, "Packages"));
        Set(airPort, "recycleEffect", Add<ParticleSystem>(bin.gameObject, "RecycleEffect"));
        Set(airPort, "m_recycle", bin);
        Set(airPort, "flyTextContainer", Add<RectTransform>(scene, "FlyTextContainer"));
        Set(airPort, "MainMenuUI", Add<Transform>(scene, "MainMenuUI"));
        Set(airPort, "gr", Add<GraphicRaycaster>(scene, "BoardCanvas"));
        // Relies on Build having added "Main Camera" to the scene before calling the parts.
        Set(airPort, "uiCamera", scene.transform.Find("Main Camera").GetComponent<Camera>());
        Set(airPort, "seat", (LayerMask)(1 << SeatLayer));
        Set(airPort, "recycle", (LayerMask)(1 << RecycleLayer));
        Add<DailyDrop>(scene, "DailyDrop");
        Add<OnlineDrop>(scene, "OnlineDrop");
        var finger = Add<AirCraftFollowFinger>(scene, "FollowFinger");
        var held = Add<Image>(finger.gameObject, "Held");
        // The held image starts inactive.
        held.gameObject.SetActive(false);
        Set(finger, "held", held);
        Add<CombineEffect>(scene, "CombineEffect");
        Add<PlayerAssetsUI>(scene, "PlayerAssets");
    }
}
