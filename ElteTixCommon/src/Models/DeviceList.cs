/*
 * Reply body that pairs a command with the stored devices.
 */
using ElteTixCommon.Models.DBModels;
using System.Collections.Generic;

namespace ElteTixCommon.Models
{
    public class DeviceList
    {
        public CommandType CommandType { get; set; }
        public List<Devices> Devices { get; set; }
    }
}
