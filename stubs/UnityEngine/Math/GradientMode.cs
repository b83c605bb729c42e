// Stand-in for UnityEngine.GradientMode (Unity engine is not available here): real maths, written from the Unity API's documented behaviour.
namespace UnityEngine
{
    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1,
    }
}
