/*
 * A stock item whose numeric values arrive as strings; MakeSafeConversions parses them into the
 * inherited nullable decimals.
 */
using TalroRo.Extensions;

namespace TalroRo.Models.StockItems
{
    public class StockItemDAL : StockItem
    {
        public string SellingPriceString { get; set; }
        public string PurchasePriceString { get; set; }
        public string AmountInStockString { get; set; }
        public string AmountCountedString { get; set; }
        public string AmountExpectedString { get; set; }
        public string DividerString { get; set; }


        /// <summary>
        /// Run after the strings are filled; each field converts on its own, so "12.5" gives 12.5
        /// while blank or bad text sets only that field to null, overwriting any earlier value.
        /// </summary>
        public void MakeSafeConversions()
        {
            PurchasePrice = PurchasePriceString.SafeConvertToDecimal();
            SellingPrice = SellingPriceString.SafeConvertToDecimal();
            AmountInStock = AmountInStockString.SafeConvertToDecimal();
            AmountCounted = AmountCountedString.SafeConvertToDecimal();
            AmountExpected = AmountExpectedString.SafeConvertToDecimal();
            Divider = DividerString.SafeConvertToDecimal();
        }
    }
}
