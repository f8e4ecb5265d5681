/*
 * Drives the merge scene. Start loads the grid, then the airport seats, both drop timers and the
 * challenge weapon, and Update advances grid, airport and drops each frame in that same order. The
 * weapon's Refresh is hooked to the grid's higher-level event while this object lives, and real
 * time is written to the save on scene exit and on quit.
 */
using MergeAirCraft;
using UnityEngine;

/// <summary>
/// The merge scene's start and frame: loads the board, the seats and the drops in order, then
/// drives them every frame.
/// </summary>
public class GameLoops : MonoBehaviour
{
    public static GameLoops Instance;
    public ChallengeWeapon challengeWeapon;
    /// <summary>
    /// Becomes true only at the end of Start, after every load and the event hookup have run.
    /// </summary>
    public bool isStarted;

    private void Awake()
    {
        Instance = this;
        challengeWeapon = new ChallengeWeapon();
    }

    private void Start()
    {
        GridManager.Instance.LoadData();
        AirPort.Instance.Initial();
        DailyDrop.Instance.LoadDrop();
        OnlineDrop.Instance.LoadDrop();
        challengeWeapon.Load();
        challengeWeapon.InitWeaponSlots();
        // Subscribed only after Load and InitWeaponSlots, so Refresh cannot run on a weapon that
        // is not yet loaded.
        GridManager.Instance.OnGetHigherLevelUpdateData += challengeWeapon.Refresh;
        isStarted = true;
    }

    private void Update()
    {
        GridManager.Instance.Update_Grid(Time.deltaTime);
        AirPort.Instance.Update_AirPort(Time.deltaTime);
        DailyDrop.Instance.Update_DailyDrop(Time.deltaTime);
        OnlineDrop.Instance.UpdateDrop(Time.deltaTime);
    }

    private void OnDestroy()
    {
        SaveData.ExitMergeSceneTimeStamp = TimeValidator.Instance.GetRealTime().ToString();
        // Without this, the grid's event would keep calling Refresh on this challengeWeapon after
        // this object is gone.
        GridManager.Instance.OnGetHigherLevelUpdateData -= challengeWeapon.Refresh;
    }

    private void OnApplicationQuit()
    {
        SaveData.lastTimeQuitGame = TimeValidator.Instance.GetRealTime().Ticks;
    }
}
