/*
 * Device states stored in Devices.StatusId; zero, UnUse, is the default value.
 */
namespace ElteTixCommon.Models.DBModels.Enums
{
    public enum TypeStatusDevices
    {
        UnUse = 0,
        Available = 1,
        InUse = 2,
        Unblocked = 3,
        OffLine = 4
    }
}
