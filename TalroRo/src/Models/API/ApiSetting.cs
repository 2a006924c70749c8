/*
 * A single key–value setting returned as a Resource.
 */
namespace TalroRo.Models.API
{
    public class ApiSetting : Resource
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
