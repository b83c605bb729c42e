/*
 * String form of FormerlySerializedValueAsAttribute; ReplaceFormerValues forwards to the generic
 * base method with String as the type argument.
 */
using System;

namespace PRIBEVAN
{
    public class FormerlySerializedStringAsAttribute : FormerlySerializedValueAsAttribute
    {
        public String ReplaceFormerValues(String value, String newValue, params String[] formerValues)
        {
            return ReplaceFormerValues<String>(value, newValue, formerValues);
        }
    }
}
