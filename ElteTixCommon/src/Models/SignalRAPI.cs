/*
 * Process-wide SignalR endpoint settings; Port starts at zero and the addresses default to
 * localhost.
 */
namespace ElteTixCommon.Models
{
    public static class SignalRAPI
    {
        public static int Port;
        public static string UrlFull = "http://localhost:5000";
        public static string IPAddress = "localhost";
    }

}
