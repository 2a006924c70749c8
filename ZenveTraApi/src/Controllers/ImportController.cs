/*
 * Exposes a product import trigger over HTTP, in parallel with the export controller: a GET
 * returns a fixed usage text and a POST runs the import through a JmiLauncher. The POST takes the
 * server name and relative working directory from the injected paths repository and adds the fixed
 * "ImportProducts" argument. It then maps the returned exit code to one localized message,
 * serialized as an ApiMessagesList. Only exit code 0 produces 200; every other code produces 500,
 * carrying the failure message in the same JSON shape.
 */
using ZenveTraApi.Infrastructure;
using ZenveTraApi.Repository;
using TalroRo.Models.API;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NLog;
using System.Collections.Generic;
using System.Linq;

namespace ZenveTraApi.Controllers
{
    [ApiVersion("1.0")]
    [Route("/[controller]")]
    [ApiController]
    public class ImportController : ControllerBase
    {
        /// <summary>
        /// Local logger for importController
        /// </summary>
        private ILogger<ImportController> _logger;

        /// <summary>
        /// Read on each POST for the launcher's server name and working directory.
        /// </summary>
        private IDefaultPathsRepo _pathsRepo;
        private readonly IStringLocalizer<ImportController> _stringLocalizer;


        /// <summary>
        /// For forcing product import
        /// </summary>
        /// <param name="logger">Must be common for whole web api</param>
        /// <param name="stringLocalizer">Translations</param>
        /// <param name="pathsRepo">Common directory and file paths</param>
        public ImportController(ILogger<ImportController> logger, IStringLocalizer<ImportController> stringLocalizer, IDefaultPathsRepo pathsRepo)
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
        public IActionResult Index()
        {
            MessagePrinter.Info("INFO RETURNED", true);
            return Ok("Use to force import of product data from external source");
        }


        /// <summary>
        /// Force FROM API to backend retail server import executable
        /// </summary>
        /// <returns>Ok 200 msg with import confirmation</returns>
        [HttpPost]
        public IActionResult Post()
        {
            var deviceId = this.GetDeviceIdFromHeader();
            var clientIP = this.GetClientIPFromHeader();

            var jmiLauncher = new JmiLauncher(_logger);

            var exitCode = jmiLauncher.LaunchProductImport(_pathsRepo.JmiServerName, _pathsRepo.JmiServerRelativeWorkingDirectory,"ImportProducts");
            // The localized message key is chosen from the exit code alone, and the JSON body has
            // the same ApiMessagesList shape for success and failure, so a client can parse both
            // the same way.
            var msgList = new ApiMessagesList() { Items = new List<string>() { $"{_stringLocalizer[exitCode == 0 ? "SuccessfulImportMessage" : "FailedImportMessage"]}" } };
            string json = JsonConvert.SerializeObject(msgList);

            return exitCode == 0 ? Ok(json) : StatusCode(StatusCodes.Status500InternalServerError, json);
        }
    }
}
