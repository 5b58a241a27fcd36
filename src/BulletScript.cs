/*
 * Launches a pooled bullet toward the mouse cursor each time it is enabled, then deactivates it
 * after five seconds or on hitting an Enemy- or Object-tagged collider, playing an impact clip for
 * objects.
 */
using UnityEngine;

public class BulletScript : MonoBehaviour
{
    Vector3 mousePos;
    Camera mainCam;
    Rigidbody2D rb;
    public float force;

    private float timeDelete = 5f;
    private float currentLifetime;

    [Header("Impact Sounds")]
    public AudioClip objectHitClip;            // Random hit sound

    public float objectHitVolume = 1f;
    public float objectHitPitchVariation = 0.15f;

    void OnEnable()
    {
        currentLifetime = timeDelete;

        if (mainCam == null)
            mainCam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        if (rb == null)
            rb = GetComponent<Rigidbody2D>();

        // Aim uses transform.position at enable time, so the bullet must be placed at the muzzle
        // before it is activated.
        mousePos = mainCam.ScreenToWorldPoint(Input.mousePosition);
        mousePos.z = 0;

        Vector3 direction = mousePos - transform.position;
        Vector3 rotation = transform.position - mousePos;
        // Only the direction is kept; speed is always force whatever the cursor distance.
        rb.velocity = new Vector2(direction.x, direction.y).normalized * force;

        // The angle points from the cursor back to the bullet, and the extra 90 degrees turns the
        // sprite's up axis to face the flight direction.
        float rot = Mathf.Atan2(rotation.y, rotation.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0, 0, rot + 90);
    }

    void Update()
    {
        currentLifetime -= Time.deltaTime;
        if (currentLifetime <= 0f)
            gameObject.SetActive(false);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        bool hitValidTarget = false;

        if (collision.collider.CompareTag("Enemy"))
        {
            hitValidTarget = true;
        }
        else if (collision.collider.CompareTag("Object"))
        {
            hitValidTarget = true;

            if (objectHitClip != null && EnemyAudioManager.Instance != null)
            {
                // Falls back to the bullet's own position when the collision reports no contact
                // points.
                Vector2 hitPoint = collision.contacts.Length > 0 ? collision.contacts[0].point : (Vector2)transform.position;
                Vector3 worldPos = new Vector3(hitPoint.x, hitPoint.y, 0f);

                EnemyAudioManager.Instance.PlaySound(
                    objectHitClip,
                    worldPos,
                    objectHitVolume,
                    objectHitPitchVariation
                );
            }
        }

        // Colliders with any other tag leave the bullet flying.
        if (hitValidTarget)
            gameObject.SetActive(false);
    }
}
