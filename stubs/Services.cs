// Stand-in for the ad, store-review, leaderboard, analytics and time services: no network, requests are logged.
using System;
using UnityEngine;

public class MediationConfig
{
    public string Slot_ID_Interstitial_1 = "interstitial_1";
}

public static class Mediation
{
    public static MediationConfig config { get; } = new MediationConfig();
    // Tests clear these for "no video ready" / "video skipped"; EngineLoop.Reset sets both again.
    public static bool RewardVideoReady = true;
    public static bool RewardVideoFinishes = true;

    static Mediation()
    {
        EngineLoop.OnReset += () => RewardVideoReady = RewardVideoFinishes = true;
    }

    public static bool IsInterstitialVisible(string slotId)
    {
        Debug.Log("Ads: interstitial ready? " + slotId);
        return false;
    }

    public static void LoadInterstitial(string slotId) => Debug.Log("Ads: load interstitial " + slotId);

    public static bool IsRewardVideoVisible()
    {
        Debug.Log("Ads: reward video ready? " + RewardVideoReady);
        return RewardVideoReady;
    }

    public static void ShowRewardVideo(Action<bool> onFinished, Action onFailed)
    {
        Debug.Log("Ads: reward video, finished " + RewardVideoFinishes);
        onFinished(RewardVideoFinishes);
    }
}

public class GameCenter
{
    public static GameCenter Instance { get; } = new GameCenter();

    public void OpenLeaderboard() => Debug.Log("Leaderboard: open");
}

public static class PlatformFunction
{
    public static void RequestReview() => Debug.Log("Store: request review");
}

public static class EventPush
{
    public static void PushEvent(string eventName) => Debug.Log("Analytics: " + eventName);

    public static void PushEventWithLabel(string eventName, string label) => Debug.Log("Analytics: " + eventName + " " + label);
}

// The machine's clock; not logged, as the game asks it every frame.
public class TimeValidator
{
    public static TimeValidator Instance { get; } = new TimeValidator();

    public DateTime GetRealTime() => DateTime.Now;
}
