// Replaces the A* pathfinding package: a small working replacement written for this project, not the package.
using UnityEngine;

namespace Pathfinding
{
    public interface IAstarAI
    {
        Vector3 destination { get; set; }
        System.Action onSearchPath { get; set; }
    }

    /// <summary>Repaths through its Seeker every repathRate seconds and walks the path at maxSpeed.</summary>
    public class AIPath : MonoBehaviour, IAstarAI
    {
        public float maxSpeed = 1f;
        public float repathRate = 0.5f;
        public float pickNextWaypointDist = 0.5f;
        public float endReachedDistance = 0.1f; // for the last waypoint
        public bool isStopped; // keeps its path but stands still

        public Vector3 destination { get; set; } = Vector3.positiveInfinity; // infinity: no destination
        public System.Action onSearchPath { get; set; }

        Path path;
        int wp;
        float repathTimer;

        void OnEnable() { path = null; repathTimer = 0f; }

        Vector2 Position() { Rigidbody2D rb = GetComponent<Rigidbody2D>(); return rb != null ? rb.position : (Vector2)transform.position; }

        public void SearchPath()
        {
            repathTimer = repathRate;
            if (onSearchPath != null) onSearchPath();
            Vector3 d = destination;
            if (!float.IsFinite(d.x) || !float.IsFinite(d.y)) return;
            Seeker seeker = GetComponent<Seeker>();
            if (seeker == null) { Debug.LogWarning("AIPath needs a Seeker on the same object."); return; }
            seeker.StartPath(Position(), d, OnPathComplete);
        }

        void OnPathComplete(Path p)
        {
            if (p.error) return; // keep following the last good path
            path = p; wp = 0;
        }

        void Update()
        {
            repathTimer -= Time.deltaTime;
            if (repathTimer <= 0f) SearchPath();

            Vector2 pos = Position();
            Vector2 step = new Vector2(0f, 0f);
            if (path != null && !isStopped)
            {
                int last = path.vectorPath.Count - 1;
                while (wp < last && Vector2.Distance(pos, path.vectorPath[wp]) < pickNextWaypointDist) wp++;
                if (wp == last && Vector2.Distance(pos, path.vectorPath[wp]) < endReachedDistance) wp++;
                if (wp <= last) step = (Vector2)path.vectorPath[wp] - pos;
            }

            Rigidbody2D rb = GetComponent<Rigidbody2D>();
            if (rb != null)
                rb.velocity = step.magnitude > 0f ? step.normalized * maxSpeed : step;
            else if (step.magnitude > 0f)
                transform.position += (Vector3)(step.normalized * Mathf.Min(maxSpeed * Time.deltaTime, step.magnitude));
        }
    }
}
