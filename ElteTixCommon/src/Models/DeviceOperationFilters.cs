/*
 * Optional filters for GetOperationsByFilters; null or empty values are skipped and the rest must
 * all match.
 */
using System;
using ElteTixCommon.Models.DBModels;

namespace ElteTixCommon.Models
{
    public class DeviceOperationFilters
    {
        public string DeviceIdSerial { get; set; }
        public string DeviceName { get; set; }
        public string CustomerPhone { get; set; }
        public DateTime? DateStart { get; set; }
        public DateTime? DateEnd { get; set; }
    }


}
