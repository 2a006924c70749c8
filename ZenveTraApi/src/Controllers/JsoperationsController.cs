/*
 * Serves a filtered, paged list of JavaScript operations from an injected IDBServices. The GET
 * copies the optional filter fields from the query into a DeviceOperationFilters and asks the
 * service for every matching operation. It then slices one page in memory and converts that page
 * to OperationsDto through a JSON round trip. The response reports the page, the page size and the
 * total number of matches, not the number of items on the page.
 */
using TalroRo.Models.API;
using ElteTixCommon.Models.DBModels;
using TalroRo.Models.JsOperations;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Extensions.Localization;
using ElteTixCommon.Services;
using ZenveTraApi.Infrastructure;
using ElteTixCommon.Models;

namespace ZenveTraApi.Controllers
{
    [ApiVersion("1.0")]
    [Route("/[controller]")]
    [ApiController]
    public class JsoperationsController : ControllerBase
    {
        /// <summary>
        /// Common typed Logger from ioc
        /// </summary>
        private readonly ILogger<JsoperationsController> _logger;

        /// <summary>
        /// Source of operations; only its GetOperationsByFilters method is used here.
        /// </summary>
        private readonly IDBServices _repoReadable;
        private readonly IStringLocalizer<JsoperationsController> _stringLocalizer;

        /// <summary>
        /// Injection for Logger and custom IDBServices
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="repoReadable"></param>
        public JsoperationsController(ILogger<JsoperationsController> logger, IDBServices repoReadable, IStringLocalizer<JsoperationsController> stringLocalizer)
        {
            _logger = logger;
            _repoReadable = repoReadable;
            _stringLocalizer = stringLocalizer;
        }

        /// <summary>
        /// Retrieve all JavaScript operations from internal repository
        /// </summary>
        /// <param name="queryParams">Query parameters for request</param>
        /// <returns>A collection of javascript operations with statuses</returns>
        [HttpGet(Name = "GetAllJsoperationsAsync")]
        [ProducesResponseType((int)HttpStatusCode.OK)]
        public async Task<ActionResult<ApiJsonJsOperationsCollectionPaged>> GetAllJsoperationsAsync([FromQuery] QueryParametersPageSizeExtended queryParams)
        {
            var reqDeviceId = HttpContext.Request.Headers["X-DeviceId"];

            //Parse query params
            var param = new DeviceOperationFilters()
            {
                CustomerPhone = queryParams?.CustomerPhone,
                DeviceName = queryParams?.DeviceName,
                DeviceIdSerial = queryParams?.DeviceIdSerial,
                DateStart = queryParams?.DateStart,
                DateEnd = queryParams?.DateEnd
            };

            // Paging is applied to this result afterwards, not inside the filter call.
            var objectsList = _repoReadable.GetOperationsByFilters(param);

            //paging
            if (queryParams.Page == 0) queryParams.Page = 1;

            var queryable = objectsList.AsQueryable();
            // Page 0 has been turned into 1 above, so pages are 1-based. With Size 20 and Page 3
            // this skips 40 and takes 20, returning matches 41 to 60. A Size of 0 takes nothing
            // and yields an empty page.
            var pagedQueryable = queryable.Skip(queryParams.Size * (queryParams.Page - 1)).Take(queryParams.Size);
            var listOfObjects = pagedQueryable.ToList();

            //Convert Operations to OperationsDto
            //Without using serializers class doesnt convert to OperationsDto list, just transfers inside same memory objects
            string jsonString = JsonConvert.SerializeObject(listOfObjects);
            // The DTO list holds new objects, and Newtonsoft drops any property that has no
            // matching name in OperationsDto.
            var listOfObjectsDto = JsonConvert.DeserializeObject<List<OperationsDto>>(jsonString);


            //Response toward client
            ApiJsonJsOperationsCollectionPaged responseObject = new ApiJsonJsOperationsCollectionPaged();

            responseObject.Href = Url.Link("GetAllJsoperationsAsync", new { });
            responseObject.Items = listOfObjectsDto;
            // Counts the full filtered result, so a client can work out the number of pages from
            // Length and Size.
            responseObject.Length = objectsList.Count();
            responseObject.Size = queryParams.Size;
            responseObject.Page = queryParams.Page;

            ZenveTraApi.Infrastructure.MessagePrinter.Info($"{_stringLocalizer["Sent"]} {responseObject.Items.Count}", true);

            return Ok(responseObject);
        }
    }
}
