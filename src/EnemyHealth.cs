/*
 * Tracks an enemy's health and the effects of being hit or killed. A collision with a
 * weapon-tagged object subtracts that tag's damage from GlobalDamageManager and awards 10 points.
 * It also picks one of three blood sprites to flash and plays an impact clip through
 * EnemyAudioManager. Update notices health at or below zero and runs HandleDeath, which awards a
 * kill and 100 points, may spawn a perk, and hands the body to AILogicManager or to EnemyPool.
 * Health is reset to 10 on each enable, and an idle-sound coroutine runs only while the component
 * is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyHealth : MonoBehaviour
{
    private float enHealth = 10; // Start value can be overridden by SetHealth()
    private Bank bank;

    [Header("Enemy Pool Tags")]
    public string deadBodyTag = "DeadBody";

    [Header("Blood Sprites (assign in Inspector)")]
    public SpriteRenderer bloodSpat1;
    public SpriteRenderer bloodSpat2;
    public SpriteRenderer bloodSpat3;
    
    [Header("Impact Audio Clips (assign in Inspector)")]
    public AudioClip bulletImpactClip;
    public AudioClip shellOneImpactClip;
    public AudioClip reaperBulletImpactClip;
    public AudioClip knifeImpactClip;
    public AudioClip knifeRunImpactClip;

    public float bloodFlashDuration = 0.2f;

    [Header("Death Audio (assign in Inspector)")]
    public AudioClip deathClip;
    
    public float impactVolume = 0.8f;
    public float deathVolume = 1f;
    public float deathPitchVariation = 0.1f;

    public float idleMinInterval = 5f; // seconds
    public float idleMaxInterval = 20f; // seconds
    public float idleVolume = 0.7f;
    public float idlePitchVariation = 0.15f;
    public float idleAudibleRange = 30f; // distance in world units within which idle sound is triggered
    [Header("Idle Sounds (assign in Inspector)")]
    public AudioClip enemyIdleSound1;
    public AudioClip enemyIdleSound2;
    public AudioClip enemyIdleSound3;

    public bool isShot;
    public int randomShot;

    [SerializeField] GameObject player;

    void Start()
    {
        // Find Bank script on player
        if (player == null)
        {
            player = GameObject.FindGameObjectWithTag("Player");
        }
        if (player != null)
        {
            Transform playerRoot = player.transform.root;
            // Searches every object under the player's root, including inactive ones, so a Bank on
            // any child of that root is found.
            bank = playerRoot.GetComponentInChildren<Bank>(true);
        }
        
        if (bank == null)
        {
            Debug.LogError("EnemyHealth could not find Bank script on Player!");
        }

        // Blood sprites start hidden; FlashBlood shows one only for bloodFlashDuration seconds.
        if (bloodSpat1 != null) bloodSpat1.enabled = false;
        if (bloodSpat2 != null) bloodSpat2.enabled = false;
        if (bloodSpat3 != null) bloodSpat3.enabled = false;
    }

    void Update()
    {
        // Death is detected by polling here rather than in the collision handler, so a
        // SetHealth(0) call also leads to HandleDeath.
        if (enHealth <= 0)
        {
            HandleDeath();
        }

        if (isShot && gameObject.activeInHierarchy)
        {
            // Clearing the latch first means each hit recorded in OnCollisionEnter2D starts at
            // most one flash.
            isShot = false;
            if (randomShot == 1 && bloodSpat1 != null)
            {
                StartCoroutine(FlashBlood(bloodSpat1));
            }
            else if (randomShot == 2 && bloodSpat2 != null)
            {
                StartCoroutine(FlashBlood(bloodSpat2));
            }
            else if (randomShot == 3 && bloodSpat3 != null)
            {
                StartCoroutine(FlashBlood(bloodSpat3));
            }
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        string tag = collision.collider.gameObject.tag;
        if (tag == "Bullet" || tag == "ShellOne" || tag == "ReaperBullet" || tag == "Knife" || tag == "KnifeRun")
        {
            // Random.Range with int arguments excludes the upper bound, so randomShot is 1, 2 or
            // 3, matching the three blood sprites.
            randomShot = Random.Range(1, 4);
            
            // Without a GlobalDamageManager a hit does no damage, but points, blood and sound
            // still happen.
            float dmg = GlobalDamageManager.Instance != null ? GlobalDamageManager.Instance.GetDamageForTag(tag) : 0f;
            enHealth -= dmg;
            
            if (bank != null)
            {
                bank.AddPoints(10);
            }

            isShot = true;

            // Play impact sound from pool
            AudioClip clipToPlay = null;
            if (tag == "Bullet") clipToPlay = bulletImpactClip;
            else if (tag == "ShellOne") clipToPlay = shellOneImpactClip;
            else if (tag == "ReaperBullet") clipToPlay = reaperBulletImpactClip;
            else if (tag == "Knife") clipToPlay = knifeImpactClip;
            else if (tag == "KnifeRun") clipToPlay = knifeRunImpactClip;

            // Bullet, ShellOne and ReaperBullet hits get a pitch spread of ±0.2; the two knife
            // tags get ±0.05.
            float pVariation = (tag == "Bullet" || tag == "ShellOne" || tag == "ReaperBullet") ? 0.2f : 0.05f;

            if (clipToPlay != null && EnemyAudioManager.Instance != null)
            {
                EnemyAudioManager.Instance.PlaySound(clipToPlay, transform.position, impactVolume, pVariation);
            }
        }
    }

    IEnumerator FlashBlood(SpriteRenderer sr)
    {
        sr.enabled = true;
        // Each call hides the sprite after its own delay, so with two overlapping flashes on one
        // sprite, it disappears when the earlier one times out.
        yield return new WaitForSeconds(bloodFlashDuration);
        sr.enabled = false;
    }

    void HandleDeath()
    {
        // Play death sound from pool
        if (deathClip != null && EnemyAudioManager.Instance != null)
        {
            EnemyAudioManager.Instance.PlaySound(deathClip, transform.position, deathVolume, deathPitchVariation);
        }

        if (bank != null)
        {
            bank.killCount++;
            bank.AddPoints(100);
        }

        // --- Perk spawn chance (2%) ---
        if (Random.value < 0.02f && EnemyPool.Instance != null)
        {
            // Randomly choose among the four perks
            int pick = Random.Range(0, 4); // 0..3
            string perkTag;
            // pick 0 falls to the default, so each of the four perk tags has a 1 in 4 chance: 0
            // MaxAmmoPerk, 1 DoublePointsPerk, 2 BonusPointsPerk, 3 WoodBoostPerk.
            switch (pick)
            {
                case 1: perkTag = "DoublePointsPerk"; break;
                case 2: perkTag = "BonusPointsPerk"; break;
                case 3: perkTag = "WoodBoostPerk"; break;
                default: perkTag = "MaxAmmoPerk"; break;
            }

            // The returned perk object is not kept. EnemyPool places and activates it, or logs a
            // warning and returns null if no pool has that tag.
            EnemyPool.Instance.SpawnFromPool(perkTag, transform.position, Quaternion.identity);
        }

        // An enemy with an AILogicManager spawns its corpse and goes back to its pool there.
        AILogicManager logic = GetComponentInParent<AILogicManager>();
        if (logic != null)
        {
            logic.OnEnemyDeath();
            return;
        }

        // Spawn corpse from pool first, then deactivate
        EnemyPool.Instance.SpawnFromPool(deadBodyTag, transform.position, transform.rotation);
        
        // 🔹 Deactivate parent or self safely
        if (transform.parent != null)
            transform.parent.gameObject.SetActive(false);
        else
            gameObject.SetActive(false);
    }

    // Called when enemy is spawned from pool – reset health
    void OnEnable()
    {
        // Keep default health (10). SetHealth() can set other values.
        enHealth = 10f;

        // Start idle sound behavior
        StartCoroutine(PlayIdleSoundsRoutine());
    }

    /// <summary>
    /// Ends the idle loop and any pending blood-flash coroutines, so the next OnEnable starts
    /// exactly one idle loop.
    /// </summary>
    void OnDisable()
    {
        // Stop all coroutines when returning to pool
        StopAllCoroutines();
    }

    IEnumerator PlayIdleSoundsRoutine()
    {
        // Runs until OnDisable stops it. Each pass waits first, so nothing plays during the first
        // idleMinInterval seconds after enable; with the defaults the wait is a float between 5
        // and 20.
        while (true)
        {
            // Wait a random interval between idle sounds
            float wait = Random.Range(idleMinInterval, idleMaxInterval);
            yield return new WaitForSeconds(wait);

            // Skip if dead or pooled
            if (enHealth <= 0f) continue;
            if (!gameObject.activeInHierarchy) continue;

            // Range check: only play idle if player is known and nearby
            if (player == null) continue;
            float dist = Vector3.Distance(transform.position, player.transform.position);
            // With idleAudibleRange 30, an enemy 31 units from the player stays silent for this
            // cycle and tries again after the next wait.
            if (dist > idleAudibleRange) continue;

            // Build list of non-null idle clips and choose randomly each time
            AudioClip[] candidates = new AudioClip[] { enemyIdleSound1, enemyIdleSound2, enemyIdleSound3 };
            List<AudioClip> valid = new List<AudioClip>();
            foreach (var c in candidates) if (c != null) valid.Add(c);
            // Empty clip slots are skipped: with only enemyIdleSound2 assigned, that clip plays
            // every time.
            if (valid.Count == 0) continue;

            if (EnemyAudioManager.Instance != null)
            {
                int pick = Random.Range(0, valid.Count);
                AudioClip chosen = valid[pick];
                EnemyAudioManager.Instance.PlaySound(chosen, transform.position, idleVolume, idlePitchVariation);
            }
        }
    }
    
    /// <summary>
    /// Overrides the 10 set by OnEnable. Because OnEnable runs again on every activation from a
    /// pool, this must be called after activation to stick.
    /// </summary>
    public void SetHealth(float health)
    {
        enHealth = health;
    }
}
