// Stand-in for Unity's physics, plain and not the engine's: rigid bodies move by their velocity each
// fixed step, axis-aligned box colliders send collision and trigger messages when they come to
// overlap (no collision response), and BoxCast sweeps an axis-aligned box.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [System.Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePositionZ = 4, FreezeRotation = 8, FreezeAll = 15 }

    public enum ForceMode { VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public RigidbodyConstraints constraints;

        public void AddForce(Vector3 force, ForceMode mode) => velocity += force;

        /// <summary>A frozen axis loses its velocity, as the engine's solver does.</summary>
        internal void Move(float dt)
        {
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0f;
            transform.position += velocity * dt;
        }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        internal abstract Vector3 min { get; }
        internal abstract Vector3 max { get; }

        public Vector3 ClosestPointOnBounds(Vector3 p) =>
            new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));

        internal bool Overlaps(Collider o) =>
            min.x < o.max.x && o.min.x < max.x && min.y < o.max.y && o.min.y < max.y && min.z < o.max.z && o.min.z < max.z;
    }

    /// <summary>An axis-aligned box around the object's position; rotation is not applied.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 min => transform.position + center - size / 2f;
        internal override Vector3 max => transform.position + center + size / 2f;
    }

    public class Collision
    {
        public GameObject gameObject { get; }
        public Transform transform => gameObject.transform;
        internal Collision(GameObject other) => gameObject = other;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class LayerMask
    {
        static readonly string[] layers = { "Default", "", "", "", "", "UI", "", "", "Objects", "Walls" };
        public static int NameToLayer(string layerName) => System.Array.IndexOf(layers, layerName);
        public static int GetMask(params string[] layerNames) => layerNames.Sum(n => 1 << NameToLayer(n));
    }

    public static class Physics
    {
        internal static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        internal static List<T> Active<T>() =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();

        /// <summary>
        /// Moves the bodies, then tells both objects of each pair (one with a body) that starts to
        /// overlap: OnCollisionEnter, or OnTriggerEnter when either is a trigger, and OnTriggerStay
        /// on every step they overlap.
        /// </summary>
        internal static void Step(float dt)
        {
            foreach (var body in Active<Rigidbody>()) body.Move(dt);
            var colliders = Active<Collider>();
            var touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (a.GetComponent<Rigidbody>() == null && b.GetComponent<Rigidbody>() == null) continue;
                    if (!a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy || !a.Overlaps(b)) continue;
                    touching.Add((a, b));
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!contacts.Contains((a, b)))
                    {
                        if (trigger) { Tell(a, "OnTriggerEnter", b); Tell(b, "OnTriggerEnter", a); }
                        else { Tell(a, "OnCollisionEnter", new Collision(b.gameObject)); Tell(b, "OnCollisionEnter", new Collision(a.gameObject)); }
                    }
                    if (trigger) { Tell(a, "OnTriggerStay", b); Tell(b, "OnTriggerStay", a); }
                }
            contacts = touching;
        }

        static void Tell(Collider to, string message, object arg)
        {
            foreach (var script in to.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (to.gameObject.activeInHierarchy) script.Send(message, arg);
        }

        /// <summary>
        /// Sweeps the box from center along direction and reports the nearest collider on the mask's
        /// layers that it meets within maxDistance; one it starts inside is not met.
        /// </summary>
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance, int layerMask)
        {
            hitInfo = default;
            var d = direction.normalized;
            float[] c = { center.x, center.y, center.z }, dir = { d.x, d.y, d.z }, h = { halfExtents.x, halfExtents.y, halfExtents.z };
            foreach (var col in Active<Collider>().Where(k => (layerMask & (1 << k.gameObject.layer)) != 0))
            {
                float[] lo = { col.min.x, col.min.y, col.min.z }, hi = { col.max.x, col.max.y, col.max.z };
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                for (int k = 0; k < 3; k++)
                {
                    float a = lo[k] - h[k] - c[k], b = hi[k] + h[k] - c[k];
                    if (System.Math.Abs(dir[k]) < 1e-6f)
                    {
                        if (a > 0f || b < 0f) exit = float.NegativeInfinity;
                        continue;
                    }
                    float t1 = a / dir[k], t2 = b / dir[k];
                    enter = Mathf.Max(enter, Mathf.Min(t1, t2));
                    exit = Mathf.Min(exit, Mathf.Max(t1, t2));
                }
                if (enter <= exit && enter > 0f && enter <= maxDistance && (hitInfo.collider == null || enter < hitInfo.distance))
                    hitInfo = new RaycastHit { collider = col, distance = enter };
            }
            return hitInfo.collider != null;
        }
    }
}
