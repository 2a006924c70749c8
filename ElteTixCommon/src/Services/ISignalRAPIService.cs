/*
 * Contract for sending a user's message asynchronously and for reading the last recorded time and
 * messages.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElteTixCommon.Services
{
    public interface ISignalRAPIService
    {
        string GetLastTime();
        List<string> GetLastMessages();
        public Task SendMessageAsync(string user, string message);
    }
}
