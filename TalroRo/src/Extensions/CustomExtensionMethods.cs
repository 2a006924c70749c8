/*
 * Turns text into a nullable decimal, giving null instead of an exception when the text is blank
 * or not a number.
 */
using System;
using System.Globalization;

namespace TalroRo.Extensions
{
    public static class CustomExtensionMethods
    {
        public static decimal? SafeConvertToDecimal(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;
            try
            {
                // The invariant culture makes the dot the decimal separator whatever the device
                // locale, so "2.50" becomes 2.50; any conversion exception ends in null.
                return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            }
            catch
            {
                return null;
            }
        }
    }
}
