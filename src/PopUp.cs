/*
 * Builds every game popup through the one Open helper, which loads a popup by name, fills its
 * labels in order and shows it either at once or behind earlier queued popups. The public methods
 * differ only in popup name, queueing, the action tied to OK and the label texts, which are mostly
 * localized terms. The ad, package and partner popups hand their OK to other code: the reward
 * video, OnlineDrop or the caller's callback. GetNewThingsPopup gets its text and gems only from a
 * later Initialize call.
 */
using System;
using Doozy.Engine.UI;
using I2.Loc;
using MergeAirCraft;
using UnityEngine;

/// <summary>
/// Opens the game's popups by name. Buttons[0] is OK (it hides the popup, then runs the popup's
/// action), Buttons[1] closes it.
/// </summary>
public static class PopUp
{
    public const string AccelerateIncome = "AccelerateIncome";
    public const string SignIn = "SignIn";

    static UIPopup Open(string popupName, bool queue, Action ok = null, Action close = null, params string[] labels)
    {
        var popup = UIPopup.GetPopup(popupName);
        popup.Data.SetLabelsTexts(labels);
        popup.Data.SetButtonsCallbacks(() => { popup.Hide(); ok?.Invoke(); }, () => { popup.Hide(); close?.Invoke(); });
        // With queue true the popup waits for the queued popup in front of it to close; with false
        // it shows at once, alongside any others.
        UIPopupManager.ShowPopup(popup, queue, false);
        return popup;
    }

    public static GetNewThingsPopup PopUpGetNewThings()
    {
        return Open("GetNewThings", true).GetComponent<GetNewThingsPopup>();
    }

    /// <summary>
    /// Counts queued and unqueued popups alike.
    /// </summary>
    public static bool HasPopupInScene()
    {
        return UIPopup.VisiblePopups.Count > 0;
    }

    public static void PopOut(string popupName) => Open(popupName, false);

    public static void PopOutInQueue(string popupName) => Open(popupName, true);

    public static void PopUpADGetMoreCraft(int level)
    {
        // OK starts a reward video, and the ad box reward is delivered only when the video reports
        // it finished; no failure handler is passed. level only fills the message, so level 7
        // formats info_adMoreCraft with 7.
        Open("ADGetMoreCraft", false, () => Mediation.ShowRewardVideo(finish =>
        {
            if (finish)
            {
                DailyDrop.Instance.DeliverAdBoxRwd();
            }
        }, null), null, string.Format(LocalizationManager.GetTermTranslation("info_adMoreCraft"), level));
    }

    public static void PopUpDropPackage(string title, string message, PackageType type)
    {
        Open("DropPackage", false, () => OnlineDrop.Instance.DropPackage(type), null, title, message);
    }

    public static void PopUpGetPartner(Action onEnterGame)
    {
        Open("GetPartner", false, onEnterGame, null, LocalizationManager.GetTermTranslation("info_partner"));
    }

    /// <summary>
    /// Either button closes it: the craft becomes current and the board takes input again.
    /// </summary>
    public static void PopUpNewCraft(int craftIndex)
    {
        // craftIndex indexes AirCraftSet data directly, so it must lie inside that list.
        var craft = AirCraftSet.instance.data[craftIndex];
        Action close = () =>
        {
            Context.showGetNewCraftState = false;
            MainUI.Instance.SetCurUsingCraftUI(craftIndex);
            MainUI.Instance.PopOutUnlock();
        };
        // The labels are the localized craft name and, for a craft of level 5, "Lv.5".
        Open("NewCraft", true, close, close, LocalizationManager.GetTermTranslation(craft.Name), "Lv." + craft.Level);
    }

    public static void PopUpTips(string message) => Open("Tips", false, null, null, message);
}

/// <summary>
/// The GetNewThings popup: shows a level reward and adds its gems.
/// </summary>
public class GetNewThingsPopup : MonoBehaviour
{
    public void Initialize(LevelRwdItem item)
    {
        GetComponent<UIPopup>().Data.SetLabelsTexts(string.Format(LocalizationManager.GetTermTranslation("info_getGems"), item.gems));
        // Each call adds item.gems again, so initializing one popup twice credits twice.
        SaveData.PlayerData.GEMS += item.gems;
    }
}
