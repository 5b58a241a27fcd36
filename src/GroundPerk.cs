/*
 * Timed pickup that is reused by switching it off rather than destroying it. Each enable restarts
 * a looping sound and a countdown, and the sprite starts blinking once the countdown reaches
 * flashStartTime. The object deactivates when the countdown runs out or when the player touches
 * it. On touch it searches under the player's root for Shooting, Bank and BarrierBuilder, and
 * applies the effect matching perkType.
 */
using System.Collections;
using UnityEngine;

public class GroundPerk : MonoBehaviour
{
    [Header("Perk Settings")]
    public PerkType perkType;

    [Header("References")]
    public SpriteRenderer spriteRenderer;
    public AudioSource audioSource;

    [Header("Sounds")]
    public AudioClip loopingSound;

    /// <summary>
    /// With the defaults the pickup lasts 20 seconds, blinking for the final 5 and toggling
    /// visibility every 0.18 seconds.
    /// </summary>
    public float lifetime = 20f;
    public float flashStartTime = 5f;
    public float flashInterval = 0.18f;

    float timer;
    Coroutine flashRoutine;

    void Awake()
    {
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }
    }

    void OnEnable()
    {
        ResetPerk();
    }

    void ResetPerk()
    {
        timer = lifetime;
        flashRoutine = null; // a coroutine stopped at despawn leaves its handle behind

        if (spriteRenderer != null)
        {
            spriteRenderer.enabled = true;
        }

        if (audioSource == null)
        {
            Debug.LogError($"[GroundPerk] ❌ AudioSource component missing on {gameObject.name}!");
            return;
        }

        if (loopingSound == null)
        {
            Debug.LogWarning($"[GroundPerk] ⚠️ loopingSound not assigned for {perkType} on {gameObject.name}");
        }
        else
        {
            Debug.Log($"[GroundPerk] ✅ Starting looping sound for {perkType}");
            audioSource.clip = loopingSound;
            audioSource.loop = true;
            audioSource.Play();
        }

        StartCoroutine(LifetimeRoutine());
    }

    IEnumerator LifetimeRoutine()
    {
        while (timer > 0f)
        {
            timer -= Time.deltaTime;

            // flashRoutine also acts as a flag, so only one blink coroutine starts per life.
            if (timer <= flashStartTime && flashRoutine == null)
                flashRoutine = StartCoroutine(FlashRoutine());

            yield return null;
        }

        Despawn();
    }

    IEnumerator FlashRoutine()
    {
        while (true)
        {
            if (spriteRenderer != null)
                spriteRenderer.enabled = !spriteRenderer.enabled;

            yield return new WaitForSeconds(flashInterval);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
            CollectPerk(other);
    }

    void CollectPerk(Collider2D other)
    {
        var root = other.transform.root;

        // Passing true includes inactive children, so components on disabled child objects are
        // still found.
        var shooting = root.GetComponentInChildren<Shooting>(true);
        var bank = root.GetComponentInChildren<Bank>(true);
        var barrierBuilder = root.GetComponentInChildren<BarrierBuilder>(true);

        if (perkType == PerkType.MaxAmmo && shooting != null)
        {
            shooting.RefillAllToMaximumAmmo();
            Debug.Log("✅ MAX AMMO PERK SUCCESS");
        }

        else if (perkType == PerkType.DoublePoints && bank != null)
        {
            bank.ActivateDoublePoints(30f);
            Debug.Log("✅ DOUBLE POINTS PERK SUCCESS - x2 points for 30s");
        }

        else if (perkType == PerkType.BonusPoints && bank != null && RoundManager.Instance != null)
        {
            // The bonus scales with the round, so round 4 gives 4 × 500 = 2000 points.
            int currentRound = RoundManager.Instance.GetCurrentRound();
            float bonusPoints = currentRound * 500f;
            bank.AddPoints(bonusPoints);
            Debug.Log($"✅ BONUS POINTS PERK SUCCESS - +{bonusPoints} points (Round {currentRound})");
        }

        else if (perkType == PerkType.WoodBoost && barrierBuilder != null)
        {
            barrierBuilder.AddWood(10);
            Debug.Log("✅ WOOD BOOST PERK SUCCESS - +10 wood instantly");
        }

        // Despawn runs whether or not a branch matched, so a pickup whose target component is
        // missing is consumed with no effect.
        Despawn();
    }

    void Despawn()
    {
        // Stopping all coroutines ends both the countdown and the blink loop before the object is
        // switched off.
        StopAllCoroutines();

        if (audioSource != null)
        {
            audioSource.Stop();
            audioSource.loop = false;
        }

        if (spriteRenderer != null)
            spriteRenderer.enabled = false;

        gameObject.SetActive(false);
    }
}
