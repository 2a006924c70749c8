/*
 * Serves a fixed in-memory list of stock items through the same interface as the database
 * repository. The list is built once in the constructor, and every lookup filters that list.
 */
using TalroRo.Models.StockItems;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZenveTraApi.Repository
{
    [Obsolete]
    internal class RepoReadableStockItemInFileMock : IRepoReadableStockItem
    {
        private List<StockItem> _inventory;

        public RepoReadableStockItemInFileMock()
        {
            _inventory = new List<StockItem>();
            // Runs for i from 1 to 999 and adds five items on each pass, 4995 in all. For i = 12
            // all five names are Test0012, and the five barcodes repeat on every pass, so
            // GetBarcode("1234567890") returns 999 items.
            for (int i = 1; i < 1000; i++)
            {
                _inventory.Add(new StockItem() { Name = String.Format("Test00{0}", i), BarCode = "1234567890", BarCodeAlias = "A1234567890", AmountInStock = 1567, AmountExpected = 2455 });
                _inventory.Add(new StockItem() { Name = String.Format("Test00{0}", i), BarCode = "2345678901", BarCodeAlias = "B1234567890", AmountInStock = 76.34M });
                _inventory.Add(new StockItem() { Name = String.Format("Test00{0}", i), BarCode = "3456789012", BarCodeAlias = "C1234567890", AmountInStock = 9999 });
                _inventory.Add(new StockItem() { Name = String.Format("Test00{0}", i), BarCode = "4567890123", BarCodeAlias = "D1234567890", AmountInStock = 8554 });
                _inventory.Add(new StockItem() { Name = String.Format("Test00{0}", i), BarCode = "5678901234", BarCodeAlias = "E1234567890", AmountInStock = -18.5M });
            }
        }

        public async Task<IEnumerable<StockItem>> GetAll()
        {
            // Returns the list field itself, so every caller sees the same instance.
            return _inventory;
        }

        public async Task<IEnumerable<StockItem>> GetBarcode(string barcode)
        {
            var sItems = _inventory.Where(item => item.BarCode == barcode);
            return sItems.ToList();
        }

        public async Task<int> GetRepoItemsCount()
        {
            return _inventory.Count;
        }
    }

}
