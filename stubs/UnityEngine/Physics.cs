// Stand-in for the Unity engine: plain physics (colliders, overlap and ray queries, triggers, rigidbodies, character controller).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        /// <summary>As in the engine: the transform of the Rigidbody the collider belongs to, else the collider's own.</summary>
        public Transform transform
        {
            get
            {
                if (collider == null) return null;
                Rigidbody body = collider.Body;
                return body != null ? body.transform : collider.transform;
            }
        }
    }

    /// <summary>
    /// A collider's shape in world space is a core (a point, a segment or an oriented box) grown by
    /// a radius; queries measure distances to the core. Only enabled colliders on live objects count.
    /// The core is the upright segment of Capsule unless a shape overrides the geometry (sphere, box).
    /// </summary>
    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        protected Collider() { Physics.colliders.Add(this); }

        internal bool Active { get { return enabled && !destroyed && go != null && go.Live; } }

        /// <summary>The upright capsule of CapsuleCollider and CharacterController (along the transform's Y).</summary>
        internal virtual (Vector3 center, float radius, float height) Capsule { get { return default; } }

        internal virtual float CoreRadius { get { return Capsule.radius; } }
        internal bool Contains(Vector3 p) { return (p - ClosestCorePoint(p)).magnitude <= CoreRadius + 1e-5f; }

        /// <summary>The Rigidbody this collider moves with (on its object or a parent), if any.</summary>
        internal Rigidbody Body { get { return go.GetComponentInParent<Rigidbody>(); } }

        void CapsuleSegment(out Vector3 a, out Vector3 b)
        {
            var (center, radius, height) = Capsule;
            float half = MathF.Max(0f, height * 0.5f - radius);
            Vector3 c = transform.TransformPoint(center), d = transform.rotation * Vector3.up * half;
            a = c - d; b = c + d;
        }

        /// <summary>The point of the core nearest to p.</summary>
        internal virtual Vector3 ClosestCorePoint(Vector3 p)
        {
            CapsuleSegment(out Vector3 a, out Vector3 b);
            return Physics.ClosestOnSegment(p, a, b);
        }

        /// <summary>Where a ray from outside first enters the shape (dir is unit length); a ray starting inside hits nothing.</summary>
        internal virtual bool RayEntry(Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
        {
            t = float.PositiveInfinity; normal = Vector3.zero;
            if (Contains(origin)) return false;
            float r = Capsule.radius;
            CapsuleSegment(out Vector3 a, out Vector3 b);
            Vector3 ab = b - a;
            float len = ab.magnitude;
            if (len > 1e-6f)
            {
                // The side wall: the infinite cylinder around the axis, entered within the segment.
                Vector3 u = ab / len, oa = origin - a;
                Vector3 dPerp = dir - u * Vector3.Dot(dir, u), oPerp = oa - u * Vector3.Dot(oa, u);
                float qa = Vector3.Dot(dPerp, dPerp), qb = Vector3.Dot(oPerp, dPerp), qc = Vector3.Dot(oPerp, oPerp) - r * r;
                float disc = qb * qb - qa * qc;
                if (qa > 1e-9f && disc >= 0f)
                {
                    float tc = (-qb - MathF.Sqrt(disc)) / qa;
                    float along = Vector3.Dot(oa + dir * tc, u);
                    if (tc >= 0f && along >= 0f && along <= len) t = tc;
                }
            }
            // The two end caps.
            if (Physics.RaySphere(origin, dir, a, r, out float ta) && ta < t) t = ta;
            if (Physics.RaySphere(origin, dir, b, r, out float tb) && tb < t) t = tb;
            if (float.IsPositiveInfinity(t)) return false;
            Vector3 p = origin + dir * t;
            normal = (p - Physics.ClosestOnSegment(p, a, b)).normalized;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;

        internal override float CoreRadius { get { return radius; } }
        internal override Vector3 ClosestCorePoint(Vector3 p) { return transform.position; }
        internal override bool RayEntry(Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
        {
            Vector3 c = transform.position;
            normal = Vector3.zero;
            if (!Physics.RaySphere(origin, dir, c, CoreRadius, out t)) return false;
            normal = (origin + dir * t - c).normalized;
            return true;
        }
    }

    /// <summary>An upright segment (along the transform's Y) grown by a radius.</summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        internal override (Vector3 center, float radius, float height) Capsule { get { return (center, radius, height); } }
    }

    /// <summary>A box oriented by its transform.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        Vector3 HalfExtents
        {
            get { Vector3 e = size * 0.5f; return new Vector3(MathF.Abs(e.x), MathF.Abs(e.y), MathF.Abs(e.z)); }
        }

        internal override Vector3 ClosestCorePoint(Vector3 p)
        {
            Quaternion rot = transform.rotation;
            Vector3 c = transform.TransformPoint(center), h = HalfExtents;
            Vector3 l = Quaternion.Inverse(rot) * (p - c);
            l = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
            return c + rot * l;
        }

        internal override bool RayEntry(Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
        {
            t = 0f; normal = Vector3.zero;
            if (Contains(origin)) return false;
            Quaternion rot = transform.rotation, inv = Quaternion.Inverse(rot);
            Vector3 c = transform.TransformPoint(center), h = HalfExtents;
            Vector3 o = inv * (origin - c), d = inv * dir;
            float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, hh = { h.x, h.y, h.z };
            float tMin = 0f, tMax = float.PositiveInfinity;
            int face = -1;
            for (int i = 0; i < 3; i++)
            {
                if (MathF.Abs(dd[i]) < 1e-9f)
                {
                    if (oo[i] < -hh[i] || oo[i] > hh[i]) return false;
                    continue;
                }
                float t1 = (-hh[i] - oo[i]) / dd[i], t2 = (hh[i] - oo[i]) / dd[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tMin) { tMin = t1; face = i; }
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) return false;
            }
            if (face < 0) return false;
            float[] n = new float[3];
            n[face] = dd[face] > 0 ? -1f : 1f;
            t = tMin;
            normal = rot * new Vector3(n[0], n[1], n[2]);
            return true;
        }
    }

    public static partial class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = ~0;
        internal static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        internal static readonly List<Collider> colliders = new List<Collider>();
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static Physics()
        {
            Engine.EngineReset += () => { colliders.Clear(); touching.Clear(); };
        }

        static IEnumerable<Collider> Live(int layerMask)
        {
            return colliders.Where(c => c.Active && (layerMask & (1 << c.go.layer)) != 0);
        }

        // ---------------- queries ----------------

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            return Nearest(origin, direction, maxDistance, layerMask, null, out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            return Nearest(ray.origin, ray.direction, maxDistance, layerMask, null, out hitInfo);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
        {
            return Linecast(start, end, out RaycastHit hit, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            return Nearest(start, end - start, (end - start).magnitude, layerMask, null, out hitInfo);
        }

        /// <summary>Every collider touching the sphere, in no particular order.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return Live(layerMask).Where(c => (position - c.ClosestCorePoint(position)).magnitude <= radius + c.CoreRadius).ToArray();
        }

        /// <summary>The nearest collider a ray enters within maxDistance (triggers count, as Unity's queries hit triggers by default).</summary>
        internal static bool Nearest(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, Func<Collider, bool> skip, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            float best = maxDistance;
            foreach (var c in Live(layerMask))
            {
                if (skip != null && skip(c)) continue;
                if (!c.RayEntry(origin, dir, out float t, out Vector3 n) || t > best) continue;
                best = t;
                hit = new RaycastHit { point = origin + dir * t, normal = n, distance = t, collider = c };
            }
            return hit.collider != null;
        }

        // ---------------- geometry ----------------

        internal static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float len2 = Vector3.Dot(ab, ab);
            return len2 < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
        }

        /// <summary>Entry distance of a unit ray into a sphere; none if the ray starts inside or the sphere is behind.</summary>
        internal static bool RaySphere(Vector3 origin, Vector3 dir, Vector3 c, float r, out float t)
        {
            t = 0f;
            Vector3 oc = origin - c;
            float b = Vector3.Dot(oc, dir), cc = Vector3.Dot(oc, oc) - r * r;
            if (cc <= 0f) return false;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            t = -b - MathF.Sqrt(disc);
            return t >= 0f;
        }

        /// <summary>Do two colliders touch? Alternating projections between the two convex cores find their distance.</summary>
        internal static bool Overlap(Collider a, Collider b)
        {
            Vector3 q = b.ClosestCorePoint(a.ClosestCorePoint(b.transform.position)), p = a.ClosestCorePoint(q);
            for (int i = 0; i < 24; i++)
            {
                q = b.ClosestCorePoint(p);
                Vector3 next = a.ClosestCorePoint(q);
                if ((next - p).sqrMagnitude < 1e-10f) { p = next; break; }
                p = next;
            }
            return (p - q).magnitude <= a.CoreRadius + b.CoreRadius + 1e-5f;
        }

        // ---------------- triggers ----------------

        /// <summary>
        /// Called once a frame by the loop, after the engine components have moved: every trigger
        /// that begins to touch another collider sends OnTriggerEnter to the scripts of both objects.
        /// As in the engine, a pair counts only if one side moves as a body (a Rigidbody or a CharacterController).
        /// </summary>
        internal static void FrameStep()
        {
            colliders.RemoveAll(c => c.destroyed);
            var active = colliders.Where(c => c.Active).ToList();
            var body = active.ToDictionary(c => c, c => c.Body);
            var now = new HashSet<(Collider, Collider)>();
            foreach (var trigger in active.Where(c => c.isTrigger))
                foreach (var other in active)
                {
                    if (other.go == trigger.go) continue;
                    var key = trigger.GetInstanceID() < other.GetInstanceID() ? (trigger, other) : (other, trigger);
                    if (now.Contains(key)) continue;
                    Rigidbody tb = body[trigger], ob = body[other];
                    bool moving = tb != null || ob != null || trigger is CharacterController || other is CharacterController;
                    if (!moving || (tb != null && tb == ob)) continue;
                    if (Overlap(trigger, other)) now.Add(key);
                }
            var entered = now.Where(k => !touching.Contains(k)).ToList();
            touching.Clear();
            touching.UnionWith(now);
            foreach (var (a, b) in entered)
            {
                SendTrigger(a, b);
                SendTrigger(b, a);
            }
        }

        static void SendTrigger(Collider self, Collider other)
        {
            if (!self.Active || !other.Active) return;
            foreach (var m in self.go.GetComponents<MonoBehaviour>())
                if (!m.destroyed && self.go.Live && Engine.FindMethod(m.GetType(), "OnTriggerEnter", 1) != null)
                    Engine.CallMessage(m, "OnTriggerEnter", other);
        }
    }

    /// <summary>
    /// A plain body: when not kinematic it falls with gravity and moves by its velocity, stopping
    /// against non-trigger colliders it runs into and on the y = 0 ground, where friction slows it.
    /// </summary>
    public class Rigidbody : Component
    {
        const float FixedStep = 0.02f, Skin = 0.1f, Friction = 0.6f;
        bool kinematic;

        public float mass { get; set; } = 1f;
        public Vector3 velocity { get; set; }
        public bool isKinematic
        {
            get { return kinematic; }
            set { kinematic = value; if (value) velocity = Vector3.zero; }
        }

        /// <summary>A force acts for one physics step of the engine (0.02 s), as if applied in the next FixedUpdate.</summary>
        public void AddForce(Vector3 force)
        {
            if (!kinematic) velocity += force * (FixedStep / mass);
        }

        internal override void EngineFrame(float dt)
        {
            if (kinematic) return;
            velocity += Physics.gravity * dt;
            Vector3 pos = transform.position, v = velocity, move = v * dt;
            Func<Collider, bool> skip = c => c.isTrigger || c.transform.IsChildOf(transform);
            bool grounded = false;

            Vector3 flat = new Vector3(move.x, 0f, move.z);
            if (flat.magnitude > 1e-6f)
            {
                if (Physics.Nearest(pos + Vector3.up * Skin, flat, flat.magnitude + Skin, Physics.AllLayers, skip, out RaycastHit wall))
                {
                    pos += flat.normalized * MathF.Max(0f, wall.distance - Skin);
                    float into = Vector3.Dot(v, wall.normal);
                    if (into < 0f) v -= wall.normal * into;
                }
                else pos += flat;
            }
            if (move.y < 0f && Physics.Nearest(pos + Vector3.up * Skin, Vector3.down, Skin - move.y, Physics.AllLayers, skip, out RaycastHit floor))
            {
                pos.y = floor.point.y;
                grounded = true;
            }
            else pos.y += move.y;
            if (pos.y <= 0f && v.y <= 0f) { pos.y = 0f; grounded = true; }
            if (grounded)
            {
                v.y = 0f;
                Vector3 slide = new Vector3(v.x, 0f, v.z);
                float speed = slide.magnitude, slow = Friction * Physics.gravity.magnitude * dt;
                v = speed <= slow ? Vector3.zero : slide * ((speed - slow) / speed);
            }
            velocity = v;
            transform.position = pos;
        }
    }

    /// <summary>An upright capsule moved only by Move; it is also a collider, as in the engine.</summary>
    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        internal override (Vector3 center, float radius, float height) Capsule { get { return (center, radius, height); } }

        /// <summary>Moves the transform by motion (no sliding along walls here); nothing happens while disabled.</summary>
        public void Move(Vector3 motion)
        {
            if (!Active) return;
            transform.position += motion;
        }
    }
}
