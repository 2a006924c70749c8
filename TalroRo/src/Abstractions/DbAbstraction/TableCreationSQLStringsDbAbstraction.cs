/*
 * SQLite statements that create the local tables for products, documents, document positions,
 * position tag extensions, settings and product aliases. Their table and column names must stay in
 * step with the DbAbstraction classes that queries use.
 */
namespace TalroRo.Abstractions.DbAbstraction
{
    public static class TableCreationSQLStringsDbAbstraction
    {
        /// <summary>
        /// Products are keyed by barcode, and WITHOUT ROWID makes that key the storage key, so
        /// inserting a second row with the same KodKreskowy fails with a unique constraint error.
        /// </summary>
        public const string ProductTable =
            "CREATE TABLE Table1(\r\n" +
            "  KodKreskowy NVARCHAR(25) NOT NULL, \r\n" +
            "  Nazwa NVARCHAR(60), \r\n" +
            "  CenaPC FLOAT(8), \r\n" +
            "  CenaPC2 FLOAT(8), \r\n" +
            "  IloscPC FLOAT(8), \r\n" +
            "  Indeks NVARCHAR(40), \r\n" +
            "  Jednostka NVARCHAR(10), \r\n" +
            "  CenaZaJednostke NVARCHAR(14), \r\n" +
            "  Gramatura NVARCHAR(10), \r\n" +
            "  Dzielnik FLOAT(8),\r\n" +
            "  CenaPCMin FLOAT(8), \r\n" +
            "  Par1 NVARCHAR(10), \r\n" +
            "  Par2 NVARCHAR(10), \r\n" +
            "  CONSTRAINT [] PRIMARY KEY (KodKreskowy)) WITHOUT ROWID";

        /// <summary>
        /// Only this statement and the extension table use IF NOT EXISTS, so the others fail when
        /// their table already exists. DocOpis is UNIQUE, so two documents with the same
        /// description cannot both be stored.
        /// </summary>
        public const string DocumentTable = @"CREATE TABLE IF NOT EXISTS DocTable1(
                            DocId INTEGER PRIMARY KEY AUTOINCREMENT,
                            DocOpis NVARCHAR(100) NOT NULL UNIQUE,
                            DocIlosc FLOAT(8),
                            DocTyp NVARCHAR(10),
                            DocIloscZad FLOAT(8),
                            DocDoEksportu BOOL,
                            CreatedAt TIMESTAMP DEFAULT CURRENT_TIMESTAMP NOT NULL,
                            DocIsCC INTEGER DEFAULT 0,
                            DocSendStatus INTEGER DEFAULT 0)";

        /// <summary>
        /// Table2Id is the only key here; every other column is nullable, so the schema itself does
        /// not require a barcode or a document id on a position row.
        /// </summary>
        public const string DocumentPositionTable =
            "CREATE TABLE [Table2] (\r\n" +
            "  [Id1] BIGINT(8), \r\n" +
            "  [KodKreskowy1] NVARCHAR(25), \r\n" +
            "  [Ilosc] FLOAT(8), \r\n" +
            "  [DocId1] BIGINT(8), \r\n" +
            "  [Table2Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, \r\n" +
            "  [IloscZad] FLOAT(8))";

        public const string DocumentPositionTableExtend =
            @"CREATE TABLE IF NOT EXISTS [Table2Extend] (
  [DocId] BIGINT(8), 
  [Table2Id] BIGINT(8),
  [TagEPC] NVARCHAR(60),
  [TagTID] NVARCHAR(60),
  [TagEpcDecode] NVARCHAR(60),
  [CodeInBase] NVARCHAR(25))";

        /// <summary>
        /// Parametr_Name is the primary key, so each setting key appears once and saving an
        /// existing key as a new row fails.
        /// </summary>
        public const string SettingsTable =
            "CREATE TABLE [Table1Info] (\r\n" +
            "  [Parametr_Name] NVARCHAR(20), \r\n" +
            "  [Wartosc] NVARCHAR(5000), \r\n" +
            "  CONSTRAINT [] PRIMARY KEY ([Parametr_Name]))";

        public const string ProductAliasTable =
            "CREATE TABLE [TowAlias] (\r\n" +
            "  [KodAlias] NVARCHAR(25) NOT NULL, \r\n" +
            "  [Kod] NVARCHAR(25) NOT NULL, \r\n" +
            "  CONSTRAINT [] PRIMARY KEY ([KodAlias]))";
    }
}
