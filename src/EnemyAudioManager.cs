using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pooled AudioSource manager used exclusively for enemy-related sounds so
/// we can control Doppler/attenutation in one place. Attach to a persistent
/// manager GameObject in the scene (Inspector assign/tweak values).
/// </summary>
public class EnemyAudioManager : MonoBehaviour
{
    public static EnemyAudioManager Instance;

    [Header("Pool Settings")]
    public int poolSize = 32;
    public float minDistance = 5f;
    public float maxDistance = 40f;

    [Header("Global Audio Settings (tweak to taste)")]
    public AudioRolloffMode rolloffMode;

    [Header("Audio Mixer Routing")]
    public UnityEngine.Audio.AudioMixerGroup sfxMixerGroup;

    // Note: Doppler is now controlled per-AudioSource by setting `dopplerLevel` in code.

    List<AudioSource> sources;
    int nextIndex = 0;

    void Awake()
    {
        // Keeps the first instance alive across scene loads; later duplicates destroy their whole
        // GameObject.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        // Create pooled audio sources
        GameObject parent = new GameObject("PooledSources");
        parent.transform.SetParent(transform);

        // Pool size is read once here; changing poolSize at runtime has no effect.
        sources = new List<AudioSource>(poolSize);
        for (int i = 0; i < poolSize; i++)
        {
            var go = new GameObject("Source_" + i);
            go.transform.SetParent(parent.transform);
            var src = go.AddComponent<AudioSource>();
            src.playOnAwake = false;
            src.spatialBlend = 1f;
            // Doppler is controlled per-source via `dopplerLevel` in PlaySound
            src.dopplerLevel = 0f; // default to off for enemy sounds
            // rolloffMode, min and max distance and the mixer group are copied at Awake, so
            // Inspector edits after that do not reach existing sources.
            src.rolloffMode = rolloffMode;
            src.minDistance = minDistance;
            src.maxDistance = maxDistance;
            // Use Inspector-assigned mixer group
            if (sfxMixerGroup != null) src.outputAudioMixerGroup = sfxMixerGroup;
            sources.Add(src);
        }
    }

    /// <summary>
    /// Round-robin search starting at nextIndex, so consecutive sounds spread across the pool.
    /// </summary>
    AudioSource GetFreeSource()
    {
        // Simple round-robin: find a non-playing source
        for (int i = 0; i < sources.Count; i++)
        {
            int idx = (nextIndex + i) % sources.Count;
            var s = sources[idx];
            if (!s.isPlaying)
            {
                nextIndex = (idx + 1) % sources.Count;
                return s;
            }
        }

        // If none free, take next in rotation (will stop whatever it was playing)
        var reuse = sources[nextIndex];
        nextIndex = (nextIndex + 1) % sources.Count;
        reuse.Stop();
        return reuse;
    }

    /// <summary>
    /// Play a one-shot enemy sound from a pooled AudioSource.
    /// </summary>
    public void PlaySound(AudioClip clip, Vector3 position, float volume = 1f, float pitchVariation = 0f, float? overrideMinDistance = null, float? overrideMaxDistance = null)
    {
        if (clip == null) return;

        var src = GetFreeSource();
        src.transform.position = position;
        src.volume = volume;
        // Apply random pitch variation (±pitchVariation)
        src.pitch = 1f + Random.Range(-pitchVariation, pitchVariation);
        src.clip = clip;

        // Apply rolloff overrides if provided
        if (overrideMinDistance.HasValue)
            src.minDistance = overrideMinDistance.Value;
        else
            src.minDistance = minDistance;

        if (overrideMaxDistance.HasValue)
            src.maxDistance = overrideMaxDistance.Value;
        else
            src.maxDistance = maxDistance;
        src.Play();
    }
}
