// Stand-in for the game engine (Unity): 2D physics in plain axis-aligned boxes. Each fixed step
// moves the bodies, keeps dynamic bodies out of static solid colliders, and sends the trigger and
// collision messages. A plain stand-in written for this project, not the engine.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1f;
        public float drag;
        internal Vector2 force;
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse) velocity += f / mass;
            else force += f;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public abstract Bounds bounds { get; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal bool Live => enabled && gameObject.activeInHierarchy;
        /// <summary>
        /// The filter is ignored, so every enabled collider that overlaps counts, triggers
        /// included, while Unity applies the filter's layer, depth and trigger settings.
        /// </summary>
        public int OverlapCollider(ContactFilter2D filter, Collider2D[] results)
        {
            int n = 0;
            foreach (Collider2D c in Physics2D.All())
                if (c != this && n < results.Length && bounds.Overlaps2D(c.bounds, 0f)) results[n++] = c;
            return n;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        /// <summary>
        /// The box ignores the transform's rotation, while Unity's bounds enclose the rotated box.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(offset), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0));
            }
        }
    }

    public struct ContactFilter2D
    {
        public ContactFilter2D NoFilter() => this;
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public ContactPoint2D[] contacts { get; internal set; }
    }

    public static class Physics2D
    {
        const float Touch = 0.01f;
        static readonly Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        internal static List<Collider2D> All() => Engine.Live<Collider2D>().Where(c => c.enabled).ToList();

        public static Collider2D OverlapPoint(Vector2 point, int layerMask)
        {
            return All().FirstOrDefault(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.bounds.Contains(new Vector3(point.x, point.y, c.bounds.center.z)));
        }
        /// <summary>
        /// The angle is ignored and the box stays axis-aligned, while Unity rotates the box by it.
        /// </summary>
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle)
        {
            var box = new Bounds(point, size);
            return All().Where(c => c.bounds.Overlaps2D(box, 0f)).ToArray();
        }

        internal static void Step(float dt)
        {
            List<Collider2D> all = All();
            Rigidbody2D[] body = all.Select(c => c.attachedRigidbody).ToArray();
            // Only colliders with no body are solid, so two dynamic bodies pass through each other
            // and only get the messages, where Unity would push them apart.
            var solids = all.Where((c, i) => !c.isTrigger && body[i] == null).ToList();
            foreach (Rigidbody2D rb in body.Where(r => r != null).Distinct())
            {
                // No gravity is added, unlike Unity, where a body with the default gravity scale
                // falls.
                rb.velocity += rb.force / rb.mass * dt;
                rb.velocity *= 1f / (1f + rb.drag * dt);
                rb.force = Vector2.zero;
                rb.position += rb.velocity * dt;
                PushOut(rb, all.Where((c, i) => !c.isTrigger && body[i] == rb), solids);
            }
            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            Bounds[] box = all.Select(c => c.bounds).ToArray();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Rigidbody2D ra = body[i], rbb = body[j];
                    if ((ra == null && rbb == null) || ra == rbb) continue;
                    Collider2D a = all[i], b = all[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!box[i].Overlaps2D(box[j], trigger ? 0f : Touch)) continue;
                    now[a.id < b.id ? (a, b) : (b, a)] = trigger;
                }
            foreach (var pair in now)
                Notify(pair.Key.Item1, pair.Key.Item2, pair.Value, contacts.ContainsKey(pair.Key) ? "Stay" : "Enter");
            foreach (var pair in contacts)
                if (!now.ContainsKey(pair.Key)) Notify(pair.Key.Item1, pair.Key.Item2, pair.Value, "Exit");
            contacts.Clear();
            foreach (var pair in now) contacts[pair.Key] = pair.Value;
        }

        static void PushOut(Rigidbody2D rb, IEnumerable<Collider2D> own, List<Collider2D> solids)
        {
            foreach (Collider2D part in own)
                foreach (Collider2D wall in solids)
                {
                    Bounds a = part.bounds, b = wall.bounds;
                    if (!a.Overlaps2D(b, 0f)) continue;
                    float left = a.max.x - b.min.x, right = b.max.x - a.min.x, down = a.max.y - b.min.y, up = b.max.y - a.min.y;
                    float mx = left < right ? -left : right, my = down < up ? -down : up;
                    Vector2 v = rb.velocity;
                    if (Mathf.Abs(mx) < Mathf.Abs(my))
                    {
                        rb.position += new Vector2(mx, 0);
                        if (v.x * mx < 0) rb.velocity = new Vector2(0, v.y);
                    }
                    else
                    {
                        rb.position += new Vector2(0, my);
                        if (v.y * my < 0) rb.velocity = new Vector2(v.x, 0);
                    }
                }
        }

        // Both objects hear of the pair, and so does a body whose child collider touched.
        static void Notify(Collider2D a, Collider2D b, bool trigger, string phase)
        {
            Point(a, b, trigger, phase);
            Point(b, a, trigger, phase);
        }
        static void Point(Collider2D self, Collider2D other, bool trigger, string phase)
        {
            if (!self || !other) return;
            var targets = new List<GameObject> { self.gameObject };
            Rigidbody2D rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            object arg = other;
            if (!trigger)
            {
                Bounds x = self.bounds, y = other.bounds;
                Vector3 mn = Vector3.Max(x.min, y.min), mx = Vector3.Min(x.max, y.max);
                // A single contact at the middle of the overlap, where Unity reports the actual
                // contact points.
                arg = new Collision2D { collider = other, contacts = new[] { new ContactPoint2D { point = (mn + mx) * 0.5f } } };
            }
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            foreach (GameObject g in targets)
                if (g.activeInHierarchy)
                    foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                        if (mb.awoken) Engine.Send(mb, message, arg);
        }

        internal static void Reset() { contacts.Clear(); }
    }
}
