/*
 * Body of a device usage event. MessageAnalysis deserializes it from hub JSON and hands it to
 * DBSQLiteServices.InsertOrUpdate. There a Battery PowerSource opens a session row and any other
 * source closes one or stores an end. BatteryLevel becomes the start or end level, and the
 * DateStart and DateEnd here are not read by that path.
 */
using System;
using Xamarin.Essentials;

namespace ElteTixCommon.Models
{
    public class DeviceOperation
    {
        public CommandType CommandType { get; set; }
        public BatteryPowerSource PowerSource { get; set; }
        public string PowerSourceName { get; set; }

        public int Id { get; set; }
        public int DeviceId { get; set; }
        public string DeviceIdSerial { get; set; }
        public string DeviceName { get; set; }
        public int CustomerId { get; set; }
        public string CustomerPhone { get; set; }
        public DateTime DateStart { get; set; }
        public DateTime DateEnd { get; set; }
        public DateTime DateTimeNow { get; set; }
        public int BatteryLevelStart { get; set; }
        public int BatteryLevelEnd { get; set; }
        public int BatteryLevel { get; set; }

        public int SatisfactionLevel { get; set; }
        public string LastProductUpdate { get; set; }
    }
}
