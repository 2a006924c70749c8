/*
 * Page model for the SignalR chat page; it only holds a start-time text, taken when the model
 * instance is created on each request.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.Extensions.Logging;
using System;

namespace ZenveTraApi.Pages
{
    public  class SignalRChatModel : PageModel
    {

        private readonly ILogger<SignalRChatModel> _logger;


        public string StartTime = "Start " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");


        public SignalRChatModel(ILogger<SignalRChatModel> logger)
        {
            _logger = logger;
        }

        public void OnGet()
        {
        }
    }
}
