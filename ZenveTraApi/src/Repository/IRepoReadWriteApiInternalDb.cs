/*
 * Contract for the API's internal store of registered client devices and history entries. Device
 * writes take either a bare serial or an ApiBasicClientData and report a StatusEnum. Reads return
 * the registered devices, whether a serial is active, or one device looked up by serial.
 */
using TalroRo.Models.Enums;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging;
using NLog;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZenveTraApi.Infrastructure;
using ZenveTraApi.Models;

namespace ZenveTraApi.Repository
{
    public interface IRepoReadWriteApiInternalDb
    {
        string DbFullPath { get; }

        Task<StatusEnum> InsertNewDevice(string serial);
        Task<StatusEnum> InsertNewDevice(ApiBasicClientData clientData);
        Task<StatusEnum> UpdateDevice(ApiBasicClientData client);
        Task<StatusEnum> DeleteDevice(ApiBasicClientData client);
        Task<IEnumerable<ApiBasicClientData>> GetRegisteredDevicesAsync();
        Task<bool> IsDeviceActiveAsync(string serial);
        Task<ApiBasicClientData> GetDeviceAsync(string serial);

        Task<IEnumerable<HistoryEntry>> GetHistory();

        Task<StatusEnum> InsertHistoryEntry(HistoryEntry entry);
    }
}
