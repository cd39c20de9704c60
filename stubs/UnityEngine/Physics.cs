// Stand-in for the Unity engine API (not the engine itself): Physics queries and trigger/collision messages, Collider, BoxCollider,
// Rigidbody, RaycastHit, Collision, QueryTriggerInteraction, LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        /// <summary>
        /// A name not yet in the list is appended and gets the next index while the list holds
        /// fewer than 32 entries, so an unknown name yields a new layer here, whereas Unity's
        /// NameToLayer returns -1 for a layer that is not defined. GetMask inherits this and sets a
        /// bit that Unity would leave out.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int layer = names.IndexOf(layerName);
            if (layer >= 0 || names.Count == 32) return layer;
            names.Add(layerName);
            return names.Count - 1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        internal float distance;
        public Collider collider { get; internal set; }
        /// <summary>
        /// This is always the collider's transform in this stub; Unity gives the transform of the
        /// attached Rigidbody when the hit collider has one.
        /// </summary>
        public Transform transform { get { return collider?.transform; } }
    }

    public class Collision
    {
        internal Collision(Collider other) { collider = other; }

        public Collider collider { get; }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;
        public float maxDepenetrationVelocity { get; set; } = 10f;

        public void Sleep()
        {
            velocity = Vector3.zero;
            angularVelocity = Vector3.zero;
        }
    }

    public class Collider : Component
    {
        internal Vector3 boxCenter, boxSize = Vector3.one;
        Box box;
        int boxAt = -1;

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Bounds bounds
        {
            get
            {
                Box b = WorldBox;
                return new Bounds(b.center, b.Extents * 2f);
            }
        }

        internal Box WorldBox
        {
            get
            {
                if (boxAt != Transform.changes) box = new Box(this);
                boxAt = Transform.changes;
                return box;
            }
        }

        internal bool Live { get { return !destroyed && enabled && !owner.prefab && owner.activeInHierarchy; } }

        internal Rigidbody Body
        {
            get
            {
                for (var t = transform; !(t is null); t = t.parentT)
                {
                    var body = t.owner.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get { return boxCenter; } set { boxCenter = value; Transform.changes++; } }
        public Vector3 size { get { return boxSize; } set { boxSize = value; Transform.changes++; } }
    }

    // A collider's box in world space: centre, unit axes and half sizes along them.
    internal struct Box
    {
        public Vector3 center;
        public Vector3[] axis;
        public float[] half;

        public Box(Collider collider)
        {
            Transform t = collider.transform;
            Quaternion r = t.rotation;
            Vector3 c = collider.boxCenter, h = collider.boxSize * 0.5f;
            center = t.TransformPoint(c);
            axis = new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward };
            half = new[]
            {
                (t.TransformPoint(c + new Vector3(h.x, 0f, 0f)) - center).magnitude,
                (t.TransformPoint(c + new Vector3(0f, h.y, 0f)) - center).magnitude,
                (t.TransformPoint(c + new Vector3(0f, 0f, h.z)) - center).magnitude
            };
        }

        public Vector3 Extents { get { return new Vector3(Radius(Vector3.right), Radius(Vector3.up), Radius(Vector3.forward)); } }

        public float Radius(Vector3 direction)
        {
            float r = 0f;
            for (int i = 0; i < 3; i++) r += half[i] * Math.Abs(Vector3.Dot(axis[i], direction));
            return r;
        }

        public bool Ray(Vector3 origin, Vector3 direction, out float distance)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                float p = Vector3.Dot(axis[i], center - origin), f = Vector3.Dot(axis[i], direction);
                if (Math.Abs(f) < 1e-9f)
                {
                    if (Math.Abs(p) > half[i]) return false;
                    continue;
                }
                float t1 = (p - half[i]) / f, t2 = (p + half[i]) / f;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far) return false;
            }
            distance = near;
            return near >= 0f;
        }

        public Vector3 Closest(Vector3 point)
        {
            Vector3 q = center, d = point - center;
            for (int i = 0; i < 3; i++) q += axis[i] * Math.Clamp(Vector3.Dot(d, axis[i]), -half[i], half[i]);
            return q;
        }

        public bool Overlaps(Box other)
        {
            for (int i = 0; i < 3; i++)
            {
                if (Apart(other, axis[i]) || Apart(other, other.axis[i])) return false;
                for (int j = 0; j < 3; j++) if (Apart(other, Vector3.Cross(axis[i], other.axis[j]))) return false;
            }
            return true;
        }

        bool Apart(Box other, Vector3 direction)
        {
            if (direction.sqrMagnitude < 1e-10f) return false;
            return Math.Abs(Vector3.Dot(other.center - center, direction)) > Radius(direction) + other.Radius(direction);
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        static readonly string[] messages = { "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit", "OnCollisionEnter" };
        static readonly Dictionary<Type, bool> listeners = new Dictionary<Type, bool>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        static Dictionary<long, (Collider a, Collider b, bool trigger)> contacts = new Dictionary<long, (Collider, Collider, bool)>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = new RaycastHit();
            if (direction.sqrMagnitude == 0f) return false;
            direction = direction.normalized;
            bool found = false;
            foreach (var col in colliders)
            {
                if (!Queried(col, layerMask, queryTriggerInteraction) || !col.WorldBox.Ray(origin, direction, out float distance)) continue;
                if (distance > maxDistance || (found && distance >= hitInfo.distance)) continue;
                hitInfo = new RaycastHit { point = origin + direction * distance, distance = distance, collider = col };
                found = true;
            }
            return found;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            foreach (var col in colliders)
                if (Queried(col, layerMask, queryTriggerInteraction) && (col.WorldBox.Closest(position) - position).sqrMagnitude <= radius * radius)
                    return true;
            return false;
        }

        static bool Queried(Collider col, int layerMask, QueryTriggerInteraction query)
        {
            return col.Live && (layerMask & (1 << col.gameObject.layer)) != 0 && !(col.isTrigger && query == QueryTriggerInteraction.Ignore);
        }

        // One fixed step: finds the overlapping pairs and sends the trigger and collision messages.
        internal static void Step()
        {
            // Unlike Unity's simulation, this step never moves a Rigidbody: no velocity, gravity
            // or depenetration is applied, and overlaps only produce messages.
            var live = colliders.FindAll(c => c.Live);
            var boxes = new Box[live.Count];
            var extents = new Vector3[live.Count];
            var bodies = new Rigidbody[live.Count];
            var listens = new bool[live.Count];
            for (int i = 0; i < live.Count; i++)
            {
                boxes[i] = live[i].WorldBox;
                extents[i] = boxes[i].Extents;
                bodies[i] = live[i].Body;
                foreach (var c in live[i].gameObject.components) if (c is MonoBehaviour mb && mb.enabled && Listens(mb.GetType())) listens[i] = true;
            }
            var current = new Dictionary<long, (Collider a, Collider b, bool trigger)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!listens[i] && !listens[j]) continue;
                    // A trigger pair counts here even when neither side has a Rigidbody, but Unity
                    // sends trigger messages only when at least one of the two has one. A solid
                    // pair of two kinematic bodies still gets OnCollisionEnter here, which Unity
                    // does not send.
                    if (ReferenceEquals(a.gameObject, b.gameObject) || (!trigger && bodies[i] is null && bodies[j] is null)) continue;
                    if (!(bodies[i] is null) && ReferenceEquals(bodies[i], bodies[j])) continue;
                    Vector3 d = boxes[j].center - boxes[i].center, e = extents[i] + extents[j];
                    if (Math.Abs(d.x) > e.x || Math.Abs(d.y) > e.y || Math.Abs(d.z) > e.z || !boxes[i].Overlaps(boxes[j])) continue;
                    current[Key(a, b)] = (a, b, trigger);
                }
            var previous = contacts;
            contacts = current;
            foreach (var pair in current)
            {
                var (a, b, trigger) = pair.Value;
                if (!a.Live || !b.Live) continue;
                bool stays = previous.ContainsKey(pair.Key);
                // Solid contacts get only OnCollisionEnter, whereas Unity also sends
                // OnCollisionStay and OnCollisionExit. The Collision passed here carries only the
                // other collider, with no contact points or relative velocity.
                if (trigger) Send(stays ? "OnTriggerStay" : "OnTriggerEnter", a, b, b, a);
                else if (!stays) Send("OnCollisionEnter", a, b, new Collision(b), new Collision(a));
            }
            foreach (var pair in previous)
            {
                var (a, b, trigger) = pair.Value;
                if (trigger && !current.ContainsKey(pair.Key) && a.Live && b.Live) Send("OnTriggerExit", a, b, b, a);
            }
        }

        static bool Listens(Type type)
        {
            if (!listeners.TryGetValue(type, out bool listens))
                listeners[type] = listens = Array.Exists(messages, m => Engine.FindMethod(type, m) != null);
            return listens;
        }

        static void Send(string message, Collider a, Collider b, object forA, object forB)
        {
            a.gameObject.Message(message, forA);
            b.gameObject.Message(message, forB);
        }

        static long Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return ((long)Math.Min(x, y) << 32) | (uint)Math.Max(x, y);
        }
    }
}
