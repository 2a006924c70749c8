/*
 * One line on a document: a barcode, a name, and counted and expected amounts that are nullable,
 * so a missing number stays null.
 */
using TalroRo.Extensions;

namespace TalroRo.Models.Documents
{
    public class InventoryPositionOnDocument
    {
        public string BarCode { get; set; }
        public string Name { get; set; }
        public decimal? Amount { get; set; }
        public decimal? AmountExpected { get; set; }
        public string ParentId { get; set; }
    }
}
