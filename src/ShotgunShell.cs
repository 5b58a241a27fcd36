/*
 * Moves a pooled shotgun shell along its local up axis and deactivates it when its lifetime runs
 * out or it hits something tagged Enemy or Object. Object hits also play a pitch-varied impact
 * sound through the shared audio manager. Deactivating instead of destroying leaves the shell for
 * the pool to reuse, so OnEnable resets the lifetime and velocity on every reuse.
 */
using UnityEngine;

public class ShotgunShell : MonoBehaviour
{
    [Header("Impact Sounds")]
    public AudioClip objectHitClip;

    [Header("Movement")]
    public float force = 20f;

    [Header("Lifetime")]
    public float timeToLive = 5f;
    public float objectHitVolume = 1f;
    public float objectHitPitchVariation = 0.15f;

    private Rigidbody2D rb;
    private float currentLifetime;

    private void OnEnable()
    {
        currentLifetime = timeToLive;

        if (rb == null)
        {
            // Cached on the first enable so later reuses skip the lookup.
            rb = GetComponent<Rigidbody2D>();
        }

        // Apply fresh velocity on every reuse from the pool
        rb.velocity = transform.up * force;
    }

    private void Update()
    {
        currentLifetime -= Time.deltaTime;
        if (currentLifetime <= 0f)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Hits on any other tag leave the shell active and moving.
        bool shouldDespawn = false;

        if (collision.collider.CompareTag("Enemy"))
        {
            shouldDespawn = true;
        }
        else if (collision.collider.CompareTag("Object"))
        {
            shouldDespawn = true;

            if (objectHitClip != null && EnemyAudioManager.Instance != null)
            {
                // Play the impact sound at the first contact point (or the shell's position)
                Vector2 hitPoint = collision.contacts.Length > 0 ? collision.contacts[0].point : (Vector2)transform.position;
                // Z is set to zero to keep the sound in the 2D plane.
                Vector3 spawnPos3D = new Vector3(hitPoint.x, hitPoint.y, 0f);

                EnemyAudioManager.Instance.PlaySound(objectHitClip, spawnPos3D, objectHitVolume, objectHitPitchVariation);
            }
        }

        if (shouldDespawn)
        {
            gameObject.SetActive(false);
        }
    }
}
