/*
 * Enum of alphabetical or by-value ordering, where Alphabetical is the zero default.
 */
namespace PRIBEVAN
{
    public enum EnumOrder
    {
        Alphabetical,
        ByValue,
    }
}
