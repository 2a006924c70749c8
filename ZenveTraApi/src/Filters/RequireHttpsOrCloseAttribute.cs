/*
 * HTTPS requirement attribute that answers a plain-HTTP request with 400 Bad Request instead of
 * the base class's redirect, so the action does not run.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace ZenveTraApi.Filters
{
   //https://stackoverflow.com/questions/39497293/override-requirehttps-to-send-403-instead-of-redirect-asp-net-core-1-0
    public class RequireHttpsOrCloseAttribute : RequireHttpsAttribute
    {
        protected override void HandleNonHttpsRequest(AuthorizationFilterContext filterContext)
        {
            filterContext.Result = new StatusCodeResult(StatusCodes.Status400BadRequest);
        }
    }
}
