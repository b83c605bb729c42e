// Stand-in for UnityEngine.Assertions.Assert (the Unity engine is not available here). As in
// Unity, the checks are compiled in only where UNITY_ASSERTIONS is defined; a failed check logs an
// assertion, or throws AssertionException when raiseExceptions is set.
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine.Assertions
{
    public class AssertionException : System.Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage) { }
    }

    public static class Assert
    {
        public static bool raiseExceptions = false;

        static void Fail(string message, string userMessage)
        {
            if (raiseExceptions) throw new AssertionException(message, userMessage);
            Debug.LogAssertion(userMessage == null ? message : message + "\n" + userMessage);
        }

        [Conditional("UNITY_ASSERTIONS")] public static void IsTrue(bool condition, string message = null) { if (!condition) Fail("Value was False", message); }
        [Conditional("UNITY_ASSERTIONS")] public static void IsFalse(bool condition, string message = null) { if (condition) Fail("Value was True", message); }
        [Conditional("UNITY_ASSERTIONS")] public static void IsNull(object value, string message = null) { if (!IsNullValue(value)) Fail("Value was not Null", message); }
        [Conditional("UNITY_ASSERTIONS")] public static void IsNotNull(object value, string message = null) { if (IsNullValue(value)) Fail("Value was Null", message); }
        [Conditional("UNITY_ASSERTIONS")] public static void AreEqual<T>(T expected, T actual, string message = null) { if (!EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are not equal.\nExpected: " + expected + " == " + actual, message); }
        [Conditional("UNITY_ASSERTIONS")] public static void AreNotEqual<T>(T expected, T actual, string message = null) { if (EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are equal.\nExpected: " + expected + " != " + actual, message); }

        static bool IsNullValue(object value) { var o = value as Object; return value == null || (!ReferenceEquals(o, null) && o == null); }
    }
}
