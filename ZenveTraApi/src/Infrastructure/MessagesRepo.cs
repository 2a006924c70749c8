/*
 * Static, process-wide dictionaries of message texts keyed by name. InfoMessages can be replaced
 * as a whole, while CustomExceptionMessages can only have its entries changed.
 */
using System.Collections.Generic;

namespace ZenveTraApi.Infrastructure
{
    public static class MessagesRepo
    {

        public static Dictionary<string, string> InfoMessages { get; set; } = new Dictionary<string, string>
        {
            ["test"] = "This is test message"
        };

        public static Dictionary<string, string> CustomExceptionMessages { get; } = new Dictionary<string, string>
        {

            ["NonExistingFileException"] = ""
        };
    }
}
