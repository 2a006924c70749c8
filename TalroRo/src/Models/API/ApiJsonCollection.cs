/*
 * Generic list response with items and a length, plus the Href and timestamp from Resource; Length
 * is set separately from Items.Count.
 */
using System.Collections.Generic;

namespace TalroRo.Models.API
{
    public class ApiJsonCollection<T> : Resource, IApiItemsList<T>
    {
        public int Length { get; set; }
        public List<T> Items { get; set; } = new List<T>();
    }
}
