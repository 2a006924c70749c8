/*
 * Wraps a settings dictionary and reads two values by fixed keys, returning an empty string when a
 * key is missing or its value is null or empty.
 */
using System.Collections.Generic;

namespace TalroRo.Models.Settings
{
    public class ZenveTraParamSettings
    {
        public Dictionary<string, string> Settings { get; set; }

        public string ProductsUpdatedAt
        {
            get
            {
                // Settings must be assigned first; if it is null, TryGetValue throws a
                // NullReferenceException.
                Settings.TryGetValue("info_last_product", out string propertyValue);

                if (!string.IsNullOrEmpty(propertyValue)) { return propertyValue; }
                else { return string.Empty; }
            }
        }

        public string ProcessingModeDefinition {
            get
            {
                Settings.TryGetValue("info_doctype_xml", out string propertyValue);

                if (!string.IsNullOrEmpty(propertyValue)) { return propertyValue; }
                else { return string.Empty; }
            }
        }

    }
}
