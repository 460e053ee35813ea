// Part of the engine stand-in: a plain replacement for Unity's engine (Unity is not on this machine).
// 2D physics queries against BoxCollider2D boxes (offset, size, transform position, z rotation, scale).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Collider2D also has bounds, attachedRigidbody, OverlapPoint and IsTouching, none of
    /// which exist in this stub.
    /// </summary>
    public class Collider2D : Behaviour
    {
        Vector2 m_Offset;
        bool m_IsTrigger;
        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
    }

    public class BoxCollider2D : Collider2D
    {
        Vector2 m_Size = new Vector2(1f, 1f);
        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        // The world box: centre, half extents and z angle (degrees).
        internal void GetBox(out Vector2 centre, out Vector2 half, out float angle)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            angle = t.worldAngle;
            centre = t.position + Transform.Rotate(new Vector3(offset.x * s.x, offset.y * s.y, 0f), angle);
            half = new Vector2(Math.Abs(size.x * s.x) * 0.5f, Math.Abs(size.y * s.y) * 0.5f);
        }
    }

    public struct RaycastHit2D
    {
        Collider2D m_Collider;
        Vector2 m_Point, m_Normal;
        float m_Fraction, m_Distance;

        internal RaycastHit2D(Collider2D c, Vector2 point, Vector2 normal, float fraction, float distance)
        {
            m_Collider = c; m_Point = point; m_Normal = normal; m_Fraction = fraction; m_Distance = distance;
        }

        public Collider2D collider => m_Collider;
        public Transform transform => (object)m_Collider != null ? m_Collider.transform : null;
        public Vector2 point => m_Point;
        public Vector2 normal => m_Normal;
        public float fraction => m_Fraction;
        public float distance => m_Distance;
    }

    public static class Physics2D
    {
        /// <summary>
        /// Only enabled BoxCollider2D components are ever queried, whereas Unity tests every 2D
        /// collider shape (circles, polygons, edges and others).
        /// </summary>
        static List<BoxCollider2D> Candidates(int layerMask)
        {
            var r = new List<BoxCollider2D>();
            foreach (BoxCollider2D b in Engine.LiveComponents<BoxCollider2D>())
                if (b.enabled && (layerMask & (1 << b.gameObject.layer)) != 0) r.Add(b);
            return r;
        }

        static Vector2 Rot(Vector2 v, float degrees) => Transform.Rotate(v, degrees);

        /// <summary>
        /// Unlike Unity, there is no overload that defaults the layer mask and no minDepth/maxDepth
        /// filter on transform z.
        /// </summary>
        public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 delta = end - start;
            float length = delta.magnitude;
            foreach (BoxCollider2D b in Candidates(layerMask))
            {
                b.GetBox(out Vector2 c, out Vector2 h, out float a);
                Vector2 p0 = Rot(start - c, -a), d = Rot(delta, -a);
                if (Math.Abs(p0.x) <= h.x && Math.Abs(p0.y) <= h.y)
                {
                    Vector2 n = length > 0f ? -(delta / length) : Vector2.zero;
                    hits.Add(new RaycastHit2D(b, start, n, 0f, 0f));
                    continue;
                }
                double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
                Vector2 normal = Vector2.zero;
                bool miss = false;
                for (int axis = 0; axis < 2 && !miss; axis++)
                {
                    double p = axis == 0 ? p0.x : p0.y, dd = axis == 0 ? d.x : d.y, hh = axis == 0 ? h.x : h.y;
                    if (Math.Abs(dd) < 1e-12) { if (Math.Abs(p) > hh) miss = true; continue; }
                    double t1 = (-hh - p) / dd, t2 = (hh - p) / dd;
                    double tEnter = Math.Min(t1, t2), tExit = Math.Max(t1, t2);
                    if (tEnter > tmin)
                    {
                        tmin = tEnter;
                        float sgn = dd > 0 ? -1f : 1f;
                        normal = axis == 0 ? new Vector2(sgn, 0f) : new Vector2(0f, sgn);
                    }
                    if (tExit < tmax) tmax = tExit;
                }
                if (miss || tmin > tmax || tmin < 0.0 || tmin > 1.0) continue;
                float f = (float)tmin;
                hits.Add(new RaycastHit2D(b, start + delta * f, Rot(normal, a), f, length * f));
            }
            // Stable sort: nearest first, creation order on ties.
            var order = new List<int>();
            for (int i = 0; i < hits.Count; i++) order.Add(i);
            order.Sort((i, j) => { int k = hits[i].fraction.CompareTo(hits[j].fraction); return k != 0 ? k : i.CompareTo(j); });
            int hitCount = results == null ? 0 : Math.Min(results.Length, hits.Count);
            for (int i = 0; i < hitCount; i++) results[i] = hits[order[i]];
            return hitCount;
        }

        // The first collider (creation order) that overlaps the circle, or null.
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) =>
            First(CircleHits(point, radius, layerMask, true));

        // Every collider that overlaps the circle, in creation order.
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
            CircleHits(point, radius, layerMask, false).ToArray();

        // The first collider (creation order) that overlaps the box (size, angle in degrees), or null.
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask) =>
            First(BoxHits(point, size, angle, layerMask, true));

        // Every collider that overlaps the box (size, angle in degrees), in creation order.
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask) =>
            BoxHits(point, size, angle, layerMask, false).ToArray();

        static Collider2D First(List<Collider2D> l) => l.Count > 0 ? l[0] : null;

        static List<Collider2D> CircleHits(Vector2 point, float radius, int layerMask, bool firstOnly)
        {
            var r = new List<Collider2D>();
            foreach (BoxCollider2D b in Candidates(layerMask))
            {
                b.GetBox(out Vector2 c, out Vector2 h, out float a);
                Vector2 p = Rot(point - c, -a);
                float dx = Math.Max(Math.Abs(p.x) - h.x, 0f), dy = Math.Max(Math.Abs(p.y) - h.y, 0f);
                if (dx * dx + dy * dy <= radius * radius) { r.Add(b); if (firstOnly) break; }
            }
            return r;
        }

        static List<Collider2D> BoxHits(Vector2 point, Vector2 size, float angle, int layerMask, bool firstOnly)
        {
            var r = new List<Collider2D>();
            Vector2 h2 = new Vector2(Math.Abs(size.x) * 0.5f, Math.Abs(size.y) * 0.5f);
            foreach (BoxCollider2D b in Candidates(layerMask))
            {
                b.GetBox(out Vector2 c, out Vector2 h1, out float a1);
                if (BoxesOverlap(c, h1, a1, point, h2, angle)) { r.Add(b); if (firstOnly) break; }
            }
            return r;
        }

        static bool BoxesOverlap(Vector2 c1, Vector2 h1, float a1, Vector2 c2, Vector2 h2, float a2)
        {
            Vector2[] axes = { Rot(Vector2.right, a1), Rot(Vector2.up, a1), Rot(Vector2.right, a2), Rot(Vector2.up, a2) };
            Vector2 d = c2 - c1;
            foreach (Vector2 ax in axes)
            {
                float r1 = h1.x * Math.Abs(Vector2.Dot(axes[0], ax)) + h1.y * Math.Abs(Vector2.Dot(axes[1], ax));
                float r2 = h2.x * Math.Abs(Vector2.Dot(axes[2], ax)) + h2.y * Math.Abs(Vector2.Dot(axes[3], ax));
                if (Math.Abs(Vector2.Dot(d, ax)) > r1 + r2) return false;
            }
            return true;
        }
    }
}
