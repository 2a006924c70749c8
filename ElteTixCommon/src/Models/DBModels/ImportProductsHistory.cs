/*
 * SQLite row logging one import action for a device and customer, with any failure text kept in
 * ErrorInfo.
 */
using SQLite;
using System;

namespace ElteTixCommon.Models.DBModels
{
    public class ImportProductsHistory
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int DeviceId { get; set; }
        public string DeviceIdSerial { get; set; }
        public string CustomerPhone { get; set; }
        public DateTime DateStart { get; set; }
        /// <summary>
        /// Null when no end time has been recorded.
        /// </summary>
        public DateTime? DateEnd { get; set; }
        public string ErrorInfo { get; set; }
        public string Action { get; set; }
    }
}
