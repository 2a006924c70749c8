/*
 * Names of the document, position and position-extension tables and their columns, matching the
 * CREATE TABLE statements in TableCreationSQLStringsDbAbstraction. These are mutable static
 * fields, not constants, so any assignment changes the name that every later reader sees.
 */
namespace TalroRo.Abstractions.DbAbstraction
{
    public class InventoryDocDbAbstraction
    {
        public static string DbTable = "DocTable1";
        public static string DocId = "DocId";
        public static string DocOpis = "DocOpis";
        public static string DocIlosc = "DocIlosc";
        public static string DocTyp = "DocTyp";
        public static string DocIloscZad = "DocIloscZad";
        public static string DocDoEksportu = "DocDoEksportu";
        public static string DocIsCC = "DocIsCC";

        public static string PositionTable = "Table2";
        public static string PosKodKreskowy1 = "KodKreskowy1";
        public static string PosIlosc = "Ilosc";
        public static string PosDocId1 = "DocId1";
        public static string PosIloscZad = "IloscZad";

        public static string PositionExtendTable = "Table2Extend";
        public static string PosExCodeInBase = "CodeInBase";
        public static string PosExTagEpcDecode = "TagEpcDecode";
        /// <summary>
        /// PosExDocId and PosExDocPosId hold the same strings as DocId and PosTable2Id, but they
        /// name columns of Table2Extend rather than DocTable1 or Table2.
        /// </summary>
        public static string PosExDocId = "DocId";
        public static string PosExDocPosId = "Table2Id";
        public static string PosExTagEPC = "TagEPC";
        public static string PosExTagTID = "TagTID";

        public static string PosTable2Id = "Table2Id";
    }
}
