// Stand-in for the Unity engine: the spatial part of Transform (position, rotation, scale through parents).
namespace UnityEngine
{
    public partial class Transform
    {
        // Relative to the parent (or to the world when there is none).
        Vector3 m_localPosition = new Vector3(0f, 0f, 0f);
        Quaternion m_localRotation = new Quaternion(0f, 0f, 0f, 1f);
        Vector3 m_localScale = new Vector3(1f, 1f, 1f);

        Transform ParentOrNull { get { Transform p = parent; return ReferenceEquals(p, null) ? null : p; } }

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }

        public Vector3 localEulerAngles
        {
            get { return m_localRotation.eulerAngles; }
            set { m_localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get
            {
                Transform p = ParentOrNull;
                return p == null ? m_localPosition : p.TransformPoint(m_localPosition);
            }
            set
            {
                Transform p = ParentOrNull;
                m_localPosition = p == null ? value : p.InverseTransformPoint(value);
            }
        }

        public Quaternion rotation
        {
            get
            {
                Transform p = ParentOrNull;
                return p == null ? m_localRotation : p.rotation * m_localRotation;
            }
            set
            {
                Transform p = ParentOrNull;
                m_localRotation = p == null ? value : Quaternion.Inverse(p.rotation) * value;
            }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        // World scale, the product of the scales up the tree (rotations ignored).
        public Vector3 lossyScale
        {
            get
            {
                Transform p = ParentOrNull;
                return p == null ? m_localScale : Vector3.Scale(p.lossyScale, m_localScale);
            }
        }

        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        // Local point to world: scale, rotate, translate, then the same for each parent.
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
            Transform t = ParentOrNull;
            return t == null ? v : t.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Transform t = ParentOrNull;
            Vector3 v = t == null ? p : t.InverseTransformPoint(p);
            v = Quaternion.Inverse(m_localRotation) * (v - m_localPosition);
            return new Vector3(SafeDiv(v.x, m_localScale.x), SafeDiv(v.y, m_localScale.y), SafeDiv(v.z, m_localScale.z));
        }

        static float SafeDiv(float a, float b) { return b == 0f ? 0f : a / b; }

        // Directions are only rotated, not scaled.
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
                Transform t = ParentOrNull;
                return t == null ? m : t.localToWorldMatrix * m;
            }
        }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

        // Self: along the object's own axes (not scaled).
        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }

        public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }

        public void Rotate(Vector3 eulerAngles, Space relativeTo)
        {
            Turn(Quaternion.Euler(eulerAngles), relativeTo);
        }

        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
        public void Rotate(float x, float y, float z, Space relativeTo) { Rotate(new Vector3(x, y, z), relativeTo); }

        public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            Turn(Quaternion.AngleAxis(angle, axis), relativeTo);
        }

        void Turn(Quaternion q, Space relativeTo)
        {
            if (relativeTo == Space.Self)
                m_localRotation = m_localRotation * q;
            else
                rotation = q * rotation;
        }

        // Old form: turns in place about a world axis, angle in radians.
        public void RotateAround(Vector3 axis, float angle)
        {
            rotation = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis) * rotation;
        }

        // Old form: turns in place about a local axis, angle in radians.
        public void RotateAroundLocal(Vector3 axis, float angle)
        {
            m_localRotation = m_localRotation * Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis);
        }
    }
}
