namespace Partner
{
    /// <summary>
    /// Marks a class that an ISerialisable writes its state into and reads it back from.
    /// </summary>
    public interface ISaveData
    {
    }
}
