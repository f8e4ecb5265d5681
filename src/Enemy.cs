/*
 * Moves one enemy by hand each step: UpdateEnemy shifts a stored position, copies it to the
 * transform and reports when the enemy is finished. Spacing comes from neighbours that
 * EnemyController supplies, and a push fades over time. Damage that empties health kills the enemy
 * once and leaves a power orb for PowerController. Init resets every piece of moving state so the
 * same object can start over.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pooled enemy: sinks at its speed (a boss stops at bossStopY), keeps apart from its
/// neighbours, drifts when pushed. It can be hit once it is inside GameBounds.
/// </summary>
public class Enemy : MonoBehaviour
{
    public const float bossStopY = 4.5f;
    public Vector2 position;
    public bool FixedPosition;
    public bool IsBoss;
    public float Radius = 0.5f;
    public float speed = 1.5f;
    public float currentHealth;
    public float healthMax;
    bool dead;
    Vector2 push;
    List<Enemy> neighbors = new List<Enemy>();

    public void Init(float health)
    {
        // Reset for reuse: full health, alive, no push, position read from the transform, and
        // animator speed back to 1, which undoes SlowDownAnimation.
        currentHealth = healthMax = health;
        dead = false;
        push = Vector2.zero;
        position = transform.position;
        GetComponent<Animator>().speed = 1;
    }

    public bool IsAlive()
    {
        // Alive also requires being below the top of GameBounds, so an enemy entering from above
        // can't be hit yet.
        return !dead && position.y < GameController.Instance.GameBounds.yMax;
    }

    public bool IsNotDead()
    {
        return !dead;
    }

    public bool UpdateEnemy(float deltaTime)
    {
        if (dead)
        {
            // The return value is true for a dead enemy, as it is for one that has fallen out of
            // the bottom.
            return true;
        }
        // A boss sinks only while above y 4.5, then holds.
        if (!IsBoss || position.y > bossStopY)
        {
            position += Vector2.down * speed * deltaTime;
        }
        if (!FixedPosition)
        {
            neighbors.Clear();
            // The last argument is (2 * Radius) squared, e.g. 1 for Radius 0.5.
            EnemyController.Instance.GetNeighbors(ref neighbors, 0, position, 4 * Radius * Radius);
            foreach (Enemy other in neighbors)
            {
                // Each neighbour moves this enemy directly away at one unit a second, so crowds
                // spread apart.
                position += (position - other.position).normalized * deltaTime;
            }
            position += push * deltaTime;
            // The push decays each step by 1 - 3 * deltaTime, which is 0.94 at 0.02 s; it is
            // clamped at 0 so a long step can't reverse it.
            push *= Mathf.Max(0, 1 - 3 * deltaTime);
        }
        transform.position = position;
        // Finished once fully below the bottom, meaning more than Radius under GameBounds.yMin.
        return position.y < GameController.Instance.GameBounds.yMin - Radius;
    }

    public void Damage(float damage)
    {
        currentHealth -= damage;
        // The !dead check means only the first killing hit drops an orb and checks for the boss.
        if (currentHealth <= 0 && !dead)
        {
            Die();
            PowerController.Instance.AddPower(position);
            if (IsBoss && EnemyController.Instance.BossCount() == 0)
            {
                EnemyController.Instance.IntoBoss(false);
            }
        }
    }

    public void Deadimmediately()
    {
        // Skips the orb drop and the boss check that Damage performs.
        Die();
    }

    void Die()
    {
        dead = true;
        FXController.Instance.Show("Explosion", position);
    }

    /// <summary>
    /// Pushed straight away from the player: force 0.5 starts it at 15 units a second.
    /// </summary>
    public void OnPush(float force)
    {
        push = (position - PlayerController.Instance.position).normalized * force * 30;
    }

    public void SlowDownAnimation()
    {
        // Stays at 0.2 until the next Init.
        GetComponent<Animator>().speed = 0.2f;
    }
}
