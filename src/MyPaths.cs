using UnityEngine;
using Pathfinding;
public class MyPaths : MonoBehaviour
{
    AIPath aiPath;
    EnemyBasics enemyBasics;
    EnemyShoot enemyShoot;
    public float enemySpeed = 1f; // make this public or private aslong as it has some sort of default value
    [SerializeField]
    GameObject enemyParent;
    [SerializeField]
    GameObject enemy;

    // Awake runs when the pool makes the enemy, before RoundManager gives it the round's speed
    void Awake()
    {
        enemyBasics = enemy.GetComponent<EnemyBasics>();
        enemyShoot = enemyParent.GetComponent<EnemyShoot>();
        aiPath = GetComponent<AIPath>();
        // Max speed is applied once here as the default; the round's speed set at spawn is kept, and
        // Update stops the enemy while enemySpeed is 0.
        aiPath.maxSpeed = enemySpeed;
    }

    // Update is called once per frame
    void Update()
    {
        if (enemyBasics.breakWindow || enemyShoot.isVomit) // if window is broken or vomiting speed changes, may break the enemy because it changes basesd se other wise its one use charge only
        {
            // Speed is 0 while the window is broken or the enemy is vomiting, and 1 otherwise; the
            // two checks cover every case.
            enemySpeed = 0;
        }
        if (!enemyBasics.breakWindow && !enemyShoot.isVomit)
        {
            enemySpeed = 1;
        }
        aiPath.isStopped = enemySpeed == 0;
    }
}
