/*
 * A hypermedia link whose Href, relations and method go into JSON, while RouteName and RouteValues
 * are kept out of it by JsonIgnore.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace TalroRo.Models.API
{
    public class Link
    {
        public const string GetMethod = "GET";

        [JsonProperty(Order = -4)]
        public string Href { get; set; }

        [JsonProperty(Order = -3, PropertyName = "rel", NullValueHandling = NullValueHandling.Ignore)]
        public string[] Relations { get; set; }

        /// <summary>
        /// With DefaultValue set to "GET", a Method of "GET" is left out of the JSON, just like a
        /// null one; only other methods are written.
        /// </summary>
        [JsonProperty(Order = -2, DefaultValueHandling = DefaultValueHandling.Ignore, NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue(GetMethod)]
        public string Method { get; set; }

        [JsonIgnore]
        public string RouteName { get; set; }

        [JsonIgnore]
        public object RouteValues { get; set; }

        /// <summary>
        /// Builds a link from a route name only: Href stays null until something sets it, and the
        /// null Relations means "rel" is omitted.
        /// </summary>
        public static Link To(string routeName, object routeValues = default)
            => new Link
            {
                RouteName = routeName,
                RouteValues = routeValues,
                Method = GetMethod,
                Relations = null,
            };
    }

}
