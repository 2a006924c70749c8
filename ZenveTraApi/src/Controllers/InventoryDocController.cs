/*
 * Receives inventory documents sent from devices and lists the stored ones, through an injected
 * read-write inventory document repository. A GET returns every stored document in an
 * ApiJsonCollection with a self link and a count. A POST walks the posted container item by item:
 * it deletes a document first when it is flagged, saves it, and collects one localized status
 * message for it. Rejections are reported in the message list rather than as an error status, so
 * the POST answers 200 whenever the container has both DeviceData and Items. The id-based GET, PUT
 * and DELETE actions never touch the repository.
 */
using TalroRo.Models.API;
using TalroRo.Models.Documents;
using TalroRo.Models.Enums;
using ZenveTraApi.Repository;
using Microsoft.AspNetCore.Mvc;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using ZenveTraApi.Infrastructure;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace ZenveTraApi.Controllers
{
    [ApiVersion("1.0")]
    [Route("/[controller]")]
    [ApiController]
    public class InventoryDocController : ControllerBase
    {
        //ILogger injected through DI
        private readonly ILogger<ProductController> _logger;

        /// <summary>
        /// Serves both the reads (GetAll) and the writes (Save, Delete) for documents.
        /// </summary>
        private readonly IRepoReadWriteInventoryDocument _repoReadable;
        private readonly IStringLocalizer<InventoryDocController> _stringLocalizer;


        public InventoryDocController(ILogger<ProductController> logger, IRepoReadWriteInventoryDocument repoReadable, IStringLocalizer<InventoryDocController> stringLocalizer)
        {
            _logger = logger;
            _repoReadable = repoReadable;
            _stringLocalizer = stringLocalizer;
        }

        [HttpGet(Name = "GetDocuments")]
        [ProducesResponseType((int)HttpStatusCode.OK)]
        public async Task<IActionResult> GetDocuments()
        {
            // The whole repository is loaded and materialized once, so Items and Length come from
            // the same list.
            var objectsList = await _repoReadable.GetAll();
            var listOfObjects = objectsList.ToList();

            ApiJsonCollection<InventoryDocument> responseObject = new ApiJsonCollection<InventoryDocument>();

            responseObject.Href = Url.Link("GetDocuments", new { });
            responseObject.Items = listOfObjects;
            responseObject.Length = listOfObjects.Count();

            MessagePrinter.Info($"{_stringLocalizer["ReturnedDocumentsAmount"]}: {responseObject.Items.Count}", true);

            return Ok(responseObject);
        }

        [HttpGet("{id}")]
        public IActionResult Get(int id)
        {
            return Ok($"Value: {id}");
        }

        /// <summary>
        /// Recieve the docs from Device
        /// </summary>
        /// <param name="transferContainer">send in the event body</param>
        /// <returns>200 or 400 if conflict or 500 Internal stuff</returns>
        [HttpPost]

        public async Task<IActionResult> Post(ApiJsonContainer<TalroRo.Models.Documents.InventoryDocument> transferContainer)
        {
            // If either part is missing, the whole request is rejected with 400 before any
            // document is processed.
            if (transferContainer.DeviceData == null | transferContainer.Items == null)
            {
                return BadRequest();
            }

            //Response should be a collection of messages for GGUI -> json serializer
            ApiMessagesList responseObject = new ApiMessagesList();

            string responseString;


            MessagePrinter.Info($"{_stringLocalizer["DocumentAmount"]} {transferContainer.Items.Count}", true);

            // Documents are processed in posted order and each one adds exactly one message, so
            // the response list lines up with the request items.
            foreach (InventoryDocument doc in transferContainer.Items)
            {
                MessagePrinter.Standard(" ---> ", false);
                StatusEnum status;
                string responseMessage = string.Empty;
                bool isRejected = false;


                //Delete inventory document because flag came from server
                if (doc.DocIsCC == 1)
                {
                    // A DocIsCC value of 1 removes the stored document before it is saved again;
                    // any other value skips the delete.
                    status = await _repoReadable.Delete(doc);
                }
                else
                {
                    status = StatusEnum.Success;
                }

                //Save inventory document
                status = await _repoReadable.Save(doc);

                


                // The switch sees the status returned by Save. Success gives a confirmation,
                // StatusRejectedDoubledDocumentName reports a duplicate name, and every other
                // value counts as a rejection with an unknown reason.
                switch (status)
                {
                    
                    case StatusEnum.Success:
                        responseMessage = $"{_stringLocalizer["DocumentSavedConfirmation"]} {doc.Name}";
                        break;

                    case StatusEnum.StatusRejectedDoubledDocumentName:
                        isRejected = true;
                        responseMessage = $"{_stringLocalizer["DocumentRejectedDoubledName"]} {doc.Name}";
                        break;

                    default:
                        isRejected = true;
                        responseMessage = $"{_stringLocalizer["DocumentRejectedUnknowReason"]} {doc.Name}";
                        break;
                }

                // Rejected documents are printed on the error channel and accepted ones on the
                // info channel, but both go into the response list.
                if (isRejected)
                {
                    MessagePrinter.Error(responseMessage, true);
                }
                else
                {
                    MessagePrinter.Info(responseMessage, true);
                }

                responseObject.Items.Add(responseMessage);

            }

            // The message list is serialized by hand and returned as a string body.
            responseString = JsonConvert.SerializeObject(responseObject);
            return Ok(responseString);
        }

        [HttpPut("{id}")]
        public void Put(int id, [FromBody] string value)
        {
        }

        [HttpDelete("{id}")]
        public void Delete(int id)
        {
        }
    }
}
