/*
 * Checks whether strings are JSON. Two cheap tests look only at the outer brackets. The validator
 * applies the same bracket test, then parses with JToken and reports the reason for failure
 * through an out string.
 */
using Newtonsoft.Json.Linq;

namespace Newtonsoft.Json
{
    public static class JsonDotNetExtensions
    {
        public static bool IsJsonObject(this string strInput)
        {
            // Only the first and last characters after trimming are checked, so "{not json}" still
            // returns true.
            strInput = strInput.Trim();
            return strInput.StartsWith("{") && strInput.EndsWith("}");
        }
    
        public static bool IsJsonArray(this string strInput)
        {
            strInput = strInput.Trim();
            return strInput.StartsWith("[") && strInput.EndsWith("]");
        }
    
        public static bool IsValidJson(this string strInput, out string error)
        {
            strInput = strInput.Trim();
            // Scalars such as "42" or "true" fail here and never reach the parser.
            if ((strInput.StartsWith("{") && strInput.EndsWith("}")) || //For object
                (strInput.StartsWith("[") && strInput.EndsWith("]"))) //For array
            {
                try
                {
                    // Anything it parses is valid! 
                    var obj = JToken.Parse(strInput);
                    var res = obj != null;
                    error = res ? string.Empty : "Deserialisation issue. Parsed token returned null";
                    return res;
                }
                catch (JsonReaderException jex)
                {
                    //Exception in parsing json
                    error = "Invalid Json: " + jex.Message;
                    return false;
                }
                catch (System.Exception ex) //some other exception
                {
                    // Every return path sets error: it is empty on success and holds a message on
                    // each failure.
                    error = "Invalid Json, cause exception: " + ex;
                    return false;
                }
            }
     
            error = "Invalid Json string, did not find opening brackets at start (tried trimming): " + strInput;
            return false;
        }
    }
}
