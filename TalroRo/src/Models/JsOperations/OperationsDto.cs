/*
 * One device operation record with device and customer ids, a start and optional end time, battery
 * levels at both ends, seconds used, a satisfaction level and the last product update as text.
 */
using System;

namespace TalroRo.Models.JsOperations
{
    public class OperationsDto
    {
        public int Id { get; set; }
        public int DeviceId { get; set; }
        public string DeviceIdSerial { get; set; }
        public int CustomerId { get; set; }
        public string DeviceName { get; set; }
        public string CustomerPhone { get; set; }
        public DateTime DateStart { get; set; }
        public DateTime? DateEnd { get; set; }
        public int? BatteryLevelStart { get; set; }
        public int? BatteryLevelEnd { get; set; }
        public double? UsedSecond { get; set; }
        public int? SatisfactionLevel { get; set; }
        public string LastProductUpdate { get; set; }

    }
}
