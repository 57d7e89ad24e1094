// Stand-in for Unity's 2D physics: colliders with world bounds from their transform, plain-geometry queries, Rigidbody2D moved by its velocity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1f;
        public float gravityScale = 1f;
        public bool simulated = true;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;

        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        /// <summary>
        /// This stub gives the transform position. Unity gives the body's world centre of mass,
        /// which depends on its colliders and can differ.
        /// </summary>
        public Vector2 worldCenterOfMass => transform.position;

        // Impulse: velocity changes by force / mass; Force: by force / mass over the frame. Only simulated dynamic bodies.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (!simulated || bodyType != RigidbodyType2D.Dynamic || mass <= 0f) return;
            // Force mode here scales by Time.deltaTime at the moment of the call. Unity applies
            // the force over the physics step instead.
            velocity += mode == ForceMode2D.Impulse ? force / mass : force / mass * Time.deltaTime;
        }

        // The physics step of a frame: every simulated, non-static body moves by its velocity (no gravity, no contacts).
        internal static void Simulate(float dt)
        {
            if (dt <= 0f) return;
            foreach (GameObject go in Engine.objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Rigidbody2D rb in go.GetComponents<Rigidbody2D>())
                        if (rb.simulated && rb.bodyType != RigidbodyType2D.Static && rb.velocity != Vector2.zero)
                            rb.transform.position += (Vector3)(rb.velocity * dt);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        public abstract Bounds bounds { get; }
        public Vector2 ClosestPoint(Vector2 p) => Distance(p) <= 0f ? p : Closest(p);

        internal abstract Vector2 Closest(Vector2 p);
        // Distance from p to the shape (0 inside).
        internal abstract float Distance(Vector2 p);
        // Where along origin + t * dir (dir normalised) the shape grown by grow is first touched; t is 0 if origin is inside.
        internal abstract bool Ray(Vector2 origin, Vector2 dir, float grow, out float t, out Vector2 normal);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        private Vector2 Local(Vector2 p) => (Vector2)transform.InverseTransformPoint(p) - offset;

        public override Bounds bounds
        {
            get
            {
                Bounds b = new Bounds(transform.TransformPoint(offset), Vector3.zero);
                for (int i = 0; i < 4; i++)
                    b.Encapsulate(transform.TransformPoint(offset + new Vector2((i % 2 - 0.5f) * size.x, (i / 2 - 0.5f) * size.y)));
                return b;
            }
        }

        internal override Vector2 Closest(Vector2 p)
        {
            Vector2 l = Local(p), h = size * 0.5f;
            return transform.TransformPoint(offset + new Vector2(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y)));
        }

        internal override float Distance(Vector2 p) => Vector2.Distance(p, Closest(p));

        // Slab test in the box's own space (the grown box has square corners).
        internal override bool Ray(Vector2 origin, Vector2 dir, float grow, out float t, out Vector2 normal)
        {
            Vector3 s = transform.lossyScale;
            Vector2 o = Local(origin), d = Local(origin + dir) - o;
            // A circle cast near a box corner can therefore report a hit, with its distance and
            // normal. Unity's rounded swept shape would miss there or hit later.
            Vector2 h = size * 0.5f + new Vector2(s.x != 0f ? grow / Math.Abs(s.x) : 0f, s.y != 0f ? grow / Math.Abs(s.y) : 0f);
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            Vector2 n = Vector2.zero;
            t = 0f;
            normal = -dir;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = o[axis], da = d[axis], ha = h[axis];
                if (Math.Abs(da) < 1E-9f)
                {
                    if (oa < -ha || oa > ha) return false;
                    continue;
                }
                float t1 = (-ha - oa) / da, t2 = (ha - oa) / da, side = -1f;
                if (t1 > t2) { (t1, t2) = (t2, t1); side = 1f; }
                if (t1 > tMin) { tMin = t1; n = Vector2.zero; n[axis] = side; }
                tMax = Math.Min(tMax, t2);
            }
            if (tMin > tMax || tMax < 0f) return false;
            if (tMin > 0f)
            {
                t = tMin;
                normal = ((Vector2)transform.TransformDirection(n)).normalized;
            }
            return true;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        private Vector2 Center => transform.TransformPoint(offset);
        private float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }

        public override Bounds bounds => new Bounds(Center, new Vector3(WorldRadius * 2f, WorldRadius * 2f, 0f));
        internal override Vector2 Closest(Vector2 p) => Center + (p - Center).normalized * WorldRadius;
        internal override float Distance(Vector2 p) => Math.Max(0f, Vector2.Distance(p, Center) - WorldRadius);

        internal override bool Ray(Vector2 origin, Vector2 dir, float grow, out float t, out Vector2 normal)
        {
            Vector2 m = origin - Center;
            float r = WorldRadius + grow, b = Vector2.Dot(m, dir), c = Vector2.Dot(m, m) - r * r, disc = b * b - c;
            t = 0f;
            normal = -dir;
            if (c <= 0f) return true;
            if (b > 0f || disc < 0f) return false;
            t = -b - (float)Math.Sqrt(disc);
            normal = (origin + dir * t - Center).normalized;
            return true;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point, normal;
        public float distance;
    }

    // Queries go over the enabled colliders of active objects (triggers too), hits sorted by distance.
    public static class Physics2D
    {
        private static IEnumerable<Collider2D> Colliders() =>
            Engine.objects.ToArray().Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<Collider2D>()).Where(c => c.enabled);

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) => Colliders().Where(c => c.Distance(point) <= radius).ToArray();

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity) => Cast(origin, 0f, direction, distance);

        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity) => Cast(origin, radius, direction, distance);

        private static RaycastHit2D[] Cast(Vector2 origin, float radius, Vector2 direction, float distance)
        {
            Vector2 dir = direction.normalized;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            if (dir == Vector2.zero) return hits.ToArray();
            foreach (Collider2D c in Colliders())
            {
                if (!c.Ray(origin, dir, radius, out float t, out Vector2 n) || t > distance) continue;
                Vector2 at = origin + dir * t, point = radius > 0f && t > 0f ? c.ClosestPoint(at) : at;
                hits.Add(new RaycastHit2D { collider = c, point = point, normal = n, distance = t });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }
}
