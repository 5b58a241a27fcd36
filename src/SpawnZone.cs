using UnityEngine;

/// <summary>
/// Marks a map location as a valid spawn area. While the player is inside this zone's
/// trigger collider, its spawn points are returned as active; when the player leaves,
/// its points are no longer eligible.
/// </summary>
public class SpawnZone : MonoBehaviour
{
    [Header("Zone Spawn Points")]
    public Transform[] zoneSpawnPoints;

    private bool playerInside;

    public bool PlayerInside { get { return playerInside; } }

    // Returns this zone's spawn points if the player is currently inside it, or an empty
    // array otherwise.
    public Transform[] GetActiveSpawnPoints()
    {
        // Returns a new empty array rather than null, so callers can always iterate.
        if (!playerInside || zoneSpawnPoints == null || zoneSpawnPoints.Length == 0)
            return new Transform[0];

        // Returns the field itself, so a caller that edits the array changes this zone's points.
        return zoneSpawnPoints;
    }

    // Player detection
    private void OnTriggerEnter2D(Collider2D other)
    {
        // A single flag. With two Player-tagged colliders, either one leaving clears it.
        if (other.CompareTag("Player")) playerInside = true;
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player")) playerInside = false;
    }
}
