namespace PRIBEVAN
{
    /// <summary>
    /// Stateless is the default value, so an unset event can fire again.
    /// </summary>
    public enum EventFiring
    {
        /// <summary>
        /// Event can be fired as many times as you want.
        /// </summary>
        Stateless,
        /// <summary>
        /// Event can only be fired once until the 'HasFired' flag is reset else where.
        /// </summary>
        OneShot,
    }
}
