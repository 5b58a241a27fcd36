/*
 * Each time the object is enabled it starts a timer that, after lifetimeSeconds, deactivates it
 * and hands it back to EnemyPool under poolTag; disabling it early cancels the pending timer.
 */
using UnityEngine;
using System.Collections;
using AI_Logic;
/// <summary>
/// Automatically returns this GameObject to its pool after a configured lifetime.
/// </summary>
public class DeadBodyAutoReturn : MonoBehaviour
{
    [Header("Pooling")]
    public string poolTag = "DeadBody";

    [Header("Lifetime")]
    public float lifetimeSeconds = 30f;

    private Coroutine timerRoutine;

    void OnEnable()
    {
        // A fresh timer per enable, so a reused body gets the full lifetime again.
        timerRoutine = StartCoroutine(LifetimeTimer());
    }

    void OnDisable()
    {
        if (timerRoutine != null)
        {
            StopCoroutine(timerRoutine);
            timerRoutine = null;
        }
    }

    private IEnumerator LifetimeTimer()
    {
        yield return new WaitForSeconds(lifetimeSeconds);

        gameObject.SetActive(false);

        if (EnemyPool.Instance != null)
        {
            EnemyPool.Instance.ReEnqueue(poolTag, gameObject);
        }
    }
}
