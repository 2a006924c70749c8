/*
 * Exception filter that turns any unhandled action exception into a 500 response carrying an
 * ApiError. How much detail goes into it depends on the hosting environment.
 */
using TalroRo.Models.API;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Hosting;
using System;

namespace ZenveTraApi.Filters
{
    //https://itecnote.com/tecnote/c-elegant-error-handling-with-ajax-calls-asp-net-core/
    public class JsonExceptionFilter : IExceptionFilter
    {
        private readonly IWebHostEnvironment _env;

        public JsonExceptionFilter(IWebHostEnvironment env)
        {
            _env = env;
        }

        public void OnException(ExceptionContext context)
        {

            ApiError apiError = new ApiError();

            // Only the environment named Development takes this branch; Staging and Production
            // both fall to the else branch.
            if (_env.IsDevelopment())
            {
                // Când ești în modul development trimiți eroarea cu stack trace
                apiError.Message = context.Exception.Message;
                apiError.Detail = context.Exception.StackTrace;

            }
            else
            {
                // Când ești în modul produciton (live) trimiți doar mesajul erorii, nu și stack trace
                apiError.Message = "Server error occured.";
                // Outside Development, Message is generic, but Detail still carries the
                // exception's own message text.
                apiError.Detail = context.Exception.Message;

            }

            // Trimite rezultatul către client
            context.Result = new ObjectResult(apiError)
            {
                StatusCode = StatusCodes.Status500InternalServerError

            };
        }
    }
}
