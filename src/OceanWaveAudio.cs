/*
 * Fades a looping, non-positional wave sound in while the Player-tagged collider is inside this
 * trigger and out when it leaves. Awake starts the clip at zero volume, so entering and leaving
 * only start a FadeVolume coroutine from the current volume to the target. Start catches a player
 * already overlapping at load. The playerInZone flag stops repeated enter or exit events from
 * restarting a fade.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class OceanWaveAudio : MonoBehaviour
{
    [Header("Wave Sound Clip")]
    public AudioClip waveClip;

    [Header("Variation Settings")]
    [Range(0.8f, 1.2f)]
    public float minPitch = 0.95f;          
    [Range(0.8f, 1.2f)]
    public float maxPitch = 1.05f;          

    [Header("Volume Settings")]
    [Range(0f, 1f)]
    public float maxVolume = 0.6f;          
    public float fadeDuration = 2.5f;       

    private AudioSource audioSource;
    private Coroutine fadeCoroutine;
    private bool playerInZone = false;

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();

        if (audioSource == null)
            audioSource = gameObject.AddComponent<AudioSource>();

        if (waveClip == null)
        {
            Debug.LogWarning("OceanWaveAudio: No wave clip assigned!");
            // Without a clip the component disables itself and skips the source setup below.
            enabled = false;
            return;
        }

        // Critical settings so near/far you hear it the same way
        audioSource.clip = waveClip;
        audioSource.loop = true;
        audioSource.spatialBlend = 0f;        // 2D = no distance falloff
        audioSource.volume = 0f;
        audioSource.playOnAwake = false;
        audioSource.dopplerLevel = 0f;        // no Doppler effect when moving

        audioSource.Play();                   // starts looping silently
    }

    void Start()
    {
        // Check if player is already in trigger (prevents silence if spawned/teleported inside)
        Collider2D col = GetComponent<Collider2D>();
        if (col != null)
        {
            // The buffer holds one collider, so only the first overlap reported is tested for the
            // Player tag.
            Collider2D[] results = new Collider2D[1];
            if (col.OverlapCollider(new ContactFilter2D().NoFilter(), results) > 0)
            {
                if (results[0] != null && results[0].CompareTag("Player"))
                {
                    OnPlayerEnter();
                }
            }
        }
    }

    void OnEnable()
    {
        // OnDisable silenced the loop; back on with the player still inside, it fades in again.
        if (playerInZone) fadeCoroutine = StartCoroutine(FadeVolume(audioSource.volume, maxVolume, fadeDuration));
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
            OnPlayerEnter();
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
            OnPlayerExit();
    }

    void OnPlayerEnter()
    {
        // Guards against a second enter for the same player, such as Start and the trigger event
        // both firing.
        if (playerInZone) return;
        playerInZone = true;

        // Slight random pitch so the loop sounds less repetitive
        audioSource.pitch = Random.Range(minPitch, maxPitch);

        if (fadeCoroutine != null) StopCoroutine(fadeCoroutine);
        // Fading from the current volume keeps a reversed fade continuous instead of jumping.
        fadeCoroutine = StartCoroutine(FadeVolume(audioSource.volume, maxVolume, fadeDuration));
    }

    void OnPlayerExit()
    {
        if (!playerInZone) return;
        playerInZone = false;

        if (fadeCoroutine != null) StopCoroutine(fadeCoroutine);
        fadeCoroutine = StartCoroutine(FadeVolume(audioSource.volume, 0f, fadeDuration));
    }

    /// <summary>
    /// Linear fade in real time; unscaledDeltaTime keeps it running when the time scale is zero.
    /// Fading 0 to 0.6 over 2.5 s gives 0.3 at 1.25 s. A duration of zero or less sets the target
    /// at once.
    /// </summary>
    System.Collections.IEnumerator FadeVolume(float startVolume, float endVolume, float duration)
    {
        if (duration <= 0f)
        {
            audioSource.volume = endVolume;
            yield break;
        }

        float timer = 0f;
        while (timer < duration)
        {
            timer += Time.unscaledDeltaTime;

            float t = Mathf.Clamp01(timer / duration);
            audioSource.volume = Mathf.Lerp(startVolume, endVolume, t);
            yield return null;
        }

        audioSource.volume = endVolume;
    }

    void OnDisable()
    {
        if (fadeCoroutine != null) StopCoroutine(fadeCoroutine);
        // Silences the loop but leaves it playing, so OnEnable only has to fade back in.
        if (audioSource != null)
            audioSource.volume = 0f;
    }
}
