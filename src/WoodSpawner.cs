using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps at most one wood pickup per spawn point and tops up empty points over time within the
/// round's limit.
/// </summary>
public class WoodSpawner : MonoBehaviour
{
    public static WoodSpawner Instance { get; private set; }

    [SerializeField] private Transform[] spawnPoints;

    // Maps each active spawn point to its currently spawned GameObject
    private Dictionary<Transform, GameObject> activePickups = new Dictionary<Transform, GameObject>();

    private Coroutine gradualFillCoroutine;

    private void Awake()
    {
        // Singleton pattern
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    // Called by RoundManager at the start of each round
    public void BeginRoundFill()
    {
        SpawnRandomEmpty();
        // Only one fill loop ever runs; later rounds reuse it and just add one immediate spawn.
        if (gradualFillCoroutine == null)
        {
            gradualFillCoroutine = StartCoroutine(GlobalGradualFill());
        }
    }

    private void SpawnAt(int index)
    {
        if (index < 0 || index >= spawnPoints.Length) return;
        Transform sp = spawnPoints[index];
        // Prevents stacking two pickups on the same point.
        if (activePickups.ContainsKey(sp)) return; // already spawned

        // Use PickupPool to get a pooled pickup instance instead of instantiating/destroying
        GameObject pooled = PickupPool.Instance.GetPickup(sp.position);
        if (pooled == null) return;

        // Recorded before registering so the point counts as occupied even if registration
        // triggers more spawning.
        activePickups[sp] = pooled;

        // Notify RoundManager before attaching the pickup handler
        if (RoundManager.Instance != null)
        {
            RoundManager.Instance.RegisterWoodSpawn();
        }

        AttachPickupHandler(pooled, sp);
    }

    private void AttachPickupHandler(GameObject go, Transform sp)
    {
        WoodPickup wp = go.GetComponent<WoodPickup>();
        if (wp != null)
        {
            WoodPickup.PickupAction handler = null;
            // The handler removes itself after firing, so a pooled object reused at another point
            // doesn't also free this old point.
            handler = () =>
            {
                activePickups.Remove(sp);
                wp.OnPickedUp -= handler;
            };
            wp.OnPickedUp += handler;
        }
    }

    private List<int> GetEmptyIndices()
    {
        List<int> empty = new List<int>();
        for (int i = 0; i < spawnPoints.Length; i++)
        {
            if (!activePickups.ContainsKey(spawnPoints[i]))
            {
                empty.Add(i);
            }
        }
        return empty;
    }

    private void SpawnRandomEmpty()
    {
        // Check if we can spawn more in this round
        if (RoundManager.Instance != null && !RoundManager.Instance.CanSpawnMoreWood()) return;

        List<int> empty = GetEmptyIndices();
        if (empty.Count == 0) return;
        // Picks uniformly among free points only, so spawns never land on an occupied one.
        int idx = empty[Random.Range(0, empty.Count)];
        SpawnAt(idx);
    }

    private IEnumerator GlobalGradualFill()
    {
        while (true)
        {
            // Don't even start the timer if the grid is full or we're at the cap for the round
            if (GetEmptyIndices().Count == 0 || (RoundManager.Instance != null && !RoundManager.Instance.CanSpawnMoreWood()))
            {
                // Rechecks every 10 seconds instead of starting a long random wait while nothing
                // can spawn.
                yield return new WaitForSeconds(10f); // poll slowly while nothing to do
                continue;
            }

            // Each spawn waits between 45 seconds and 5 minutes; the cap is checked again inside
            // SpawnRandomEmpty after waiting.
            float delay = Random.Range(45f, 300f);
            yield return new WaitForSeconds(delay);

            SpawnRandomEmpty();
        }
    }
}
