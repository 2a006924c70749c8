/*
 * Optional filters for device operations by serial, name, customer phone and a start and end date.
 */
using System;

namespace TalroRo.Models.JsOperations
{
    public class DeviceOperationFiltersDto
    {
        public string DeviceIdSerial { get; set; }
        public string DeviceName { get; set; }
        public string CustomerPhone { get; set; }
        public DateTime? DateStart { get; set; }
        public DateTime? DateEnd { get; set; }
    }
}
