/*
 * Serialisation formats, and the places stored data can live, for loaders and serializers.
 */
namespace PRIBEVAN.Storage
{
    public enum StorageFormat
    {
        Json,
        Bson,
        Xml,
        Binary
    }

    public enum StorageLocationType
    {
        Resource,
        PlayerPref,
        PersistentPath
    }
}
