/*
 * Draws solid gizmos in a given colour that match a sphere or box collider's world-space
 * placement, and resets Gizmos.matrix to identity afterwards so later gizmo drawing is unaffected.
 */
using UnityEngine;

namespace PRIBEVAN
{
    public static class GizmoManager
    {
        public static void DrawSphereColliderGizmo(SphereCollider collider, Color color)
        {
            Gizmos.color = color;

            var lossyScale = collider.transform.lossyScale;
            // A sphere collider grows with its largest scale axis, so scale (1, 3, 2) with radius
            // 0.5 draws a sphere of radius 1.5.
            float radiusScaling = Mathf.Max(lossyScale.x, Mathf.Max(lossyScale.y, lossyScale.z));

            Gizmos.DrawSphere(collider.transform.TransformPoint(collider.center), radiusScaling * collider.radius);

            Gizmos.matrix = Matrix4x4.identity;
        }

        public static void DrawBoxColliderGizmo(BoxCollider collider, Color color)
        {
            Gizmos.color = color;

            Vector3 scaledSize = Vector3.Scale(collider.size, collider.transform.lossyScale);

            // Position plus diff equals the world centre. The matrix carries only position and
            // rotation and the size is scaled separately, so size (1, 1, 1) with scale (2, 1, 1)
            // draws a 2 by 1 by 1 box.
            Vector3 diff = collider.transform.TransformPoint(collider.center) - collider.transform.position;
            Gizmos.matrix = Matrix4x4.TRS(collider.transform.position + diff, collider.transform.rotation, Vector3.one);
            Gizmos.DrawCube(Vector3.zero, scaledSize);

            Gizmos.matrix = Matrix4x4.identity;
        }
    }
}
