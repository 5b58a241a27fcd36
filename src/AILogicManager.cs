using UnityEngine;
using AI_Logic;           // For EnemyPool

/// <summary>
/// Manages AI logic for an enemy:
/// • Dead body spawn from pool
/// • Returns this enemy instance to its pool
/// Assumes EnemyPool.Instance is already initialized in its own Awake().
/// </summary>
public class AILogicManager : MonoBehaviour
{
    [Header("Pooling Tags - Set these in the Inspector on each enemy prefab")]
    public string myEnemyPoolTag    = "Zombie"; // the pool tag for THIS instance
    public string myDeadBodyPoolTag = "DeadBody2";

    public Transform deadTransform;   // transform used to determine dead body pose
    public bool testSpawn;            // inspector toggle for manual spawn test

    // Update is called once per frame
    void Update()
    {
        // Inspector testing only
        if (testSpawn)
        {
            // Clearing the flag right away means one toggle runs the death path exactly once.
            SpawnDeadBodyAndReturnToPool();
            testSpawn = false;
        }
    }

    // Call on enemy death
    public void OnEnemyDeath()
    {
        SpawnDeadBodyAndReturnToPool();
    }

    /// <summary>
    /// The body's position and rotation are read before this enemy goes back to its pool. When
    /// deadTransform is unset, this transform is used instead.
    /// </summary>
    private void SpawnDeadBodyAndReturnToPool()
    {
        // ─── 1) SPAWN DEAD BODY ───
        Vector3    spawnPos = deadTransform != null
                              ? deadTransform.position
                              : transform.position;
        Quaternion spawnRot = deadTransform != null
                              ? deadTransform.rotation
                              : transform.rotation;

        // Note: "DeadBody" is a preset tag (like "Player" or "Enemy"). Our pool tags are custom.
        var deadGO = EnemyPool.Instance.SpawnFromPool(
            myDeadBodyPoolTag,
            spawnPos,
            spawnRot);

        // A failed body spawn only logs a warning. This enemy is still returned to its pool either
        // way.
        if (deadGO == null)
            Debug.LogWarning($"Failed to spawn dead body from pool: {myDeadBodyPoolTag}");

        // ─── 2) RE-ENQUEUE THIS ENEMY INSTANCE ───
        EnemyPool.Instance.ReEnqueue(myEnemyPoolTag, gameObject);
    }
}
