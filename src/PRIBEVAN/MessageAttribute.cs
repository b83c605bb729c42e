/*
 * Field attribute with no members, limited to one use per field.
 */
using System;

namespace PRIBEVAN
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class MessageAttribute : BaseAttribute
    {
    }
}
