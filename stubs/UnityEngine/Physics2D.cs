// Stand-in for Unity's 2D physics: colliders with world bounds from their transform, plain-geometry queries, Rigidbody2D moved by its velocity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }
    public enum CollisionDetectionMode2D { Discrete, Continuous }
    public enum RigidbodyInterpolation2D { None, Interpolate, Extrapolate }

    public class PhysicsMaterial2D : Object
    {
        public float friction = 0.4f, bounciness;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float mass = 1f;
        public float gravityScale = 1f;
        public float drag, angularDrag = 0.05f;
        public bool simulated = true;
        public bool freezeRotation;
        public bool useAutoMass;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public RigidbodyConstraints2D constraints;
        public CollisionDetectionMode2D collisionDetectionMode;
        public RigidbodyInterpolation2D interpolation;
        public PhysicsMaterial2D sharedMaterial;
        public Vector2 centerOfMass;
        public float inertia = 1f;
        private bool sleeping;

        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        public float rotation { get => transform.eulerAngles.z; set => transform.rotation = Quaternion.Euler(0f, 0f, value); }
        public Vector2 worldCenterOfMass => transform.TransformPoint(centerOfMass);
        private bool Moves => simulated && bodyType != RigidbodyType2D.Static;
        private bool Pushed => simulated && bodyType == RigidbodyType2D.Dynamic;

        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (!Pushed || mass <= 0f) return;
            velocity += mode == ForceMode2D.Impulse ? force / mass : force / mass * Time.fixedDeltaTime;
            sleeping = false;
        }

        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force) => AddForce(force, mode);
        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (!Pushed || inertia <= 0f) return;
            angularVelocity += (mode == ForceMode2D.Impulse ? torque / inertia : torque / inertia * Time.fixedDeltaTime) * Mathf.Rad2Deg;
        }
        public void AddRelativeForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) => AddForce(transform.TransformDirection(force), mode);
        public void MovePosition(Vector2 p) => position = p;
        public void MoveRotation(float angle) => rotation = angle;
        public void Sleep() { sleeping = true; }
        public void WakeUp() { sleeping = false; }
        public bool IsSleeping() => sleeping;
        public bool IsAwake() => !sleeping;

        // The physics step of a frame: every simulated, non-static body moves by its velocity (no gravity, no contacts).
        internal static void Simulate(float dt)
        {
            if (dt <= 0f) return;
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Rigidbody2D rb in go.GetComponents<Rigidbody2D>())
                {
                    if (!rb.Moves || rb.sleeping) continue;
                    if (rb.drag > 0f) rb.velocity *= 1f / (1f + rb.drag * dt);
                    if (rb.angularDrag > 0f) rb.angularVelocity *= 1f / (1f + rb.angularDrag * dt);
                    Vector2 v = rb.velocity;
                    if ((rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0f;
                    if ((rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0f;
                    if (v != Vector2.zero) rb.transform.position += (Vector3)(v * dt);
                    if (rb.angularVelocity != 0f && !rb.freezeRotation && (rb.constraints & RigidbodyConstraints2D.FreezeRotation) == 0)
                        rb.transform.rotation = Quaternion.Euler(0f, 0f, rb.angularVelocity * dt) * rb.transform.rotation;
                }
            }
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public PhysicsMaterial2D sharedMaterial;
        public bool usedByEffector;
        public float density = 1f;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal bool Live => isEnabled && !destroyed && owner != null && owner.activeInHierarchy;

        public abstract Bounds bounds { get; }
        public bool OverlapPoint(Vector2 p) => Distance(p) <= 0f;
        public Vector2 ClosestPoint(Vector2 p) => Distance(p) <= 0f ? p : Closest(p);

        internal abstract Vector2 Closest(Vector2 p);
        // Distance from p to the shape (0 or less inside).
        internal abstract float Distance(Vector2 p);
        internal abstract bool Ray(Vector2 origin, Vector2 dir, out float t, out Vector2 normal);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public float edgeRadius;
        public bool autoTiling;

        private Vector2 Half => size * 0.5f;

        public override Bounds bounds
        {
            get
            {
                Bounds b = new Bounds(transform.TransformPoint(offset), Vector3.zero);
                Vector2 h = Half;
                for (int i = 0; i < 4; i++) b.Encapsulate(transform.TransformPoint(offset + new Vector2(i % 2 == 0 ? -h.x : h.x, i < 2 ? -h.y : h.y)));
                return b;
            }
        }

        private Vector2 Local(Vector2 p) => (Vector2)transform.InverseTransformPoint(p) - offset;

        internal override Vector2 Closest(Vector2 p)
        {
            Vector2 l = Local(p), h = Half;
            return transform.TransformPoint(offset + new Vector2(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y)));
        }

        internal override float Distance(Vector2 p)
        {
            Vector2 l = Local(p), h = Half;
            if (Math.Abs(l.x) <= h.x && Math.Abs(l.y) <= h.y) return 0f;
            return Vector2.Distance(p, Closest(p));
        }

        internal override bool Ray(Vector2 origin, Vector2 dir, out float t, out Vector2 normal)
        {
            Vector2 o = Local(origin), d = Local(origin + dir) - o, h = Half;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            Vector2 n = Vector2.zero;
            t = 0f;
            normal = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = o[axis], da = d[axis], ha = h[axis];
                if (Math.Abs(da) < 1E-9f)
                {
                    if (oa < -ha || oa > ha) return false;
                    continue;
                }
                float t1 = (-ha - oa) / da, t2 = (ha - oa) / da;
                float sign = -1f;
                if (t1 > t2) { (t1, t2) = (t2, t1); sign = 1f; }
                if (t1 > tMin) { tMin = t1; n = Vector2.zero; n[axis] = sign; }
                tMax = Math.Min(tMax, t2);
            }
            if (tMin > tMax || tMax < 0f) return false;
            t = Math.Max(0f, tMin);
            normal = tMin < 0f ? -dir.normalized : ((Vector2)transform.TransformDirection(n)).normalized;
            return true;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        private Vector2 Center => transform.TransformPoint(offset);
        private float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }

        public override Bounds bounds => new Bounds(Center, Vector3.one * (WorldRadius * 2f) - new Vector3(0f, 0f, WorldRadius * 2f));
        internal override Vector2 Closest(Vector2 p) => Center + (p - Center).normalized * WorldRadius;
        internal override float Distance(Vector2 p) => Math.Max(0f, Vector2.Distance(p, Center) - WorldRadius);

        internal override bool Ray(Vector2 origin, Vector2 dir, out float t, out Vector2 normal)
        {
            Vector2 m = origin - Center;
            float r = WorldRadius, a = Vector2.Dot(dir, dir), b = Vector2.Dot(m, dir), c = Vector2.Dot(m, m) - r * r;
            t = 0f;
            normal = Vector2.zero;
            if (c <= 0f) { normal = -dir.normalized; return true; }
            float disc = b * b - a * c;
            if (b > 0f || disc < 0f || a == 0f) return false;
            t = (-b - (float)Math.Sqrt(disc)) / a;
            normal = (origin + dir * t - Center).normalized;
            return true;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public float fraction { get; internal set; }
        public Vector2 centroid => point;
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public const int IgnoreRaycastLayer = 4;
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers = true;
        public static bool queriesStartInColliders = true;
        public static bool autoSimulation = true;

        private static IEnumerable<Collider2D> Colliders(int mask)
        {
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy || ((1 << go.layer) & mask) == 0) continue;
                foreach (Collider2D c in go.GetComponents<Collider2D>())
                    if (c.Live && (queriesHitTriggers || !c.isTrigger)) yield return c;
            }
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) =>
            Colliders(layerMask).Where(c => c.Distance(point) <= radius).ToArray();

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) =>
            Colliders(layerMask).FirstOrDefault(c => c.Distance(point) <= radius);

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers) =>
            Colliders(layerMask).Where(c => c.Distance(point) <= 0f).ToArray();

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) => OverlapPointAll(point, layerMask).FirstOrDefault();

        // Axis-aligned box (angle ignored) against each collider's bounds.
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
        {
            Bounds box = new Bounds(point, new Vector3(size.x, size.y, 1f));
            return Colliders(layerMask).Where(c => { Bounds b = c.bounds; b.center = new Vector3(b.center.x, b.center.y, 0f); b.size = new Vector3(b.size.x, b.size.y, 1f); return box.Intersects(b); }).ToArray();
        }

        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers) => OverlapBoxAll(point, size, angle, layerMask).FirstOrDefault();

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 dir = direction.normalized;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            if (dir == Vector2.zero) return hits.ToArray();
            foreach (Collider2D c in Colliders(layerMask))
            {
                if (!c.Ray(origin, dir, out float t, out Vector2 n) || t > distance) continue;
                if (t == 0f && !queriesStartInColliders) continue;
                hits.Add(new RaycastHit2D { collider = c, point = origin + dir * t, normal = n, distance = t, fraction = float.IsInfinity(distance) ? 0f : t / distance });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers) => Raycast(start, end - start, (end - start).magnitude, layerMask);
        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers) => RaycastAll(start, end - start, (end - start).magnitude, layerMask);

        // Circle cast approximated by a ray widened by the radius (colliders within radius of the segment).
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 dir = direction.normalized;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            float reach = float.IsInfinity(distance) ? 1000f : distance;
            foreach (Collider2D c in Colliders(layerMask))
            {
                for (float t = 0f; t <= reach; t += Math.Max(radius * 0.5f, 0.05f))
                {
                    Vector2 p = origin + dir * t;
                    if (c.Distance(p) > radius) continue;
                    Vector2 cp = c.ClosestPoint(p);
                    hits.Add(new RaycastHit2D { collider = c, point = cp, normal = (p - cp).normalized, distance = t });
                    break;
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            CircleCastAll(origin, radius, direction, distance, layerMask).FirstOrDefault();

        public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true) { }
        public static void IgnoreLayerCollision(int a, int b, bool ignore = true) { }
    }
}
