/*
 * Status message from a device. MessageAnalysis saves its identity, charge level and product
 * update, and maps PowerSource to Available or InUse.
 */
using Xamarin.Essentials;
using System;

namespace ElteTixCommon.Models
{
    public class DeviceStatus
    {
        public CommandType CommandType { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public BatteryPowerSource PowerSource { get; set; }
        public string Charging { get; set; }
        public int ChargeLevel { get; set; }
        public bool IsFirstConnect { get; set; }
        public DateTime DateTimeNow { get; set; }
        public string LastProductUpdate { get; set; }
    }
}
