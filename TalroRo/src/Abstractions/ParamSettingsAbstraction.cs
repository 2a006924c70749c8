/*
 * Key strings for the Parametr_Name column of the settings table, each an "info_" name that picks
 * out one stored value.
 */
namespace TalroRo.Abstractions
{
    /// <summary>
    /// Keys for the settings table. ProductsUpdatedAt must match the literal used by
    /// ZenveTraParamSettings.
    /// </summary>
    public static class ParamSettingsAbstraction
    {
        /// <summary>
        /// ZenveTraParamSettings reads this key through its own string literal, so renaming it only
        /// here would leave its ProductsUpdatedAt getter returning an empty string.
        /// </summary>
        public const string ProductsUpdatedAt = "info_last_product";
        public const string LabelNameLeadString = "info_label";
        public const string LabelDefaultString = "info_label1";
        public const string DeviceNameFromApi = "info_device_name";
        public const string ShareUsbDateTime = "info_last_share_usb";
        public const string LabelSale = "info_label1_sale";
        public const string LabelWeightFormats = "info_weight_formats";
        public const string FtpProductsPublicStamp = "info_ftp_prodstamp";
        public const string FtpProductsPublicLastCheck = "info_ftp_lastcheck";
    }
}
