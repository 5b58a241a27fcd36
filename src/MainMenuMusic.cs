/*
 * Picks one random clip from songs at start and loops it on the attached AudioSource.
 */
using UnityEngine;

public class MainMenuMusic : MonoBehaviour
{
    [SerializeField] private AudioClip[] songs;
    private AudioSource audioSource;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
        {
            // A disabled component never gets Start, so these early exits keep Start from indexing
            // an empty array or using a missing source.
            enabled = false;
            return;
        }

        if (songs == null || songs.Length == 0)
        {
            enabled = false;

            return;
        }
    }

    private void Start()
    {
        // The integer upper bound is exclusive, so with 3 songs the index is 0, 1 or 2.
        int rand = Random.Range(0, songs.Length);
        audioSource.clip = songs[rand];
        audioSource.loop = true;
        audioSource.Play();
    }
}
