namespace PRIBEVAN.Storage
{
    /// <summary>
    /// A named entry of a rule collection that takes part in the collection's pre-, main and
    /// post-processing.
    /// </summary>
    public interface IStorage : INamed, IProcess
    {
    }
}
