/*
 * Runs one level. SetGame reads save data, picks a difficulty tier and a health multiplier,
 * configures the player and the spawner, and sets up the tutorial hooks. Each frame, Update eases
 * a slow-motion factor and calls UpdateLogic with a fixed step scaled by that factor; UpdateLogic
 * updates the subsystems in order and checks for a win. GameOver stops gameplay updates and runs a
 * coroutine that either reports success or offers one continue before the final screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class GameController : MonoBehaviour
{
    public static GameController Instance;
    /// <summary>
    /// Rect(x, y, width, height): spans x from -4.5 to 4.5 and y from -8.5 to 8.5.
    /// </summary>
    public Rect GameBounds = new Rect(-4.5f, -8.5f, 9, 17);
    public SpriteRenderer bg;
    [Header("关卡")]
    [Min(1)]
    public int level = 1;
    [Header("玩家等级")]
    [Min(1)]
    public int playerLevel = 1;
    [Header("载具等级")]
    [Min(1)]
    public int aircraftLevel = 1;

    private int levelArrayCount = 10;

    float slowValue = 1f;
    public GameUI gameUI;

    bool gameOver;
    float levelPorgress;

    bool isContinued = false;
    float slowSpeed;
    
    float healthMultiplier;

    ObsKitDifficulty currentDifficulty;
    private System.Action OnPassCurLv;
    private void Awake() {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void Start() {
        SetGame();
    }

    public void SetProgress(float progress)
    {
        levelPorgress = progress;
        gameUI.UpdateProgress(levelPorgress);
    }
    public void SetGame()
    {
        if (GameDontDestroy.instance.CurrentMode == GameMode.Normal)
        {
           bg.color = new Color(0,0.52f,1f); 
        }
        else if (GameDontDestroy.instance.CurrentMode == GameMode.Challenge)
        {
            bg.color = new Color(0.145098f, 0.8313726f, 0.8313726f);
        }

        isContinued = false;
        level = SaveData.PlayerData.CurPlayingLevel;
        playerLevel = SaveData.PlayerData.CurPlayerMaxLevel;
        aircraftLevel = SaveData.PlayerData.CurUsingAirCraftIndex+1;
        // Every fifth level gets its own background colour, overriding the mode colour.
        if (level%5 == 0)
        {
            bg.color = new Color(224f/255,75f/255,121f/255);
        }
        // Levels 1–10 map two per tier (3–4 → 1, 9–10 → 4). Above 10, ten levels map to each tier
        // starting at 5 (11–20 → 5, 41–50 → 8), capped at 9 from level 51.
        if (level<=10)
        {
            int _level = (level - 1)/2>=10?9: (level - 1) / 2;
            currentDifficulty = (ObsKitDifficulty)_level;
        }
        else
        {
            int _level = (level - 1)/10 + 4 >= 10 ?9: (level - 1) / 10 + 4;
            currentDifficulty = (ObsKitDifficulty)(_level);
        }
        healthMultiplier = FormulaVariable.instance.GetHealthMultiplier(level);
        // # 关卡设置基本操作
        PlayerController.Instance.SetGame(aircraftLevel);
        KitSpawner.Instance.SetGame(currentDifficulty, level);
        if (level == 1 && !Tutorials.IsPassed(Tutorials.tutorial_firstgame))
        {
            
            Tutorials.Instance.Show(Tutorials.tutorial_firstgame);
            OnPassCurLv = () =>
            {
                Tutorials.Instance.Finish(Tutorials.tutorial_firstgame);
            };
        }
        else if (level == 3)
        {
            // Scatters 65 power pickups around (0, -2), with offsets scaled by 4.
            for (int i = 0; i < 65; i++)
            {
                PowerController.Instance.AddPower(Vector2.down * 2f + Helper.InsideUnitCircle() * 4f);
            }
            Tutorials.Instance.Show(Tutorials.tutorial_power);
            OnPassCurLv = () =>
            {
                Tutorials.Instance.Finish(Tutorials.tutorial_power);
            };
        }
        gameUI.Init();
    }

    void Update()
    {
        if (PlayerController.Instance.IsInControl())
        {
            // Eases toward full speed over 0.2 s while the player is in control, and toward 0.1
            // over 0.1 s otherwise.
            slowValue = Mathf.SmoothDamp(slowValue, 1, ref slowSpeed, 0.2f);
        }
        else
        {
            slowValue = Mathf.SmoothDamp(slowValue, 0.1f, ref slowSpeed, 0.1f);
        }
        // Maps slowValue 1 → 1 and 0.2 → 0; at the 0.1 floor it becomes -0.125.
        GameUI.Instance.ShowPauseUI((slowValue - 0.2f)/ 0.8f,PlayerController.Instance.IsInControl());
        // Uses a fixed 0.016 step, not Time.deltaTime, so logic speed follows slowValue rather
        // than the frame rate.
        UpdateLogic(0.016f * slowValue);
    }

    public void UpdateLogic(float _deltaTime)
    {
        // While Tutorials.tutorial holds any text, nothing updates.
        if (!Tutorials.tutorial.Equals(string.Empty))
        {
            return;
        }
        BulletController.Instance.UpdateBullets(_deltaTime);
        EffectController.Instance.UpdateEffects(_deltaTime);
        FXController.Instance.UpdateEffects(_deltaTime);
        PowerController.Instance.UpdatePowers(_deltaTime);
        
        // After game over, bullets, effects and powers keep updating, but buffs, the player,
        // enemies, spawning and power-ups stop.
        if (gameOver)
        {
            return;
        }
        // Buffs are updated before enemies, which read the time-freeze buff in the same step.
        BuffController.Instance.UpdateBuff(_deltaTime);
        PlayerController.Instance.UpdatePlayer(_deltaTime);
        EnemyController.Instance.UpdateEnemies(_deltaTime);
        KitSpawner.Instance.UpdateSpawn(_deltaTime);
        PowerUpController.Instance.UpdatePowerUps(_deltaTime);

        gameUI.UpdatePowerProgress(PlayerController.Instance.PowerProgress());
        CheckGameOver();
        // Pressing E takes the same win path as CheckGameOver.
        if (Input.GetKeyDown(KeyCode.E))
        {
            SetProgress(1);
            GameOver(true);
            if (GameDontDestroy.instance.CurrentMode == GameMode.Challenge)
            {
                SaveData.PlayerData.CurSpecialLevel++;
            }
        }

    }
    void CheckGameOver()
    {
        //首先是怪物全部消灭
        //其次是池已经为空
        if (KitSpawner.Instance.IsSpawnDone() && EnemyController.Instance.activeEnemies.Count == 0)
        {
            SetProgress(1);
            GameOver(true);
            if (GameDontDestroy.instance.CurrentMode == GameMode.Challenge)
            {
                SaveData.PlayerData.CurSpecialLevel++;
            }
        }
    }

    public float GetEnemyHealthMultiplier()
    {
        return healthMultiplier;
    }

    /// <summary>
    /// Challenge: max player level × coefficient × challenge multiplier + n. Normal, for example
    /// level 4, coefficient 10, n 5 and multiplier 1.5: (40 + 5) × 1.5 = 67.5.
    /// </summary>
    public float ExcuteHealth(float coefficient, float n)
    {
        if (GameDontDestroy.instance.CurrentMode == GameMode.Challenge)
        {
            return SaveData.PlayerData.CurPlayerMaxLevel*coefficient*FormulaVariable.instance.EnemyChallengeHealthMultiplier + n;
        }
        else
        {
            return ((level*coefficient)+n)*healthMultiplier;
        }
    }
    
    

    public void GameOver(bool success)
    {
        gameOver = true;
        EnemyController.Instance.SlowDownAnimation();
        
        StartCoroutine(ExcuteGameOver(success));
    }
    IEnumerator ExcuteGameOver(bool success)
    {
        // Scaled time runs at 0.7 for the sequence; the waits use real time so they are not
        // stretched, and the scale returns to 1 at the end.
        Time.timeScale = 0.7f;
        if (success)
        {
            SaveData.StopDirectlyLoadLv1();
            if (GameDontDestroy.instance.CurrentMode == GameMode.Normal)
            {
                SaveData.CurrentRandomSeed++;
            }
            // Normal levels with LevelType 1 wait 3.5 s before the result screen; all others wait
            // 1.5 s.
            if (GameDontDestroy.instance.CurrentMode == GameMode.Normal && KitSpawner.Instance.LevelType==1)
            {
                yield return new WaitForSecondsRealtime(3.5f);
            }
            else
            {
                yield return new WaitForSecondsRealtime(1.5f);
            }
            gameUI.ShowGameOver(success);
            OnPassCurLv?.Invoke();
        }
        else if(!isContinued)
        {
            yield return new WaitForSecondsRealtime(1.5f);
            gameUI.ShowContinue();
            isContinued = true;
        }
        else
        {
            PlayerController.Instance.ShowDead();
            yield return new WaitForSecondsRealtime(1f);
            gameUI.ShowGameOver(success);
        }
        Time.timeScale = 1f;
    }

    public bool Continued() {
        return isContinued;
    }
    public void ContinueGame() {
        isContinued = true;
        // Clearing gameOver lets UpdateLogic resume full updates; enemies within 6 units of the
        // player are pushed away.
        gameOver = false;
        AudioController.instance.PlayRevive();
        AudioController.instance.PlayPush();
        EnemyController.Instance.PushEnemys(6f,PlayerController.Instance.position);
        PlayerController.Instance.ContinueGame();
    }
}
