using I2.Loc;
using MergeAirCraft;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level's screen. Bars are transforms whose x scale is the filled share.
/// </summary>
public class GameUI : MonoBehaviour
{
    public static GameUI Instance;
    public Text levelText;
    public Transform progressBar;
    public Transform powerBar;
    public Transform bossBar;
    public GameObject pausePanel;
    public GameObject bossHealth;
    public GameObject bossBreak;
    public GameObject continuePanel;
    public GameObject gameOverPanel;
    public Text resultText;
    private void Awake() { Instance = this; }

    public void Init()
    {
        levelText.text = GameDontDestroy.instance.CurrentMode == GameMode.Challenge
            ? (string)KitController.Instance.specialLevels[DailyChallenge.PlayingSpecialLevelIndex()].levelName
            : string.Format(LocalizationManager.GetTermTranslation("label_diNguan"), GameController.Instance.level);
        foreach (var panel in new[] { pausePanel, bossHealth, bossBreak, continuePanel, gameOverPanel })
        {
            panel.SetActive(false);
        }
        UpdateProgress(0);
    }

    private void Update()
    {
        bossBar.localScale = new Vector3(EnemyController.Instance.GetBossHealth(), 1, 1);
    }

    public void ShowBOSSHealth(bool show)
    {
        bossHealth.SetActive(show);
    }

    public void ShowBossBreak()
    {
        bossBreak.SetActive(true);
    }

    public void ShowContinue()
    {
        continuePanel.SetActive(true);
    }

    /// <summary>
    /// The continue panel's revive button: after a watched reward video play goes on; with no
    /// video ready a tip says so.
    /// </summary>
    public void OnClickRevive()
    {
        if (!Mediation.IsRewardVideoVisible())
        {
            PopUp.PopUpTips(LocalizationManager.GetTermTranslation("tips_AdNotPrepared"));
            return;
        }
        Mediation.ShowRewardVideo(finished =>
        {
            if (finished)
            {
                continuePanel.SetActive(false);
                GameController.Instance.ContinueGame();
            }
        }, null);
    }

    public void OnClickGiveUp()
    {
        continuePanel.SetActive(false);
        GameController.Instance.GameOver(false);
    }

    public void ShowGameOver(bool success)
    {
        Context.RecentlyLoseGame = !success;
        if (success && GameDontDestroy.instance.CurrentMode == GameMode.Normal)
        {
            SaveData.PlayerData.CurPlayingLevel++;
            SaveData.BreakRecordsRewardDropAmount++;
            SaveData.BreakRecordsRwdLv = AirCraftSet.instance.GetInfo(SaveData.PlayerData.CurPlayerMaxLevel).RewardCraftLevel;
        }
        resultText.text = LocalizationManager.GetTermTranslation(success ? "label_victory" : "label_defeat");
        gameOverPanel.SetActive(true);
    }

    public void OnClickHome()
    {
        SceneTransition.Instance.TransformTo("MergeScene");
    }

    public void ShowPauseUI(float value, bool inControl)
    {
        pausePanel.SetActive(!inControl);
    }

    public void UpdatePowerProgress(float progress)
    {
        powerBar.localScale = new Vector3(progress, 1, 1);
    }

    public void UpdateProgress(float progress)
    {
        progressBar.localScale = new Vector3(progress, 1, 1);
    }
}

/// <summary>
/// The player's aircraft: in control while the pointer is held, moving to it; fires at the
/// nearest enemy (straight up when none); collects power orbs, a full bar drops a power-up.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public static PlayerController Instance;
    public Vector2 position;
    public float speed = 20;
    public float radius = 0.4f;
    public float fullPower = 20;
    public float damage;
    public float fireInterval;
    public float reviveShield = 1.5f;
    public GameObject model;
    float power;
    float shield;
    float fireTimer;
    private void Awake() { Instance = this; }

    public bool IsInControl()
    {
        return Input.GetMouseButton(0);
    }

    public float PowerProgress()
    {
        return power / fullPower;
    }

    public void CollectPower()
    {
        power++;
        if (power >= fullPower)
        {
            power = 0;
            PowerUpController.Instance.Drop(position + Vector2.up * 6);
        }
    }

    /// <summary>
    /// Back in play with a shield: no enemy touch counts for reviveShield seconds while the
    /// push drives the near ones away.
    /// </summary>
    public void ContinueGame()
    {
        shield = reviveShield;
        model.SetActive(true);
    }

    /// <summary>
    /// MainUI's stat rules with the fish bonuses: attack 100 at level 1 and +10 a level; shoot
    /// speed 150 at level 1 and +20 a level, 150 being ten shots a second.
    /// </summary>
    public void SetGame(int aircraftLevel)
    {
        var fish = BenefitFishSet.instance;
        damage = (1 + (aircraftLevel - 1) * 0.1f) * 100 * (1 + fish.GetFish(FishType.AddAtk).valueTotal);
        fireInterval = 15f / ((15 + (aircraftLevel - 1) * 2) * 10 * (1 + fish.GetFish(FishType.AddSpeed).valueTotal));
        position = new Vector2(0, -6);
        transform.position = position;
    }

    public void ShowDead()
    {
        model.SetActive(false);
        FXController.Instance.Show("Explosion", position);
    }

    public void UpdatePlayer(float deltaTime)
    {
        var bounds = GameController.Instance.GameBounds;
        if (IsInControl())
        {
            Vector2 target = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            position = Vector2.MoveTowards(position, target, speed * deltaTime);
            position = new Vector2(Mathf.Clamp(position.x, bounds.xMin, bounds.xMax), Mathf.Clamp(position.y, bounds.yMin, bounds.yMax));
            transform.position = position;
        }
        fireTimer -= deltaTime;
        if (fireTimer <= 0)
        {
            fireTimer = fireInterval;
            Vector2 direction = EnemyController.Instance.NearestEnemyPosition();
            BulletController.Instance.Fire(position, direction == Vector2.zero ? Vector2.up : direction, damage);
        }
        shield -= deltaTime;
        foreach (Enemy enemy in EnemyController.Instance.activeEnemies)
        {
            if (shield <= 0 && enemy.IsAlive() && Vector2.Distance(enemy.position, position) < enemy.Radius + radius)
            {
                GameController.Instance.GameOver(false);
                return;
            }
        }
    }
}
