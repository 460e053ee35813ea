// Part of the engine stand-in: a plain replacement for Unity's engine (Unity is not on this machine).
// Transform: local position, z rotation and scale under an optional parent; world values are derived.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Rotation is a single z angle, so any x and y rotation passed to localRotation, rotation or
    /// eulerAngles is dropped. Unity keeps full 3D rotation. There is also no Find, Translate,
    /// forward/right/up, sibling index or DetachChildren.
    /// </summary>
    public class Transform : Component
    {
        internal Vector3 m_LocalPosition;
        internal float m_LocalAngle;                       // degrees about z
        internal Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        internal Transform() { }

        internal static Vector3 Rotate(Vector3 v, float degrees)
        {
            if (degrees == 0f) return v;
            double r = degrees * (Math.PI / 180.0), c = Math.Cos(r), s = Math.Sin(r);
            return new Vector3((float)(c * v.x - s * v.y), (float)(s * v.x + c * v.y), v.z);
        }

        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        static float Div(float a, float b) => b == 0f ? 0f : a / b;
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z));

        internal float worldAngle => (object)m_Parent == null ? m_LocalAngle : m_Parent.worldAngle + m_LocalAngle;

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 lossyScale => (object)m_Parent == null ? m_LocalScale : Mul(m_Parent.lossyScale, m_LocalScale);

        public Vector3 position
        {
            get
            {
                if ((object)m_Parent == null) return m_LocalPosition;
                return m_Parent.position + Rotate(Mul(m_Parent.lossyScale, m_LocalPosition), m_Parent.worldAngle);
            }
            set
            {
                if ((object)m_Parent == null) { m_LocalPosition = value; return; }
                m_LocalPosition = Div(Rotate(value - m_Parent.position, -m_Parent.worldAngle), m_Parent.lossyScale);
            }
        }

        public Quaternion localRotation
        {
            get { return Quaternion.Euler(0f, 0f, m_LocalAngle); }
            set { m_LocalAngle = value.zDegrees; }
        }

        public Quaternion rotation
        {
            get { return Quaternion.Euler(0f, 0f, worldAngle); }
            set { m_LocalAngle = value.zDegrees - ((object)m_Parent == null ? 0f : m_Parent.worldAngle); }
        }

        public Vector3 eulerAngles
        {
            get { return new Vector3(0f, 0f, Mathf.NormalizeAngle(worldAngle)); }
            set { m_LocalAngle = value.z - ((object)m_Parent == null ? 0f : m_Parent.worldAngle); }
        }

        public Vector3 localEulerAngles
        {
            get { return new Vector3(0f, 0f, Mathf.NormalizeAngle(m_LocalAngle)); }
            set { m_LocalAngle = value.z; }
        }

        // Setting the parent keeps the world pose.
        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent)) return;
            for (Transform a = p; (object)a != null; a = a.m_Parent)
                if (ReferenceEquals(a, this)) throw new InvalidOperationException("SetParent: the new parent is a child of this transform.");
            Vector3 pos = position, scale = lossyScale;
            float angle = worldAngle;
            m_Parent?.m_Children.Remove(this);
            m_Parent = p;
            p?.m_Children.Add(this);
            if (!worldPositionStays) return;
            m_LocalScale = (object)p == null ? scale : Div(scale, p.lossyScale);
            m_LocalAngle = (object)p == null ? angle : angle - p.worldAngle;
            position = pos;
        }

        public int childCount => m_Children.Count;
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, whereas Unity
        /// throws a UnityException ("Transform child out of bounds").
        /// </summary>
        public Transform GetChild(int index) => m_Children[index];
    }
}
