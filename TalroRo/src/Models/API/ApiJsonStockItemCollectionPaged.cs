/*
 * A page of stock items, adding page number and size to the items and length of ApiJsonCollection.
 */
using TalroRo.Models.StockItems;

namespace TalroRo.Models.API
{
    public class ApiJsonStockItemCollectionPaged : ApiJsonCollection<StockItem>
    {
        public int Size { get; set; }
        public int Page { get; set; }
    }
}
