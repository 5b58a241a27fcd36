/*
 * Placeable barrier with 100 health that blocks pathfinding while it is active. Enemy-tagged
 * colliders inside its trigger wear it down on a timer, an Enemy2 entering takes one fixed chunk,
 * and a player standing inside can chip it with right click. Each hit plays a sound and shows one
 * of three sprite objects. At 0 or below it plays a destroy sound, deactivates and asks A* to
 * update the area it covered.
 */
using UnityEngine;

public class HealthOnEnemyTrigger : MonoBehaviour
{
    [Header("Health Settings")]
    public int health = 100;
    public int damagePerSecond = 10;
    public int damagePerSpit = 50;

    [Header("Sprites for Health States")]
    public GameObject fullHealthSprite;
    public GameObject midHealthSprite;
    public GameObject lowHealthSprite;

    [Header("Audio Clips (assign in Inspector)")]
    public AudioClip placementClip;
    public float placementVolume = 1f;

    public AudioClip hitClip;
    public float hitVolume = 0.8f;
    public float hitPitchVariation = 0.15f;

    public AudioClip destroyClip;
    public float destroyVolume = 1f;
    public float destroyPitchVariation = 0.1f;

    private int enemiesInZone = 0;
    private bool playerInZone = false;
    private float damageTimer = 0f;

    /// <summary>
    /// Runs on every placement, including reuse after Die switched the object off. Health always
    /// restarts at 100 rather than the inspector value, and the counters restart so occupants from
    /// a previous life are forgotten.
    /// </summary>
    void OnEnable()
    {
        // Reset when placed/enabled
        health = 100;
        enemiesInZone = 0;
        playerInZone = false;
        damageTimer = 0f;

        UpdateSpriteState();

        // Play placement sound
        if (placementClip != null && EnemyAudioManager.Instance != null)
        {
            EnemyAudioManager.Instance.PlaySound(placementClip, transform.position, placementVolume, 0f);
        }

        // Notify pathfinding that this area became blocked
        var col = GetComponent<Collider2D>();
        if (col != null && AstarPath.active != null)
        {
            Bounds b = col.bounds;
            // Expand grows the size by 1, which is 0.5 on each side, so graph nodes just outside
            // the collider are updated as well.
            b.Expand(1f); // Add padding for nearby searches
            AstarPath.active.UpdateGraphs(b);
        }
    }

    void Update()
    {
        if (enemiesInZone > 0)
        {
            damageTimer += Time.deltaTime;
            // The number of enemies does not scale the damage. One enemy or five each cause a tick
            // of damagePerSecond every 0.5 s, so with the defaults it is 10 per tick and 20 per
            // second, and a full barrier falls after 10 ticks (5 seconds).
            if (damageTimer >= 0.5f) // twice per second tick
            {
                health -= damagePerSecond;
                damageTimer = 0f;            // reset for next tick

                PlayHitSound();
                UpdateSpriteState();

                if (health <= 0)
                {
                    Die();
                }
            }
        }

        // player can damage it with right click
        if (playerInZone && Input.GetMouseButtonDown(1))
        {
            // Right click takes a fixed 50, separate from damagePerSpit, so two clicks take a full
            // barrier from 100 to 0.
            health -= 50;
            PlayHitSound();
            UpdateSpriteState();

            if (health <= 0)
            {
                Die();
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Enemy"))
        {
            enemiesInZone++;
        }
        else if (other.CompareTag("Enemy2"))
        {
            // Each Enemy2 entry costs damagePerSpit once and is not counted as an occupant, so it
            // never drives the timed ticks.
            health -= damagePerSpit;

            PlayHitSound();
            UpdateSpriteState();

            if (health <= 0)
            {
                Die();
            }
        }
        else if (other.CompareTag("Player"))
        {
            playerInZone = true;
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Enemy"))
        {
            // Ticking stops once the last enemy in the zone has left.
            if (--enemiesInZone == 0) damageTimer = 0f; // stop ticking
        }
        else if (other.CompareTag("Player"))
        {
            playerInZone = false;
        }
    }

    void PlayHitSound()
    {
        if (hitClip != null && EnemyAudioManager.Instance != null)
        {
            EnemyAudioManager.Instance.PlaySound(hitClip, transform.position, hitVolume, hitPitchVariation);
        }
    }

    void UpdateSpriteState()
    {
        // All three are hidden first, so after the switch at most one is visible.
        if (fullHealthSprite) fullHealthSprite.SetActive(false);
        if (midHealthSprite) midHealthSprite.SetActive(false);
        if (lowHealthSprite) lowHealthSprite.SetActive(false);

        // Health is an int, so above 66 shows full, 34 to 66 shows mid, and 33 or less shows low;
        // for example 70 is full, 60 is mid and 30 is low.
        if (health > 66)
        {
            if (fullHealthSprite)
                fullHealthSprite.SetActive(true);
        }
        else if (health > 33)
        {
            if (midHealthSprite)
                midHealthSprite.SetActive(true);
        }
        else if (lowHealthSprite)
            lowHealthSprite.SetActive(true);
    }

    void Die()
    {
        if (destroyClip != null && EnemyAudioManager.Instance != null)
        {
            EnemyAudioManager.Instance.PlaySound(destroyClip, transform.position, destroyVolume, destroyPitchVariation);
        }

        // Store bounds before deactivating so we can update the graph
        var col = GetComponent<Collider2D>();
        // When there is no collider, the fallback is a 1-unit cube at the barrier's position.
        Bounds updateBounds = new Bounds(transform.position, Vector3.one);
        if (col != null)
        {
            updateBounds = col.bounds;
            updateBounds.Expand(1f); // Add some padding for nearby searches
        }

        // Deactivating before the graph update means the update runs with this barrier already
        // gone.
        gameObject.SetActive(false);

        // Force pathfinding to re-scan - enemies can path through where we were!
        if (AstarPath.active != null)
        {
            AstarPath.active.UpdateGraphs(updateBounds);
        }
    }
}
