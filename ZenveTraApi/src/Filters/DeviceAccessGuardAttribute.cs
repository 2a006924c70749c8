/*
 * Action filter, applied through an attribute, that logs every request against the device named in
 * X-DeviceId. It inserts an unknown serial longer than nine characters and prints a stamped
 * console line. It then writes a log entry and a history entry. When device access limiting is on,
 * requests from inactive devices on other machines get a JSON message list as their result and
 * never reach the action; all others continue through next().
 */
using ZenveTraApi.Infrastructure;
using ZenveTraApi.Models;
using ZenveTraApi.Repository;
using TalroRo.Models.API;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace ZenveTraApi.Filters
{
    public class DeviceAccessGuardAttribute : TypeFilterAttribute
    {
        /// <summary>
        /// TypeFilterAttribute creates the nested filter with its constructor arguments resolved
        /// from the service container.
        /// </summary>
        public DeviceAccessGuardAttribute() : base(typeof(DeviceAccessGuardFilter)) { }

        private class DeviceAccessGuardFilter : IAsyncActionFilter
        {
            private readonly IRepoReadWriteApiInternalDb _repo;
            private readonly IOptions<ApiControlOptions> _apiOptions;
            private readonly ILogger _logger;

            public DeviceAccessGuardFilter(IRepoReadWriteApiInternalDb repo, IOptions<ApiControlOptions> apiOptions, ILogger<DeviceAccessGuardFilter> logger)
            {
                _repo = repo;
                _apiOptions = apiOptions;
                _logger = logger;
            }



            // https://docs.microsoft.com/en-us/aspnet/core/mvc/controllers/filters?view=aspnetcore-3.1
            public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
            {


                string clientAddress = context.HttpContext.Connection.RemoteIpAddress.MapToIPv4().ToString();
                string currentAddress = context.HttpContext.Connection.LocalIpAddress.MapToIPv4().ToString();
                // A request whose remote address equals the server's local address, both mapped to
                // IPv4, counts as coming from this machine and is exempt from the device check
                // below.
                bool isLocalClient = (clientAddress == currentAddress);


                string serial = context.HttpContext.Request.Headers["X-DeviceId"].ToString();
                var clientData = await _repo.GetDeviceAsync(serial);

                // A blank SerialNumber marks a device that was not found. Only serials longer than
                // nine characters are inserted: a 12-character unknown serial is stored, a
                // 5-character one is not. clientData still holds the earlier lookup, so a device
                // inserted here is judged on that result.
                if (string.IsNullOrWhiteSpace(clientData.SerialNumber) && !string.IsNullOrWhiteSpace(serial) && serial.Length > 9)
                {
                    await _repo.InsertNewDevice(serial);
                }

                MessagePrinter.StampedStd($"{context.HttpContext.Request.Method} - {context.HttpContext.Request.Path} - {context.HttpContext.Request.QueryString}" +
                    $" <<<< ID: {serial} : {clientData?.DeviceName} | IP: {clientAddress} >>>> ", false);


                //console messages
                var consoleMessage = string.Empty;


                // LimitDeviceAccess must equal the exact string "true"; "True", any other text or
                // null leaves the limit off.
                if (_apiOptions.Value.LimitDeviceAccess == "true" && !clientData.IsActive && !isLocalClient)
                {//current local machine is unique so can't apply filter

                    MessagePrinter.Error(Resources.Main.Rejected + " - " + Resources.Main.UnknownDevice+".");

                    consoleMessage = $"{context.HttpContext.Request.Method} - {context.HttpContext.Request.Path}" +
                            $" - {context.HttpContext.Request.QueryString} <<<< ID: {serial} | IP: {clientAddress} - {Resources.Main.UnknownDevice} - {Resources.Main.Rejected}";

                    _logger?.LogInformation(consoleMessage);

                    _repo.InsertHistoryEntry(new HistoryEntry
                    {
                        OperationAt = DateTime.Now,
                        SerialNumber = serial,
                        OperationType = $"{context.HttpContext.Request.Method} - {context.HttpContext.Request.Path}" +
                            $" - {context.HttpContext.Request.QueryString} | IP: {clientAddress} (Unregistered device)"
                    });


                    // Setting Result and returning without next() short-circuits the pipeline. A
                    // JsonResult without a status code goes out as 200.
                    context.Result = new JsonResult(new ApiMessagesList()
                    {
                        Items = new List<string>() { "Unregistered device can't interact with API" }
                    });
                    return;
                }else
                {
                    consoleMessage = $"{context.HttpContext.Request.Method} - {context.HttpContext.Request.Path}" +
                           $" - {context.HttpContext.Request.QueryString} <<<< ID: {serial} : {clientData?.DeviceName} | IP: {clientAddress}";

                    _logger?.LogInformation(consoleMessage);

                    _repo.InsertHistoryEntry(new HistoryEntry
                    {
                        OperationAt = DateTime.Now,
                        SerialNumber = serial,
                        OperationType = $"{context.HttpContext.Request.Method} - {context.HttpContext.Request.Path}" +
                            $" - {context.HttpContext.Request.QueryString} | IP: {clientAddress}"
                    });
                }


                // Reached only for accepted requests, after their history entry.
                await next();
            }
        }
    }
}
