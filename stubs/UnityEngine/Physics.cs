// Stand-in for Unity's physics: a flat world at y = 0 on the world layer, colliders by layer mask,
// raycasts, sphere overlaps, and rigidbodies with gravity, forces and OnCollisionEnter.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity physics over a flat ground plane at y = 0. Colliders are picked by layer mask
    /// from all live objects, and raycasts march toward each collider's ClosestPoint. Simulate
    /// moves rigidbodies under gravity and sends OnCollisionEnter on new contacts.
    /// </summary>
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }
    public enum RigidbodyConstraints { None = 0, FreezeRotation = 112, FreezeAll = 126 }
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class PhysicMaterial : Object { }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial material;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        /// <summary>The point of this collider nearest to p, in world space.</summary>
        public virtual Vector3 ClosestPoint(Vector3 p) => transform.position;
        internal bool Live => this && enabled && gameObject.activeInHierarchy && gameObject.inScene;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public override Vector3 ClosestPoint(Vector3 p)
        {
            var c = transform.TransformPoint(center);
            var r = radius * Mathf.Max(transform.lossyScale.x, Mathf.Max(transform.lossyScale.y, transform.lossyScale.z));
            var d = p - c;
            return d.magnitude <= r ? p : c + d.normalized * r;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
        public override Vector3 ClosestPoint(Vector3 p)
        {
            var s = transform.lossyScale;
            float r = radius * Mathf.Max(s.x, s.z), half = Mathf.Max(0, height * s.y / 2 - r);
            var c = transform.TransformPoint(center);
            var axis = transform.rotation * Vector3.up;
            var t = Mathf.Clamp(Vector3.Dot(p - c, axis), -half, half);
            var onAxis = c + axis * t;
            var d = p - onAxis;
            return d.magnitude <= r ? p : onAxis + d.normalized * r;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Vector3 ClosestPoint(Vector3 p)
        {
            var l = transform.InverseTransformPoint(p) - center;
            var h = size / 2;
            l = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
            return transform.TransformPoint(l + center);
        }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider ? collider.transform : null;
    }

    public struct ContactPoint { public Vector3 point, normal; }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider ? collider.gameObject : null;
        internal ContactPoint[] contacts;
        public ContactPoint GetContact(int index) => contacts[index];
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1f, drag, angularDrag = 0.05f;
        public bool useGravity = true, isKinematic, freezeRotation, detectCollisions = true;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        public RigidbodyConstraints constraints;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        /// <summary>
        /// Changes velocity at once, even for Force and Acceleration, and uses Time.fixedDeltaTime.
        /// Unity instead queues forces for the next physics step. Simulate never applies drag,
        /// angular velocity or constraints.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }
        internal readonly HashSet<Collider> touching = new HashSet<Collider>();
        internal bool onGround;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~0;
        /// <summary>The layer of the flat ground at y = 0 (RoR2's LayerIndex.world).</summary>
        public static int groundLayer = 11;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        private static IEnumerable<Collider> Colliders(int mask) =>
            Resources.FindObjectsOfTypeAll<Collider>().Where(c => c.Live && (mask & (1 << c.gameObject.layer)) != 0);

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) => Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Raycast(ray.origin, ray.direction, out hit, maxDistance, DefaultRaycastLayers);
        /// <summary>
        /// The QueryTriggerInteraction argument is ignored, so Ignore does not skip trigger
        /// colliders, unlike Unity.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            hit = default;
            direction = direction.normalized;
            float best = float.PositiveInfinity;
            if ((layerMask & (1 << groundLayer)) != 0 && origin.y >= 0 && direction.y < 0)
            {
                float d = origin.y / -direction.y;
                if (d <= maxDistance) { best = d; hit = new RaycastHit { point = origin + direction * d, normal = Vector3.up, distance = d }; }
            }
            foreach (var c in Colliders(layerMask & ~(1 << groundLayer)))
            {
                // March along the ray by the distance to the (convex) collider; it counts where the ray reaches it.
                for (float d = 0; d <= Mathf.Min(maxDistance, best);)
                {
                    var p = origin + direction * d;
                    float gap = (c.ClosestPoint(p) - p).magnitude;
                    // The hit normal is always the reversed ray direction, not the collider's
                    // surface normal as in Unity.
                    if (gap < 0.01f) { best = d; hit = new RaycastHit { point = p, normal = -direction, distance = d, collider = c }; break; }
                    d += gap;
                }
            }
            return !float.IsPositiveInfinity(best);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            Colliders(layerMask).Where(c => (c.ClosestPoint(position) - position).magnitude <= radius).ToArray();

        /// <summary>Moves every non-kinematic rigidbody, with gravity, and reports its collisions with the ground and with colliders.</summary>
        internal static void Simulate(float dt)
        {
            foreach (var rb in Resources.FindObjectsOfTypeAll<Rigidbody>().ToList())
            {
                if (!rb || rb.isKinematic || !rb.gameObject.activeInHierarchy) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                rb.transform.position += rb.velocity * dt;
                if (!rb.detectCollisions) continue;
                var own = rb.GetComponentsInChildren<Collider>().Where(c => c.Live && !c.isTrigger).ToList();
                if (own.Count == 0) continue;
                var pos = rb.transform.position;
                var lowest = own.Select(c => c.ClosestPoint(pos + Vector3.down * 1000f)).OrderBy(p => p.y).First();
                if (lowest.y <= 0 && !rb.onGround)
                {
                    rb.onGround = true;
                    rb.transform.position += Vector3.up * -lowest.y;
                    Hit(rb, null, new Vector3(lowest.x, 0, lowest.z), Vector3.up);
                }
                foreach (var other in Colliders(~0).Where(c => !c.isTrigger && !own.Contains(c) && c.attachedRigidbody != rb).ToList())
                {
                    var p = other.ClosestPoint(pos);
                    bool inside = own.Any(c => (c.ClosestPoint(p) - p).sqrMagnitude < 1e-4f);
                    if (inside && rb.touching.Add(other)) Hit(rb, other, p, (pos - p).normalized);
                    else if (!inside) rb.touching.Remove(other);
                }
            }
        }

        /// <summary>
        /// OnCollisionEnter goes only to the moving rigidbody's own components. Unity also sends it
        /// to the other collider's object.
        /// </summary>
        private static void Hit(Rigidbody rb, Collider other, Vector3 point, Vector3 normal)
        {
            var collision = new Collision { collider = other, contacts = new[] { new ContactPoint { point = point, normal = normal } } };
            foreach (var c in rb.gameObject.components.ToList())
            {
                if (!(c is Behaviour b) || !b.enabled) continue;
                var m = c.GetType().GetMethod("OnCollisionEnter", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new[] { typeof(Collision) }, null);
                m?.Invoke(c, new object[] { collision });
            }
        }
    }
}
