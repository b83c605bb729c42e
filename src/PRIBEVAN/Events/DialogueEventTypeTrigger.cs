namespace PRIBEVAN.Events
{
    /// <summary>
    /// Fires dialogue game events whose trigger conditions pass.
    /// </summary>
    public class DialogueEventTypeTrigger : EventTypeTrigger<DialogueGameEvent>
    {
        public DialogueEventTypeTrigger()
            : base(true)
        {
        }
    }
}
