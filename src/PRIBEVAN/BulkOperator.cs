/*
 * Two-value enum, All or Any, where All is the zero default.
 */
namespace PRIBEVAN
{
    public enum BulkOperator
    {
        All,
        Any,
    }
}
