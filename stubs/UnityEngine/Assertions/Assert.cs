// Stand-in for UnityEngine.Assertions.Assert (the Unity engine is not available here). As in
// Unity, the checks are compiled in only where UNITY_ASSERTIONS is defined; a failed check logs an
// assertion, or throws AssertionException when raiseExceptions is set.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}