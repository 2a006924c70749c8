/*
 * API operation kinds numbered in steps of ten, with 0 meaning UnSet.
 */
namespace TalroRo.Models.Enums
{
    public enum ApiOperationEnum
    {
        UnSet = 0,
        Download = 10,
        Upload = 20,
        ForcedExport = 30
    }

}
