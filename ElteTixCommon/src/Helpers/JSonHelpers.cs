/*
 * Wraps Newtonsoft.Json so message conversion never throws: any failure returns null or the target
 * type's default.
 */
using Newtonsoft.Json;

namespace ElteTixCommon.Helpers
{
    public static class JSonHelpers
    {
        public static string MessageSerialize(object value)
        {
            try
            {
                return JsonConvert.SerializeObject(value);
            }
            catch
            {
                return null;
            }
        }

        public static T MessageDeSerialize<T>(string value)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(value);
            }
            catch
            {
                // For value types this default, such as 0, looks the same as a genuine result.
                return default;
            }
        }
    }
}
