/*
 * Controller extensions that read the caller's device identifier from the X-DeviceId header and
 * its remote address in IPv4 form.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using System.Net;

namespace ZenveTraApi.Controllers
{
    /// <summary>
    /// Request helper extension class
    /// </summary>
    public static class ControllerBaseExtension
    {
        public static string GetDeviceIdFromHeader(this ControllerBase controller)
        {
            StringValues deviceId = controller.HttpContext.Request.Headers["X-DeviceId"];
            string ret = string.Empty;

            // When the header is absent there are zero values, so the result is an empty string;
            // when it has several values only the first is kept.
            if (deviceId.Count > 0)
                ret = deviceId[0];

            return ret;
        }

        public static string GetClientIPFromHeader(this ControllerBase controller)
        {
            IPAddress ipad = controller.HttpContext.Request.HttpContext.Connection.RemoteIpAddress;

            return ipad.MapToIPv4().ToString();
        }
    }
}
