/*
 * Thin helpers that fetch the serializer for a format, JSON unless one is given, from the shared
 * manager on every call.
 */
using UnityEngine;

public static class SaveUtil
{
    public static T Deserialize<T>(string text, PRIBEVAN.Storage.StorageFormat format = PRIBEVAN.Storage.StorageFormat.Json)
    {
        return PRIBEVAN.Storage.DataSerializationManager.Instance.GetSerializer(format).Deserialize<T>(text);
    }

    public static string Serialize<T>(T obj, PRIBEVAN.Storage.StorageFormat format = PRIBEVAN.Storage.StorageFormat.Json)
    {
        // The cast throws if the chosen serializer produces a non-string result.
        return (string)PRIBEVAN.Storage.DataSerializationManager.Instance.GetSerializer(format).Serialize(obj);
    }
}
