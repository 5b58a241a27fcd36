using System.Collections;
using UnityEngine;

/// <summary>
/// Marker shown where an enemy is about to appear. EnemyPool activates it and calls Play; after
/// duration it goes back to the "PreSpawnEffect" pool.
/// </summary>
public class PreSpawnEffect : MonoBehaviour
{
    [Header("Timing")]
    public float duration = 1f; // matches RoundManager's one-second wait before the enemy spawns

    public void Play(Vector3 position)
    {
        transform.position = position;
        StartCoroutine(ReturnAfterDuration());
    }

    private IEnumerator ReturnAfterDuration()
    {
        yield return new WaitForSeconds(duration);

        // ReEnqueue deactivates the effect, so the pool only grows when effects overlap.
        EnemyPool.Instance.ReEnqueue("PreSpawnEffect", gameObject);
    }
}
