// The home screen's part of the scenes: MainUI with its panels, the home-screen singletons and the popups it opens.
using Doozy.Engine.Nody;
using Doozy.Engine.UI;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void HomePrefabs()
    {
        // Each popup is a UIPopup under Prefabs carrying the given component, registered under its
        // own name.
        Popup<ChallengeWeaponUI>("challengeWeaponSelect");
        Popup<AccelerateUI>(PopUp.AccelerateIncome);
        Popup<GetNewThingsPopup>("GetNewThings");
    }

    static void Popup<T>(string name) where T : Component
    {
        var popup = Add<UIPopup>(Prefabs, name);
        popup.gameObject.AddComponent<T>();
        // Blank serialized fields are filled before registering, so each popup's references are
        // already set.
        Fill(popup.gameObject);
        Resources.Register(name, popup.gameObject);
    }

    /// <summary>
    /// Build calls this for both scenes before their own parts, so Tutorials and SceneTransition
    /// exist in each.
    /// </summary>
    static partial void Shared(GameObject scene)
    {
        Add<Tutorials>(scene, "Tutorials");
        Add<SceneTransition>(scene, "SceneTransition");
    }

    static partial void Home(GameObject scene)
    {
        var ui = Add<MainUI>(scene, "MainUI");
        Set(ui, "gh", Add<GraphController>(scene, "Graph"));
        Set(ui, "levelRwdView", Add<UIView>(ui.gameObject, "LevelRwdView"));
        Set(ui, "graphic", Add<GraphicRaycaster>(ui.gameObject, "Canvas"));
        Set(ui, "quickBuyUI", Add<QuickBuyUI>(ui.gameObject, "QuickBuy"));
        Set(ui, "weaponConsoleUI", Add<WeaponConsoleUI>(ui.gameObject, "WeaponConsole"));
        Set(ui, "levelRwdScroll", Add<LevelRwdScrollView>(ui.gameObject, "LevelRwdScroll"));
        foreach (var tips in new[] { "recycleTips", "startGame", "aquarium", "startChallenge", "newFish" })
        {
            // newFish gets a NewFishBubble and the rest get FloatingTips; the cast requires
            // NewFishBubble to be a FloatingTips.
            var tip = (FloatingTips)Add(ui.gameObject, tips, tips == "newFish" ? typeof(NewFishBubble) : typeof(FloatingTips));
            // Each tip starts inactive and is stored in the MainUI field named like it.
            tip.gameObject.SetActive(false);
            Set(ui, tips, tip);
        }
        // The arrows array holds the speed arrow first, then the attack arrow.
        Set(ui, "arrows", new[] { Add<Transform>(ui.gameObject, "ArrowSpeed").gameObject, Add<Transform>(ui.gameObject, "ArrowAttack").gameObject });
        Add<DrawLottery>(scene, "DrawLottery");
        Add<SignIn>(scene, "SignIn");
        Add<LevelRwdData>(scene, "LevelRwdData");
        Add<WeaponSystem>(scene, "WeaponSystem");
    }
}
