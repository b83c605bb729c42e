/*
 * Message severity levels Info, Warning and Error, where Info is zero.
 */
namespace PRIBEVAN
{
    public enum HandlerMessageType
    {
        Info,
        Warning,
        Error,
    }
}
