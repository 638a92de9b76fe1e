// Stand-in for the Unity engine: gravity, raycasts, linecasts and the fixed-step simulation with contact messages.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    /// <summary>
    /// Unity also defines FreezeRotationX, FreezeRotationY and FreezeRotationZ (16, 32, 64) and the
    /// combined FreezePosition and FreezeRotation; this stub has only the three position flags,
    /// though FreezeAll keeps Unity's value of 126.
    /// </summary>
    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeAll = 126
    }

    /// <summary>
    /// Unity's RaycastHit also gives distance, rigidbody, triangle and texture data; this stub
    /// fills only point, normal and collider, so the hit distance is not available here.
    /// </summary>
    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public Collider collider;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;          // points from the other collider toward this one
    }

    // What a collider receives in OnCollisionEnter/Stay/Exit: the other side of the pair.
    public class Collision
    {
        public Collider collider;
        /// <summary>
        /// Unity's Collision also has impulse, relativeVelocity, rigidbody, contactCount and
        /// GetContact; this stub sets impactForceSum and exactly one contact point per pair, where
        /// Unity may report several.
        /// </summary>
        public Vector3 impactForceSum;
        public ContactPoint[] contacts;
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        // Every layer but Ignore Raycast (layer 2).
        public const int DefaultRaycastLayers = ~(1 << 2);

        static Vector3 s_gravity = new Vector3(0f, -9.81f, 0f);
        public static Vector3 gravity { get { return s_gravity; } set { s_gravity = value; } }

        // Distance within which two solid colliders count as touching.
        const float ContactSkin = 0.01f;

        // ---- Raycasts ----

        public static bool Raycast(Ray ray, float distance) { RaycastHit h; return Cast(ray.origin, ray.direction, out h, distance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Cast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Cast(ray.origin, ray.direction, out hitInfo, distance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { return Cast(ray.origin, ray.direction, out hitInfo, distance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Cast(origin, direction, out hitInfo, distance, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { return Cast(origin, direction, out hitInfo, distance, layerMask); }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask) { RaycastHit h; return Linecast(start, end, out h, layerMask); }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) { return Linecast(start, end, out hitInfo, DefaultRaycastLayers); }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            Vector3 d = end - start;
            return Cast(start, d, out hitInfo, d.magnitude, layerMask);
        }

        // Nearest hit along the ray among enabled colliders on active objects whose layer is in the mask.
        // A ray that starts inside a collider does not hit that collider.
        static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float len = direction.magnitude;
            if (len < 1e-8f) return false;
            Vector3 dir = direction / len;
            bool found = false;
            float best = maxDistance;
            foreach (Collider c in ActiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                PhysShape s = c.WorldShape();
                float t; Vector3 n;
                if (!PhysShape.RayHit(s, origin, dir, out t, out n)) continue;
                if (t > best) continue;
                best = t;
                found = true;
                hitInfo.collider = c;
                hitInfo.point = origin + dir * t;
                hitInfo.normal = n;
            }
            return found;
        }

        internal static List<Collider> ActiveColliders()
        {
            var list = new List<Collider>();
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
            {
                Collider c = o as Collider;
                if (c != null && c.enabled) list.Add(c);
            }
            return list;
        }

        // ---- Simulation ----

        // Pairs that touched at the end of the last step, with whether they were trigger pairs.
        static Dictionary<PairKey, bool> s_touching = new Dictionary<PairKey, bool>();
        // Contacts found while moving bodies during the current step.
        static Dictionary<PairKey, ContactRecord> s_stepContacts = new Dictionary<PairKey, ContactRecord>();

        class ContactRecord
        {
            public Collider a;          // normal points from b toward a
            public Vector3 normal;
            public Vector3 point;
            public float impulse;
        }

        // Forgets every touching pair and restores the default gravity (for Engine.Reset).
        public static void ResetState()
        {
            s_touching.Clear();
            s_stepContacts.Clear();
            s_gravity = new Vector3(0f, -9.81f, 0f);
        }

        // One fixed step: integrate bodies, keep them out of solid colliders, then send contact messages.
        public static void Simulate(float step)
        {
            if (step <= 0f) return;
            List<Collider> colliders = ActiveColliders();
            var bodyOf = new Dictionary<Collider, Rigidbody>(RefEq<Collider>.Instance);
            var collidersOf = new Dictionary<Rigidbody, List<Collider>>(RefEq<Rigidbody>.Instance);
            var shapes = new Dictionary<Collider, PhysShape>(RefEq<Collider>.Instance);
            foreach (Collider c in colliders)
            {
                Rigidbody rb = c.attachedRigidbody;
                bodyOf[c] = rb;
                shapes[c] = c.WorldShape();
                if (rb != null)
                {
                    List<Collider> l;
                    if (!collidersOf.TryGetValue(rb, out l)) collidersOf[rb] = l = new List<Collider>();
                    l.Add(c);
                }
            }

            s_stepContacts.Clear();
            foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody)))
            {
                Rigidbody rb = o as Rigidbody;
                if (rb == null) continue;
                List<Collider> own;
                if (!collidersOf.TryGetValue(rb, out own)) own = new List<Collider>();
                MoveBody(rb, own, step, colliders, bodyOf, shapes);
            }

            // Overlaps: every pair with at least one rigidbody (each body collider against all others).
            int count = colliders.Count;
            var rbs = new Rigidbody[count];
            var shp = new PhysShape[count];
            var lo = new Vector3[count];
            var hi = new Vector3[count];
            for (int i = 0; i < count; i++)
            {
                rbs[i] = bodyOf[colliders[i]];
                shp[i] = shapes[colliders[i]];
                shp[i].Aabb(out lo[i], out hi[i]);
            }
            var now = new Dictionary<PairKey, bool>();
            var events = new List<System.Action>();
            for (int i = 0; i < count; i++)
            {
                Rigidbody ra = rbs[i];
                if (ra == null) continue;
                Collider a = colliders[i];
                for (int j = 0; j < count; j++)
                {
                    Rigidbody rbb = rbs[j];
                    if (j == i || (rbb != null && j < i) || (object)ra == (object)rbb) continue;
                    if (lo[i].x - ContactSkin > hi[j].x || lo[j].x - ContactSkin > hi[i].x
                        || lo[i].y - ContactSkin > hi[j].y || lo[j].y - ContactSkin > hi[i].y
                        || lo[i].z - ContactSkin > hi[j].z || lo[j].z - ContactSkin > hi[i].z) continue;
                    Collider b = colliders[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    // Unlike Unity, pairs are not filtered by the layer collision matrix or by
                    // ignored collider pairs, so every enabled collider pair is tested whatever
                    // its layers.
                    if (!trigger && !IsDynamic(ra) && !IsDynamic(rbb)) continue;
                    var key = new PairKey(a, b);
                    Vector3 n, p; float depth;
                    PhysShape.Penetration(shp[i], shp[j], out n, out depth, out p);
                    bool touching = trigger ? depth > 0f : depth > -ContactSkin;
                    if (!touching) continue;
                    now[key] = trigger;
                    string phase = s_touching.ContainsKey(key) ? "Stay" : "Enter";
                    if (trigger) events.Add(TriggerEvent(a, b, "OnTrigger" + phase));
                    else events.Add(CollisionEvent(a, b, n, p, "OnCollision" + phase));
                }
            }

            // Pairs that stopped touching. Pairs with a destroyed, disabled or inactive side are dropped silently.
            var alive = new HashSet<Collider>(colliders, RefEq<Collider>.Instance);
            foreach (var kv in s_touching)
            {
                if (now.ContainsKey(kv.Key)) continue;
                Collider a = kv.Key.a, b = kv.Key.b;
                if (a == null || b == null || !alive.Contains(a) || !alive.Contains(b)) continue;
                if (kv.Value) events.Add(TriggerEvent(a, b, "OnTriggerExit"));
                else
                {
                    Vector3 n, p; float depth;
                    PhysShape.Penetration(shapes[a], shapes[b], out n, out depth, out p);
                    events.Add(CollisionEvent(a, b, n, p, "OnCollisionExit"));
                }
            }
            s_touching = now;

            foreach (var e in events) e();
        }

        static bool IsDynamic(Rigidbody rb) { return rb != null && !rb.isKinematic; }

        static System.Action TriggerEvent(Collider a, Collider b, string msg)
        {
            return () => { Send(a, msg, b); Send(b, msg, a); };
        }

        static System.Action CollisionEvent(Collider a, Collider b, Vector3 n, Vector3 p, string msg)
        {
            float impulse = 0f;
            ContactRecord rec;
            if (s_stepContacts.TryGetValue(new PairKey(a, b), out rec))
            {
                impulse = rec.impulse;
                n = (object)rec.a == (object)a ? rec.normal : -rec.normal;
                p = rec.point;
            }
            var ca = new Collision { collider = b, impactForceSum = n * impulse,
                contacts = new[] { new ContactPoint { point = p, normal = n } } };
            var cb = new Collision { collider = a, impactForceSum = -n * impulse,
                contacts = new[] { new ContactPoint { point = p, normal = -n } } };
            return () => { Send(a, msg, ca); Send(b, msg, cb); };
        }

        // To the collider's object, and to its rigidbody's object when that is another one.
        static void Send(Collider c, string msg, object arg)
        {
            if (c == null) return;
            GameObject go = c.gameObject;
            if (go != null) go.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = c.attachedRigidbody;
            if (rb != null && (object)rb.gameObject != (object)go && rb.gameObject != null)
                rb.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
        }

        static void MoveBody(Rigidbody rb, List<Collider> own, float step, List<Collider> colliders,
            Dictionary<Collider, Rigidbody> bodyOf, Dictionary<Collider, PhysShape> shapes)
        {
            Vector3 v = rb.velocity;
            Vector3 dv = rb.TakePendingVelocityChange(step);
            if (rb.isKinematic) return;
            if (rb.useGravity) v += gravity * step;
            v += dv;
            RigidbodyConstraints fr = rb.constraints;
            v = Mask(v, fr);

            Transform t = rb.transform;
            float dist = (v * step).magnitude;
            {
                // Sub-steps no longer than half the body's thinnest part, so it can't pass through a wall.
                float thin = 0.5f;
                foreach (Collider c in own) if (!c.isTrigger) thin = Mathf.Min(thin, shapes[c].Thickness());
                float maxStep = Mathf.Max(0.02f, thin * 0.5f);
                int n = Mathf.Min(50, Mathf.Max(1, (int)System.Math.Ceiling(dist / maxStep)));

                // Solid colliders near the swept path.
                var near = new List<Collider>();
                var seen = new HashSet<Collider>(RefEq<Collider>.Instance);
                foreach (Collider c in own)
                {
                    if (c.isTrigger) continue;
                    PhysShape s = shapes[c];
                    foreach (Collider o in colliders)
                    {
                        if (o.isTrigger || (object)bodyOf[o] == (object)rb || seen.Contains(o)) continue;
                        if (!PhysShape.BoundsNear(s, shapes[o], dist + ContactSkin)) continue;
                        near.Add(o);
                        seen.Add(o);
                    }
                }

                for (int k = 0; k < n; k++)
                {
                    t.position = t.position + Mask(v * (step / n), fr);
                    UpdateShapes(own, shapes);
                    for (int iter = 0; iter < 4; iter++)
                    {
                        bool pushed = false;
                        foreach (Collider c in own)
                        {
                            if (c.isTrigger) continue;
                            foreach (Collider o in near)
                            {
                                Vector3 nrm, p; float depth;
                                PhysShape.Penetration(shapes[c], shapes[o], out nrm, out depth, out p);
                                if (depth <= 0f) continue;
                                Rigidbody ob = bodyOf[o];
                                Vector3 vo = ob != null ? ob.velocity : Vector3.zero;
                                float into = Vector3.Dot(v - vo, nrm);
                                Record(c, o, nrm, p, into < 0f ? -into * rb.mass : 0f);
                                t.position = t.position + Mask(nrm * depth, fr);
                                UpdateShapes(own, shapes);
                                float vn = Vector3.Dot(v, nrm);
                                // Only the inward part of this body's velocity is removed. Unlike
                                // Unity, no bounce or friction from physic materials is applied,
                                // and the other body gets no push or momentum; only this body
                                // moves.
                                if (vn < 0f) v -= nrm * vn;
                                pushed = true;
                            }
                        }
                        if (!pushed) break;
                    }
                }
            }
            rb.velocity = v;
        }

        static void Record(Collider a, Collider b, Vector3 n, Vector3 p, float impulse)
        {
            var key = new PairKey(a, b);
            ContactRecord r;
            if (!s_stepContacts.TryGetValue(key, out r))
            {
                s_stepContacts[key] = new ContactRecord { a = a, normal = n, point = p, impulse = impulse };
                return;
            }
            // Keep the first normal (as seen from r.a); add up the impulses.
            r.impulse += impulse;
        }

        static void UpdateShapes(List<Collider> own, Dictionary<Collider, PhysShape> shapes)
        {
            foreach (Collider c in own) shapes[c] = c.WorldShape();
        }

        static Vector3 Mask(Vector3 v, RigidbodyConstraints c)
        {
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            return v;
        }

        // Unordered pair of colliders compared by reference.
        internal struct PairKey : System.IEquatable<PairKey>
        {
            public readonly Collider a, b;
            public PairKey(Collider a, Collider b) { this.a = a; this.b = b; }
            public bool Equals(PairKey o)
            {
                return ((object)a == (object)o.a && (object)b == (object)o.b) || ((object)a == (object)o.b && (object)b == (object)o.a);
            }
            public override bool Equals(object obj) { return obj is PairKey && Equals((PairKey)obj); }
            public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b); }
        }

        internal sealed class RefEq<T> : IEqualityComparer<T> where T : class
        {
            public static readonly RefEq<T> Instance = new RefEq<T>();
            public bool Equals(T x, T y) { return (object)x == (object)y; }
            public int GetHashCode(T o) { return RuntimeHelpers.GetHashCode(o); }
        }
    }
}
