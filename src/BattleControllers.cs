/*
 * Runs the shooter's battle objects as plain data, stepped by a deltaTime passed in from outside,
 * except FX, which ages in its own Update. Bullets search EnemyController's active enemies and
 * damage the first one in reach. Orbs and power-ups are checked against PlayerController's
 * position, and a caught power-up starts a time-freeze buff in BuffController. Effects are taken
 * from ObjectPoolMgr by path and handed back once their FX reports dead. The controllers publish
 * themselves through a static set in Awake, so these lookups work only after the scene's objects
 * have woken.
 */
using System.Collections.Generic;
using UnityEngine;

public enum BuffType
{
    Buff_TimeFreezed
}

/// <summary>
/// Timed battle buffs, counted down in logic time.
/// </summary>
public class BuffController : MonoBehaviour
{
    public static BuffController Instance;
    /// <summary>
    /// Remaining seconds per buff type; entries are only counted down and never removed, so a
    /// finished buff stays with zero or negative time.
    /// </summary>
    Dictionary<BuffType, float> buffs = new Dictionary<BuffType, float>();
    private void Awake() { Instance = this; }

    public void AddBuff(BuffType type, float seconds)
    {
        // Replaces rather than extends: adding 5 seconds while 2 remain leaves 5, not 7.
        buffs[type] = seconds;
    }

    public bool HasBuff(BuffType type)
    {
        return buffs.TryGetValue(type, out float left) && left > 0;
    }

    public void UpdateBuff(float deltaTime)
    {
        // Loops over a copy of the keys because the loop writes to the dictionary.
        foreach (var type in new List<BuffType>(buffs.Keys))
        {
            buffs[type] -= deltaTime;
        }
    }
}

/// <summary>
/// Bullets as data: each moves, hits the first alive enemy within its Radius, or goes when it
/// leaves GameBounds.
/// </summary>
public class BulletController : MonoBehaviour
{
    public class Bullet
    {
        public Vector2 position, direction;
        public float damage;
    }

    public static BulletController Instance;
    /// <summary>
    /// Units per second; with a 0.02 s step, a bullet with a unit-length direction moves 0.6 units.
    /// </summary>
    public float speed = 30;
    public List<Bullet> bullets = new List<Bullet>();
    private void Awake() { Instance = this; }

    public void Fire(Vector2 position, Vector2 direction, float damage)
    {
        bullets.Add(new Bullet { position = position, direction = direction, damage = damage });
    }

    public void UpdateBullets(float deltaTime)
    {
        var enemies = EnemyController.Instance.activeEnemies;
        // Each bullet moves, then is removed if it hit something or is outside GameBounds, so
        // every bullet damages at most one enemy.
        bullets.RemoveAll(b =>
        {
            b.position += b.direction * speed * deltaTime;
            // Takes the first enemy in list order within that enemy's Radius; enemies still above
            // the top of GameBounds are not alive and can't be hit.
            Enemy hit = enemies.Find(e => e.IsAlive() && Vector2.Distance(e.position, b.position) < e.Radius);
            if (hit != null)
            {
                hit.Damage(b.damage);
            }
            return hit != null || !GameController.Instance.GameBounds.Contains(b.position);
        });
    }
}

/// <summary>
/// Power orbs: they sink slowly, drift to the player within attractRange and are collected on
/// touch.
/// </summary>
public class PowerController : MonoBehaviour
{
    public static PowerController Instance;
    public float attractRange = 3;
    public List<Vector2> powers = new List<Vector2>();
    private void Awake() { Instance = this; }

    public void AddPower(Vector2 position)
    {
        powers.Add(position);
    }

    public void UpdatePowers(float deltaTime)
    {
        var player = PlayerController.Instance;
        // Walks backwards so RemoveAt doesn't skip the next orb.
        for (int i = powers.Count - 1; i >= 0; i--)
        {
            // The distance is taken before the move, so both attraction and pickup use the old
            // position.
            float distance = Vector2.Distance(powers[i], player.position);
            // Within attractRange, the orb closes on the player at 10 units a second; otherwise it
            // sinks at 1 unit a second.
            powers[i] = distance < attractRange ? Vector2.MoveTowards(powers[i], player.position, 10 * deltaTime) : powers[i] + Vector2.down * deltaTime;
            // Picked up when the old distance is under 0.5; an orb that falls below the bottom of
            // GameBounds is dropped without being collected.
            if (distance < 0.5f)
            {
                powers.RemoveAt(i);
                player.CollectPower();
            }
            else if (powers[i].y < GameController.Instance.GameBounds.yMin)
            {
                powers.RemoveAt(i);
            }
        }
    }
}

/// <summary>
/// Falling power-ups; the player catches one for a time freeze of freezeTime.
/// </summary>
public class PowerUpController : MonoBehaviour
{
    public static PowerUpController Instance;
    public float freezeTime = 5;
    public List<Vector2> powerUps = new List<Vector2>();
    private void Awake() { Instance = this; }

    public void Drop(Vector2 position)
    {
        powerUps.Add(position);
    }

