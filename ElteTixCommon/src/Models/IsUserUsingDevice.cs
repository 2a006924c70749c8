/*
 * Message shapes tagged with a CommandType; MessageType carries only the tag, so the tag can be
 * read before the full type is chosen.
 */
using ElteTixCommon.Models.DBModels;
using ElteTixCommon.Models.Enums;

namespace ElteTixCommon.Models
{
    public class IsUserUsingDevice
    {
        public CommandType CommandType { get; set; }

        public string CustomerPhone { get; set; }
        public Operations Operation { get; set; }
    }

    public class MessageType
    {
        public CommandType CommandType { get; set; }
    }
}
