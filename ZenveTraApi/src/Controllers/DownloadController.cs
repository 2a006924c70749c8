/*
 * Serves "/Download/{paramName}". The name "getbase" streams the SQLite terminal database file as
 * a download. Any other name returns an ApiSetting holding the name, a link built with that name
 * as a route name, and the stored "info_last_product" value. The parameter dictionary is read on
 * every call, so both branches report the current value. A failure while reading the file becomes
 * a 500 response whose body is a serialized ApiMessagesList carrying the localized exception
 * message.
 */
using ZenveTraApi.Infrastructure;
using ZenveTraApi.Repository;
using TalroRo.Models.API;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;


namespace ZenveTraApi.Controllers
{
    [Route("/[controller]")]

    [ApiController]
    [ApiVersion("1.0")]
    public class DownloadController : ControllerBase
    {
        private ILogger<DownloadController> _logger;

        private IRepoReadableParameterSettings _repoReadable;

        private readonly IRepoReadWriteApiInternalDb _apiInternalRepo;


        private IStringLocalizer<DownloadController> _stringLocalizer;

        public DownloadController(ILogger<DownloadController> logger,
            IRepoReadableParameterSettings repoReadable, IRepoReadWriteApiInternalDb apiInternalRepo, IStringLocalizer<DownloadController> stringLocalizer)
        {


           
            _logger = logger;
            _repoReadable = repoReadable;
            _apiInternalRepo = apiInternalRepo;
            _stringLocalizer = stringLocalizer;
        }



        [HttpGet("{paramName}", Name = nameof(GetCommand))]
        [ProducesResponseType(StatusCodes.Status200OK)]
        public async Task<IActionResult> GetCommand(string paramName)
        {
            var appParam = await _repoReadable.GetDictionary();
            string tmp;
            // TryGetValue leaves tmp null when the key is absent. The getbase branch then skips
            // its extra log line, and the other branch returns a null Value.
            appParam.TryGetValue("info_last_product", out tmp);

            if (paramName == "getbase")
            {
                //REF: https://stackoverflow.com/questions/32349583/return-a-file-using-asp-net-core-api

                string path = Program.SQLiteTerminalDbPath;

                try
                {
                    // The whole file is loaded into memory before the response starts, so a
                    // missing or locked file ends in the catch below rather than in a partial
                    // download.
                    var fileBytes = System.IO.File.ReadAllBytes(path);
                    var fileMimeType = "application/octet-stream";

                    if (!string.IsNullOrWhiteSpace(tmp))
                    {
                        MessagePrinter.Info(" >>>>Wysłano bazę aktualizowaną: " + tmp, false);
                    }
                    // Writing an empty fragment with a line feed closes the console line; Info
                    // then sets the colour back to the standard colour.
                    MessagePrinter.Info("", true);

                    return new FileContentResult(fileBytes, fileMimeType)
                    {
                        FileDownloadName = "ZenvetraDownloadDatabase.db"
                    };
                }
                catch (Exception e)
                {
                    MessagePrinter.Info(e.Message + " Error", true);
                    // The exception message is used as the localizer key; when no translation
                    // exists, the localizer returns the key text itself.
                    var ret = new ApiMessagesList()
                    {
                        Items = new List<string>() { $"{_stringLocalizer[e.Message]}" }
                    };

                    // The list is serialized by hand, so the 500 result wraps an already formatted
                    // JSON string rather than the object.
                    var json = JsonConvert.SerializeObject(ret);

                    return StatusCode(StatusCodes.Status500InternalServerError, json);
                }
            }
            else
            {
                MessagePrinter.Info($"{paramName} End", true);
                return this.Ok(new ApiSetting()
                {
                    Href = Url.Link(paramName, null),
                    Key = paramName,
                    Value = tmp
                });

            }
        }
    }
}
