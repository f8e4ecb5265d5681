using UnityEngine;

/// <summary>
/// Keys of the remote settings; a key the remote side does not set answers the local default.
/// </summary>
public static class RemoteSettingHandler
{
    public const string AutoShowDialInterval = "AUTO_SHOW_DIAL_INTERVAL";
    public const string AutoShowPartnerInterval = "AUTO_SHOW_PARTNER_INTERVAL";
    public const string AutoShowSpeedUpInterval = "AUTO_SHOW_SPEEDUP_INTERVAL";
    public const string ClickOnlyBoxSpawnInterval = "CLICK_ONLY_BOX_SPAWN_INTERVAL";
    public const string DailyCraftInterval = "DAILY_CRAFT_INTERVAL";
    public const string DailyDropInterval = "DAILY_DROP_INTERVAL";
    public const string DailySpecailAmount = "DAILY_SPECIAL_AMOUNT";
    public const string Popup_Partner = "POPUP_PARTNER";
    public const string UNLOCK_FOR_CHALLENGE = "UNLOCK_FOR_CHALLENGE";

    public static int GetRemoteSettingINT(string key, int defaultValue)
    {
        return RemoteSettings.GetInt(key, defaultValue);
    }
}
