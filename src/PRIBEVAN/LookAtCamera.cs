/*
 * Turns this object toward a camera every frame, either facing the camera or matching its
 * orientation, as chosen by the state of the inherited state machine. The camera is found by type
 * through Game, and Update retries the lookup every frame while it is missing. An Euler offset is
 * added after the rotation, and gizmos show the link to the camera in the editor.
 */
using System;
using System.Collections;
using UnityEngine;

namespace PRIBEVAN
{
    public class LookAtCamera : SimpleFSM<CameraLookAtMode>
    {
        [SerializeField]
        private CameraType _cameraType;

        [Tooltip(
             "The euler rotation offset: LHS-RHS (where the RHS is the offset)\nThe x, y, and z angles represent a rotation z degrees around the z axis, x degrees around the x axis, and y degrees around the y axis (in that order).")]
        [SerializeField]
        private Vector3 _eulerAnglesOffset;

        public readonly Vector3 Up = Vector3.up;

        public readonly Vector3 Identity = Vector3.zero;

        public GameObject _camera;

        /// <summary>
        /// Created once and reused by WaitForCamera, so each wait allocates nothing new.
        /// </summary>
        private WaitForSeconds FindCameraInterval = new WaitForSeconds(2f);
        /// <summary>
        /// World and UI map to Game's camera objects, which may be null before those cameras exist.
        /// Any other type logs once per type and falls back to the main camera.
        /// </summary>
        public GameObject GetCameraObject()
        {
            switch (_cameraType)
            {
                case CameraType.World:
                    return Game.WorldCameraObject;
                case CameraType.UI:
                    return Game.UICameraObject;
                default:
                    Log.ErrorOnce("Camera", "CameraLookAt:" + _cameraType.ToString(), "Lookat camera target is not implemented: " + _cameraType.ToString(), null);
                    return Camera.main.gameObject;
            }
        }

        private void OnGameStartInternal()
        {
            _camera = GetCameraObject();
            if (_camera == null)
            {
                this.StartCoroutine(WaitForCamera());
            }
        }

        protected override void OnGameLoaded()
        {
            base.OnGameLoaded();
        }

        private void Update()
        {
            if (_camera == null)
            {
                _camera = GetCameraObject();
            }
            if (_camera != null)
            {

                switch (State)
                {
                    case CameraLookAtMode.LookAtCamera:
                        // Points the forward axis at the camera, then adds the offset on top of
                        // the local Euler angles.
                        transform.LookAt(_camera.transform, Up);
                        transform.localEulerAngles += _eulerAnglesOffset;
                        break;
                    case CameraLookAtMode.AlignToCameraRotation:
                        // Faces opposite the camera's forward, so the object lies parallel to the
                        // view like a billboard. A non-zero offset is applied in local space by
                        // multiplying it after the look rotation.
                        if (_eulerAnglesOffset == Identity)
                        {
                            transform.rotation = Quaternion.LookRotation(-_camera.transform.forward, Up);
                        }
                        else
                        {
                            transform.rotation = Quaternion.LookRotation(-_camera.transform.forward, Up) * Quaternion.Euler(_eulerAnglesOffset);
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private IEnumerator WaitForCamera()
        {
            while(_camera == null)
            {
                _camera = GetCameraObject();
                yield return FindCameraInterval;
            }
        }

        /// <summary>
        /// Editor only: draws a red ray along the facing direction used by AlignToCameraRotation
        /// and a yellow line to the camera, then restores the previous Gizmos colour.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            if (_camera == null)
            {
                return;
            }
            var oldgizmosCOlor = Gizmos.color;

            Gizmos.color = Color.red;
            Gizmos.DrawRay(Transform.position, -_camera.transform.forward);
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(Transform.position, _camera.transform.position);

            Gizmos.color = oldgizmosCOlor;
        }

        public override int GetHashCode()
        {
            return (int)State;
        }
    }
}
