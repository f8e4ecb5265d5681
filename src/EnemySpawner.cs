/*
 * SetEnemy stores an enemy unit, a 2D position and a time value in this component's private
 * fields.
 */
using UnityEngine;

public class EnemySpawner : MonoBehaviour
{
    string[] types = {"Enemy_1","Enemy_2","Enemy_3","Enemy_4"};
    public EnemysKit kit;
    bool hasSpawned = false;
    float timer;
    EnemyUnit unit;
    Vector2 position;
    public void SetEnemy(EnemyUnit u, Vector2 p, float time)
    {
        unit = u;
        position = p;
        timer = time;
    }
}
