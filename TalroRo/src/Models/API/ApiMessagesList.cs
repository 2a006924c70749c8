/*
 * List of message strings; the constructor starts Items as an empty list rather than null, so
 * callers can add to it without a null check.
 */
using System.Collections.Generic;

namespace TalroRo.Models.API
{
    public class ApiMessagesList : IApiItemsList<string>
    {
        public List<string> Items { get; set; }

        public ApiMessagesList()
        {
            Items = new List<string>();
        }
    }
}
