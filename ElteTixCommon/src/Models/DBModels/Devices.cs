/*
 * SQLite table row describing one device, keyed by an auto-incremented Id that is separate from
 * the DeviceID string.
 */
using ElteTixCommon.Models.DBModels.Enums;
using SQLite;
using System;

namespace ElteTixCommon.Models.DBModels
{
    public class Devices
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string DeviceID { get; set; }
        public string Name { get; set; }
        public int Type { get; set; }
        public TypeStatusDevices StatusId { get; set; }
        public int ChargeLevel { get; set; }
        public DateTime LastStatusUpdate { get; set; }
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// LastProductUpdate is free text; Operations carries a field with the same name.
        /// </summary>
        public string LastProductUpdate { get; set; }
    }
}
