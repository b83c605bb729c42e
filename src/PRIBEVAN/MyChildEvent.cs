using PRIBEVAN.Events;

namespace PRIBEVAN
{
    /// <summary>
    /// A game event of this game's own; its trigger also takes its subtypes.
    /// </summary>
    public class MyChildEvent : GameEvent
    {
    }
}
