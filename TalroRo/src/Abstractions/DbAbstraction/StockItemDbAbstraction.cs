/*
 * Table and column names for the product table, matching the columns created by ProductTable in
 * TableCreationSQLStringsDbAbstraction.
 */
using TalroRo.Extensions;
using System;

namespace TalroRo.Abstractions.DbAbstraction
{
    public static class StockItemDbAbstraction
    {
        public static string DbTable = "Table1";
        public static string BarCode = "KodKreskowy";
        public static string Name = "Nazwa";
        public static string SellingPrice = "CenaPC2";
        public static string PurchasePrice = "CenaPC";
        public static string AmountInStock = "IloscPC";
        public static string Index = "Indeks";
        public static string Unit = "Jednostka";
        public static string UnitPrice = "CenaZaJednostke";
        public static string Weight = "Gramatura";
        public static string Divider = "Dzielnik";
        /// <summary>
        /// Nullable float holding null, so a missing numeric value can be written as null rather
        /// than as zero.
        /// </summary>
        public static float? MissingFloatFiller = null;
    }
}
