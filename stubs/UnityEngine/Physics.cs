// Stand-in for the engine's physics: box colliders, rigid bodies, gravity, contacts, triggers and ray casts.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps box colliders and rigid bodies in a step driven from outside: Step applies gravity,
    /// moves each non-kinematic body, pushes its solid boxes out of others and records contact and
    /// trigger pairs. It sends an enter message only for pairs missing from the previous step's
    /// sets, and then replaces those sets. Raycast tests the same live boxes.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>
        /// The Rigidbody on this object or the nearest parent.
        /// </summary>
        public Rigidbody attachedRigidbody
        {
            get { return gameObject.GetComponentInParent<Rigidbody>(); }
        }

        internal bool Live
        {
            get { return enabled && !destroyed && gameObject.activeInHierarchy && !gameObject.isAsset; }
        }

        internal virtual Bounds WorldBounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// An axis-aligned box from the world position and the lossy scale.
        /// </summary>
        internal override Bounds WorldBounds
        {
            get
            {
                // Rotation is ignored, so the box stays axis-aligned, unlike Unity, where a box
                // collider turns with its transform.
                Vector3 scale = transform.lossyScale;
                Vector3 s = Vector3.Scale(size, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
                return new Bounds(transform.TransformPoint(center), s);
            }
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1f;
        public Vector3 velocity;
        public Vector3 angularVelocity;

        /// <summary>
        /// A push away from the point for one physics step, weaker with distance and none past the radius.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 offset = transform.position - explosionPosition;
            float distance = offset.magnitude;
            if (distance > explosionRadius)
            {
                return;
            }
            Vector3 direction = distance > 0f ? offset / distance : Vector3.up;
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            velocity += direction * (explosionForce * falloff * Physics.ForceStep / mass);
        }
    }

    public class HingeJoint : Component
    {
        public bool useLimits;
    }

    public class Collision
    {
        public Collision(Collider collider)
        {
            this.collider = collider;
        }

        public Collider collider { get; }

        public GameObject gameObject
        {
            get { return collider.gameObject; }
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }

        public Transform transform
        {
            get { return collider == null ? null : collider.transform; }
        }
    }

    public static class Physics
    {
        internal const float ForceStep = 0.02f;
        private static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        private static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        private static HashSet<(Collider, Collider)> triggers = new HashSet<(Collider, Collider)>();

        private static List<Collider> LiveColliders()
        {
            return Engine.allObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.Live).ToList();
        }

        /// <summary>
        /// One step: gravity, push-out from solid boxes along the shallowest axis, then the first-contact messages.
        /// </summary>
        internal static void Step(float dt)
        {
            List<Collider> colliders = LiveColliders();
            var newContacts = new HashSet<(Collider, Collider)>();
            var newTriggers = new HashSet<(Collider, Collider)>();
            var bodies = colliders.Select(c => c.attachedRigidbody).Where(b => b != null && !b.isKinematic).Distinct().ToList();
            foreach (Rigidbody body in bodies)
            {
                if (body.useGravity)
                {
                    body.velocity += gravity * dt;
                }
                body.transform.position += body.velocity * dt;
                foreach (Collider own in colliders.Where(c => !c.isTrigger && c.attachedRigidbody == body))
                {
                    foreach (Collider other in colliders.Where(c => !c.isTrigger && c.attachedRigidbody != body))
                    {
                        if (PushOut(body, own, other))
                        {
                            newContacts.Add((own, other));
                        }
                    }
                }
            }
            foreach (Collider own in colliders.Where(c => c.attachedRigidbody != null))
            {
                foreach (Collider trigger in colliders.Where(c => c.isTrigger && c != own && c.attachedRigidbody != own.attachedRigidbody))
                {
                    if (Overlaps(own.WorldBounds, trigger.WorldBounds))
                    {
                        newTriggers.Add((own, trigger));
                    }
                }
            }
            // Only enter messages are sent, with no stay or exit messages, unlike Unity.
            foreach (var pair in newContacts.Except(contacts).ToList())
            {
                Send(pair.Item1, "OnCollisionEnter", new Collision(pair.Item2));
                Send(pair.Item2, "OnCollisionEnter", new Collision(pair.Item1));
            }
            foreach (var pair in newTriggers.Except(triggers).ToList())
            {
                Send(pair.Item2, "OnTriggerEnter", pair.Item1);
                Send(pair.Item1, "OnTriggerEnter", pair.Item2);
            }
            contacts = newContacts;
            triggers = newTriggers;
        }

        private static void Send(Collider to, string message, object arg)
        {
            if (!to.Live)
            {
                return;
            }
            var targets = new List<GameObject> { to.gameObject };
            Rigidbody body = to.attachedRigidbody;
            if (body != null && body.gameObject != to.gameObject)
            {
                targets.Add(body.gameObject);
            }
            foreach (MonoBehaviour mb in targets.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
            {
                // Disabled scripts get nothing here, while Unity also sends collision and trigger
                // messages to disabled MonoBehaviours.
                if (mb.enableSent && mb.isActiveAndEnabled)
                {
                    mb.messages.Send(message, arg);
                }
            }
        }

        private static bool Overlaps(Bounds a, Bounds b)
        {
            Vector3 d = a.center - b.center;
            Vector3 e = a.extents + b.extents;
            return Mathf.Abs(d.x) < e.x && Mathf.Abs(d.y) < e.y && Mathf.Abs(d.z) < e.z;
        }

        private static bool PushOut(Rigidbody body, Collider own, Collider other)
        {
            Bounds a = own.WorldBounds;
            Bounds b = other.WorldBounds;
            if (!Overlaps(a, b))
            {
                return false;
            }
            Vector3 d = a.center - b.center;
            Vector3 depth = a.extents + b.extents - new Vector3(Mathf.Abs(d.x), Mathf.Abs(d.y), Mathf.Abs(d.z));
            int axis = depth.x < depth.y ? (depth.x < depth.z ? 0 : 2) : (depth.y < depth.z ? 1 : 2);
            Vector3 push = Vector3.zero;
            push[axis] = d[axis] >= 0f ? depth[axis] : -depth[axis];
            body.transform.position += push;
            Vector3 v = body.velocity;
            if (v[axis] * push[axis] < 0f)
            {
                v[axis] = 0f;
                body.velocity = v;
            }
            return true;
        }

        /// <summary>
        /// The nearest box of the mask's layers along the ray, triggers included.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float best = float.MaxValue;
            foreach (Collider c in LiveColliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                if (Intersect(ray, c.WorldBounds, out float t) && t <= maxDistance && t < best)
                {
                    best = t;
                    hitInfo = new RaycastHit { collider = c, distance = t, point = ray.GetPoint(t) };
                }
            }
            return best < float.MaxValue;
        }

        private static bool Intersect(Ray ray, Bounds box, out float distance)
        {
            float near = 0f;
            float far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i];
                float dir = ray.direction[i];
                if (Mathf.Abs(dir) < 1e-8f)
                {
                    if (o < box.min[i] || o > box.max[i])
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (box.min[i] - o) / dir;
                float t2 = (box.max[i] - o) / dir;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            // A ray that starts inside a box hits it at distance zero, unlike Unity, which does
            // not report colliders that contain the ray's origin.
            distance = near;
            return near <= far;
        }
    }
}
