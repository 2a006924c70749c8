/*
 * Builds the repository contracts from two generic parts: IRepoReadable<T> supplies GetAll, and
 * IRepoWriteable<T> supplies Save and Delete, each returning a StatusEnum. The inventory document,
 * stock item and settings contracts add lookups by id, by barcode, an item count and a dictionary.
 * IRepoReadWriteInventoryDocument joins reading and writing for documents.
 */
using TalroRo.Models.Documents;
using TalroRo.Models.Enums;
using TalroRo.Models.StockItems;
using ZenveTraApi.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZenveTraApi.Repository
{
    public interface IRepoReadWriteInventoryDocument : IRepoReadableInventoryDocument, IRepoWriteable<InventoryDocument>
    {
    }

    public interface IRepoReadableStockItem : IRepoReadable<StockItem>
    {
        Task<IEnumerable<StockItem>> GetBarcode(string barcode);
        Task<int> GetRepoItemsCount();
    }

    public interface IRepoReadableParameterSettings
    {
        Task<Dictionary<string, string>> GetDictionary();
    }

    public interface IRepoReadableInventoryDocument : IRepoReadable<InventoryDocument>
    {
        Task<InventoryDocument> GetDocumentById(string docId);
    }

    public interface IRepoReadable<T>
    {
        Task<IEnumerable<T>> GetAll();
    }

    public interface IRepoWriteable<T>
    {
        /// <summary>
        /// InventoryDocController checks this result for Success and
        /// StatusRejectedDoubledDocumentName and treats any other value as a rejection.
        /// </summary>
        Task<StatusEnum> Save(T document);
        Task<StatusEnum> Delete(T document);
    }
}
