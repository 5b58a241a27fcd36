using UnityEngine;

/// <summary>
/// Fires a pooled projectile at the player every shootInterval seconds and raises isVomit for the
/// spit animation.
/// </summary>
public class EnemyShoot : MonoBehaviour
{
    [Header("Projectile Settings")]
    public GameObject projectile; // Assign your projectile prefab in Inspector
    public float shootInterval = 12f; // seconds between shots
    public float shootForce = 3f; // force applied to projectile

    [Header("Target (Player)")]
    [SerializeField] Transform target; // Auto-detect player at runtime

    [Header("Visual Effect")]
    public bool isVomit; // Temporarily set true when shooting

    private float timer;

    void Awake()
    {
        // --- Auto-locate player if not assigned ---
        if (target == null)
        {
            GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
            if (playerObj != null)
            {
                target = playerObj.transform;
            }
            else
            {
                Debug.LogError("[EnemyShoot] No object with tag 'Player' found! Assign the target manually on " + gameObject.name, this);
            }
        }
    }

    void Update()
    {
        // 🔹 Try to find the target if it's null (useful for late player spawn)
        if (target == null)
        {
            GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
            if (playerObj != null)
            {
                target = playerObj.transform;
            }
            else
            {
                // Skip this frame if still not found
                return;
            }
        }

        timer += Time.deltaTime;
        // Timer resets to zero rather than subtracting, so any overshoot is lost; with 12 s the
        // first shot comes 12 s after the player is found.
        if (timer >= shootInterval)
        {
            isVomit = true;
            // isVomit is raised even when Shoot returns early on a missing prefab.
            Shoot();
            timer = 0f;
        }
    }

    void Shoot()
    {
        // The projectile field is only checked for null; the spawned object comes from
        // EnemyProjectilePool's own prefab.
        if (projectile == null)
        {
            Debug.LogError("Projectile prefab is missing on " + gameObject.name);
            return;
        }

        GameObject proj = EnemyProjectilePool.Instance.Spawn(transform.position, transform.rotation);
        Rigidbody2D rb = proj.GetComponent<Rigidbody2D>();

        if (rb == null)
        {
            Debug.LogError("Projectile prefab is missing a Rigidbody2D!", proj);
            return;
        }

        // Direction is taken in 3D then cast to 2D, so z differences shorten the push.
        Vector2 direction = (target.position - transform.position).normalized;
        // Impulse is a one-time push, so shootForce 3 sets speed directly from the projectile's
        // mass.
        rb.AddForce(direction * shootForce, ForceMode2D.Impulse);
    }

    // Optional: visualize enemy-player path in Scene view
    void OnDrawGizmosSelected()
    {
        if (target != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(transform.position, target.position);
        }
    }
}
