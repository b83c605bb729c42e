namespace PRIBEVAN
{
    /// <summary>
    /// Enum of four audio play modes, where Global is the zero default.
    /// </summary>
    public enum AudioPlayMode
    {
        Global,
        Player,
        OnTarget,
        OnInvoker,
    }
}
