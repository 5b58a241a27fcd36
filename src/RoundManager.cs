/*
 * Runs endless enemy rounds. Awake registers the singleton and collects every child of
 * "Zone"-tagged objects as a spawn point; Start begins round 1. StartRound works out the count and
 * speed, changes music every five rounds, shuffles the spawn points of the player's zone and
 * starts one staggered coroutine per point. Each spawn shows an effect, waits a second, takes an
 * enemy from EnemyPool and scales it. Update prunes dead enemies, boosts the last one, and when
 * none remain runs NextRound, which waits and starts the next round. A per-round wood counter
 * serves CanSpawnMoreWood.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RoundManager : MonoBehaviour
{
    public static RoundManager Instance { get; private set; }

    [Header("Round Settings")]
    public int startingEnemies = 5;
    public int enemiesPerRoundIncrease = 2;
    public float baseSpeed = 3f;
    public float speedIncreasePerRound = 0.1f;
    public float earlySpeedIncreasePerRound = 0.3f;
    public int earlyRounds = 5;
    public float maxSpeed = 10f;
    public float timeBetweenRounds = 3f;

    [Header("Spawn Timing")]
    public float minSpawnDelay = 0.1f;
    public float maxSpawnDelay = 7f;
    public float spawnPointStaggerDelay = 1.5f;

    [Header("Assignments")]
    public Transform player;
    public TextMeshProUGUI roundText;

    [Header("Performance")]
    [SerializeField] private int maxEnemiesOnScreen = 300;

    [Header("Zone Settings")]
    public LayerMask zoneLayer;
    /// <summary>
    /// Widens the random per-round increase to plus or minus this value around
    /// enemiesPerRoundIncrease.
    /// </summary>
    public int enemiesPerRoundIncreaseModifier;

    [Header("Audio")]
    public AudioClip roundEndSound;
    public AudioClip roundStartSound;
    public AudioSource sfxSource;
    public float soundVolume = 1f;
    public AudioSource musicSource;

    [Header("Round Music")]
    [SerializeField] private AudioClip[] roundSongs;

    [Header("Wood Spawn Limit")]
    [SerializeField] private int maxWoodSpawnedPerRound = 20;

    private int currentRound = 0;
    private int woodSpawnedThisRound = 0;

    /// <summary>
    /// Pooled enemies are deactivated, not destroyed, so inactive objects are treated as gone.
    /// </summary>
    private List<GameObject> activeEnemies = new List<GameObject>();
    /// <summary>
    /// Keeps Update from starting a second NextRound during the delay between rounds.
    /// </summary>
    private bool waitingForNextRound = false;
    private bool roundSpawningComplete = false;
    private bool lastEnemyBoosted = false;

    private int spawnedThisRound = 0;
    /// <summary>
    /// Target that spawnedThisRound must reach before roundSpawningComplete is set.
    /// </summary>
    private int enemiesToSpawnThisRound = 0;

    private List<Transform> allSpawnPoints = new List<Transform>();
    private Transform currentZoneTransform;

    private int lastRoundEnemyCount = 0;

    public int GetCurrentRound()
    {
        return currentRound;
    }

    private void Awake()
    {
        // A duplicate destroys its whole GameObject, not just this component.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;

        // Only direct children of each zone become spawn points.
        GameObject[] zones = GameObject.FindGameObjectsWithTag("Zone");
        foreach (GameObject zone in zones)
        {
            int childCount = zone.transform.childCount;
            for (int i = 0; i < childCount; i++)
            {
                allSpawnPoints.Add(zone.transform.GetChild(i));
            }
        }
        if (allSpawnPoints.Count == 0)
        {
            Debug.LogWarning("RoundManager: No spawn points found!");
        }

        // Prepare music player
        if (musicSource != null)
        {
            musicSource.loop = false;
            musicSource.playOnAwake = false;
        }

        if (roundSongs == null || roundSongs.Length == 0)
        {
            Debug.LogWarning("RoundManager: No round songs assigned!");
        }
    }

    private void Start()
    {
        if (roundText != null)
        {
            roundText.color = Color.white;
            roundText.text = "Round: 0 - Get Ready!";
        }
        // Requires player to be assigned; null means the player is outside every collider on
        // zoneLayer.
        Collider2D zone = Physics2D.OverlapPoint(player.position, zoneLayer);
        currentZoneTransform = zone != null ? zone.transform : null;

        StartCoroutine(StartRound(1));
    }

    private void Update()
    {
        // Runs first each frame so the counts below reflect live, active enemies.
        activeEnemies.RemoveAll(enemy => enemy == null || !enemy.activeInHierarchy);

        Collider2D zone = Physics2D.OverlapPoint(player.position, zoneLayer);
        currentZoneTransform = zone != null ? zone.transform : null;

        // Fires once per round, when spawning is done and one enemy remains: its AIPath speed
        // doubles up to maxSpeed, e.g. 4 becomes 8 and 6 becomes 10. The flag is set even if the
        // enemy has no AIPath.
        if (roundSpawningComplete && !lastEnemyBoosted && activeEnemies.Count == 1)
        {
            var ai = activeEnemies[0].GetComponent<Pathfinding.AIPath>();
            if (ai != null)
            {
                ai.maxSpeed = Mathf.Min(ai.maxSpeed * 2f, maxSpeed);
                ai.SearchPath();
            }
            lastEnemyBoosted = true;
        }

        // currentRound > 0 excludes the moment before round 1 starts.
        if (roundSpawningComplete && activeEnemies.Count == 0 && !waitingForNextRound && currentRound > 0)
        {
            StartCoroutine(NextRound());
        }
    }

    // Round-based enemy spawn mix
    private string ChooseEnemyPoolTag()
    {
        // Rounds 0–5 (index 0-5)
        if (currentRound < 6)
        {
            // Rounds 1 to 5 spawn only zombies.
            return "Zombie"; // 100% zombies
        }
        // Rounds 6–12 (index 6-12)
        else if (currentRound < 13)
        {
            float r = Random.value;
            return (r < 0.80f) ? "Zombie" : "Alien"; // 80% zombies, 20% aliens
        }
        // Rounds 13+ (index 13+)
        else
        {
            // Cumulative thresholds on one roll: below 0.80 Zombie, below 0.95 Alien, else
            // AlienRed.
            float r = Random.value;
            if (r < 0.80f) return "Zombie";      // 80%
            if (r < 0.95f) return "Alien";       // 15%
            return "AlienRed";                   // 5%
        }
    }

    private IEnumerator StartRound(int round)
    {
        currentRound = round;

        // REFILL WOOD FOR THIS ROUND
        woodSpawnedThisRound = 0;

        if (WoodSpawner.Instance != null)
        {
            WoodSpawner.Instance.BeginRoundFill();
        }

        // Cleared before any yield, so Update cannot see the previous round as complete.
        roundSpawningComplete = false;
        lastEnemyBoosted = false;

        int enemiesThisRound;
        if (round == 1)
        {
            enemiesThisRound = startingEnemies;
            lastRoundEnemyCount = startingEnemies;
        }
        else
        {
            // int Random.Range excludes its maximum, hence the +1: increase 2 and modifier 1 give
            // 1 to 3, so after 5 enemies round 2 has 6 to 8. With the default modifier 0 it is
            // exactly +2.
            int minIncrease = Mathf.Max(0, enemiesPerRoundIncrease - enemiesPerRoundIncreaseModifier);
            int maxIncrease = enemiesPerRoundIncrease + enemiesPerRoundIncreaseModifier;
            int increase = Random.Range(minIncrease, maxIncrease + 1);
            enemiesThisRound = lastRoundEnemyCount + increase;
            lastRoundEnemyCount = enemiesThisRound;
        }

        float speedThisRound;
        // Early rounds add the early step per round: round 5 with defaults is 3 + 4 × 0.3 = 4.2.
        if (round <= earlyRounds)
            speedThisRound = Mathf.Min(baseSpeed + (round - 1) * earlySpeedIncreasePerRound, maxSpeed);
        else
        {
            float earlyTotal = (earlyRounds - 1) * earlySpeedIncreasePerRound;
            // Integer division raises speed only every three rounds past earlyRounds: round 7
            // stays 4.2, round 8 is 4.3.
            float otherPhase = ((round - earlyRounds) / 3) * speedIncreasePerRound;
            speedThisRound = Mathf.Min(baseSpeed + earlyTotal + otherPhase, maxSpeed);
        }

        if (roundText != null)
        {
            roundText.color = Color.white;
            roundText.text = $"Round: {round}";
        }
        PlaySFX(roundStartSound);

        // ✅ Music changes every 5 rounds (starting at round 1)
        // Rounds: 1–5, 6–10, 11–15...
        if (((round - 1) % 5) == 0)
        {
            // Waits out the start sound so the song follows it; this also delays spawning on those
            // rounds.
            float introLength = roundStartSound != null ? roundStartSound.length : 0f;
            yield return new WaitForSeconds(introLength);

            if (musicSource != null && roundSongs != null && roundSongs.Length > 0)
            {
                musicSource.Stop();
                // Chosen at random each time, so the same song can repeat.
                int songIndex = Random.Range(0, roundSongs.Length);
                musicSource.clip = roundSongs[songIndex];
                musicSource.Play();
            }
        }

        float localMinSpawnDelay = minSpawnDelay;
        // Shrinks by one second per 50 enemies but not below 2: 100 enemies give 7 − 2 = 5.
        float localMaxSpawnDelay = Mathf.Max(maxSpawnDelay - enemiesThisRound / 50f, 2f);

        spawnedThisRound = 0;
        enemiesToSpawnThisRound = enemiesThisRound;

        List<Transform> spawnPoints = new List<Transform>();
        // Uses the zone last found in Update or Start.
        if (currentZoneTransform != null)
        {
            for (int i = 0; i < currentZoneTransform.childCount; i++)
            {
                spawnPoints.Add(currentZoneTransform.GetChild(i));
            }
        }

        if (spawnPoints.Count == 0)
        {
            // This shares the list itself, so the shuffle below reorders allSpawnPoints in place.
            spawnPoints = allSpawnPoints;
        }

        if (spawnPoints.Count == 0)
        {
            Debug.LogError("No spawn points available at all!");
            // Marking spawning complete lets Update advance once no enemies remain.
            roundSpawningComplete = true;
            yield break;
        }

        // Fisher–Yates shuffle, so the extra enemies and the stagger order fall on random points.
        for (int i = spawnPoints.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            Transform temp = spawnPoints[j];
            spawnPoints[j] = spawnPoints[i];
            spawnPoints[i] = temp;
        }

        int totalPoints = spawnPoints.Count;
        // Seven enemies over three points give 3, 2, 2: the first remainder points get one extra.
        int baseCount = enemiesThisRound / totalPoints;
        int remainder = enemiesThisRound % totalPoints;

        List<int> enemiesPerPoint = new List<int>();
        for (int i = 0; i < totalPoints; i++)
        {
            enemiesPerPoint.Add(baseCount + (i < remainder ? 1 : 0));
        }

        // Delay grows only for points that get enemies: 0, 1.5 and 3 seconds with the default
        // stagger.
        float currentStaggeredDelay = 0f;
        for (int i = 0; i < totalPoints; i++)
        {
            int countAtThisPoint = enemiesPerPoint[i];
            if (countAtThisPoint > 0)
            {
                // Not awaited, so points spawn in parallel and StartRound ends once all are
                // launched.
                StartCoroutine(SpawnEnemiesAtPoint(spawnPoints[i], countAtThisPoint, speedThisRound, localMinSpawnDelay, localMaxSpawnDelay, currentStaggeredDelay));
                currentStaggeredDelay += spawnPointStaggerDelay;
            }
        }
    }

    private IEnumerator SpawnEnemiesAtPoint(Transform point, int count, float speedThisRound, float minDelay, float maxDelay, float initialDelay = 0f)
    {
        yield return new WaitForSeconds(initialDelay);

        int localSpawnedCount = 0;

        for (int i = 0; i < count; i++)
        {
            float delay = Random.Range(minDelay, maxDelay);

            localSpawnedCount++;
            // The last quarter of spawns gets extra delay rising to 10 − maxDelay. With count 8,
            // spawn 6 adds 0 and spawn 8 adds the full amount, e.g. 5 when maxDelay is 5, clamped
            // to 10.
            if (localSpawnedCount >= count * 0.75f)
            {
                float progress = (float)localSpawnedCount / count;
                float increaseAmount = Mathf.Lerp(0f, 10f - maxDelay, (progress - 0.75f) / 0.25f);
                delay = Mathf.Clamp(delay + increaseAmount, minDelay, 10f);
            }

            yield return new WaitForSeconds(delay);

            while (activeEnemies.Count >= maxEnemiesOnScreen)
            {
                yield return null;
            }

            string chosenTag = ChooseEnemyPoolTag();
            // Waiting on the pre-spawn coroutine adds its one second before the next delay starts.
            yield return StartCoroutine(PreSpawnThenSpawn(chosenTag, speedThisRound, point));
        }
    }

    private IEnumerator PreSpawnThenSpawn(string poolTag, float speedThisRound, Transform spawnPoint)
    {
        EnemyPool.Instance.SpawnPreSpawnEffect(spawnPoint.position);
        yield return new WaitForSeconds(1f);
        SpawnEnemy(poolTag, speedThisRound, spawnPoint);
    }

    private void SpawnEnemy(string poolTag, float baseSpeedThisRound, Transform spawnPoint)
    {
        GameObject enemy = EnemyPool.Instance.SpawnFromPool(poolTag, spawnPoint.position, Quaternion.identity);
        if (enemy == null)
        {
            Debug.LogError("Failed to spawn enemy from pool with tag: " + poolTag);
            return;
        }
        activeEnemies.Add(enemy);

        // Health scaling
        float baseHealth = 10 + (currentRound - 1) * ((753 - 10) / (18 - 1f));
        // Before this, health rises linearly from 10 at round 1 to 753 at round 18 (about 43.7 per
        // round), so round 3 is about 97.4. AlienRed doubles it, then ±15% randomness applies.
        if (poolTag == "AlienRed")
        {
            baseHealth *= 2f;
        }
        float healthThisEnemy = baseHealth * Random.Range(0.85f, 1.15f);

        EnemyHealth eh = enemy.GetComponentInChildren<EnemyHealth>();
        if (eh != null) eh.SetHealth(healthThisEnemy);

        // Speed scaling: AlienRed x2
        float speedThisEnemy = baseSpeedThisRound + Random.Range(-0.1f, 0.1f);
        // Round speed gets ±0.1 jitter; AlienRed doubles it, then the clamp caps it, e.g. 6
        // becomes 12 and is clamped to 10.
        if (poolTag == "AlienRed")
        {
            speedThisEnemy *= 2f;
        }
        speedThisEnemy = Mathf.Clamp(speedThisEnemy, 0.1f, maxSpeed);

        var ai = enemy.GetComponent<Pathfinding.AIPath>();
        if (ai != null)
        {
            ai.maxSpeed = speedThisEnemy;
            ai.SearchPath();
        }

        spawnedThisRound++;

        // One counter shared by all spawn points, compared with the round total.
        if (spawnedThisRound >= enemiesToSpawnThisRound)
            roundSpawningComplete = true;
    }

    private IEnumerator NextRound()
    {
        // Set first so Update does not start another NextRound while this one waits.
        waitingForNextRound = true;

        if (roundText != null)
        {
            roundText.color = Color.green;
            roundText.text = $"Round: {currentRound} Cleared!";
        }

        PlaySFX(roundEndSound);

        yield return new WaitForSeconds(timeBetweenRounds);

        if (roundText != null) roundText.color = Color.white;

        // StartRound clears roundSpawningComplete before its first yield, so clearing the flag
        // right after cannot retrigger NextRound.
        StartCoroutine(StartRound(currentRound + 1));

        waitingForNextRound = false;
    }

    private void PlaySFX(AudioClip clip)
    {
        if (clip == null) return;
        // sfxSource must be assigned whenever a clip is passed.
        sfxSource.PlayOneShot(clip, soundVolume);
    }

    public bool CanSpawnMoreWood()
    {
        // With the default cap of 20, exactly 20 registrations are allowed before this returns
        // false.
        return woodSpawnedThisRound < maxWoodSpawnedPerRound;
    }

    /// <summary>
    /// Reset to zero at the start of every round in StartRound.
    /// </summary>
    public void RegisterWoodSpawn()
    {
        woodSpawnedThisRound++;
    }
}
