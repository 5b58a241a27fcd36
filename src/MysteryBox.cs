/*
 * Runs a pay-to-spin weapon box. While the Player-tagged collider is inside its trigger, E either
 * spends Bank points to start a spin or claims the reward on offer. A spin cycles sprites for a
 * set time and then ends one of two ways. Either a joker is shown and the box moves to another
 * spawn point, or a weighted random reward is offered for a limited time before it expires. The
 * state field gates every step: E acts only in Idle or RewardReady, and claim, expiry and joker
 * each return the box to Idle. One placeholder is created per spawn point, and the one at the
 * box's current point is kept hidden.
 */
using UnityEngine;
using System.Collections;

public class MysteryBox : MonoBehaviour
{
    [Header("Spawn Locations")]
    public Transform[] spawnLocations;
    
    [Header("Placeholder Prefab")]
    public GameObject placeholderPrefab;

    [Header("Rewards Pool (with rarity weights)")]
    public MysteryReward[] possibleRewards;

    [Header("=== JOKER / BAD OUTCOME (Zombies style) ===")]
    [Range(0f, 1f)]
    public float jokerChance = 0.15f;
    public Sprite jokerSprite;
    public float jokerDisplayTime = 2.5f;
    public string jokerMessage = "Better Luck Next Time!";
    public AudioClip jokerClip;

    [Header("Visuals")]
    [SerializeField] SpriteRenderer boxRenderer;
    [SerializeField] SpriteRenderer rewardRenderer;
    [SerializeField] Sprite[] spinSprites;

    [Header("=== AUDIO (dedicated source - you control volume in Mixer) ===")]
    [Tooltip("Drag an AudioSource here (or leave empty - one will be auto-added)")]
    [SerializeField] AudioSource audioSource;
    public AudioClip spinStartClip;
    public AudioClip rewardAppearClip;

    [Header("Pricing & Timing")]
    public float spinCost = 2000f;
    /// <summary>
    /// The spin loop adds spriteSwitchInterval per step, so the real length rounds up to whole
    /// intervals: 3.8 with 0.25 runs 16 steps, 4.0 seconds.
    /// </summary>
    public float spinDuration = 3.8f;
    public float spriteSwitchInterval = 0.25f;
    /// <summary>
    /// Seconds a reward stays claimable; during the last 5 of them the sprite also flashes.
    /// </summary>
    public float rewardLifetime = 10f;

    enum BoxState { Idle, Spinning, RewardReady }
    /// <summary>
    /// Idle accepts a spin, Spinning ignores E, and RewardReady accepts a claim.
    /// </summary>
    BoxState currentState = BoxState.Idle;
    MysteryReward currentReward;

    Bank bank;
    WeaponWheel weaponWheel;
    Shooting shooting;

    bool playerInRange = false;
    Coroutine spinRoutine;
    Coroutine rewardTimeoutRoutine;
    Coroutine flashRoutine;
    /// <summary>
    /// -1 means no spawn point has been chosen yet, so the first teleport may pick any index.
    /// </summary>
    private int currentSpawnIndex = -1;

    /// <summary>
    /// Parallel to spawnLocations: entry i stands at spawn point i.
    /// </summary>
    GameObject[] spawnedPlaceholders;

    [System.Serializable]
    public class MysteryReward
    {
        public WeaponPickup.WeaponType type;
        public Sprite sprite;
        public string displayName = "Weapon";
        
        [Tooltip("Higher number = more common\nLower number = more rare (default = 1)")]
        public float probabilityWeight = 1f;
    }

    void Start()
    {
        // The lookup leaves the references null when no Player-tagged object exists; TrySpin and
        // OnTriggerEnter2D retry it later.
        FindPlayerComponents();

        if (audioSource == null)
            audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
            audioSource = gameObject.AddComponent<AudioSource>();

        audioSource.spatialBlend = 0f;          // 2D - no distance falloff
        audioSource.playOnAwake = false;
        audioSource.loop = false;

        if (rewardRenderer != null)
            rewardRenderer.enabled = false;

        // Placeholders must exist before the first teleport, which hides the one at the chosen
        // point.
        SpawnAllPlaceholders();
        TeleportToRandomLocation(true);
    }

    void FindPlayerComponents()
    {
        GameObject player = GameObject.FindWithTag("Player");
        if (player != null)
        {
            bank = player.GetComponentInChildren<Bank>();
            weaponWheel = player.GetComponentInChildren<WeaponWheel>();
            shooting = player.GetComponentInChildren<Shooting>();
        }
    }

    void SpawnAllPlaceholders()
    {
        if (spawnLocations == null || spawnLocations.Length == 0 || placeholderPrefab == null)
            return;

        // One placeholder per spawn point, each placed at that point's world position with no
        // parent.
        spawnedPlaceholders = new GameObject[spawnLocations.Length];
        for (int i = 0; i < spawnLocations.Length; i++)
        {
            spawnedPlaceholders[i] = Instantiate(placeholderPrefab, spawnLocations[i].position, Quaternion.identity);
        }
    }

