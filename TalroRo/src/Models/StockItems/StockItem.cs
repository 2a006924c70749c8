/*
 * A product with barcode and alias, prices, stock, counted and expected amounts, unit data and a
 * note; numeric fields are nullable decimals, while unit price and weight are text.
 */
using System;

namespace TalroRo.Models.StockItems
{
    public class StockItem
    {
        public string BarCode { get; set; }
        public string BarCodeAlias { get; set; }
        public string Name { get; set; }
        public decimal? SellingPrice { get; set; }
        public decimal? PurchasePrice { get; set; }
        public string UnitPrice { get; set; }
        public string Unit { get; set; }
        public decimal? AmountInStock { get; set; }
        public decimal? AmountCounted { get; set; }
        public decimal? AmountExpected { get; set; }
        public string AmountCountGroup { get; set; }
        public string Weight { get; set; }
        public decimal? Divider { get; set; }
        public string Index { get; set; }
        public string InfoNote { get; set; }

        public override string ToString()
        {
            // A null SellingPrice prints as nothing, for example "Barcode: 123 | name: Milk |
            // price: ".
            return $"Barcode: {BarCode} | name: {Name} | price: {SellingPrice}";
        }

        public string ToStringShort()
        {
            return $"{Name} - | {SellingPrice} |";
        }
    }
}
