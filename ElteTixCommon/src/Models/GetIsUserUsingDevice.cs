/*
 * Request body carrying the customer phone whose current session is looked up.
 */
using ElteTixCommon.Models.DBModels;

namespace ElteTixCommon.Models
{
    public class GetIsUserUsingDevice
    {
        public CommandType CommandType { get; set; }
        public string CustomerPhone { get; set; }
        public Operations Operation { get; set; }
    }
}
