/*
 * Options holder; the access filter and the Info page treat LimitDeviceAccess as on only when it
 * equals "true".
 */
namespace ZenveTraApi.Models
{
    public class ApiControlOptions
    {
        public string LimitDeviceAccess { get; set; }

        public ApiControlOptions()
        {
        }
    }
}
