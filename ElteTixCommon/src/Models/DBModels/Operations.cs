/*
 * SQLite row recording one customer's use of a device, with start and end times, battery levels,
 * usage seconds and a satisfaction score.
 */
using SQLite;
using System;

namespace ElteTixCommon.Models.DBModels
{
    public class Operations
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int DeviceId { get; set; }
        public string DeviceIdSerial { get; set; }
        public int CustomerId { get; set; }
        public string DeviceName { get; set; }
        public string CustomerPhone { get; set; }
        public DateTime DateStart { get; set; }
        /// <summary>
        /// DateEnd and the other nullable fields stay null until their values are set.
        /// </summary>
        public DateTime? DateEnd { get; set; }
        public int? BatteryLevelStart { get; set; }
        public int? BatteryLevelEnd { get; set; }
        public double? UsedSecond { get; set; }
        public int? SatisfactionLevel { get; set; }
        public string LastProductUpdate { get; set; }

    }
}
