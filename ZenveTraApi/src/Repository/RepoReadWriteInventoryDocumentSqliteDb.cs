/*
 * SQLite repository for inventory documents, with headers in one table and their positions in
 * another, linked by the header's id. Each public operation gets its connection from
 * GetDbConnection, which first runs a schema check that can add the DocIsCC and CreatedAt columns
 * and rebuild the header table. GetAll reads both tables with one batched command and attaches
 * positions to their headers. Save inserts a header, reads its new row id and inserts the
 * positions under it, all in one transaction. Delete finds the id by document name and removes the
 * header and its positions. Errors are logged, and Save and Delete report the outcome as a
 * StatusEnum.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using ZenveTraApi.Infrastructure;
using TalroRo.Abstractions.DbAbstraction;
using TalroRo.Models.Documents;
using TalroRo.Models.Enums;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging;

namespace ZenveTraApi.Repository
{
    public class RepoReadWriteInventoryDocumentSqliteDb: IRepoReadWriteInventoryDocument
    {
        private ILogger<RepoReadableStockItemSqliteDb> _logger;
        /// <summary>
        /// Path of the SQLite file, checked to exist at construction; each operation opens and
        /// disposes its own connection to it.
        /// </summary>
        private string _dbPath;
        /// <summary>
        /// Instance-level list that GetAll fills anew on each call.
        /// </summary>
        private List<InventoryDocument> _documents;
        
        /// <summary>
        /// Fails fast: a null paths repository or a missing database file is logged and raises
        /// FileNotFoundException, so no instance is built without an existing file.
        /// </summary>
        public RepoReadWriteInventoryDocumentSqliteDb(IDefaultPathsRepo pathsRepo, 
            ILogger<RepoReadableStockItemSqliteDb> logger)
        {
            _logger = logger;

            if (pathsRepo == null || !System.IO.File.Exists(pathsRepo?.SQLiteDatabase))
            {
                var msg = $"Data base file doesn't exists {pathsRepo?.SQLiteDatabase}";
                _logger.LogError(msg);
                throw new System.IO.FileNotFoundException(msg);
            }

            _dbPath = pathsRepo?.SQLiteDatabase;
            _documents = new List<InventoryDocument>();
        }

        /// <summary>
        /// Exceptions are logged, not rethrown, so the caller gets whatever was read before a
        /// failure: an empty list if the headers could not be read, a partial one if reading
        /// stopped midway.
        /// </summary>
        public async Task<IEnumerable<InventoryDocument>> GetAll()
        {
            // BuildInvDocumentHeader reads by ordinal, so this order (id, name, type, CC flag)
            // must stay in step with it.
            var commonDocColumns = $"{InventoryDocDbAbstraction.DocId}," +
                                   $"{InventoryDocDbAbstraction.DocOpis}," +
                                   $"{InventoryDocDbAbstraction.DocTyp}," +
                                   $"{InventoryDocDbAbstraction.DocIsCC}";
            
            // Ordinals 0 to 3 here are parent document id, barcode, amount and expected amount, as
            // BuildInventoryPositionOnDocumentDAL reads them.
            var commonPositionsColumns = $"{InventoryDocDbAbstraction.PosDocId1}," +
                                         $"{InventoryDocDbAbstraction.PosKodKreskowy1}," +
                                         $"{InventoryDocDbAbstraction.PosIlosc}," +
                                         $"{InventoryDocDbAbstraction.PosIloscZad}";
            
            var connection = GetDbConnection(_dbPath);
            SqliteTransaction transaction = null;
            // A new list on each call keeps repeated calls from piling up duplicate documents in
            // the shared field.
            _documents = new List<InventoryDocument>();

            using (connection)
            {
                try
                {
                    await connection.OpenAsync();

                    transaction = connection.BeginTransaction();

                    var command = connection.CreateCommand();
                    // The two SELECTs give two result sets on one reader: headers first, then
                    // positions after NextResult.
                    command.CommandText = $"SELECT {commonDocColumns}" +
                                            $" FROM {InventoryDocDbAbstraction.DbTable};" +
                                          $" SELECT {commonPositionsColumns} " +
                                            $"FROM {InventoryDocDbAbstraction.PositionTable};";

                    await using (var reader = await command.ExecuteReaderAsync())
                    {
                        while (reader.Read())
                        {
                            var document = BuildInvDocumentHeader(reader);
                            _documents.Add(document);
                        }
                        
                        reader.NextResult();
                        //positions
                        while (reader.Read())
                        {
                            try
                            {
                                // A position joins the header whose Id equals its ParentId, both
                                // read as strings. If no header matches, FirstOrDefault yields
                                // null and the position is dropped without a log entry. Each
                                // position scans the whole list, so 100 documents and 1,000
                                // positions cost up to 100,000 comparisons.
                                var position = BuildInventoryPositionOnDocumentDAL(reader);

                                //NOTE: to many attempts to find in collection (it could be done after reading docs table)
                                _documents.FirstOrDefault(d => d.Id == position.ParentId)
                                            ?.Positions.Add(position);
                            }
                            catch (Exception ex)
                            {
                                // A bad position row is logged with its parent id from column 0,
                                // and reading goes on with the next row.
                                _logger.LogError(ex, "error in doc position, docid = " + reader.GetString(0));
                            }
                        }

                        transaction.Commit();
                    } 
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Error at reading inventory documents from DB");
                }
            }
            

            return _documents;
        }

        /// <summary>
        /// Amounts are read as strings and then passed through MakeSafeConversions. A NULL expected
        /// amount stays null, while a NULL in any of the first three columns makes GetString throw,
        /// which GetAll logs per row.
        /// </summary>
        private static InventoryPositionOnDocumentDAL BuildInventoryPositionOnDocumentDAL(SqliteDataReader reader)
        {
            var position = new InventoryPositionOnDocumentDAL();
            
            position.ParentId = reader.GetString(0);

            position.BarCode = reader.GetString(1);
            position.AmountAsString = reader.GetString(2);
            position.AmountExpectedAsString = reader.IsDBNull(3) ? null : reader.GetString(3);
            
            position.MakeSafeConversions();

            return position;
        }

        /// <summary>
        /// A NULL type becomes an empty string and a NULL CC flag becomes 0. Id and name are read
        /// with GetString, so a NULL there throws into GetAll's outer catch.
        /// </summary>
        private static InventoryDocument BuildInvDocumentHeader(SqliteDataReader reader)
        {
            var document = new InventoryDocument();
            document.Id = reader.GetString(0);
            document.Name = reader.GetString(1);
            document.DocumentType = reader.IsDBNull(2) ? "" : reader.GetString(2);
            document.DocIsCC = reader.IsDBNull(3) ? 0 : reader.GetInt32(3);

            return document;
        }

        public async Task<InventoryDocument> GetDocumentById(string docId)
        {
            return new InventoryDocument();
        }

        /// <summary>
        /// The header is located by its name (DocOpis), not by document.Id. If no row matches,
        /// ExecuteScalarAsync returns null, Convert.ToInt32 makes that 0, the deletes target id 0,
        /// and the status is still Success. Only SqliteException is caught; other exceptions leave
        /// through the finally block after the transaction is disposed.
        /// </summary>
        public async Task<StatusEnum> Delete(InventoryDocument document)
        {
            var operStatus = StatusEnum.GeneralProblem;
            
            var connection = GetDbConnection(_dbPath);
            SqliteTransaction transaction = null;
            
            using (connection)
            {
                try
                {
                    await connection.OpenAsync();

                    transaction = connection.BeginTransaction();

                    var command = connection.CreateCommand();

                    //retrive id
                    AddParamToCommand("@DocOpis", document.Name, command);
                    command.CommandText = "select " + InventoryDocDbAbstraction.DocId +" FROM "+ InventoryDocDbAbstraction.DbTable + " WHERE " + InventoryDocDbAbstraction.DocOpis + " = @DocOpis";
                    var docId = Convert.ToInt32(await command.ExecuteScalarAsync());

                    // Clearing the parameters lets each statement on the reused command carry only
                    // its own parameter.
                    command.Parameters.Clear();
                    AddParamToCommand("@DocId", docId, command);
                    command.CommandText = "DELETE FROM "
                                           + InventoryDocDbAbstraction.DbTable 
                                           + " WHERE "
                                           + InventoryDocDbAbstraction.DocId
                                           + " = @DocId";

                    var intRes = await command.ExecuteNonQueryAsync();

                    command.Parameters.Clear();
                    AddParamToCommand("@DocId1", docId, command);
                    command.CommandText = "DELETE FROM "
                                           + InventoryDocDbAbstraction.PositionTable 
                                           + " WHERE "
                                           + InventoryDocDbAbstraction.PosDocId1
                                           + " = @DocId1";

                    intRes = await command.ExecuteNonQueryAsync();
                    
                    // The commit comes only after both deletes, so a SQLite error in either one is
                    // rolled back in the catch and no half-deleted document remains.
                    transaction?.Commit();

                    operStatus = StatusEnum.Success;
                }
                catch (SqliteException sqlite)
                {
                    _logger.Log(LogLevel.Error, 
                        "Error at inserting inventory document to DB - "+sqlite.Message,
                        sqlite);
                    
                    // A constraint violation maps to DocumentNotUnique; any other SQLite error
                    // leaves GeneralProblem.
                    if (sqlite.SqliteErrorCode == SQLitePCL.raw.SQLITE_CONSTRAINT)
                    {
                        operStatus = StatusEnum.DocumentNotUnique;
                    }

                    transaction?.Rollback();
                }
                finally
                {
                    transaction?.Dispose();
                }
            }
            
            return operStatus;
        }

        /// <summary>
        /// The header is inserted first, and its new row id becomes DocId1 for every position.
        /// Header and positions share one transaction, so a failed position insert also undoes the
        /// header. A duplicate name breaks the UNIQUE DocOpis constraint of the rebuilt table,
        /// which rolls everything back and returns DocumentNotUnique.
        /// </summary>
        public async Task<StatusEnum> Save(InventoryDocument document)
        {
            var operStatus = StatusEnum.GeneralProblem;
            
            var connection = GetDbConnection(_dbPath);
            SqliteTransaction transaction = null;
            
            using (connection)
            {
                try
                {
                    await connection.OpenAsync();

                    transaction = connection.BeginTransaction();

                    var command = connection.CreateCommand();

                    //doc header
                    AddParamToCommand("@DocOpis", document.Name, command);
                    AddParamToCommand("@DocType", document.DocumentType, command);
                    // Each new document is stored with its export flag set to true.
                    AddParamToCommand("@DocDoEksportu", true, command);
                    AddParamToCommand("@DocIsCC", document.DocIsCC, command);
                    
                    command.CommandText = "INSERT INTO "
                                           + InventoryDocDbAbstraction.DbTable 
                                           + "(" + InventoryDocDbAbstraction.DocOpis 
                                           + "," + InventoryDocDbAbstraction.DocTyp 
                                           + "," + InventoryDocDbAbstraction.DocDoEksportu
                                           + "," + InventoryDocDbAbstraction.DocIsCC
                                           + ") VALUES (@DocOpis,@DocType,@DocDoEksportu,@DocIsCC)";

                    //NOTE: unused id
                    var intRes = command.ExecuteNonQuery();
                    
                    
                    // last_insert_rowid is per connection, so it must run on this same connection
                    // right after the header insert to return that header's DocId.
                    command.CommandText = "SELECT last_insert_rowid()";
                    var lastId = Convert.ToInt32(await command.ExecuteScalarAsync());

                    //positions

                    foreach (var position in document.Positions)
                    {
                        command.Parameters.Clear();
                        AddParamToCommand("@KodKreskowy1", position.BarCode, command);
                        // Amounts are stored as decimals. A missing expected amount is passed as
                        // null, which AddParamToCommand turns into SQL NULL.
                        AddParamToCommand("@Ilosc", Convert.ToDecimal(position.Amount), command);
                        AddParamToCommand("@IloscZad", position.AmountExpected.HasValue
                            ? (object) Convert.ToDecimal(position.AmountExpected)
                            : null, command);
                        AddParamToCommand("@DocId1", lastId, command);
                        
                        // Table and column names are written out here, so they must match
                        // InventoryDocDbAbstraction.PositionTable and the position columns that
                        // GetAll and Delete use.
                        command.CommandText = "INSERT INTO Table2(KodKreskowy1, Ilosc, IloscZad, DocId1) "
                                              + "VALUES (@KodKreskowy1, @Ilosc, @IloscZad, @DocId1)";

                        intRes = await command.ExecuteNonQueryAsync();
                    }
                    
                    transaction?.Commit();

                    operStatus = StatusEnum.Success;
                }
                catch (SqliteException sqlite)
                {
                    _logger.Log(LogLevel.Error, 
                        "Error at inserting inventory document to DB - "+sqlite.Message,
                        sqlite);
                    
                    if (sqlite.SqliteErrorCode == SQLitePCL.raw.SQLITE_CONSTRAINT)
                    {
                        operStatus = StatusEnum.DocumentNotUnique;
                    }

                    transaction?.Rollback();
                }
                finally
                {
                    transaction?.Dispose();
                }
            }
            
            return operStatus;
        }

        /// <summary>
        /// The returned connection is not yet opened; callers open and dispose it. Because the
        /// schema check runs first, each call also opens a separate connection to read the table
        /// layout.
        /// </summary>
        private SqliteConnection GetDbConnection(string dbPath)
        {
            CheckUpdateDBDocTable1(dbPath);

            var connectionStringBuilder = new SqliteConnectionStringBuilder();
            connectionStringBuilder.DataSource = dbPath;
            return new SqliteConnection(connectionStringBuilder.ConnectionString);
        }

        private void CheckUpdateDBDocTable1(string dbPath)
        {
            //NOTE: [TEMP] for updating DB schema
            try
            {
                var connectionStringBuilder = new SqliteConnectionStringBuilder();
                connectionStringBuilder.DataSource = dbPath;
                using (var connection = new SqliteConnection(connectionStringBuilder.ConnectionString))
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = "pragma table_info(" + InventoryDocDbAbstraction.DbTable + ")";
                    
                    var reader = command.ExecuteReader();
                    if (reader.HasRows)
                    {
                        var isCreateAtColUpdated = false;
                        var isDocCCColCreated = false;
                        while (reader.Read())
                        {
                            // Each table_info row describes one column, and its name field holds
                            // the column name.
                            var value = reader.GetValue("name");
                            if (value?.ToString() == InventoryDocDbAbstraction.DocIsCC)
                            {
                                isDocCCColCreated = true;
                            }

                            if (value?.ToString() == "CreatedAt")
                            {
                                isCreateAtColUpdated = true;
                            }
                        }

                        // Added before the rebuild below, which carries this column over.
                        if (!isDocCCColCreated)
                        {
                            var commandUpdate = connection.CreateCommand();
                            commandUpdate.CommandText = "ALTER TABLE " + InventoryDocDbAbstraction.DbTable 
                                                         + " ADD COLUMN "+InventoryDocDbAbstraction.DocIsCC+" INTEGER";
                            commandUpdate.ExecuteNonQuery();
                        }

                        if (!isCreateAtColUpdated)
                        {
                            // SQLite's ADD COLUMN rejects a non-constant default such as
                            // CURRENT_TIMESTAMP, so CreatedAt is first added as nullable with a
                            // NULL default.
                            var commandUpdate = connection.CreateCommand();
                            commandUpdate.CommandText = "alter table " + InventoryDocDbAbstraction.DbTable
                                                         + " add column CreatedAt TIMESTAMP DEFAULT NULL";
                            commandUpdate.ExecuteNonQuery();
                            
                            commandUpdate = connection.CreateCommand();
                            // Existing rows are stamped with the time of this migration, not their
                            // real creation time. This fills the column before the rebuild copies
                            // it into a NOT NULL column.
                            commandUpdate.CommandText = "UPDATE " + InventoryDocDbAbstraction.DbTable 
                                                         + " SET CreatedAt = CURRENT_TIMESTAMP";
                            commandUpdate.ExecuteNonQuery();
                            
                            commandUpdate = connection.CreateCommand();
                            // SQLite cannot change a column's constraints in place, so the table
                            // is renamed, recreated with CreatedAt NOT NULL, refilled and the old
                            // copy dropped, with the CC column added above.
                            commandUpdate.CommandText = @"
PRAGMA [main].legacy_alter_table = 'on';

PRAGMA [main].foreign_keys = 'off';

SAVEPOINT [sqlite_expert_apply_design_transaction];

ALTER TABLE [main].[DocTable1] RENAME TO [_sqliteexpert_temp_table_1];

CREATE TABLE [main].[DocTable1](
  [DocId] INTEGER PRIMARY KEY AUTOINCREMENT, 
  [DocOpis] NVARCHAR(100) NOT NULL UNIQUE, 
  [DocIlosc] FLOAT(8), 
  [DocTyp] NVARCHAR(10), 
  [DocIloscZad] FLOAT(8), 
  [DocDoEksportu] BOOL, 
  [CreatedAt] TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP, 
  [DocIsCC] INTEGER);

INSERT INTO [main].[DocTable1]([rowid], [DocId], [DocOpis], [DocIlosc], [DocTyp], [DocIloscZad], [DocDoEksportu], [CreatedAt], [DocIsCC])
SELECT [rowid], [DocId], [DocOpis], [DocIlosc], [DocTyp], [DocIloscZad], [DocDoEksportu], [CreatedAt], [DocIsCC]
FROM [main].[_sqliteexpert_temp_table_1];

DROP TABLE IF EXISTS [main].[_sqliteexpert_temp_table_1];

RELEASE [sqlite_expert_apply_design_transaction];

PRAGMA [main].foreign_keys = 'on';

PRAGMA [main].legacy_alter_table = 'off';
";
                            commandUpdate.ExecuteNonQuery();                                    
                        }
                    }

                    reader.Close();
                    connection.Close();
                }    
            }
            catch (Exception e)
            {
                _logger.Log(LogLevel.Error, e, "DocTable1 CheckUpdateDBDocTable1 problem");
            }
            
            
        }

        /// <summary>
        /// Lists user table names; the NOT LIKE filter drops SQLite's own tables such as
        /// sqlite_sequence, which AUTOINCREMENT creates. Going through GetDbConnection runs the
        /// schema check first. It returns an empty list when there are no tables or when reading
        /// fails.
        /// </summary>
        private List<string> CheckDbTables(string dbPath)
        {
            var tableList = new List<string>();
            using (var connection = GetDbConnection(_dbPath))
            {
                try
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = @"SELECT name AS TableName FROM sqlite_master WHERE type ='table' AND name NOT LIKE 'sqlite_%'";

                    var reader = command.ExecuteReader();
                    if (!reader.HasRows) return tableList;
                    while (reader.Read())
                    {
                        var value = reader.GetValue(0);
                        tableList.Add(value as string);
                    }

                    reader.Close();
                    connection.Close();
                }
                catch (Exception e)
                {
                    _logger.Log(LogLevel.Error, e, "DB tables list cannot be read");
                }

                return tableList;
            }
        }
        
        /// <summary>
        /// A null value becomes DBNull.Value so that it reaches SQLite as NULL. A failure to add
        /// the parameter is logged and returned as GeneralProblem instead of thrown.
        /// </summary>
        private  StatusEnum AddParamToCommand(string name, Object value, SqliteCommand command)
        {
            try
            {
                var parameter = command.CreateParameter();
                parameter.ParameterName = name;
                parameter.Value = value == null ? DBNull.Value : value;
                command.Parameters.Add(parameter);
            }
            catch (Exception e)
            {
                _logger.Log(LogLevel.Error, e, $"Parameter {name} with value {value} couldnt't be added to command");
                return StatusEnum.GeneralProblem;
            }

            return StatusEnum.Success;
        }
    }
}
