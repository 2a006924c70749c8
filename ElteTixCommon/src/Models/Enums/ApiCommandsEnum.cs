/*
 * Numbered message commands; several names come in Get-prefixed pairs, such as GetDeviceList and
 * DeviceList.
 */
namespace ElteTixCommon.Models.Enums
{
    public enum ApiCommandsEnum
    {
        UnUse = 0,
        GetDeviceStatus = 1,
        DeviceStatus = 2,
        SetSpendDevice = 3,
        DeviceOperation = 4,
        GetDeviceList = 5,
        DeviceList = 6,
        GetIsUserUsingDevice = 7,
        IsUserUsingDevice = 8,
    }
}
