/*
 * Names of the device-record and communication-history tables and their columns, kept as
 * compile-time constants so queries can refer to them by name.
 */
namespace TalroRo.Abstractions.DbAbstraction
{
    public static class ApiDefaultDbAbstraction
    {
        public const string CD_ClientDeviceTable = "ClientDeviceData";
        public const string CD_Serial = "SerialNumber";
        public const string CD_DeviceName = "DeviceName";
        public const string CD_CreatedAt = "CreatedAt";
        public const string CD_IsApproved = "IsApproved";
        public const string CD_CanReadDocuments = "CanReadDocuments";
        public const string CD_CanWriteDocuments = "CanWriteDocuments";

        /// <summary>
        /// Both tables use the same column name "SerialNumber"; the CD_ and CH_ prefixes only tell
        /// which table a constant is meant for.
        /// </summary>
        public const string CH_CommunicationHistoryTable = "CommHistory";
        public const string CH_Serial = "SerialNumber";
        public const string CH_OperationType = "OperationType";
        public const string CH_OperationAt = "OperationAt";

    }
}
