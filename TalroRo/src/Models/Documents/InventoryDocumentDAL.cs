/*
 * Its Id hides InventoryDocument.Id, so which Id is read or set depends on the static type used.
 */
using TalroRo.Models.StockItems;

namespace TalroRo.Models.Documents
{
    public class InventoryDocumentDAL : InventoryDocument
    {
        public string Id { get; set; }
    }
}
