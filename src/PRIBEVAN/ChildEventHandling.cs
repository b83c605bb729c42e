/*
 * Enum of child event handling: all, random or prioritised, where All is zero.
 */
namespace PRIBEVAN
{
    public enum ChildEventHandling
    {
        All,
        Random,
        Prioritised
    }
}
