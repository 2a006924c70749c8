/*
 * Serves device settings as a key-value dictionary from an injected parameter settings repository.
 * GetSettings returns the whole dictionary. When the calling device, identified by the device id
 * header, is registered in the API's internal database, it also sets the info_device_name entry
 * from that device's record. GetParameter looks up a single key and always answers 200, with a
 * null Value when the key is absent.
 */
using ZenveTraApi.Infrastructure;
using ZenveTraApi.Repository;
using TalroRo.Models.API;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using NLog;
using System;
using System.Net;
using System.Threading.Tasks;

namespace ZenveTraApi.Controllers
{
    [ApiVersion("1.0")]
    [Route("/[controller]")]
    [ApiController]
    public class SettingController : ControllerBase
    {
        /// <summary>
        /// Local logger for Setting
        /// </summary>
        private ILogger<SettingController> _logger;
        private IRepoReadableParameterSettings _repoReadable;
        /// <summary>
        /// Internal device registry, read here only to resolve the calling device's name.
        /// </summary>
        private readonly IRepoReadWriteApiInternalDb _apiInternalRepo;
        private readonly IStringLocalizer<SettingController> _stringLocalizer;

        public SettingController(ILogger<SettingController> logger, IRepoReadableParameterSettings repoReadable, IRepoReadWriteApiInternalDb apiInternalRepo, IStringLocalizer<SettingController> stringLocalizer)
        {
            _logger = logger;
            _repoReadable = repoReadable;
            _apiInternalRepo = apiInternalRepo;
            _stringLocalizer = stringLocalizer;
        }

        /// <summary>
        /// Get all settings from API to client.
        /// </summary>
        /// <returns>ApiSettingCollection</returns>
        [HttpGet(Name = "GetSettings")]
        [Route("/[controller]")]
        [ProducesResponseType((int)HttpStatusCode.OK)]
        public async Task<IActionResult> GetSettings()
        {
            var result = await _repoReadable.GetDictionary();

            //Gets a row from database within same http session via device id
            var sqlResponse = await _apiInternalRepo.GetDeviceAsync(this.GetDeviceIdFromHeader());
            //Update info_device_name

            if (sqlResponse?.SerialNumber == this.GetDeviceIdFromHeader())
            {
                // Reached only when the stored serial equals the header's device id. The entry is
                // overwritten if present and added if not, so the key exists exactly once. For
                // serial S01 and name Hall the value becomes S01_Hall.
                if (result.ContainsKey("info_device_name"))
                {
                    result["info_device_name"] = sqlResponse.SerialNumber + "_" + sqlResponse.DeviceName;
                }
                else
                {
                    result.Add("info_device_name", sqlResponse.SerialNumber + "_" + sqlResponse.DeviceName);
                }
            }

            MessagePrinter.Info($"{_stringLocalizer["DownloadSettings"]}:{result.Count}", true);
            // Length is the dictionary's count after the device name entry may have been added.
            return Ok(new ApiSettingCollection()
            {
                Href = Url.Link("GetSettings", new { }),
                Settings = result,
                Length = result.Count
            });
        }

        [HttpGet("{paramName}", Name = "GetParameter")]
        [ProducesResponseType((int)HttpStatusCode.OK)]
        public async Task<IActionResult> GetParameter(string paramName)
        {
            var settings = await _repoReadable.GetDictionary();

            string val;
            // A missing key leaves val null instead of throwing.
            settings.TryGetValue(paramName, out val);

            

            // Only non-blank values are echoed to the console.
            if (string.IsNullOrWhiteSpace(val) == false)
            {
                MessagePrinter.Info($" >>>> {val}", false);
            }

            MessagePrinter.Info("", true);

            return Ok(new ApiSetting()
            {
                Href = Url.Link("GetSettings", new { }),
                Key = paramName,
                Value = val
            });
        }
    }


}
