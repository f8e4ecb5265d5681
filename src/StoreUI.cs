using System;
using System.Linq;
using Doozy.Engine.UI;
using I2.Loc;
using MergeAirCraft;
using UnityEngine;
using UnityEngine.Events;

public class StoreUI : MonoBehaviour
{
    public const string StorePopup = "Store";
    public static StoreUI Instance;
    private void Awake() { Instance = this; }

    /// <summary>
    /// Opens the store popup: a label (name and price) per aircraft on sale, and after the popup's
    /// OK and close buttons a buy button for each.
    /// </summary>
    public void OnClickStore()
    {
        PopUp.PopOut(StorePopup);
        var goods = Store.Instance.Goods;
        var popup = UIPopup.VisiblePopups.Last(p => p.PopupName == StorePopup);
        popup.Data.SetLabelsTexts(goods.Select(x => LocalizationManager.GetTermTranslation(x.Name) + " " + Helper.GetNumForUI(x.Price)).ToArray());
        popup.Data.Buttons.AddRange(goods.Select(x => (UnityAction)(() => Store.Instance.Buy(x.Level))));
    }
}

public class QuickBuyUI : MonoBehaviour
{
    public void QuickBuy()
    {
        Store.Instance.Buy(AirCraftSet.instance.GetInfo(SaveData.PlayerData.CurPlayerMaxLevel).RewardCraftLevel);
    }
}

/// <summary>
/// Credits the aircraft's earnings at the fly-text cadence, and the offline earnings once per quit.
/// </summary>
public class UpdateEarn : MonoBehaviour
{
    const float interval = 2f;
    public static UpdateEarn Instance;
    float t;
    private void Awake() { Instance = this; }

    static double Earnings() => GridManager.Instance.Grids.Where(g => g.M_ContentType == ContentType.AirCraft).Sum(g => g.PerCraftActualEarnUI());

    void Update()
    {
        t += Time.deltaTime;
        if (t > interval / (BufferManager.Instance.GetBuffer(BufferType.Accelerate).value + 1f))
        {
            t = 0;
            SaveData.PlayerData.Coins += Earnings();
            PlayerAssetsUI.Instance.RefreshAsset();
        }
    }

    /// <summary>
    /// Seconds since the last quit x earnings per second, once per quit; nothing to show for less than a coin.
    /// </summary>
    public void CheckOfflineAward()
    {
        long quit = SaveData.lastTimeQuitGame;
        if (quit == 0 || quit == SaveData.OfflineAwardedQuit)
        {
            return;
        }
        SaveData.OfflineAwardedQuit = quit;
        double award = Math.Floor(new TimeSpan(TimeValidator.Instance.GetRealTime().Ticks - quit).TotalSeconds * Earnings() / interval);
        if (award < 1)
        {
            return;
        }
        SaveData.PlayerData.Coins += award;
        PlayerAssetsUI.Instance.RefreshAsset();
        PopUp.PopUpTips(string.Format(LocalizationManager.GetTermTranslation("tips_offlineAward"), Helper.GetNumForUI(award)));
    }
}