    void Update()
    {
        // Key input is read only while the player is inside the trigger.
        if (!playerInRange) return;

        if (Input.GetKeyDown(KeyCode.E))
        {
            if (currentState == BoxState.Idle)
                TrySpin();
            else if (currentState == BoxState.RewardReady)
                ClaimReward();
        }
    }

    void TrySpin()
    {
        if (bank == null) FindPlayerComponents();

        // A missing Bank counts as too few points. UpdatePromptText restores the normal prompt
        // after 1.5 s.
        if (bank == null || bank.currentBank < spinCost)
        {
            PromptManager.Instance.Show("Not Enough Points");
            Invoke(nameof(UpdatePromptText), 1.5f);
            return;
        }

        // Points are taken before the spin starts and are kept even when the spin ends in a joker.
        bank.currentBank -= spinCost;
        currentState = BoxState.Spinning;

        if (playerInRange)
            PromptManager.Instance.Show("Spinning...");

        PlaySound(spinStartClip);
        spinRoutine = StartCoroutine(SpinAnimation());
    }

    IEnumerator SpinAnimation()
    {
        float elapsed = 0f;
        int spriteIndex = 0;

        while (elapsed < spinDuration)
        {
            // Only the first two spin sprites are used, alternating on even and odd steps.
            if (boxRenderer != null && spinSprites.Length >= 2)
                boxRenderer.sprite = spinSprites[spriteIndex++ % 2];

            yield return new WaitForSeconds(spriteSwitchInterval);
            elapsed += spriteSwitchInterval;
        }

        if (Random.value < jokerChance && jokerSprite != null)
        {
            StartCoroutine(HandleJoker());
        }
        else
        {
            HandleNormalReward();
        }
    }

    /// <summary>
    /// Picks a reward with a chance proportional to its weight. For weights 1 and 3 the total is 4.
    /// A roll of 2.5 passes the first reward (cumulative 1) and lands on the second (cumulative 4),
    /// so the second wins three times in four. Returns null for an empty pool.
    /// </summary>
    MysteryReward GetWeightedReward()
    {
        if (possibleRewards == null || possibleRewards.Length == 0) return null;

        float totalWeight = 0f;
        foreach (var r in possibleRewards)
            totalWeight += r.probabilityWeight;

        float randomValue = Random.value * totalWeight;
        float cumulative = 0f;

        foreach (var reward in possibleRewards)
        {
            cumulative += reward.probabilityWeight;
            if (randomValue <= cumulative)
                return reward;
        }
        // Reached only if rounding leaves the roll above the final cumulative sum; the last reward
        // is then the pick.
        return possibleRewards[possibleRewards.Length - 1];
    }

    void HandleNormalReward()
    {
        // With an empty pool currentReward is null, yet the box still enters RewardReady. E then
        // does nothing, and only the timeout returns it to Idle.
        currentReward = GetWeightedReward();

        if (rewardRenderer != null && currentReward != null && currentReward.sprite != null)
        {
            rewardRenderer.sprite = currentReward.sprite;
            rewardRenderer.enabled = true;
        }

        currentState = BoxState.RewardReady;
        PlaySound(rewardAppearClip);

        // Started once per reward; claim and expiry both stop it through StopAllRewardCoroutines.
        rewardTimeoutRoutine = StartCoroutine(RewardTimeoutCoroutine());

        if (playerInRange)
            PromptManager.Instance.Show("Press E to Take " + currentReward?.displayName);
    }

    /// <summary>
    /// The state stays Spinning for the whole joker display, so E is ignored until it returns to
    /// Idle. Unlike a claim or expiry, this path relocates the box.
    /// </summary>
    IEnumerator HandleJoker()
    {
        if (rewardRenderer != null && jokerSprite != null)
        {
            rewardRenderer.sprite = jokerSprite;
            rewardRenderer.enabled = true;
        }

        PromptManager.Instance.Show(jokerMessage);
        PlaySound(jokerClip);

        yield return new WaitForSeconds(jokerDisplayTime);

        if (rewardRenderer != null)
            rewardRenderer.enabled = false;

        TeleportToRandomLocation();

        currentState = BoxState.Idle;
        currentReward = null;

        if (playerInRange)
            UpdatePromptText();
        else
            PromptManager.Instance.Hide();
    }

    IEnumerator RewardTimeoutCoroutine()
    {
        // Counts down in scaled time, so a time scale of zero pauses expiry.
        float timeLeft = rewardLifetime;

        while (timeLeft > 0f)
        {
            // The null check lets only one flasher start; with a 10 s lifetime, flashing begins
            // about 5 s in.
            if (timeLeft <= 5f && flashRoutine == null)
                flashRoutine = StartCoroutine(FlashRewardSprite());

            yield return null;
            timeLeft -= Time.deltaTime;
        }

        TimeoutReward();
    }

