/*
 * Small home-screen components: a reward-video accelerate popup, auto-openers for the lottery dial
 * and the daily sign-in, weapon slot locks read from saved flags, a table of level gem rewards
 * with its list view, a wingman unlock check and a scene loader. Most set a static Instance in
 * Awake, so callers need the object awake before use. The auto-open checks remember what was shown
 * through a static flag, a PlayerPrefs day string or a PlayerPrefs level.
 */
using System.Collections.Generic;
using System.Linq;
using Doozy.Engine.UI;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The AccelerateIncome popup: OK plays a reward video that starts the Accelerate buffer.
/// </summary>
public class AccelerateUI : MonoBehaviour
{
    /// <summary>
    /// Buffer length passed to AddBuffer: 300 seconds, that is five minutes.
    /// </summary>
    public const double Seconds = 300;
    public static bool autoShowed;
    public static int back2Main;

    public void OnClickOK()
    {
        Mediation.ShowRewardVideo(finish =>
        {
            if (finish)
            {
                BufferManager.Instance.AddBuffer(BufferType.Accelerate, 0, Seconds);
            }
        }, null);
        // Hide runs right after the video is requested, outside the callback, so the popup closes
        // whether or not the video finishes.
        GetComponent<UIPopup>().Hide();
    }
}

public class DrawLottery : MonoBehaviour
{
    public const string Dial = "LotteryDial";
    public static DrawLottery Instance;
    public static bool autoShowed;
    public static int back2Main;
    private void Awake() { Instance = this; }

    /// <summary>
    /// Auto-opens the dial when no popup shows, the first time or once its countdown is below zero.
    /// </summary>
    public void CheckOpenDial()
    {
        // With no popup showing, the dial opens the first time, then again only while back2Main is
        // negative. autoShowed is static, so it survives scene reloads within a run.
        if (!PopUp.HasPopupInScene() && (!autoShowed || back2Main < 0))
        {
            PopUp.PopOutInQueue(Dial);
            autoShowed = true;
        }
    }

    public void OpenDial()
    {
        PopUp.PopOut(Dial);
    }
}

public class SignIn : MonoBehaviour
{
    public static SignIn Instance;
    private void Awake() { Instance = this; }

    public void CheckOpenSignIn()
    {
        string today = TimeValidator.Instance.GetRealTime().ToString("yyyy-MM-dd");
        // The date is stored before the popup is queued, so later calls on the same real-time day
        // skip it.
        if (PlayerPrefs.GetString("SignInDay", "") != today)
        {
            PlayerPrefs.SetString("SignInDay", today);
            PopUp.PopOutInQueue(PopUp.SignIn);
        }
    }
}

public class FloatingTips : MonoBehaviour
{
    public void Show() => gameObject.SetActive(true);
    public void hide() => gameObject.SetActive(false);
}

public class WeaponSystem : MonoBehaviour
{
    public static WeaponSystem Instance;
    private void Awake() { Instance = this; }
    /// <summary>
    /// Only a saved value of exactly 1 counts as unlocked; any other value keeps the lock shown.
    /// </summary>
    public bool IfLeftWeaponSlotUnlocked() => SaveData.PlayerData.UnlockedSlots1 == 1;
    public bool IfRightWeaponSlotUnlocked() => SaveData.PlayerData.UnlockedSlots2 == 1;
}

public class WeaponConsoleUI : MonoBehaviour
{
    [SerializeField] GameObject leftLock;
    [SerializeField] GameObject rightLock;

    public void Initial()
    {
        leftLock.SetActive(!WeaponSystem.Instance.IfLeftWeaponSlotUnlocked());
        rightLock.SetActive(!WeaponSystem.Instance.IfRightWeaponSlotUnlocked());
    }
}

public class LevelRwdItem
{
    public int level;
    public int gems;
}

/// <summary>
/// Gems for reaching every third player level: level 3 gives 30, level 6 gives 60.
/// </summary>
public class LevelRwdData : MonoBehaviour
{
    public static LevelRwdData Instance;
    /// <summary>
    /// Sixteen items: i = 1 gives level 3 and 30 gems, and i = 16 gives level 48 and 480 gems.
    /// </summary>
    public readonly List<LevelRwdItem> Items = Enumerable.Range(1, 16).Select(i => new LevelRwdItem { level = i * 3, gems = i * 30 }).ToList();
    private void Awake() { Instance = this; }
    /// <summary>
    /// True only when the max level is an exact multiple of 3 from 3 to 48; levels 7 or 51 have no
    /// item.
    /// </summary>
    public bool CurLevelHasRwd() => GetItemByLevel(SaveData.PlayerData.CurPlayerMaxLevel) != null;
    public LevelRwdItem GetItemByLevel(int level) => Items.Find(x => x.level == level);
}

/// <summary>
/// One entry per level reward (a Text named "Lv{level}"); a reached one has its "Reached" mark shown.
/// </summary>
public class LevelRwdScrollView : MonoBehaviour
{
    public bool InitializedFinished { get; private set; }

    public void UpdateContent()
    {
        foreach (var item in LevelRwdData.Instance.Items)
        {
            // Entries are found by name, so repeated calls reuse the entries built earlier and
            // only refresh their Reached mark.
            var entry = transform.Find("Lv" + item.level);
            if (entry == null)
            {
                entry = new GameObject("Lv" + item.level, typeof(RectTransform)).transform;
                entry.SetParent(transform);
                entry.gameObject.AddComponent<Text>().text = string.Format(LocalizationManager.GetTermTranslation("label_levelRwd"), item.level, item.gems);
                new GameObject("Reached", typeof(RectTransform)).transform.SetParent(entry);
            }
            // The mark shows for every reward whose level is at or below the max level reached.
            entry.Find("Reached").gameObject.SetActive(SaveData.PlayerData.CurPlayerMaxLevel >= item.level);
        }
        InitializedFinished = true;
    }
}

public static class WingmanSystem
{
    /// <summary>
    /// True once for each wingman unlock level that the max level reached since the last offer.
    /// </summary>
    public static bool UnlockNewWingman()
    {
        // Highest unlock level at or below the max level, or 0 when none qualify: unlock levels 5
        // and 10 with max level 12 give 10.
        int reached = AirCraftSet.instance.appearWingmans.Where(w => w.unlockLevel <= SaveData.PlayerData.CurPlayerMaxLevel).Select(w => w.unlockLevel).DefaultIfEmpty(0).Max();
        // Compared with the last offered level, so each unlock level yields true once; if the max
        // level passes two unlock levels between calls, only one true comes back.
        if (reached <= PlayerPrefs.GetInt("OfferedWingmanLevel", 0))
        {
            return false;
        }
        PlayerPrefs.SetInt("OfferedWingmanLevel", reached);
        return true;
    }
}

public class SceneTransition : MonoBehaviour
{
    public static SceneTransition Instance;
    private void Awake() { Instance = this; }
    public void TransformTo(string sceneName) => SceneManager.LoadScene(sceneName);
}
