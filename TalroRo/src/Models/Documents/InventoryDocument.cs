/*
 * An inventory document with its positions and their tag extension rows; both lists start empty,
 * so a new document never has a null collection.
 */
using TalroRo.Models.StockItems;
using System;
using System.Collections.Generic;

namespace TalroRo.Models.Documents
{
    public class InventoryDocument
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string DocumentType { get; set; }
        public string CreatedByOperator { get; set; }
        public string CreatedOnDevice { get; set; }
        public DateTime CreatedAt { get; set; }
        /// <summary>
        /// DocIsCC is an int, matching the INTEGER DEFAULT 0 column of the same name in DocTable1.
        /// </summary>
        public int DocIsCC { get; set; }
        public bool IsSelectedToDownloadFromAPI { get; set; }

        public List<InventoryPositionOnDocument> Positions { get; set; } = new List<InventoryPositionOnDocument>();
        public List<InventoryPositionExtendOnDocument> PositionsExtend { get; set; } = new List<InventoryPositionExtendOnDocument>();
    }
}
