// Stand-in for UnityEngine.GradientColorKey (Unity engine is not available here): real maths, written from the Unity API's documented behaviour.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }
}
