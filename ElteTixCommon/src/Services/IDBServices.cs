/*
 * Contract for storing and querying devices and operations; the write methods and
 * GetDeviceIdBySerial return int results, and the reads return enumerable rows.
 */
using ElteTixCommon.Models;
using ElteTixCommon.Models.DBModels;
using System.Collections.Generic;

namespace ElteTixCommon.Services
{
    public interface IDBServices
    {
        int InsertOrUpdate(Devices devices);
        int DeleteDevice(Devices devices);
        /// <summary>
        /// Takes a DeviceOperation model rather than the Operations table row.
        /// </summary>
        int InsertOrUpdate(DeviceOperation operation);
        int GetDeviceIdBySerial(string deviceSerial);
        IEnumerable<Devices> GetDevices();
        IEnumerable<Operations> GetOperations();
        IEnumerable<Operations> GetOperationsByFilters(DeviceOperationFilters operationsFilters);
    }
}
