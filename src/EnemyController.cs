/*
 * Tracks every live enemy in one list, spawns them from the object pool and advances them each
 * logic step. AddEnemy appends a pooled instance; UpdateEnemies, called once per step, updates
 * each enemy, recycles the finished ones and turns the living bosses' health into a ratio that
 * GetBossHealth returns. The remaining methods scan the same list for area damage, knockback,
 * targeting, neighbour and boss queries, so each entry must match a live pooled object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class EnemyController : MonoBehaviour
{
    /// <summary>
    /// Set only by the first Awake; later controllers leave it unchanged.
    /// </summary>
    public static EnemyController Instance;
    public List<Enemy> activeEnemies = new List<Enemy>();

    private bool inBossBattle;
    private float bossHealth;
    
    void Awake() {
        if(Instance == null)
        {
            Instance = this;
            Debug.Log("awake enemycontroller");
        }
    }
    public void SlowDownAnimation()
    {
        int _count = activeEnemies.Count;
        for (int i = 0; i < _count; i++)
        {
            activeEnemies[i].SlowDownAnimation();
        }
    }
    public void IntoBoss(bool _isIn){
        inBossBattle = _isIn;
        GameUI.Instance.ShowBOSSHealth(_isIn);
        // Only leaving a boss fight in Normal mode clears the remaining regular enemies.
        if (!_isIn&&GameDontDestroy.instance.CurrentMode == GameMode.Normal)
        {
            GameUI.Instance.ShowBossBreak();
            StartCoroutine(KillAllEnemies());
        }
        
    }

    IEnumerator KillAllEnemies(){
        // Real-time wait, so Time.timeScale does not change it; bosses are spared and the list
        // itself is left unchanged here.
        yield return new WaitForSecondsRealtime(0.3f);
        int _count = activeEnemies.Count;
        for (int i = 0; i < _count; i++)
        {
            Enemy _enemy = activeEnemies[i];
            if (_enemy.IsNotDead()&&!_enemy.IsBoss)
                {
                    _enemy.Deadimmediately();
                    
                }
        }

    }
    public GameObject AddEnemy(string _name, Vector3 _p, Quaternion _q)
    {
        GameObject _enemyObj = ObjectPoolMgr.Instance.Alloc("Enemies/"+_name, _p, _q);

        //Keep track of active enemies
        Enemy _enemy = _enemyObj.GetComponent<Enemy>();
        activeEnemies.Add(_enemy);
        return _enemyObj;
    }

    public void UpdateEnemies(float _deltaTime)
    {
        float _enemyDeltaTime = _deltaTime;
        if (BuffController.Instance.HasBuff(BuffType.Buff_TimeFreezed))
        {
            // Time freeze slows enemies rather than stopping them: a fixed 0.002 step replaces
            // _deltaTime.
            _enemyDeltaTime = 0.002f;
        }
        int _count = activeEnemies.Count;
        float _maxHealth = 0;
        float _curHealth = 0;
        for (int i = 0; i < _count; i++)
        {
            Enemy _enemy = activeEnemies[i];
            // Health is summed over living bosses: bosses at 30/100 and 50/200 give 80/300 ≈ 0.27.
            if (_enemy.IsBoss&&_enemy.IsAlive())
            {
                _curHealth += _enemy.currentHealth;
                _maxHealth += _enemy.healthMax;
            }
            bool _remove = _enemy.UpdateEnemy(_enemyDeltaTime);
            if (_remove)
            {
                KillEnemy(_enemy, i);
                // RemoveAt shifts later entries down, so the index and the count step back to
                // visit the element that moved into slot i.
                i--;
                _count--;
            }
        }
        // With no living boss, the last ratio is kept rather than reset.
        if (_maxHealth > 0)
        {
            bossHealth = _curHealth / _maxHealth;
        }
    }

    public void PushEnemys(float range, Vector2 position)
    {
        EffectController.Instance.ShowEffect("PushEffect",position,"animation",Quaternion.identity,1.3f);
        int _count = activeEnemies.Count;
        for (int i = 0; i < _count; i++)
        {
            Enemy _enemy = activeEnemies[i];
            // FixedPosition enemies are never pushed.
            if (_enemy.IsAlive()&&!_enemy.FixedPosition&& Vector2.Distance(activeEnemies[i].position, position) < range)
            {
                activeEnemies[i].OnPush(0.5f);
            }
        }
    }

    public void DamageRangeEnemys(float _range, Vector2 _p, float _damage)
    {
        int _count = activeEnemies.Count;
        for (int i = 0; i < _count; i++)
        {
            Enemy _enemy = activeEnemies[i];
            // Radius is subtracted so any overlap counts: with range 2, a centre 2.5 away and
            // radius 0.6, the result is 1.9 < 2, a hit.
            if (_enemy.IsAlive()&& Vector2.Distance(activeEnemies[i].position, _p)-_enemy.Radius < _range)
            {
                _enemy.Damage(_damage);
            }
        }
     }

    /// <summary>
    /// _listIndex must be the enemy's current slot, or another entry is removed.
    /// </summary>
    public void KillEnemy(Enemy _enemy, int _listIndex)
    {
        ObjectPoolMgr.Instance.Recycle(_enemy.gameObject);
        activeEnemies.RemoveAt(_listIndex);
    }

    public bool HasBoss(){
        for (int i = 0; i < activeEnemies.Count; i++)
        {
            if (activeEnemies[i].IsBoss)
            {
                return true;
            }
        }
        return false;
    }

    public int BossCount(){
        int _count = 0;
        for (int i = 0; i < activeEnemies.Count; i++)
        {
            if (activeEnemies[i].IsBoss && activeEnemies[i].IsNotDead())
            {
                _count++;
            }
        }
        return _count;
    }

    public float GetBossHealth(){
        return bossHealth;
    }

    public void ClearAllEnemies()
    {
        // Destroys the objects instead of recycling them to the pool, then empties the list.
        for (int i = activeEnemies.Count - 1; i >= 0; i--)
        {
            Destroy(activeEnemies[i].gameObject);
        }
        activeEnemies.Clear();
    }

    /// <summary>
    /// Returns the unit direction from the player to the closest living enemy within 20 units, not
    /// its position, or Vector2.zero if none qualifies; on equal distance the later enemy wins.
    /// </summary>
    public Vector2 NearestEnemyPosition()
    {
        int _count = activeEnemies.Count;
        float _distance = 20f;
        Vector2 position = Vector2.zero;
        Vector2 playerPosition = PlayerController.Instance.position;
        for (int i = 0; i < _count; i++)
        {
            float _newDistance = Vector2.Distance(activeEnemies[i].position, playerPosition);
            if (_newDistance <= _distance)
            {
                if (activeEnemies[i].IsAlive())
                {
                    _distance = _newDistance;
                    position = (activeEnemies[i].position - playerPosition).normalized;
                }
            }
        }
        return position;
    }

    /// <summary>
    /// _distance is compared with a squared length, so radius 2 means passing 4. Matches are
    /// appended to the caller's list, and the search stops once the list holds 4 or more entries,
    /// prior entries included.
    /// </summary>
    public void GetNeighbors(ref List<Enemy> neighbors, int _index, Vector2 _position, float _distance)
    {
        //Find the neighbours of _index enemy
        int _count = activeEnemies.Count;
        for (int i = 0; i < _count; i++)
        {
            if (activeEnemies[i].IsAlive())
            {
                //Distance
                if ((_position - activeEnemies[i].position).sqrMagnitude < _distance)
                {
                    //Add as valid neighbours
                    neighbors.Add(activeEnemies[i]);
                    if (neighbors.Count > 3)
                    {
                        //Those neighbours are enough, no need to search further.
                        return;
                    }
                }
            }
        }
    }
}
