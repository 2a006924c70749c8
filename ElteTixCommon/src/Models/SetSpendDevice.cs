/*
 * Message carrying a CommandType tag together with an unlock PIN, a language, and customer and
 * device identifiers.
 */
using ElteTixCommon.Models.Enums;

namespace ElteTixCommon.Models
{
    public class SetSpendDevice
    {
        public CommandType CommandType { get; set; }
        public int UnlockPin { get; set; }
        public string Language { get; set; }
        public int CustomersId { get; set; }
        public string CustomersPhone { get; set; }
        public int DeviceId { get; set; }
    }
}
