/*
 * Holds one process-wide connection string that is null until something assigns it.
 */
namespace ElteTixCommon.Models
{
    public static class DBRepo
    {
        public static string ConnectionString;
    }
}
