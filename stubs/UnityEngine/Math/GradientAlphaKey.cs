// Stand-in for UnityEngine.GradientAlphaKey (Unity engine is not available here): real maths, written from the Unity API's documented behaviour.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }
}