    IEnumerator FlashRewardSprite()
    {
        // Toggles visibility every 0.2 s and exits by itself once the state leaves RewardReady.
        while (currentState == BoxState.RewardReady)
        {
            if (rewardRenderer != null)
                rewardRenderer.enabled = !rewardRenderer.enabled;

            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Reached only from RewardTimeoutCoroutine when the countdown runs out; the box stays at its
    /// current spawn point.
    /// </summary>
    void TimeoutReward()
    {
        StopAllRewardCoroutines();

        if (rewardRenderer != null)
            rewardRenderer.enabled = false;

        currentState = BoxState.Idle;
        currentReward = null;

        if (playerInRange)
        {
            PromptManager.Instance.Show("Reward Expired");
            Invoke(nameof(UpdatePromptText), 2f);
        }
        else
        {
            PromptManager.Instance.Hide();
        }
    }

    void ClaimReward()
    {
        if (currentReward == null) return;

        StopAllRewardCoroutines();

        // The pickup's weapon enum is mapped to the wheel's own enum before unlocking.
        WeaponWheel.WeaponType wheelType = weaponWheel.ConvertFromPickup(currentReward.type);
        weaponWheel.UnlockWeapon(wheelType, true);

        // Only these three types get an ammo refill; any other type is just unlocked.
        switch (currentReward.type)
        {
            case WeaponPickup.WeaponType.Handgun: shooting.RefillHandgunAmmo(); break;
            case WeaponPickup.WeaponType.Submac: shooting.RefillSubmacAmmo(); break;
            case WeaponPickup.WeaponType.Shotgun: shooting.RefillShotgunAmmo(); break;
        }

        if (rewardRenderer != null)
            rewardRenderer.enabled = false;

        // After a claim the box stays where it is; only the joker path moves it.
        currentState = BoxState.Idle;
        currentReward = null;

        if (playerInRange)
            PromptManager.Instance.Show($"Press E to Spin - {spinCost} Points");
        else
            PromptManager.Instance.Hide();
    }

    void StopAllRewardCoroutines()
    {
        if (rewardTimeoutRoutine != null)
        {
            StopCoroutine(rewardTimeoutRoutine);
            rewardTimeoutRoutine = null;
        }
        if (flashRoutine != null)
        {
            StopCoroutine(flashRoutine);
            flashRoutine = null;
        }
    }

    /// <summary>
    /// Shows every placeholder again, draws a new spawn index, moves the box there and hides the
    /// placeholder at that index so the box takes its place.
    /// </summary>
    void TeleportToRandomLocation(bool isInitial = false)
    {
        if (spawnLocations == null || spawnLocations.Length == 0) return;

        if (spawnedPlaceholders != null)
        {
            foreach (var go in spawnedPlaceholders)
                if (go != null) go.SetActive(true);
        }

        int oldIndex = currentSpawnIndex;
        // Redraws until the index differs from the previous one. With a single spawn point the
        // repeat is accepted, so the loop ends.
        do {
            currentSpawnIndex = Random.Range(0, spawnLocations.Length);
        } while (currentSpawnIndex == oldIndex && spawnLocations.Length > 1);

        transform.position = spawnLocations[currentSpawnIndex].position;

        if (spawnedPlaceholders != null && spawnedPlaceholders.Length > currentSpawnIndex && spawnedPlaceholders[currentSpawnIndex] != null)
            spawnedPlaceholders[currentSpawnIndex].SetActive(false);

        if (!isInitial)
            Debug.Log($"[MysteryBox] Box relocated to spawn #{currentSpawnIndex}");
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            playerInRange = true;
            // Retries the player lookup in case it found nothing at Start.
            if (bank == null) FindPlayerComponents();
            UpdatePromptText();
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            playerInRange = false;
            PromptManager.Instance.Hide();
        }
    }

    void UpdatePromptText()
    {
        if (!playerInRange)
        {
            PromptManager.Instance.Hide();
            return;
        }
        // Spinning falls through to "Spinning...". So does RewardReady with no reward, and so does
        // the joker display, where the state is Spinning and currentReward is already null.
        string msg = currentState == BoxState.Idle ? $"Press E to Spin - {spinCost} Points" :
                     currentReward != null ? $"Press E to Take {currentReward.displayName}" : "Spinning...";
        PromptManager.Instance.Show(msg);
    }

    /// <summary>
    /// PlayOneShot lets clips overlap instead of replacing the clip already playing.
    /// </summary>
    void PlaySound(AudioClip clip)
    {
        if (audioSource != null && clip != null)
            audioSource.PlayOneShot(clip);
    }
}
