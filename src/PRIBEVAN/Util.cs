/*
 * Converts a string to an enum value only when it exactly matches a defined member name.
 */
using System;

namespace PRIBEVAN
{
    public static class Util
    {
        public static bool TryParseEnum<T>(string str, out T value) where T : struct, IConvertible, IFormattable
        {
            var type = typeof(T);
            if (type.IsEnum == false)
            {
                value = default;
                return false;
            }

            // Enum.IsDefined with a string matches names case-sensitively, so "red" fails for a
            // member Red, and numeric text such as "1" also fails; the ignoreCase flag passed to
            // Parse therefore never widens the match.
            if (Enum.IsDefined(type, str))
            {
                value = (T) Enum.Parse(type, str, true);
                return true;
            }

            value = default;
            return false;
        }

        public static bool TryParseEnum(string str, Type type, out object value)
        {
            if (type.IsEnum == false)
            {
                value = null;
                return false;
            }
            
            if (Enum.IsDefined(type, str))
            {
                value = Enum.Parse(type, str, true);
                return true;
            }
        
            // On failure value is the first member's name as a string, not an enum value, or null
            // if the enum has no members.
            string[] names = Enum.GetNames(type);
            value = names.Length > 0 ? names[0] : null;
            return false;
        }
    }
}
