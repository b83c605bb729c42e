// Stand-in for UnityEngine.GUIUtility (the Unity engine is not available here): the system copy
// buffer is kept in memory.
namespace UnityEngine
{
    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }
}
