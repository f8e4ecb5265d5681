// The game scene's part of the host: the shooter level's objects and its enemy and effect prefabs.
using UnityEngine;

public static partial class Scenes
{
    static partial void GamePrefabs()
    {
        // Radius grows by 0.1 and speed drops by 0.2 per step: Enemy_1 gets 0.5 and 1.7, and
        // Enemy_4 gets 0.8 and 1.1.
        for (int i = 1; i <= 4; i++)
        {
            EnemyPrefab("Enemy_" + i, 0.4f + 0.1f * i, 1.9f - 0.2f * i, false);
        }
        // The boss is the one prefab with IsBoss and FixedPosition both true, so it skips
        // neighbour spacing and pushes.
        EnemyPrefab("Boss", 1.2f, 1.2f, true);
        foreach (var name in new[] { "Explosion", "PushEffect" })
        {
            var fx = Add<FX>(Prefabs, name);
            fx.gameObject.AddComponent<ParticleSystem>();
            // Registered as Effects/Explosion and Effects/PushEffect; FX.Play needs the
            // ParticleSystem added above.
            Resources.Register("Effects/" + name, fx.gameObject);
        }
    }

    static void EnemyPrefab(string name, float radius, float speed, bool boss)
    {
        var enemy = Add<Enemy>(Prefabs, name);
        // Enemy.Init and SlowDownAnimation both fetch an Animator, so every enemy prefab needs
        // one.
        enemy.gameObject.AddComponent<Animator>();
        enemy.Radius = radius;
        enemy.speed = speed;
        // A chained assignment: both flags take the boss value.
        enemy.IsBoss = enemy.FixedPosition = boss;
        Resources.Register("Enemies/" + name, enemy.gameObject);
    }

    static partial void Game(GameObject scene)
    {
        var game = Add<GameController>(scene, "GameController");
        game.bg = Add<SpriteRenderer>(scene, "Background");
        game.gameUI = Add<GameUI>(scene, "GameUI");
        Add<EnemyController>(scene, "EnemyController");
        Add<FXController>(scene, "FXController");
        Add<KitSpawner>(scene, "KitSpawner");
        Add<PlayerController>(scene, "Player");
        Add<BulletController>(scene, "BulletController");
        Add<PowerController>(scene, "PowerController");
        Add<PowerUpController>(scene, "PowerUpController");
        Add<BuffController>(scene, "BuffController");
        Add<EffectController>(scene, "EffectController");
        Add<ObjectPoolMgr>(scene, "ObjectPoolMgr");
        var audio = Add<AudioController>(scene, "AudioController");
        // The clips are named empty AudioClips, so PlayPush and PlayRevive have something to pass
        // to PlayOneShot.
        audio.source = audio.gameObject.AddComponent<AudioSource>();
        audio.push = new AudioClip { name = "push" };
        audio.revive = new AudioClip { name = "revive" };
    }
}
