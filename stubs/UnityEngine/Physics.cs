// Stand-in for UnityEngine's 3D physics: Collider, BoxCollider, SphereCollider, Collision,
// RaycastHit, Physics (the Unity engine is not available here). There is no simulation: the host
// sends trigger and collision messages itself (UnityStandIn.SendTrigger), Physics.IgnoreCollision
// keeps its pairs for Physics.GetIgnoreCollision, and ray casts hit nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        /// <summary>The world-space box around the collider; a plain Collider is a point at its position.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        // The world box of a local box, turned and scaled by the transform.
        internal Bounds WorldBox(Vector3 localCenter, Vector3 localSize)
        {
            Vector3 half = Vector3.Scale(localSize * 0.5f, transform.lossyScale);
            Vector3 ax = transform.rotation * new Vector3(half.x, 0f, 0f);
            Vector3 ay = transform.rotation * new Vector3(0f, half.y, 0f);
            Vector3 az = transform.rotation * new Vector3(0f, 0f, half.z);
            var extents = new Vector3(
                Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(transform.TransformPoint(localCenter), extents * 2f);
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }
        public override Bounds bounds { get { return WorldBox(m_Center, m_Size); } }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = m_Radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
                return new Bounds(transform.TransformPoint(m_Center), new Vector3(r, r, r) * 2f);
            }
        }
    }

    /// <summary>What OnCollisionEnter / Stay / Exit receive; the host builds it for the message it sends.</summary>
    public class Collision
    {
        /// <summary>Stand-in only: a collision with the given collider.</summary>
        public Collision(Collider collider)
        {
            this.collider = collider;
        }
        public Collider collider { get; private set; }
    }

    public struct RaycastHit
    {
        Collider hitCollider;

        /// <summary>Stand-in only: a hit on the given collider.</summary>
        public RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            hitCollider = collider;
            this.point = point;
            this.normal = normal;
            this.distance = distance;
        }
        public Transform transform { get { return hitCollider == null ? null : hitCollider.transform; } }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
    }

    public static class Physics
    {
        static readonly HashSet<long> ignored = new HashSet<long>();

        static Physics() { UnityStandIn.WorldReset += () => ignored.Clear(); }

        static long Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            if (x > y) { int t = x; x = y; y = t; }
            return ((long)x << 32) | (uint)y;
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2) { IgnoreCollision(collider1, collider2, true); }
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
        {
            if (collider1 == null || collider2 == null) throw new NullReferenceException("IgnoreCollision needs two colliders.");
            if (ignore) ignored.Add(Key(collider1, collider2)); else ignored.Remove(Key(collider1, collider2));
        }
        /// <summary>Whether IgnoreCollision was set for this pair (either order).</summary>
        public static bool GetIgnoreCollision(Collider collider1, Collider collider2)
        {
            return collider1 != null && collider2 != null && ignored.Contains(Key(collider1, collider2));
        }
    }
}
