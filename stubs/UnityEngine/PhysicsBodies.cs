// Stand-in for the Unity engine: colliders (box, sphere, capsule), rigidbodies, and the shape math behind them.
namespace UnityEngine
{
    public class Collider : Component
    {
        bool m_enabled = true;
        bool m_isTrigger;

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        public bool isTrigger { get { return m_isTrigger; } set { m_isTrigger = value; } }

        // The rigidbody on this object or the nearest parent that has one.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal virtual PhysShape WorldShape() { return PhysShape.Sphere(transform.position, 0f); }

        internal static float MaxAbs(float a, float b) { return Mathf.Max(Mathf.Abs(a), Mathf.Abs(b)); }
    }

    public class BoxCollider : Collider
    {
        Vector3 m_center = Vector3.zero;
        Vector3 m_size = Vector3.one;

        public Vector3 center { get { return m_center; } set { m_center = value; } }
        public Vector3 size { get { return m_size; } set { m_size = value; } }

        internal override PhysShape WorldShape()
        {
            Transform t = transform;
            Quaternion r = t.rotation;
            Vector3 s = t.lossyScale;
            Vector3 half = new Vector3(Mathf.Abs(m_size.x * s.x), Mathf.Abs(m_size.y * s.y), Mathf.Abs(m_size.z * s.z)) * 0.5f;
            return PhysShape.Box(t.TransformPoint(m_center), r * Vector3.right, r * Vector3.up, r * Vector3.forward, half);
        }
    }

    public class SphereCollider : Collider
    {
        /// <summary>
        /// Unity's SphereCollider exposes center as a public property. This stub has no accessor
        /// for it, so it stays at zero.
        /// </summary>
        Vector3 m_center = Vector3.zero;
        float m_radius = 0.5f;

        public float radius { get { return m_radius; } set { m_radius = value; } }

