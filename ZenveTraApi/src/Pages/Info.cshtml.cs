/*
 * Razor page model for an information page behind the device access filter. It exposes the
 * version, the working directory, whether device limiting is on, and the registered devices.
 */
using ZenveTraApi.Filters;
using ZenveTraApi.Infrastructure;
using ZenveTraApi.Models;
using ZenveTraApi.Repository;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace ZenveTraApi.Pages
{
    [DeviceAccessGuard]
    public class Info : PageModel
    {

        private readonly IRepoReadWriteApiInternalDb _apiInternalDb;

        public IOptions<ApiControlOptions> ApiOptions { get; set; }

        public Task<IEnumerable<ApiBasicClientData>> DeviceList { get; set; }
        public bool DeviceLimitActive { get => ApiOptions.Value.LimitDeviceAccess == "true"; }

        public string Version { get; } = Program.mainVersionInfo;

        /// <summary>
        /// Read when the page model is created, so it shows the process working directory at that
        /// moment.
        /// </summary>
        public string BasePath { get; } = Directory.GetCurrentDirectory();

        public Info(
            IOptions<ApiControlOptions> apiOptions,
            IRepoReadWriteApiInternalDb apiInternalDb)
        {
            _apiInternalDb = apiInternalDb;

            ApiOptions = apiOptions;
        }

        public string SqliteTerminalDbLocationString = Resources.Main.SQLiteDeviceFileLocation;

        public void OnGet()
        {
            // DeviceList holds the unawaited task, so the view has to await it to obtain the
            // devices.
            DeviceList = _apiInternalDb.GetRegisteredDevicesAsync();
        }
    }
}
