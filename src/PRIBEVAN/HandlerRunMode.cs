/*
 * Flag enum where Either is its own bit, 4, not ByCode | ByTrigger, which is 3.
 */
namespace PRIBEVAN
{
    [System.Flags]
    public enum HandlerRunMode
    {
        Unset = 0,
        ByCode = 1,
        ByTrigger = 2,

        Either = 4,
    }
}
