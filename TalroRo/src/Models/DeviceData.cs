/*
 * Identifies a device by an id, an optional custom name, an operator and a software version.
 */
using System;

namespace TalroRo.Models
{
    public class DeviceData
    {
        public string UniqueIdentifier { get; set; }
        public string DeviceCustomName { get; set; }
        public string CurrentOperator { get; set; }
        public string SoftwareVersion { get; set; }

        /// <summary>
        /// With no arguments a new GUID string becomes the id and the three text fields start
        /// empty.
        /// </summary>
        public DeviceData()
        {
            UniqueIdentifier = Guid.NewGuid().ToString();
            DeviceCustomName = string.Empty;
            CurrentOperator = string.Empty;
            SoftwareVersion = string.Empty;
        }

        /// <summary>
        /// The other constructors set only what they receive; the fields they skip stay null rather
        /// than empty, and no GUID is generated.
        /// </summary>
        public DeviceData(string deviceId)
        {
            UniqueIdentifier = deviceId;
        }

        public DeviceData(string deviceId, string customName)
        {
            UniqueIdentifier = deviceId;
            DeviceCustomName = customName;
        }
        public DeviceData(string deviceId, string customName, string operatorId)
        {
            UniqueIdentifier = deviceId;
            DeviceCustomName = customName;
            CurrentOperator = operatorId;
        }
    }
}
