/*
 * Returns a RootResponse of absolute links to the main resources of this API version, built from
 * route names declared on the other controllers.
 */
using ZenveTraApi.Models;
using Microsoft.AspNetCore.Mvc;
using NLog;
using System.Net;

namespace ZenveTraApi.Controllers
{
    [ApiVersion("1.0")]
    [Route("/root")]
    [ApiController]
    public class RootController:Controller
    {
        /// <summary>
        /// Root for particular API verstion, Response based on server root
        /// </summary>
        /// <returns>Resource object with url links</returns>
        [HttpGet(Name = "GetRoot")]
        [ProducesResponseType((int)HttpStatusCode.OK)]
        public IActionResult GetRoot()
        {
            RootResponse rootResponse = new RootResponse();
            rootResponse.Root = Url.Link("GetRoot", new { });
            // Each name here must match a Name on another controller's GET route
            // (GetAllProductsAsync, GetDocuments, GetSettings, GetAllJsoperationsAsync); renaming
            // one of those changes the link built here.
            rootResponse.Product = Url.Link("GetAllProductsAsync", new { });
            rootResponse.InventoryDocuments = Url.Link("GetDocuments", new { });
            rootResponse.Settings = Url.Link("GetSettings", new { });
            rootResponse.JsOperations = Url.Link("GetAllJsoperationsAsync", new { });

            return Ok(rootResponse);
        }
    }
}
