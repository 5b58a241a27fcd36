/*
 * Adds one piece of wood to any BarrierBuilder that enters its trigger, plays the optional pickup
 * sound through EnemyAudioManager, raises OnPickedUp and then deactivates its own object.
 */
using UnityEngine;

public class WoodPickup : MonoBehaviour
{
    public delegate void PickupAction();
    public event PickupAction OnPickedUp;

    [Header("Pickup Sound")]
    [SerializeField] private AudioClip pickupSound; // Sound played on pickup
    [SerializeField] private float volume = 1f; // Vary sound volume
    [SerializeField] private float pitchVariation = 0.1f; // Vary sound pitch

    private void OnTriggerEnter2D(Collider2D other)
    {
        BarrierBuilder barrier = other.GetComponent<BarrierBuilder>();
        // Colliders without a BarrierBuilder are ignored, and the pickup stays active.
        if (barrier != null)
        {
            barrier.AddWood(1);

            if (pickupSound != null && EnemyAudioManager.Instance != null)
            {
                EnemyAudioManager.Instance.PlaySound(
                    pickupSound,
                    transform.position,
                    volume,
                    pitchVariation
                );
            }

            OnPickedUp?.Invoke();
            gameObject.SetActive(false);
        }
    }
}
