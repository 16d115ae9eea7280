// Stand-in for the Unity engine's physics, plain: box and sphere colliders as axis-aligned volumes in world
// space, trigger and collision messages for overlaps where one side has a Rigidbody or a CharacterController,
// Rigidbody velocity and forces, CharacterController.Move that stops on what is below it, and Raycast.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity physics with axis-aligned boxes. Every collider, spheres and rotated boxes
    /// included, becomes the world box that encloses it. Simulate first moves each Rigidbody, then
    /// sends Enter, Stay and Exit messages for overlapping pairs, using the touching set it keeps
    /// between steps. Bodies and controllers are only stopped on the tops of solid boxes below them
    /// and are never pushed apart sideways, as Unity's solver would push them.
    /// </summary>
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public Vector3 size => extents * 2f;
        public bool Intersects(Bounds o) =>
            min.x <= o.max.x && max.x >= o.min.x && min.y <= o.max.y && max.y >= o.min.y && min.z <= o.max.z && max.z >= o.min.z;
    }

    public class Collider : Component
    {
        internal bool enabledFlag = true;
        public bool enabled { get => enabledFlag; set => enabledFlag = value; }
        public bool isTrigger;
        public Material material;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal virtual Bounds WorldBounds() => new Bounds(transform.position, transform.lossyScale);
        public Bounds bounds => WorldBounds();
        internal Vector3 ScaledExtents(Vector3 size)
        {
            // extents of the rotated, scaled box, as an axis-aligned box
            Vector3 e = Vector3.Scale(size * 0.5f, Abs(transform.lossyScale));
            Quaternion r = transform.rotation;
            Vector3 ax = r * new Vector3(e.x, 0, 0), ay = r * new Vector3(0, e.y, 0), az = r * new Vector3(0, 0, e.z);
            return new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                               Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                               Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
        }
        static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero, size = Vector3.one;
        internal override Bounds WorldBounds() => new Bounds(transform.TransformPoint(center), ScaledExtents(size) * 2f);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        internal override Bounds WorldBounds() => new Bounds(transform.TransformPoint(center), ScaledExtents(Vector3.one * radius * 2f) * 2f);
    }


    public class CharacterController : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f, height = 2f, slopeLimit = 45f, stepOffset = 0.3f;
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }
        internal override Bounds WorldBounds() => new Bounds(transform.TransformPoint(center), ScaledExtents(new Vector3(radius * 2, height, radius * 2)) * 2f);

        /// <summary>
        /// Sideways overlaps only set Sides and send a hit, and the controller still moves into
        /// them, unlike Unity, which slides it along obstacles; Above is never set here and
        /// slopeLimit is ignored.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 start = transform.position;
            transform.position = start + new Vector3(motion.x, 0, motion.z);
            var flags = CollisionFlags.None;
            Bounds b = WorldBounds();
            var hits = new List<(Collider c, Vector3 normal, Vector3 point)>();
            foreach (var c in Physics.Solid(this))
            {
                Bounds o = c.WorldBounds();
                if (!b.Intersects(o)) continue;
                if (o.max.y <= b.min.y + stepOffset) continue; // under the feet: handled below
                flags |= CollisionFlags.Sides;
                hits.Add((c, (new Vector3(b.center.x - o.center.x, 0, b.center.z - o.center.z)).normalized, o.center));
            }
            float bottom = b.min.y, newBottom = bottom + motion.y;
            float groundTop = float.NegativeInfinity;
            Collider ground = null;
            foreach (var c in Physics.Solid(this))
            {
                Bounds o = c.WorldBounds();
                bool over = b.min.x < o.max.x && b.max.x > o.min.x && b.min.z < o.max.z && b.max.z > o.min.z;
                if (over && o.max.y <= bottom + stepOffset + 1e-4f && o.max.y >= Math.Min(newBottom, bottom) - 1e-4f && o.max.y > groundTop)
                { groundTop = o.max.y; ground = c; }
            }
            float dy = motion.y;
            if (ground != null && motion.y <= 0)
            {
                dy = groundTop - bottom;
                flags |= CollisionFlags.Below;
                hits.Add((ground, Vector3.up, new Vector3(b.center.x, groundTop, b.center.z)));
            }
            transform.position += new Vector3(0, dy, 0);
            isGrounded = (flags & CollisionFlags.Below) != 0;
            collisionFlags = flags;
            velocity = Time.deltaTime > 0 ? (transform.position - start) / Time.deltaTime : Vector3.zero;
            foreach (var h in hits)
            {
                var hit = new ControllerColliderHit { controller = this, collider = h.c, normal = h.normal, point = h.point, moveDirection = motion.normalized, moveLength = motion.magnitude };
                gameObject.SendMessage("OnControllerColliderHit", hit, SendMessageOptions.DontRequireReceiver);
            }
            return flags;
        }
    }

    public class ControllerColliderHit
    {
        public CharacterController controller;
        public Collider collider;
        public Vector3 point, normal, moveDirection;
        public float moveLength;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody rigidbody => collider.attachedRigidbody;
    }

    public class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody rigidbody => collider.attachedRigidbody;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f, drag, angularDrag = 0.05f;
        public bool useGravity = true, isKinematic;
        Vector3 force;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>
        /// Sets the position at once, unlike Unity, which moves the body during the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion r) => transform.rotation = r;
        public void AddForce(Vector3 f) => AddForce(f, ForceMode.Force);
        public void AddForce(Vector3 f, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: force += f / mass; break;
                case ForceMode.Acceleration: force += f; break;
                case ForceMode.Impulse: velocity += f / mass; break;
                case ForceMode.VelocityChange: velocity += f; break;
            }
        }
        public void AddRelativeForce(Vector3 f) => AddForce(transform.rotation * f, ForceMode.Force);
        public void AddRelativeForce(Vector3 f, ForceMode mode) => AddForce(transform.rotation * f, mode);

        /// <summary>
        /// No rotation is integrated and angularDrag is ignored; the only contact response is
        /// landing on a box top below, unlike Unity's full collision response.
        /// </summary>
        internal void Integrate(float dt)
        {
            if (isKinematic) { force = Vector3.zero; return; }
            Vector3 acc = force + (useGravity ? Physics.gravity : Vector3.zero);
            velocity = (velocity + acc * dt) * Math.Max(0f, 1f - drag * dt);
            force = Vector3.zero;
            Vector3 next = transform.position + velocity * dt;
            // rest on solid colliders below
            var own = GetComponentsInChildren<Collider>().Where(c => !c.isTrigger).ToArray();
            if (own.Length > 0 && velocity.y < 0)
            {
                Bounds b = own[0].WorldBounds();
                float bottom = b.min.y, newBottom = bottom + velocity.y * dt;
                foreach (var c in Physics.Solid(own[0]))
                {
                    if (own.Contains(c) || c.attachedRigidbody == this) continue;
                    Bounds o = c.WorldBounds();
                    bool over = b.min.x < o.max.x && b.max.x > o.min.x && b.min.z < o.max.z && b.max.z > o.min.z;
                    if (over && o.max.y <= bottom + 1e-3f && o.max.y >= newBottom)
                    { next.y = transform.position.y + (o.max.y - bottom); velocity.y = 0; }
                }
            }
            transform.position = next;
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point, normal;
        public float distance;
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.attachedRigidbody;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> All() =>
            Engine.Scene().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabledFlag);

        internal static IEnumerable<Collider> Solid(Collider self) =>
            All().Where(c => c != self && !c.isTrigger && c.gameObject != self.gameObject && !c.transform.IsChildOf(self.transform));

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (var c in All())
            {
                // Raycasts here skip CharacterControllers, which Unity's raycasts can hit.
                if (c is CharacterController) continue;
                Bounds b = c.WorldBounds();
                // An origin inside a box gives a hit at distance 0, unlike Unity, which reports no
                // hit on a collider the ray starts inside.
                if (!Slab(origin, d, b, out float t, out Vector3 n) || t > best) continue;
                best = t; found = true;
                hitInfo = new RaycastHit { collider = c, distance = t, point = origin + d * t, normal = n };
            }
            return found;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity) => Raycast(origin, direction, out _, maxDistance);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);

        static bool Slab(Vector3 o, Vector3 d, Bounds b, out float tHit, out Vector3 normal)
        {
            float tmin = 0, tmax = float.PositiveInfinity; normal = Vector3.zero; tHit = 0;
            for (int i = 0; i < 3; i++)
            {
                float lo = b.min[i], hi = b.max[i];
                if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < lo || o[i] > hi) return false; continue; }
                float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
                var n = Vector3.zero; n[i] = d[i] > 0 ? -1 : 1;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tmin) { tmin = t1; normal = n; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            tHit = tmin;
            return true;
        }

        /// <summary>One fixed step: moves the rigidbodies, then sends trigger and collision messages.</summary>
        internal static void Simulate(float dt)
        {
            foreach (var rb in Engine.Scene().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody>()).ToArray())
                rb.Integrate(dt);
            var all = All().ToArray();
            // Any overlap with a controller or a Rigidbody side counts, kinematic or not, and
            // solid pairs get OnCollision messages, whereas Unity needs a non-kinematic Rigidbody
            // for collision messages.
            var moving = all.Where(c => c is CharacterController || c.attachedRigidbody != null).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var a in moving)
            {
                Bounds ba = a.WorldBounds();
                foreach (var b in all)
                {
                    if (a == b || a.gameObject == b.gameObject) continue;
                    if (b.attachedRigidbody != null && b.attachedRigidbody == a.attachedRigidbody) continue;
                    var key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    if (now.Contains(key) || !ba.Intersects(b.WorldBounds())) continue;
                    now.Add(key);
                }
            }
            foreach (var p in now) Send(p, touching.Contains(p) ? "Stay" : "Enter");
            foreach (var p in touching.ToArray()) if (!now.Contains(p)) Send(p, "Exit");
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Send((Collider a, Collider b) p, string phase)
        {
            if (p.a.destroyed || p.b.destroyed) return;
            bool trigger = p.a.isTrigger || p.b.isTrigger;
            Deliver(p.a, p.b, trigger, phase);
            Deliver(p.b, p.a, trigger, phase);
        }

        static void Deliver(Collider self, Collider other, bool trigger, string phase)
        {
            if (self.destroyed || other.destroyed || !self.gameObject.activeInHierarchy) return;
            object arg = trigger ? (object)other : new Collision { collider = other, relativeVelocity = (other.attachedRigidbody?.velocity ?? Vector3.zero) - (self.attachedRigidbody?.velocity ?? Vector3.zero) };
            string msg = (trigger ? "OnTrigger" : "OnCollision") + phase;
            var targets = new List<GameObject> { self.gameObject };
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (var go in targets)
                foreach (var mb in go.GetComponents<MonoBehaviour>())
                    Engine.Call(mb, msg, arg);
        }
    }
}
