using UnityEngine;
using Pathfinding;

public class MyAiDestSet : MonoBehaviour
{
    [Header("Priority Settings")]
    public float playerEngageRange = 35f; // within this distance a closer barrier is targeted instead of the player

    IAstarAI ai;

    void OnEnable()
    {
        // Subscribing on enable and removing on disable ensures the handler is never attached
        // twice.
        ai = GetComponent<IAstarAI>();
        if (ai != null)
            ai.onSearchPath += UpdateDestination;
    }

    void OnDisable()
    {
        if (ai != null)
            ai.onSearchPath -= UpdateDestination;
    }

    void UpdateDestination()
    {
        if (ai == null) return;

        Transform best = GetBestTarget();
        if (best != null)
            ai.destination = best.position;
    }

    Transform GetBestTarget()
    {
        Vector3 myPos = transform.position;

        Transform closestPlayer = null;
        float closestPlayerDist = float.PositiveInfinity;

        // find closest player
        foreach (Transform p in TargetManager.Players)
        {
            if (p == null) continue;
            float d = Vector3.Distance(myPos, p.position);
            if (d < closestPlayerDist)
            {
                closestPlayerDist = d;
                closestPlayer = p;
            }
        }

        // If no players, nothing to target
        if (closestPlayer == null)
            return null;

        // If player is too far, keep heading for the player
        if (closestPlayerDist > playerEngageRange)
            return closestPlayer;

        // Otherwise go for whatever is nearer: the player or a barrier
        Transform closestTarget = closestPlayer;
        // Starting from the player's distance means a barrier wins only when strictly closer.
        float closestTargetDist = closestPlayerDist;

        foreach (Transform b in TargetManager.Barriers)
        {
            if (b == null) continue;
            float d = Vector3.Distance(myPos, b.position);
            if (d < closestTargetDist)
            {
                closestTargetDist = d;
                closestTarget = b;
            }
        }

        return closestTarget;
    }
}
