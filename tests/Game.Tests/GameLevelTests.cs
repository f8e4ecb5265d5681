/*
 * Plays the fight scene. Load sets the playing level and mode, reloads GameScene and runs 0.1 s.
 * Hold moves and presses or releases the mouse at a world point mapped through the stub Camera.
 * Add spawns an enemy through EnemyController and gives it health. RunUntil steps 0.02 s frames
 * until a condition holds or 5000 frames (100 s) pass, then asserts the condition. The tests cover
 * set-up, difficulty tiers, health scaling, shooting, power orbs, freezing, the boss, win and lose
 * flows, pushes, neighbour lookups and effect pooling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MergeAirCraft;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GameLevelTests : SceneTest
{
    static GameController Game => GameController.Instance;
    static GameUI UI => GameUI.Instance;
    static List<Enemy> Enemies => EnemyController.Instance.activeEnemies;

    static void Load(int level, GameMode mode = GameMode.Normal)
    {
        SaveData.PlayerData.CurPlayingLevel = level;
        GameDontDestroy.instance.CurrentMode = mode;
        SceneManager.LoadScene("GameScene");
        Scenes.Run(0.1f);
    }

    static void Hold(float x, float y, bool held = true)
    {
        Input.SetMouse(Camera.main.WorldToScreenPoint(new Vector3(x, y)), held);
    }

    static void RunUntil(Func<bool> done)
    {
        for (int i = 0; i < 5000 && !done(); i++)
        {
            EngineLoop.Step(0.02f);
        }
        // Checked again after the loop, so running out of frames fails the test instead of passing
        // silently.
        Assert.True(done());
    }

    /// <summary>
    /// The default health of 1e6 keeps an added enemy alive through the player's shots unless a
    /// test damages it on purpose.
    /// </summary>
    static Enemy Add(string prefab, float x, float y, float health = 1e6f)
    {
        var enemy = EnemyController.Instance.AddEnemy(prefab, new Vector3(x, y), Quaternion.identity).GetComponent<Enemy>();
        enemy.Init(health);
        return enemy;
    }

    [Fact]
    public void SetUpFollowsLevelModeAndSeed()
    {
        SaveData.PlayerData.CurUsingAirCraftIndex = 3;
        Load(1);
        Assert.Equal(new Color(0, 0.52f, 1f), Game.bg.color);
        Assert.Equal("Level 1", UI.levelText.text);
        // Aircraft index 3 is expected to give 130 damage, compared to three decimal places.
        Assert.Equal(130, PlayerController.Instance.damage, 3);
        Assert.Equal(Tutorials.tutorial_firstgame, Tutorials.tutorial);
        Scenes.Run(1);
        // While the first-game tutorial shows, no enemies spawn until the mouse is held. Holding
        // ends the tutorial and spawning begins.
        Assert.Empty(Enemies);
        Hold(0, -6);
        Scenes.Run(1);
        Assert.Equal("", Tutorials.tutorial);
        Assert.NotEmpty(Enemies);

        Load(3);
        // Level 3 starts with 65 power orbs and the power tutorial.
        Assert.Equal(65, PowerController.Instance.powers.Count);
        Assert.Equal(Tutorials.tutorial_power, Tutorials.tutorial);

        for (int seed = 1; seed < 4; seed++)
        {
            SaveData.CurrentRandomSeed = seed;
            Load(15);
            Assert.Equal(new Color(224f / 255, 75f / 255, 121f / 255), Game.bg.color);
            var kits = KitSpawner.Instance.kits;
            Load(15);
            // For each seed from 1 to 3, loading level 15 twice must give the same kits and always
            // the same background colour.
            Assert.Equal(kits, KitSpawner.Instance.kits);
        }
    }

    [Theory]
    [InlineData(1, 0)]
    [InlineData(10, 4)]
    [InlineData(11, 5)]
    [InlineData(21, 6)]
    [InlineData(51, 9)]
    public void TierByLevel(int level, int tier)
    {
        Load(level);
        // Tiers by level: 1 gives 0, 10 gives 4, 11 gives 5, 21 gives 6, 51 gives 9. The private
        // currentDifficulty field is read through Scenes.Get.
        Assert.Equal((ObsKitDifficulty)tier, Scenes.Get(Game, "currentDifficulty"));
    }

    [Fact]
    public void HealthByMode()
    {
        Load(5);
        Assert.Equal(1.4f, Game.GetEnemyHealthMultiplier(), 3);
        // In normal mode at level 5 the multiplier is 1.4, ExcuteHealth(10, 20) gives 98 and the
        // first enemy spawns with 280 health.
        Assert.Equal(98, Game.ExcuteHealth(10, 20), 3);
        Hold(0, -6);
        RunUntil(() => Enemies.Count > 0);
        Assert.Equal(280, Enemies[0].healthMax, 3);

        SaveData.PlayerData.CurPlayerMaxLevel = 4;
        Load(5, GameMode.Challenge);
        // The same call in challenge mode gives 40, and the waves and level name come from the
        // special level that DailyChallenge.PlayingSpecialLevelIndex points to.
        Assert.Equal(40, Game.ExcuteHealth(10, 20), 3);
        Assert.Equal(0, KitSpawner.Instance.LevelType);
        var special = KitController.Instance.specialLevels[DailyChallenge.PlayingSpecialLevelIndex()];
        Assert.Equal(special.levelWaves, KitSpawner.Instance.kits);
        Assert.Equal(special.levelName, UI.levelText.text);
    }

    [Fact]
    public void FightControlsShootsAndFreezes()
    {
        Load(2);
        var player = PlayerController.Instance;
        Hold(1, -6);
        Scenes.Run(1);
        Assert.True(player.position == new Vector2(1, -6));
        Assert.False(UI.pausePanel.activeSelf);
        // After a second held at (1, -6), the player sits exactly there, the pause panel stays
        // hidden and the progress bar reads one third.
        Assert.Equal(1 / 3f, UI.progressBar.localScale.x, 3);
        RunUntil(() => PowerController.Instance.powers.Count > 0);
        Assert.All(Enemies, e => Assert.True(e.IsNotDead()));

        Hold(1, -6, false);
        Scenes.Run(0.5f);
        Assert.True(UI.pausePanel.activeSelf);
        var enemy = Add("Enemy_1", -3, 0);
        EngineLoop.Step(0.02f);
        // With the pause panel up, the added enemy still moves down in one 0.02 s step, but by
        // only 0.001 to 0.005.
        Assert.InRange(enemy.position.y, -0.005f, -0.001f);

        Hold(1, -6);
        PowerController.Instance.powers.Clear();
        float before = player.PowerProgress();
        for (int orbs = 10; orbs <= 20; orbs += 10)
        {
            for (int i = 0; i < 10; i++)
            {
                PowerController.Instance.AddPower(player.position);
            }
            EngineLoop.Step(0.02f);
            // Every 10 orbs add half a bar and the bar wraps at 1. From 0.3, for example, 10 orbs
            // give 0.8 and 20 give (0.3 + 1) % 1 = 0.3. Filling it once yields exactly one
            // power-up.
            Assert.Equal((before + orbs / 20f) % 1, UI.powerBar.localScale.x, 3);
        }
        Assert.Single(PowerUpController.Instance.powerUps);
        RunUntil(() => BuffController.Instance.HasBuff(BuffType.Buff_TimeFreezed));
        float y = enemy.position.y;
        EngineLoop.Step(0.02f);
        // Under the freeze buff an enemy moves 0.002 × speed per 0.02 s step.
        Assert.Equal(y - 0.002f * enemy.speed, enemy.position.y, 4);
    }

    [Fact]
    public void BossLevelBreaksOnBossDeath()
    {
        Load(5);
        Hold(0, -6);
        RunUntil(() => UI.bossHealth.activeSelf);
        var boss = Enemies.Single(e => e.IsBoss);
        var other = Add("Enemy_4", 3, 0);
        // Killing the boss must also kill the other enemy, show the break banner and hide the boss
        // health.
        boss.Damage(boss.currentHealth);
        Scenes.Run(0.5f);
        Assert.True(UI.bossBreak.activeSelf);
        Assert.False(UI.bossHealth.activeSelf);
        Assert.False(other.IsNotDead());
    }

    [Fact]
    public void BossHealthIsSummed()
    {
        Load(2);
        Add("Boss", -2, 0, 100).Damage(70);
        Add("Boss", 2, 0, 100).Damage(50);
        EnemyController.Instance.UpdateEnemies(0);
        // Health left is (100 − 70) + (100 − 50) = 80 of 200, so 0.4. UpdateEnemies(0) refreshes
        // the total first.
        Assert.Equal(0.4f, EnemyController.Instance.GetBossHealth(), 3);
    }

    [Fact]
    public void WinRaisesLevelAndGoesHome()
    {
        SaveData.PlayerData.CurPlayerMaxLevel = 6;
        Load(1);
        Hold(0, -6);
        RunUntil(() => UI.gameOverPanel.activeSelf);
        Assert.Equal("Victory", UI.resultText.text);
        // The win raises the playing level to 2, sets the seed to 1, resets the time scale and
        // holds one break-records box.
        Assert.Equal((2, 1, 1f, 1), (SaveData.PlayerData.CurPlayingLevel, SaveData.CurrentRandomSeed, Time.timeScale, SaveData.BreakRecordsRewardDropAmount));
        Assert.True(Tutorials.IsPassed(Tutorials.tutorial_firstgame));
        UI.OnClickHome();
        Scenes.Run(0.1f);
        Assert.Equal((2, 1), (GridManager.Instance.Grids.Count, SaveData.BreakRecordsRewardDropAmount));
        Scenes.Tap(AirPort.Instance.Seats[0]);
        Scenes.Drag(AirPort.Instance.Seats[0], AirPort.Instance.Seats[1]);
        Scenes.Run(0.1f);
        // After the tap and merge, the held box lands as a level-3 package beside the merged
        // level-2 craft, and the counter drops to 0.
        Assert.Equal("Package3 AirCraft2", string.Join(" ", GridManager.Instance.Grids.Select(g => $"{g.M_ContentType}{g.ContentLevel}")));
        Assert.Equal(0, SaveData.BreakRecordsRewardDropAmount);

        Load(2, GameMode.Challenge);
        Hold(0, -6);
        RunUntil(() => UI.gameOverPanel.activeSelf);
        // A challenge win leaves the playing level at 2 and moves only CurSpecialLevel, with no
        // reward box.
        Assert.Equal((2, 1, 0), (SaveData.PlayerData.CurPlayingLevel, SaveData.PlayerData.CurSpecialLevel, SaveData.BreakRecordsRewardDropAmount));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void LoseOffersContinueOnce(bool giveUp)
    {
        Load(50);
        Hold(0, -6);
        RunUntil(() => UI.continuePanel.activeSelf);
        if (giveUp)
        {
            UI.OnClickGiveUp();
        }
        else
        {
            UI.OnClickRevive();
            Assert.False(UI.continuePanel.activeSelf);
            Scenes.Run(0.2f);
            // After a revive, every enemy that is not fixed must be at least 2 units from the
            // player.
            Assert.DoesNotContain(Enemies, e => !e.FixedPosition && Vector2.Distance(e.position, PlayerController.Instance.position) < 2);
            // The stub AudioSource only records clips, so playing the revive sound shows up in
            // played.
            Assert.Contains(AudioController.instance.revive, AudioController.instance.source.played);
        }
        RunUntil(() => UI.gameOverPanel.activeSelf);
        Assert.Equal("Defeat", UI.resultText.text);
        Assert.False(PlayerController.Instance.model.activeSelf);
        Assert.True(Context.RecentlyLoseGame);
        Assert.Equal(0, SaveData.BreakRecordsRewardDropAmount);
    }

    [Fact]
    public void PushReachesSixUnitsAndNotFixed()
    {
        Load(2);
        Hold(0, -6);
        var near = Add("Enemy_1", 0, -1);
        var far = Add("Enemy_1", 3, -6 + 6.5f);
        var boss = Add("Boss", -3, -4);
        Game.ContinueGame();
        EngineLoop.Step(0.02f);
        // The player is at (0, -6). near is 5 units away and gets pushed up. far is √(3² + 6.5²) ≈
        // 7.2 units away, past the reach of six, and must not move up. The boss keeps y = -4.
        Assert.True(near.position.y > -1);
        Assert.True(far.position.y < 0.5f);
        Assert.Equal(-4, boss.position.y);
    }

    [Fact]
    public void NeighboursStopAtFour()
    {
        Load(2);
        for (int i = 0; i < 6; i++)
        {
            Add("Enemy_1", 0, 0);
        }
        var list = new List<Enemy>();
        EnemyController.Instance.GetNeighbors(ref list, 0, Vector2.zero, 1);
        // Six enemies share the point, but the lookup returns at most four. Removing two and
        // querying again with the same list gives four again.
        Assert.Equal(4, list.Count);
        list.RemoveRange(0, 2);
        EnemyController.Instance.GetNeighbors(ref list, 0, Vector2.zero, 1);
        Assert.Equal(4, list.Count);
    }

    [Fact]
    public void EffectsGoBackToThePool()
    {
        Load(2);
        var fx = FXController.Instance.Show("Explosion", Vector3.zero);
        EffectController.Instance.ShowEffect("PushEffect", Vector3.zero, "animation", Quaternion.identity, 1.3f);
        var push = ObjectPoolMgr.Instance.transform.Find("PushEffect").gameObject;
        Assert.True(fx.activeSelf && push.activeSelf);
        Scenes.Run(1);
        // After a second both effects are inactive, and the next Show of "Explosion" hands back
        // the same object, active again.
        Assert.False(fx.activeSelf || push.activeSelf);
        Assert.Same(fx, FXController.Instance.Show("Explosion", Vector3.zero));
        Assert.True(fx.activeSelf);
    }
}
