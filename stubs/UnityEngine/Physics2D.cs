// Stand-in for the Unity engine's 2D physics: circle and box colliders in world space through
// their transforms (boxes stay axis-aligned), circle casts and ray casts against them, and the
// OnCollisionEnter2D / OnCollisionExit2D messages sent when two colliders start or stop
// overlapping during a fixed step. No bodies are moved: the game moves its balls itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset = Vector2.zero;
        public bool isTrigger;

        internal Vector2 worldCenter { get { return transform.TransformPoint(offset); } }

        /// <summary>The closest point of the shape to p (p itself when inside).</summary>
        internal abstract Vector2 ClosestPoint(Vector2 p);

        /// <summary>Distance along the unit direction at which a circle of radius r from origin first touches the shape, or -1.</summary>
        internal abstract float Cast(Vector2 origin, float r, Vector2 dir);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float worldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }

        internal override Vector2 ClosestPoint(Vector2 p)
        {
            Vector2 c = worldCenter;
            Vector2 d = p - c;
            float r = worldRadius;
            return d.magnitude <= r ? p : c + d.normalized * r;
        }

        internal override float Cast(Vector2 origin, float r, Vector2 dir)
        {
            return Physics2D.CastCircle(origin, dir, worldCenter, r + worldRadius);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal Vector2 worldHalfSize
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f);
            }
        }

        internal override Vector2 ClosestPoint(Vector2 p)
        {
            Vector2 c = worldCenter, h = worldHalfSize;
            return new Vector2(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y));
        }

        /// <summary>The box grown by r with rounded corners: two slabs and four corner circles.</summary>
        internal override float Cast(Vector2 origin, float r, Vector2 dir)
        {
            Vector2 c = worldCenter, h = worldHalfSize;
            float best = Physics2D.CastBox(origin, dir, c, new Vector2(h.x + r, h.y));
            best = Physics2D.Nearest(best, Physics2D.CastBox(origin, dir, c, new Vector2(h.x, h.y + r)));
            for (int sx = -1; sx <= 1; sx += 2)
            {
                for (int sy = -1; sy <= 1; sy += 2)
                {
                    Vector2 corner = new Vector2(c.x + sx * h.x, c.y + sy * h.y);
                    best = Physics2D.Nearest(best, Physics2D.CastCircle(origin, dir, corner, r));
                }
            }
            return best;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public float distance { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public Vector2 centroid { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    /// <summary>
    /// This Collision2D carries only the two colliders, while Unity's also gives contact points,
    /// relative velocity and the rigidbodies.
    /// </summary>
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        private const float Touch = 1e-4f;

        private static HashSet<Tuple<Collider2D, Collider2D>> touching = new HashSet<Tuple<Collider2D, Collider2D>>();

        internal static float Nearest(float a, float b)
        {
            if (a < 0) return b;
            if (b < 0) return a;
            return Math.Min(a, b);
        }

        /// <summary>Distance along dir from origin to a circle of radius R, 0 when already inside, -1 when missed.</summary>
        internal static float CastCircle(Vector2 origin, Vector2 dir, Vector2 center, float R)
        {
            Vector2 p = origin - center;
            float c = p.sqrMagnitude - R * R;
            if (c <= 0) return 0;
            float b = Vector2.Dot(p, dir);
            float disc = b * b - c;
            if (b >= 0 || disc < 0) return -1;
            return -b - (float)Math.Sqrt(disc);
        }

        /// <summary>Distance along dir from origin to an axis-aligned box, 0 when already inside, -1 when missed.</summary>
        internal static float CastBox(Vector2 origin, Vector2 dir, Vector2 center, Vector2 half)
        {
            float tmin = 0, tmax = float.PositiveInfinity;
            float[] o = { origin.x - center.x, origin.y - center.y };
            float[] d = { dir.x, dir.y };
            float[] h = { half.x, half.y };
            for (int i = 0; i < 2; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < -h[i] || o[i] > h[i]) return -1;
                    continue;
                }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                tmin = Math.Max(tmin, t1);
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return -1;
            }
            return tmin;
        }

        private static IEnumerable<Collider2D> Colliders(int layerMask)
        {
            return Engine.LiveComponents<Collider2D>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0);
        }

        /// <summary>Every collider on a masked layer met by a circle moving along direction, nearest first; one touched at the start is met at 0.</summary>
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 dir = direction.normalized;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D col in Colliders(layerMask))
            {
                Vector2 closest = col.ClosestPoint(origin);
                float t;
                if ((origin - closest).magnitude <= radius + Touch) t = 0;
                else t = col.Cast(origin, radius, dir);
                if (t < 0 || t > distance) continue;
                Vector2 centroid = origin + dir * t;
                Vector2 point = col.ClosestPoint(centroid);
                Vector2 normal = centroid - point;
                if (normal.sqrMagnitude < 1e-12f) normal = centroid - col.worldCenter;
                if (normal.sqrMagnitude < 1e-12f) normal = -dir;
                hits.Add(new RaycastHit2D { collider = col, distance = t, centroid = centroid, point = point, normal = normal.normalized });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        /// <summary>Every collider on a masked layer a ray meets, nearest first; one holding the origin is met at 0.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 dir = direction.normalized;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D col in Colliders(layerMask))
            {
                float t = col.Cast(origin, 0f, dir);
                if (t < 0 || t > distance) continue;
                Vector2 point = origin + dir * t;
                // On a box, this normal points from the box centre to the hit point rather than
                // along the struck face's normal as in Unity, so a ray meeting a face off-centre
                // gets a tilted normal.
                Vector2 normal = t == 0 ? -dir : (point - col.worldCenter).normalized;
                hits.Add(new RaycastHit2D { collider = col, distance = t, centroid = point, point = point, normal = normal });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        private static bool Overlap(Collider2D a, Collider2D b)
        {
            CircleCollider2D ca = a as CircleCollider2D;
            if (ca != null)
            {
                Vector2 c = ca.worldCenter;
                return (c - b.ClosestPoint(c)).magnitude < ca.worldRadius && ca.worldRadius > 0;
            }
            CircleCollider2D cb = b as CircleCollider2D;
            if (cb != null) return Overlap(cb, a);
            BoxCollider2D ba = (BoxCollider2D)a, bb = (BoxCollider2D)b;
            Vector2 d = ba.worldCenter - bb.worldCenter, s = ba.worldHalfSize + bb.worldHalfSize;
            return Math.Abs(d.x) < s.x && Math.Abs(d.y) < s.y;
        }

        /// <summary>After each fixed step: enter and exit messages for pairs that began or stopped overlapping.</summary>
        internal static void Simulate()
        {
            List<Collider2D> all = Engine.LiveComponents<Collider2D>().Where(c => c.enabled).ToList();
            HashSet<Tuple<Collider2D, Collider2D>> now = new HashSet<Tuple<Collider2D, Collider2D>>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    // Any two enabled colliders on different objects that overlap make a pair,
                    // with no Rigidbody2D needed, isTrigger ignored and no layer collision matrix.
                    // In Unity, collision messages need a Rigidbody2D on one side, and a trigger
                    // gets OnTriggerEnter2D instead.
                    if (all[i].gameObject != all[j].gameObject && Overlap(all[i], all[j])) now.Add(Tuple.Create(all[i], all[j]));
                }
            }
            foreach (var pair in touching)
            {
                if (!now.Contains(pair) && Alive(pair.Item1) && Alive(pair.Item2)) Notify(pair, "OnCollisionExit2D");
            }
            foreach (var pair in now)
            {
                if (!touching.Contains(pair)) Notify(pair, "OnCollisionEnter2D");
            }
            touching = now;
        }

        private static bool Alive(Collider2D c) { return !c.destroyed && c.isActiveAndEnabled; }

        private static void Notify(Tuple<Collider2D, Collider2D> pair, string message)
        {
            Engine.SendMessage(pair.Item1.gameObject, message, new Collision2D { collider = pair.Item2, otherCollider = pair.Item1 });
            if (Alive(pair.Item2)) Engine.SendMessage(pair.Item2.gameObject, message, new Collision2D { collider = pair.Item1, otherCollider = pair.Item2 });
        }

        internal static void Reset() { touching.Clear(); }
    }
}
