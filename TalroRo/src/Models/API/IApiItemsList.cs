/*
 * Implemented by ApiJsonCollection and ApiMessagesList, so code can read or replace Items on
 * either one through this type.
 */
using System.Collections.Generic;

namespace TalroRo.Models.API
{
    public interface IApiItemsList<T>
    {
        List<T> Items { get; set; }
    }
}
