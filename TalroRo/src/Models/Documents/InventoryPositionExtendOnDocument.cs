/*
 * Tag data for a document position, mirroring the Table2Extend columns, plus a ParentId that has
 * no column there.
 */
namespace TalroRo.Models.Documents
{
        public class InventoryPositionExtendOnDocument
        {
            public int DocId { get; set; }
            public int Table2Id { get; set; }
            public string TagEPC { get; set; }
            public string TagTID { get; set; }
            public string TagEpcDecode { get; set; }
            public string CodeInBase { get; set; }
            public string ParentId { get; set; }
        }
}