    public void UpdatePowerUps(float deltaTime)
    {
        for (int i = powerUps.Count - 1; i >= 0; i--)
        {
            // Falls at 6 units a second; within 1 unit of the player, it starts a freeze of
            // freezeTime, overwriting any freeze still running.
            powerUps[i] += Vector2.down * 6 * deltaTime;
            if (Vector2.Distance(powerUps[i], PlayerController.Instance.position) < 1)
            {
                BuffController.Instance.AddBuff(BuffType.Buff_TimeFreezed, freezeTime);
                powerUps.RemoveAt(i);
            }
            else if (powerUps[i].y < GameController.Instance.GameBounds.yMin)
            {
                powerUps.RemoveAt(i);
            }
        }
    }
}

/// <summary>
/// Named pooled effects that go back to the pool once their lifetime has passed.
/// </summary>
public class EffectController : MonoBehaviour
{
    public static EffectController Instance;
    List<FX> effects = new List<FX>();
    private void Awake() { Instance = this; }

    public void ShowEffect(string name, Vector3 position, string animation, Quaternion rotation, float scale)
    {
        // Pooled under the path FX_Path + name, so the first call loads the prefab from Resources
        // and later calls reuse recycled objects.
        GameObject obj = ObjectPoolMgr.Instance.Alloc(FXController.Instance.FX_Path + name, position, rotation);
        obj.transform.localScale = Vector3.one * scale;
        FX fx = obj.GetComponent<FX>();
        effects.Add(fx);
        // Play resets age, so a reused effect starts its lifetime again.
        fx.Play();
    }

    public void UpdateEffects(float deltaTime)
    {
        // Walks backwards so removing one effect doesn't skip the next.
        for (int i = effects.Count - 1; i >= 0; i--)
        {
            if (effects[i].IsDead())
            {
                ObjectPoolMgr.Instance.Recycle(effects[i].gameObject);
                effects.RemoveAt(i);
            }
        }
    }
}

/// <summary>
/// A pooled effect: plays its particles and is dead once it has played for lifeTime.
/// </summary>
public class FX : MonoBehaviour
{
    public float lifeTime = 0.5f;
    float age;

    private void Update()
    {
        // Age follows Time.deltaTime in Unity's Update, not the deltaTime given to UpdateEffects,
        // and it doesn't advance while the object is inactive in the pool.
        age += Time.deltaTime;
    }

    public bool IsDead()
    {
        return age >= lifeTime;
    }

    public void Play()
    {
        age = 0;
        // Needs a ParticleSystem on the same object, as GamePrefabs adds to each effect.
        GetComponent<ParticleSystem>().Play();
    }
}

/// <summary>
/// One pool per path (or prefab): Alloc reuses a recycled object or instantiates a new one;
/// Recycle deactivates the object and keeps it for the next Alloc.
/// </summary>
public class ObjectPoolMgr : MonoBehaviour
{
    public static ObjectPoolMgr Instance;
    /// <summary>
    /// pools is keyed by the prefab object or the path string; keys maps each instance created here
    /// back to its pool key.
    /// </summary>
    Dictionary<object, Stack<GameObject>> pools = new Dictionary<object, Stack<GameObject>>();
    Dictionary<GameObject, object> keys = new Dictionary<GameObject, object>();
    private void Awake() { Instance = this; }

    public GameObject Alloc(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent)
    {
        // The prefab is both pool key and source; a null parent means the pool's own transform.
        return Alloc(prefab, prefab, position, rotation, parent ?? transform);
    }

    public GameObject Alloc(string path, Vector3 position, Quaternion rotation)
    {
        // A path key with no prefab, so a new object is loaded from Resources by that path.
        return Alloc(path, null, position, rotation, transform);
    }

    GameObject Alloc(object key, GameObject prefab, Vector3 position, Quaternion rotation, Transform parent)
    {
        // A reused object gets the new parent and position but keeps its old rotation; only new
        // instances take the rotation argument.
        if (pools.TryGetValue(key, out var pool) && pool.Count > 0)
        {
            GameObject obj = pool.Pop();
            obj.transform.SetParent(parent);
            obj.transform.position = position;
            obj.SetActive(true);
            return obj;
        }
        GameObject created = Instantiate(prefab ?? Resources.Load<GameObject>((string)key), position, rotation, parent);
        // Only objects created here have a key, so Recycle throws KeyNotFoundException for any
        // other object.
        keys[created] = key;
        return created;
    }

    public void Recycle(GameObject obj)
    {
        obj.SetActive(false);
        // A pool's stack is made on the first recycle for its key.
        if (!pools.ContainsKey(keys[obj]))
        {
            pools[keys[obj]] = new Stack<GameObject>();
        }
        pools[keys[obj]].Push(obj);
    }
}

/// <summary>
/// Plays each clip through one shared AudioSource with PlayOneShot; the static is named instance,
/// in lowercase.
/// </summary>
public class AudioController : MonoBehaviour
{
    public static AudioController instance;
    public AudioSource source;
    public AudioClip push, revive;
    private void Awake() { instance = this; }

    public void PlayPush()
    {
        source.PlayOneShot(push);
    }

    public void PlayRevive()
    {
        source.PlayOneShot(revive);
    }
}
