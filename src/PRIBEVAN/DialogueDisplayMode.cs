namespace PRIBEVAN
{
    /// <summary>
    /// Sets whether dialogue text waits for input or closes after a delay.
    /// </summary>
    public enum DialogueDisplayMode
    {
        /// <summary>
        /// Text is displayed until the current dialogue is finished
        /// </summary>
        WaitForInput,

        /// <summary>
        /// Text is displayed for a period of time after all the dialogue has been displayed
        /// </summary>
        DisplayAndClose,
    }
}
