/*
 * Error payload with a short message and a longer detail string.
 */
namespace TalroRo.Models.API
{
    public class ApiError
    {
        public string Message { get; set; }
        public string Detail { get; set; }
    }
}
