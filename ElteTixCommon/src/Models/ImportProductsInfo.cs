/*
 * Text fields describing a product import: server update time, error and action.
 */
using System;

namespace ElteTixCommon.Models
{
    public class ImportProductsInfo
    {

        public string LastProductUpdateOnServer { get; set; }
        public string ErrorInfo { get; set; }
        public string Action { get; set; }
    }
}
