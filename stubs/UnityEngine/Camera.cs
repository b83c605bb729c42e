// Stand-in for UnityEngine.Camera (the Unity engine is not available here): Camera.main is the
// first camera tagged MainCamera. Nothing is rendered.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); } }
    }
}
