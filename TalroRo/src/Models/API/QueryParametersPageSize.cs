/*
 * Paging query parameters whose page size defaults to 1000 and is capped at 10000.
 */
using System;

namespace TalroRo.Models.API
{
    public class QueryParametersPageSize
    {
        const int _maxSize = 10000;

        int _size = 1000;

        public int Page { get; set; }
        /// <summary>
        /// Negative values become 1 rather than 0: -5 gives 1, 0 stays 0, and 25000 gives 10000.
        /// </summary>
        public int Size { get => _size; set => _size = value >= 0 ? Math.Min(_maxSize, value) : 1; }
    }
}
