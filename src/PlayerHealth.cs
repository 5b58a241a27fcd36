using UnityEngine;

/// <summary>
/// The player's health. Touching enemies tick it down, a slime ball takes a chunk once, and it
/// regenerates after a pause without damage. At zero the game freezes and the camera zooms in.
/// </summary>
public class PlayerHealth : MonoBehaviour
{
    [Header("Health Settings")]
    public float maxHealth = 100f;
    public float health = 100f;
    public float damagePerTick = 10f;   // taken every half second while an enemy touches the player
    public float damagePerSpit = 25f;

    [Header("Regeneration")]
    public float regenDelay = 3f;       // seconds without damage before health comes back
    public float regenPerSecond = 10f;
    public float regenStewMultiplier = 2f;

    [Header("Death")]
    public float deathZoomDuration = 2f;

    private int enemiesTouching = 0;
    private float damageTimer = 0f;
    private float lastDamageTime = 0f;
    private bool isDead = false;

    /// <summary>
    /// Registering on enable makes the player a target for MyAiDestSet, as BarrierRegister does for
    /// barriers.
    /// </summary>
    void OnEnable()
    {
        TargetManager.RegisterPlayer(transform);
    }

    void OnDisable()
    {
        TargetManager.UnregisterPlayer(transform);
    }

    void Update()
    {
        if (isDead) return;

        if (enemiesTouching > 0)
        {
            damageTimer += Time.deltaTime;
            // Same half-second tick as the barriers' HealthOnEnemyTrigger, whatever the number of
            // enemies touching.
            if (damageTimer >= 0.5f)
            {
                damageTimer = 0f;
                TakeDamage(damagePerTick);
            }
        }
        else if (Time.time - lastDamageTime >= regenDelay && health < maxHealth)
        {
            health = Mathf.Min(maxHealth, health + regenPerSecond * Time.deltaTime);
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.CompareTag("Enemy"))
        {
            enemiesTouching++;
        }
    }

    void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.collider.CompareTag("Enemy"))
        {
            enemiesTouching--;
            if (enemiesTouching == 0)
            {
                damageTimer = 0f; // stop ticking
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Enemy2"))
        {
            // A slime ball hurts once, then goes back to its pool, since nothing else returns it.
            TakeDamage(damagePerSpit);
            EnemyProjectilePool.Instance.Return(other.gameObject);
        }
    }

    void TakeDamage(float amount)
    {
        if (isDead) return;

        health -= amount;
        lastDamageTime = Time.time;

        if (health <= 0f)
        {
            Die();
        }
    }

    void Die()
    {
        health = 0f;
        isDead = true;
        Debug.Log("Player died");

        // The zoom runs on unscaled time, so it still plays with the game frozen.
        Time.timeScale = 0f;
        Camera.main.GetComponent<CameraFollow>().TriggerDeathZoom(deathZoomDuration);
    }

    /// <summary>
    /// Regen Stew: health comes back faster, e.g. 10 per second becomes 20 with the multiplier at 2.
    /// </summary>
    public void ApplyRegenStewPerk()
    {
        regenPerSecond *= regenStewMultiplier;
    }
}
