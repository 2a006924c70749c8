/*
 * Same paging rules as QueryParametersPageSize plus optional device, customer-phone and date-range
 * filters with the same fields as DeviceOperationFiltersDto.
 */
using System;

namespace TalroRo.Models.API
{
    public class QueryParametersPageSizeExtended
    {
        const int _maxSize = 10000;

        int _size = 1000;

        public int Page { get; set; }
        /// <summary>
        /// A size of 0 is kept as 0, while any negative size becomes 1.
        /// </summary>
        public int Size { get => _size; set => _size = value >= 0 ? Math.Min(_maxSize, value) : 1; }
        public string DeviceIdSerial { get; set; }
        public string DeviceName { get; set; }
        public string CustomerPhone { get; set; }
        public DateTime? DateStart { get; set; }
        public DateTime? DateEnd { get; set; }
    }
}