        internal override PhysShape WorldShape()
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            float k = Mathf.Max(Mathf.Abs(s.x), MaxAbs(s.y, s.z));
            return PhysShape.Sphere(t.TransformPoint(m_center), m_radius * k);
        }
    }

    public class CapsuleCollider : Collider
    {
        Vector3 m_center = Vector3.zero;
        float m_radius = 0.5f;
        float m_height = 2f;
        int m_direction = 1;

        public Vector3 center { get { return m_center; } set { m_center = value; } }
        public float radius { get { return m_radius; } set { m_radius = value; } }
        public float height { get { return m_height; } set { m_height = value; } }
        // 0 = X axis, 1 = Y axis, 2 = Z axis.
        public int direction { get { return m_direction; } set { m_direction = value; } }

        internal override PhysShape WorldShape()
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            Quaternion r = t.rotation;
            Vector3 axis; float along, across;
            if (m_direction == 0) { axis = r * Vector3.right; along = Mathf.Abs(s.x); across = MaxAbs(s.y, s.z); }
            else if (m_direction == 2) { axis = r * Vector3.forward; along = Mathf.Abs(s.z); across = MaxAbs(s.x, s.y); }
            else { axis = r * Vector3.up; along = Mathf.Abs(s.y); across = MaxAbs(s.x, s.z); }
            float rad = m_radius * across;
            float half = Mathf.Max(0f, m_height * along * 0.5f - rad);
            Vector3 c = t.TransformPoint(m_center);
            return PhysShape.Capsule(c - axis * half, c + axis * half, rad);
        }
    }

    /// <summary>
    /// Unlike Unity's Rigidbody, this stub has no rotation: there is no angularVelocity, no
    /// AddTorque and no rotation constraints. It also has no drag and no interpolation. The body
    /// only translates, driven by its velocity, gravity and pending forces.
    /// </summary>
    public class Rigidbody : Component
    {
        Vector3 m_velocity = Vector3.zero;
        float m_mass = 1f;
        bool m_useGravity = true;
        bool m_isKinematic;
        RigidbodyConstraints m_constraints = RigidbodyConstraints.None;
        // Forces waiting for the next step: accelerations (per second) and instant velocity changes.
        Vector3 m_pendingAccel = Vector3.zero;
        Vector3 m_pendingDeltaV = Vector3.zero;

        public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; } }
        public float mass { get { return m_mass; } set { m_mass = value > 1e-7f ? value : 1e-7f; } }
        public bool useGravity { get { return m_useGravity; } set { m_useGravity = value; } }
        public RigidbodyConstraints constraints { get { return m_constraints; } set { m_constraints = value; } }

        // A kinematic body is moved only by its transform; it keeps no velocity.
        public bool isKinematic
        {
            get { return m_isKinematic; }
            set
            {
                if (value && !m_isKinematic) m_velocity = Vector3.zero;
                m_isKinematic = value;
            }
        }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (m_isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: m_pendingAccel += force / m_mass; break;
                case ForceMode.Acceleration: m_pendingAccel += force; break;
                case ForceMode.Impulse: m_pendingDeltaV += force / m_mass; break;
                case ForceMode.VelocityChange: m_pendingDeltaV += force; break;
            }
        }

        // Teleports the body; the next step goes on from there.
        public void MovePosition(Vector3 position) { transform.position = position; }

        // Bodies never sleep here, so there is nothing to wake.
        public void WakeUp() { }

        internal Vector3 TakePendingVelocityChange(float step)
        {
            Vector3 dv = m_pendingDeltaV + m_pendingAccel * step;
            m_pendingDeltaV = Vector3.zero;
            m_pendingAccel = Vector3.zero;
            return dv;
        }
    }

    // A collider's shape in world space: an oriented box, a sphere, or a capsule (segment a-b with radius).
    internal struct PhysShape
    {
        public const int KBox = 0, KSphere = 1, KCapsule = 2;
        public int kind;
        public Vector3 c;                       // box or sphere centre
        public Vector3 ax, ay, az, half;        // box axes (unit) and half extents
        public Vector3 a, b;                    // capsule segment
        public float r;                         // sphere or capsule radius

        public static PhysShape Box(Vector3 c, Vector3 ax, Vector3 ay, Vector3 az, Vector3 half)
        {
            return new PhysShape { kind = KBox, c = c, ax = ax, ay = ay, az = az, half = half };
        }
        public static PhysShape Sphere(Vector3 c, float r) { return new PhysShape { kind = KSphere, c = c, a = c, b = c, r = r }; }
        public static PhysShape Capsule(Vector3 a, Vector3 b, float r)
        {
            return new PhysShape { kind = KCapsule, c = (a + b) * 0.5f, a = a, b = b, r = r };
        }

        public float Thickness()
        {
            if (kind == KBox) return Mathf.Min(half.x, Mathf.Min(half.y, half.z));
            return r;
        }

        public void Aabb(out Vector3 min, out Vector3 max)
        {
            if (kind == KBox)
            {
                Vector3 e = new Vector3(
                    Mathf.Abs(ax.x) * half.x + Mathf.Abs(ay.x) * half.y + Mathf.Abs(az.x) * half.z,
                    Mathf.Abs(ax.y) * half.x + Mathf.Abs(ay.y) * half.y + Mathf.Abs(az.y) * half.z,
                    Mathf.Abs(ax.z) * half.x + Mathf.Abs(ay.z) * half.y + Mathf.Abs(az.z) * half.z);
                min = c - e; max = c + e;
                return;
            }
            Vector3 rr = new Vector3(r, r, r);
            min = new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z)) - rr;
            max = new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z)) + rr;
        }

        public static bool BoundsNear(PhysShape s, PhysShape o, float margin)
        {
            Vector3 a0, a1, b0, b1;
            s.Aabb(out a0, out a1);
            o.Aabb(out b0, out b1);
            return a0.x - margin <= b1.x && b0.x - margin <= a1.x
                && a0.y - margin <= b1.y && b0.y - margin <= a1.y
                && a0.z - margin <= b1.z && b0.z - margin <= a1.z;
        }

        // ---- Box helpers ----

        Vector3 ToLocal(Vector3 p) { Vector3 d = p - c; return new Vector3(Vector3.Dot(d, ax), Vector3.Dot(d, ay), Vector3.Dot(d, az)); }
        Vector3 ToWorld(Vector3 q) { return c + ax * q.x + ay * q.y + az * q.z; }
        Vector3 Axis(int i) { return i == 0 ? ax : (i == 1 ? ay : az); }
        static float Get(Vector3 v, int i) { return i == 0 ? v.x : (i == 1 ? v.y : v.z); }

        // Signed distance from p to the box (negative inside); n is the outward direction, q the nearest surface point.
        float BoxDistance(Vector3 p, out Vector3 n, out Vector3 q)
        {
            Vector3 l = ToLocal(p);
            Vector3 cl = new Vector3(Mathf.Clamp(l.x, -half.x, half.x), Mathf.Clamp(l.y, -half.y, half.y), Mathf.Clamp(l.z, -half.z, half.z));
            Vector3 d = l - cl;
            float m = d.magnitude;
            if (m > 1e-6f)
            {
                q = ToWorld(cl);
                n = (p - q) / m;
                return m;
            }
            // Inside: the nearest face.
            int best = 0; float gap = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float g = Get(half, i) - Mathf.Abs(Get(l, i));
                if (g < gap) { gap = g; best = i; }
            }
            float sign = Get(l, best) >= 0f ? 1f : -1f;
            n = Axis(best) * sign;
            q = p + n * gap;
            return -gap;
        }

        static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float L = Vector3.Dot(ab, ab);
            if (L < 1e-12f) return a;
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / L);
        }

        static void ClosestBetweenSegments(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
            float s, t;
            if (a < 1e-12f && e < 1e-12f) { c1 = p1; c2 = p2; return; }
            if (a < 1e-12f) { s = 0f; t = Mathf.Clamp01(f / e); }
            else
            {
                float cc = Vector3.Dot(d1, r);
                if (e < 1e-12f) { t = 0f; s = Mathf.Clamp01(-cc / a); }
                else
                {
                    float bb = Vector3.Dot(d1, d2);
                    float den = a * e - bb * bb;
                    s = den > 1e-12f ? Mathf.Clamp01((bb * f - cc * e) / den) : 0f;
                    t = (bb * s + f) / e;
                    if (t < 0f) { t = 0f; s = Mathf.Clamp01(-cc / a); }
                    else if (t > 1f) { t = 1f; s = Mathf.Clamp01((bb - cc) / a); }
                }
            }
            c1 = p1 + d1 * s;
            c2 = p2 + d2 * t;
        }

        // Two round points (centre + radius) against each other.
        static void Balls(Vector3 pa, float ra, Vector3 pb, float rb, out Vector3 n, out float depth, out Vector3 point)
        {
            Vector3 d = pa - pb;
            float m = d.magnitude;
            n = m > 1e-6f ? d / m : Vector3.up;
            depth = ra + rb - m;
            point = pb + n * rb;
        }

        // Round shape (sphere or capsule) against a box: the segment point deepest in the box, found by
        // ternary search (distance to a convex box along a segment is convex).
        static void RoundVsBox(PhysShape s, PhysShape box, out Vector3 n, out float depth, out Vector3 point)
        {
            Vector3 q;
            float lo = 0f, hi = 1f;
            Vector3 ab = s.b - s.a;
            if (ab.sqrMagnitude > 1e-12f)
            {
                for (int i = 0; i < 40; i++)
                {
                    float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                    float d1 = box.BoxDistance(s.a + ab * m1, out n, out q);
                    float d2 = box.BoxDistance(s.a + ab * m2, out n, out q);
                    if (d1 < d2) hi = m2; else lo = m1;
                }
            }
            Vector3 p = s.a + ab * ((lo + hi) * 0.5f);
            float dist = box.BoxDistance(p, out n, out q);
            depth = s.r - dist;
            point = q;
        }

        // Box against box: overlap along the face axes of both boxes.
        static void BoxVsBox(PhysShape A, PhysShape B, out Vector3 n, out float depth, out Vector3 point)
        {
            Vector3 d = A.c - B.c;
            depth = float.MaxValue;
            n = Vector3.up;
            for (int i = 0; i < 6; i++)
            {
                Vector3 axis = i < 3 ? A.Axis(i) : B.Axis(i - 3);
                float ra = A.half.x * Mathf.Abs(Vector3.Dot(A.ax, axis)) + A.half.y * Mathf.Abs(Vector3.Dot(A.ay, axis)) + A.half.z * Mathf.Abs(Vector3.Dot(A.az, axis));
                float rb = B.half.x * Mathf.Abs(Vector3.Dot(B.ax, axis)) + B.half.y * Mathf.Abs(Vector3.Dot(B.ay, axis)) + B.half.z * Mathf.Abs(Vector3.Dot(B.az, axis));
                float dd = Vector3.Dot(d, axis);
                float overlap = ra + rb - Mathf.Abs(dd);
                if (overlap < depth) { depth = overlap; n = dd >= 0f ? axis : -axis; }
            }
            Vector3 nn, q;
            B.BoxDistance(A.c, out nn, out q);
            point = q;
        }

        // Overlap of s with o: depth > 0 when they overlap (negative: the gap), normal points from o toward s.
        public static void Penetration(PhysShape s, PhysShape o, out Vector3 n, out float depth, out Vector3 point)
        {
            if (s.kind == KBox && o.kind == KBox) { BoxVsBox(s, o, out n, out depth, out point); return; }
            if (o.kind == KBox) { RoundVsBox(s, o, out n, out depth, out point); return; }
            if (s.kind == KBox) { RoundVsBox(o, s, out n, out depth, out point); n = -n; return; }
            Vector3 c1, c2;
            ClosestBetweenSegments(s.a, s.b, o.a, o.b, out c1, out c2);
            Balls(c1, s.r, c2, o.r, out n, out depth, out point);
        }

        // Ray (unit direction) against the shape; a ray starting inside does not hit.
        public static bool RayHit(PhysShape s, Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            t = 0f; n = Vector3.zero;
            if (s.kind == KBox) return s.RayBox(o, d, out t, out n);
            if ((o - ClosestOnSegment(s.a, s.b, o)).sqrMagnitude <= s.r * s.r) return false;
            Vector3 ba = s.b - s.a, oa = o - s.a;
            float baba = Vector3.Dot(ba, ba);
            float best = float.MaxValue;
            if (baba > 1e-12f)
            {
                // Side of the cylinder between the caps.
                float bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa), rdoa = Vector3.Dot(d, oa), oaoa = Vector3.Dot(oa, oa);
                float A = baba - bard * bard, B = baba * rdoa - baoa * bard, C = baba * oaoa - baoa * baoa - s.r * s.r * baba;
                float h = B * B - A * C;
                if (A > 1e-9f && h >= 0f)
                {
                    float tt = (-B - Mathf.Sqrt(h)) / A;
                    float y = baoa + tt * bard;
                    if (tt >= 0f && y > 0f && y < baba) best = tt;
                }
            }
            // The two round caps.
            float tc;
            if (RaySphere(o, d, s.a, s.r, out tc) && tc < best) best = tc;
            if (baba > 1e-12f && RaySphere(o, d, s.b, s.r, out tc) && tc < best) best = tc;
            if (best == float.MaxValue) return false;
            t = best;
            Vector3 p = o + d * t;
            n = (p - ClosestOnSegment(s.a, s.b, p)).normalized;
            return true;
        }

        static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
        {
            Vector3 oc = o - c;
            float b = Vector3.Dot(oc, d), cc = Vector3.Dot(oc, oc) - r * r;
            float h = b * b - cc;
            t = 0f;
            if (h < 0f) return false;
            t = -b - Mathf.Sqrt(h);
            return t >= 0f;
        }

        bool RayBox(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            Vector3 lo = ToLocal(o);
            Vector3 ld = new Vector3(Vector3.Dot(d, ax), Vector3.Dot(d, ay), Vector3.Dot(d, az));
            float tmin = float.MinValue, tmax = float.MaxValue;
            int axis = -1; float sign = 1f;
            t = 0f; n = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float oi = Get(lo, i), di = Get(ld, i), hi = Get(half, i);
                if (Mathf.Abs(di) < 1e-9f)
                {
                    if (oi < -hi || oi > hi) return false;
                    continue;
                }
                float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                float s = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (axis < 0 || tmin < 0f) return false;     // starts inside (or behind)
            t = tmin;
            n = Axis(axis) * sign;
            return true;
        }
    }
}
