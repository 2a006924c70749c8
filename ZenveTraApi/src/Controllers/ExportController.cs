/*
 * Exposes a document export trigger over HTTP: a GET returns a fixed usage text, and a POST runs
 * the export through a JmiLauncher and reports the outcome. The POST reads the server name and
 * relative working directory from the injected paths repository and passes them to the launcher
 * with the fixed "ExportDocuments" argument. It then turns the returned exit code into one
 * localized message, wrapped in an ApiMessagesList and serialized to JSON. Exit code 0 yields 200;
 * any other code yields 500 with the same message shape.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NLog;
using ZenveTraApi.Infrastructure;
using TalroRo.Models.API;

namespace ZenveTraApi.Controllers
{
    [ApiVersion("1.0")]
    [Route("/[controller]")]
    [ApiController]
    public class ExportController : ControllerBase
    {
        /// <summary>
        /// Local logger for exportController
        /// </summary>
        private ILogger<ExportController> _logger;

        /// <summary>
        /// Supplies the server name and working directory passed to the launcher on each POST.
        /// </summary>
        private IDefaultPathsRepo _pathsRepo;
        private readonly IStringLocalizer<ExportController> _stringLocalizer;

        /// <summary>
        /// For documents export
        /// </summary>
        /// <param name="logger">Must be common for whole web api</param>
        /// <param name="stringLocalizer">Translations</param>
        /// <param name="pathsRepo">Common directory and file paths</param>
        public ExportController(ILogger<ExportController> logger, IStringLocalizer<ExportController> stringLocalizer, IDefaultPathsRepo pathsRepo)
        {
            _logger = logger;
            _stringLocalizer = stringLocalizer;
            _pathsRepo = pathsRepo;
        }

        /// <summary>
        /// Awake test, delivers no data
        /// </summary>
        /// <returns>Hard coded summary</returns>
        [HttpGet]
        public async Task<IActionResult> Index()
        {
            MessagePrinter.Info("INFO RETURNED", true);
            return Ok("Use to export documents from API database");
        }


        /// <summary>
        /// Force FROM API to backend retail server export documents executable
        /// </summary>
        /// <returns>Ok 200 msg with export confirmation</returns>
        [HttpPost]
        public IActionResult Post()
        {
            // A new launcher is built for each request and shares the controller's logger.
            var jmiLauncher = new JmiLauncher(_logger);

            var exitCode = jmiLauncher.LaunchDocumentsExport(_pathsRepo.JmiServerName, _pathsRepo.JmiServerRelativeWorkingDirectory, "ExportDocuments");
            // Exit code 0 selects the success resource key and any other value, including a
            // negative one, selects the failure key, so the list always holds exactly one message.
            var msgList = new ApiMessagesList() { Items = new List<string>() { $"{_stringLocalizer[exitCode == 0 ? "SuccessfulExportMessage" : "FailedExportMessage"]}" } };
            string json = JsonConvert.SerializeObject(msgList);

            MessagePrinter.Info("", true);

            return exitCode == 0 ? Ok(json) : StatusCode(StatusCodes.Status500InternalServerError, json);
        }
    }
}
