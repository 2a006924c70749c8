/*
 * Serves stock items to devices from an injected readable stock item repository. The paged GET
 * loads all items, slices one 1-based page in memory, and reports the repository's own item count
 * as Length. The barcode GET returns every item that matches a barcode and logs each one to the
 * console printer and to the logger. A barcode with no match still answers 200, with an empty
 * Items list, after a localized notice is logged.
 */
using TalroRo.Models.API;
using TalroRo.Models.StockItems;
using ZenveTraApi.Infrastructure;
using ZenveTraApi.Repository;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Extensions.Localization;


namespace ZenveTraApi.Controllers
{
    [ApiVersion("1.0")]
    [Route("/[controller]")]
    [ApiController]
    public class ProductController : ControllerBase
    {
        //ILogger injected through DI
        private readonly ILogger<ProductController> _logger;

        /// <summary>
        /// Provides all items, the barcode lookups and the total item count used for Length.
        /// </summary>
        private readonly IRepoReadableStockItem _repoReadable;
        private readonly IStringLocalizer<ProductController> _stringLocalizer;


        public ProductController(ILogger<ProductController> logger, IRepoReadableStockItem repoReadable, IStringLocalizer<ProductController> stringLocalizer)
        {
            _logger = logger;
            _repoReadable = repoReadable;
            _stringLocalizer = stringLocalizer;
        }

        /// <summary>
        /// This Name is used by RootController and by the Href below, so renaming it changes those
        /// links.
        /// </summary>
        [HttpGet(Name = "GetAllProductsAsync")]
        [ProducesResponseType((int)HttpStatusCode.OK)]
        public async Task<ActionResult<ApiJsonStockItemCollectionPaged>> GetAllProductsAsync([FromQuery] QueryParametersPageSize queryParams)
        {
            var reqDeviceId = HttpContext.Request.Headers["X-DeviceId"];

            //Create ApiJsonStockItemCollectionPaged
            var objectsList = await _repoReadable.GetAll();

            //paging
            if (queryParams.Page == 0) queryParams.Page = 1;

            IQueryable<StockItem> queryable = objectsList.AsQueryable();
            // Page 0 has become 1 above, so with Size 50 and Page 2 this skips 50 and takes items
            // 51 to 100.
            IQueryable<StockItem> pagedQueryable = queryable.Skip(queryParams.Size * (queryParams.Page - 1)).Take(queryParams.Size);

            ApiJsonStockItemCollectionPaged responseObject = new ApiJsonStockItemCollectionPaged();

            responseObject.Href = Url.Link("GetAllProductsAsync", new {});
            responseObject.Items = pagedQueryable.ToList();
            // Length comes from a separate count call rather than from the loaded list.
            responseObject.Length = await _repoReadable.GetRepoItemsCount();
            responseObject.Size = queryParams.Size;
            responseObject.Page = queryParams.Page;

            MessagePrinter.Info($"{_stringLocalizer["Sent"]} {responseObject.Items.Count}", true);

            return Ok(responseObject);
        }

        /// <summary>
        /// Retrieves stock item by given barcode from stocktake repository
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns>ApiJsonStockItemCollection</returns>
        [HttpGet("{barcode}", Name = "GetProductAsync")]
        [ProducesResponseType((int)HttpStatusCode.OK)]
        public async Task<IActionResult> GetProductAsync(string barcode)
        {
            var deviceId = this.GetDeviceIdFromHeader();
            var stockItem = await _repoReadable.GetBarcode(barcode);
            // A barcode may match several items, so the result is kept as a list.
            var listOfStockItems = stockItem.ToList();

            if (listOfStockItems.Count > 0)
            {
                foreach (var sItem in listOfStockItems)
                {
                    MessagePrinter.Standard($"{sItem.ToStringShort()}", true);
                    _logger.LogInformation($"{sItem.ToStringShort()}");
                }
            }
            else
            {
                MessagePrinter.Error($"{_stringLocalizer["NoProductInfo"]} {barcode}", true);
                _logger.LogInformation($"{_stringLocalizer["NoProductInfo"]} {barcode}");
            }


            // The anonymous object always carries ResourceHref and Items in the JSON, whether or
            // not anything matched.
            return Ok(new
            {
                ResourceHref = Url.Link("GetProductAsync", new { }),

                Items = listOfStockItems
            });
        }
    }
}
