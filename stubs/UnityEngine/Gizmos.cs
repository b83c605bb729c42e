// Stand-in for UnityEngine.Gizmos (the Unity engine is not available here): editor drawing, so it
// only keeps its colour and matrix; the draw calls draw nothing. Spheres and cubes drawn are
// recorded (StandInDrawn, with the colour and matrix in force) so a host can see what was asked.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Gizmos
    {
        /// <summary>Stand-in: one DrawSphere / DrawCube call as it was made.</summary>
        public struct StandInDrawCall
        {
            public string shape;
            public Vector3 center;
            /// <summary>The cube's size, or the sphere's radius on every axis.</summary>
            public Vector3 size;
            public Color color;
            public Matrix4x4 matrix;
        }

        /// <summary>Stand-in: the spheres and cubes drawn since the world was reset.</summary>
        public static readonly List<StandInDrawCall> StandInDrawn = new List<StandInDrawCall>();

        static Gizmos() { UnityStandIn.WorldReset += () => StandInDrawn.Clear(); }

        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        static void Record(string shape, Vector3 center, Vector3 size)
        {
            StandInDrawn.Add(new StandInDrawCall { shape = shape, center = center, size = size, color = color, matrix = matrix });
        }

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawSphere(Vector3 center, float radius) { Record("Sphere", center, new Vector3(radius, radius, radius)); }
        public static void DrawCube(Vector3 center, Vector3 size) { Record("Cube", center, size); }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }
}
