/*
 * Settings dictionary with its length; the JsonProperty Order values put Length before Settings in
 * the written JSON.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TalroRo.Models.API
{
    public class ApiSettingCollection : Resource
    {
        [JsonProperty(Order = -2)]
        public int Length { get; set; }

        [JsonProperty(Order = -1)]
        public Dictionary<string, string> Settings { get; set; } = new Dictionary<string, string>();
    }
}
