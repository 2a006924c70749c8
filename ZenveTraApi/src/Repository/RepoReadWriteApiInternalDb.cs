using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using ZenveTraApi.Models;
using ZenveTraApi.Infrastructure;
using TalroRo.Models.Enums;

namespace ZenveTraApi.Repository
{
    /// <summary>
    /// Zenvetra api repository' reader/writer class for private internal database.
    /// </summary>
    public class RepoReadWriteApiInternalDb : IRepoReadWriteApiInternalDb
    {
        private readonly ILogger<RepoReadWriteApiInternalDb> _logger;
        private readonly string _dbFileName;

        /// <summary>
        /// Full path to sqlite database file that used to initialize ZenveTra API private database.
        /// [It is the default way to initialize ZenveTra Internal DB]
        /// </summary>
        public string DbFullPath
        {
            get { 
              // The path is built from the process working directory at each call, so changing the
              // current directory after construction points every later connection at a different
              // file.
              return System.IO.Path.Combine(Environment.CurrentDirectory, _dbFileName);
            }
        }


        /// <summary>
        /// Creates a reader/writer for the ZenveTra API private database and creates the database file if it doesn't exist.
        /// </summary>
        /// <param name="pathsRepo">repository with working paths</param>
        /// <param name="logger">Logger for request.</param>
        public RepoReadWriteApiInternalDb(IDefaultPathsRepo pathsRepo, ILogger<RepoReadWriteApiInternalDb> logger)
        {
            _logger = logger;
            if (pathsRepo == null)
            {
                throw new ArgumentNullException();
            }
            // A blank or whitespace-only configured name falls through to the default file name
            // below instead of failing.
            if (!String.IsNullOrWhiteSpace(pathsRepo.ApiSQLiteDatabase))
            {
                _dbFileName = pathsRepo.ApiSQLiteDatabase;
                // Only the file's existence is checked; an existing file without the tables is
                // used as it is, and the CREATE TABLE IF NOT EXISTS script runs only when the file
                // is missing.
                if (!System.IO.File.Exists(DbFullPath))
                {
                    _logger?.LogInformation($"File doesn't exist: {pathsRepo.ApiSQLiteDatabase}. Creating new database file in {DbFullPath}");
                    // The constructor waits for the tables; a failure here is only logged inside
                    // CreateNewDbAsync and doesn't reach the caller.
                    CreateNewDbAsync().Wait();
                }
                return;
            }
            _dbFileName = "ZenveTraApiSqliteDb.db";
            _logger?.LogInformation($"Provided empty db file name string. Using default name: {_dbFileName}");
            if (!System.IO.File.Exists(DbFullPath))
            {
                _logger.LogInformation($"File doesn't exist at {DbFullPath}. Creating new default database...");
                CreateNewDbAsync().Wait();
            }
        }

        /// <summary>
        /// Creates new sqlite database for Zenvetra API private database initialization using 
        /// predefined sql parameter <see cref="API_DB_CREATION_SQL"/>. 
        /// </summary>
        /// <returns>Operation status <see cref="StatusEnum"/>.</returns>
        private async Task<StatusEnum> CreateNewDbAsync()
        {
            var  dbConnection = GetConnection();
           IDbTransaction transaction = null;
            try
            {
                await dbConnection.OpenAsync();
                // Both CREATE TABLE statements run in one transaction, so a failure in either
                // leaves neither table behind.
                transaction = await dbConnection.BeginTransactionAsync();
                var command = new SqliteCommand(API_DB_CREATION_SQL, dbConnection, transaction as SqliteTransaction);
                await command.ExecuteNonQueryAsync();
                transaction.Commit();
            }
            catch(Exception ex)
            {
                _logger?.LogCritical(ex, "ZenveTraApi private DB creation action caused an exception");
                // Null when OpenAsync or BeginTransactionAsync threw, so there is nothing to roll
                // back.
                transaction?.Rollback();
               return StatusEnum.RepoFailed;
            }
            finally
            {
                await dbConnection.CloseAsync();
            }
            return StatusEnum.Success;
        }

        /// <summary>
        /// Creates and returns a new sqlite connection from api database.
        /// </summary>
        /// <returns></returns>
        private SqliteConnection  GetConnection()=>new SqliteConnection("Data source="+DbFullPath);

        /// <summary>
        /// Adds new device to DB
        /// </summary>
        /// <param name="serial">Device serial</param>
        /// <returns>Operation status <see cref="StatusEnum"/>.</returns>
        public async Task<StatusEnum> InsertNewDevice(string serial)=> await InsertNewDevice(new ApiBasicClientData { SerialNumber = serial});
       
        /// <summary>
        /// Adds new device to DB
        /// </summary>
        /// <param name="client">Device basic data <see cref="ApiBasicClientData"/></param>
        /// <returns>Operation status <see cref="StatusEnum"/>.</returns>
        public async Task<StatusEnum> InsertNewDevice(ApiBasicClientData client)
        {
            var operStatus = StatusEnum.RepoFailed;

            using var connection = GetConnection();
            try
            {
                await connection.OpenAsync();

                SqliteCommand command = connection.CreateCommand();
                AddParamToCommand("@Serial", client.SerialNumber, command);
                AddParamToCommand("@DeviceName", client.DeviceName, command);
                AddParamToCommand("@IsApproved", client.IsActive, command);
                AddParamToCommand("@CanRead", client.CanReadDocs, command);
                AddParamToCommand("@CanWrite", client.CanWriteDocs, command);

                command.CommandText = "INSERT INTO ClientDeviceData(SerialNumber,DeviceName,IsApproved,CanReadDocuments,CanWriteDocuments) VALUES (@Serial,@DeviceName,@IsApproved,@CanRead,@CanWrite)";
                var ret = command.ExecuteNonQuery();
                // Any other SqliteException keeps the RepoFailed set at the start; exceptions of
                // other types are not caught and reach the caller.
                operStatus = (ret > 0) ? StatusEnum.Success : StatusEnum.RepoFailed;
            }
            catch(SqliteException e)
            {
                _logger.LogError("Error at inserting device entry to DB - " + e.Message, e);
                // SerialNumber is the primary key, so inserting an already registered serial hits
                // this constraint and is reported as AlreadyAuthorized rather than RepoFailed.
                if (e.SqliteErrorCode == SQLitePCL.raw.SQLITE_CONSTRAINT)
                    operStatus = StatusEnum.AlreadyAuthorized;
            }
            return operStatus;
        }

       /// <summary>
       /// Updates some of device basic parameters
       /// </summary>
       /// <param name="client">try updates to <see cref="ApiBasicClientData"/> for given serial , if exists</param>
       /// <returns><see cref="StatusEnum"/>Success ,if done, or failed if update was not possible.</returns>
        public async Task<StatusEnum> UpdateDevice(ApiBasicClientData client)
        {
            var operStatus = StatusEnum.RepoFailed;

            using var connection = GetConnection();
            try
            {
                await connection.OpenAsync();

                SqliteCommand command = connection.CreateCommand();
                AddParamToCommand("@Serial", client.SerialNumber, command);
                AddParamToCommand("@DeviceName", client.DeviceName, command);
                AddParamToCommand("@IsApproved", client.IsActive, command);
                AddParamToCommand("@CanRead", client.CanReadDocs, command);
                AddParamToCommand("@CanWrite", client.CanWriteDocs, command);
                command.CommandText = "UPDATE ClientDeviceData SET DeviceName = @DeviceName, IsApproved = @IsApproved, CanReadDocuments = @CanRead, CanWriteDocuments = @CanWrite WHERE SerialNumber = @Serial";

                var result = await command.ExecuteNonQueryAsync();
                // An unknown serial updates zero rows and gives RepoFailed, so callers can't tell
                // "not registered" from a database error by the status alone.
                operStatus = (result > 0) ? StatusEnum.Success : StatusEnum.RepoFailed;
            }
            catch (SqliteException e)
            {
                _logger.LogError("Error at updating device data in DB - " + e.Message, e);
                if (e.SqliteErrorCode == SQLitePCL.raw.SQLITE_CONSTRAINT)
                    return StatusEnum.AlreadyAuthorized;
            }
            return operStatus;
        }
        public async Task<StatusEnum> DeleteDevice(ApiBasicClientData client)
        {
            var operStatus = StatusEnum.RepoFailed;

            using var connection = GetConnection();
            try
            {
                await connection.OpenAsync();

                SqliteCommand command = connection.CreateCommand();
                AddParamToCommand("@Serial", client.SerialNumber, command);

                command.CommandText = "DELETE FROM ClientDeviceData WHERE SerialNumber = @Serial";

                var result = await command.ExecuteNonQueryAsync();
                // Zero deleted rows, such as for a serial that isn't registered, gives RepoFailed.
                operStatus = (result > 0) ? StatusEnum.Success : StatusEnum.RepoFailed;
            }
            catch (SqliteException e)
            {
                _logger.LogError("Error at updating device data in DB - " + e.Message, e);
                if (e.SqliteErrorCode == SQLitePCL.raw.SQLITE_CONSTRAINT)
                    return StatusEnum.AlreadyAuthorized;
            }
            return operStatus;
        }

        /// <summary>
        /// Get all registered ZenveTraTerminal devices, collected at some moment.
        /// </summary>
        /// <returns>IEnumerable of <see cref="ApiBasicClientData"/>, if no devices exist - empty IEnumerable.</returns>
        public async Task<IEnumerable<ApiBasicClientData>> GetRegisteredDevicesAsync()
        {
            var list = new List<ApiBasicClientData>();
            var dbConnection = GetConnection();


            try
            {
                await dbConnection.OpenAsync();
                var command = new SqliteCommand("SELECT SerialNumber,DeviceName,IsApproved,CanReadDocuments,CanWriteDocuments, CreatedAt FROM ClientDeviceData ", dbConnection);
                SqliteDataReader reader = await command.ExecuteReaderAsync();
                // HasRows is false for an empty table, so this returns the same empty list that
                // the loop would produce.
                if (!reader.HasRows) // If no rows were founded, return empty set
                    return list;
                while (await reader.ReadAsync())
                {
                    ApiBasicClientData client = new ApiBasicClientData
                    {
                        SerialNumber = await reader.IsDBNullAsync(0) ? string.Empty : reader.GetString(0),
                        DeviceName = await reader.IsDBNullAsync(1) ? string.Empty : reader.GetString(1),
                        IsActive = reader.GetBoolean(2),
                        CanReadDocs = reader.GetBoolean(3),
                        CanWriteDocs = reader.GetBoolean(4),
                        CreatedAt = reader.GetDateTime(5),
                    };
                   
                    list.Add(client);
                }
            }
            catch (Exception ex)
            {
                _logger?.LogCritical(ex, "Unable to read devices from ZenveTraApi private DB ");
            }
            finally
            {
                await dbConnection.CloseAsync();
            }
            return list;
        }

        /// <summary>
        /// Gets one  ZenvetraTerminal device data from database. Device should be identified by its serial number.
        /// </summary>
        /// <param name="serial">Work device serial number</param>
        /// <returns>ZenveTraTerminal device  data , otherwise filled with default values.</returns>
        public async Task<ApiBasicClientData> GetDeviceAsync(string serial)
        {
            var list =  await GetRegisteredDevicesAsync();
            // Filters in memory after reading the whole table. Count is 0 or 1 because
            // SerialNumber is the primary key; with no match a new ApiBasicClientData with default
            // values is returned.
            var result = list.Where(a => a.SerialNumber == serial).ToList();
            return result.Count == 1 ? result[0] : new ApiBasicClientData(); 
        }

        /// <summary>
        /// Determines if ZenveTraTerminal device is active (client is "logged in" ).
        /// </summary>
        /// <param name="serial">Work device serial number</param>
        /// <returns></returns>
        public async Task<bool> IsDeviceActiveAsync(string serial)
        {
            var result = await GetDeviceAsync(serial);
            // An unknown serial, or a failed read, yields the default instance, so its IsActive
            // default is what gets returned.
            return result.IsActive;
        }

        /// <summary>
        /// Geths the collection of history data from local private database. History data is unlimited queries from ZenveTraTerminal to ZenveTraApi section bacesd on HTTP protocol.
        /// </summary>
        /// <returns>Ienumerable of <see cref="HistoryEntry"/>, if no data is present, empty set is returned.</returns>
        public async Task<IEnumerable<HistoryEntry>> GetHistory()
        {
            var list = new List<HistoryEntry>();

            var dbConnection = GetConnection();
            try
            {
                await dbConnection.OpenAsync();
                // Newest entries come first. There is no LIMIT, so every row of the history table
                // is loaded.
                var command = new SqliteCommand("SELECT SerialNumber,OperationType,OperationAt FROM CommHistory order by OperationAt desc", dbConnection);
                SqliteDataReader reader = await command.ExecuteReaderAsync();
                if (!reader.HasRows) // If no rows were founded, return empty set
                    return list;
                while (await reader.ReadAsync())
                {
                    HistoryEntry entry = new HistoryEntry
                    {
                        SerialNumber = reader.GetString(0),
                        OperationType = reader.GetString(1),
                        OperationAt = reader.GetDateTime(2),
                    };
                    list.Add(entry);
                }
            }
            catch (Exception ex)
            {
                _logger?.LogCritical(ex, "Unable to read history from ZenveTraApi private DB ");
            }
            finally
            {
                await dbConnection.CloseAsync();
            }
            return list;
        }

        public async Task<StatusEnum> InsertHistoryEntry(HistoryEntry entry)
        {
            var operStatus = StatusEnum.RepoFailed;

            using var connection = GetConnection();
            try
            {
                await connection.OpenAsync();

                SqliteCommand command = connection.CreateCommand();
                AddParamToCommand("@Serial", entry.SerialNumber, command);
                AddParamToCommand("@Operation", entry.OperationType, command);
                AddParamToCommand("@Timestamp", entry.OperationAt, command);
                command.CommandText = $"INSERT INTO CommHistory(SerialNumber,OperationType,OperationAt) VALUES (@Serial,@Operation,@Timestamp)";
                // The affected row count isn't checked; reaching this line without an exception
                // counts as success.
                var ret = command.ExecuteNonQuery();
                operStatus = StatusEnum.Success;
            }
            catch (SqliteException e)
            {
                _logger.LogError("Error at inserting history entry to DB - " + e.Message, e);
                // CommHistory has no key, so the only constraint that can fail is NOT NULL, for
                // example a null serial or operation type; that is still reported as
                // AlreadyAuthorized.
                if (e.SqliteErrorCode == SQLitePCL.raw.SQLITE_CONSTRAINT)
                    operStatus = StatusEnum.AlreadyAuthorized;
            }

            return operStatus;
        }

        /// <summary>
        /// Little helper to make implicit command creation and adding prepared sql command parameters
        /// </summary>
        /// <param name="name">Paramter name with symbol "@"</param>
        /// <param name="value">Paramter value</param>
        /// <param name="command">Previously created sql command</param>
        /// <returns>Operation status <see cref="StatusEnum"/></returns>
        /// <remarks>It is very raw version, it doesn't check if input values are valid, so  possible exceptions must be handled by external  procedure as well.</remarks>
        private StatusEnum AddParamToCommand(string name, object value, SqliteCommand command)
        {
            try
            {
                var param = command.CreateParameter();
                param.ParameterName = name;
                // A null value is stored as DBNull.Value, as a parameter can't be executed with null.
                param.Value = value ?? DBNull.Value;
                command.Parameters.Add(param);
            }
            catch (Exception e)
            {
                // The returned status is ignored by every caller shown, so a parameter that fails
                // to be added surfaces only when the command runs.
                _logger.LogError(e, $"Parameter {name} with value {value} couldnt't be added to command");
                return StatusEnum.RepoFailed;
            }
            return StatusEnum.Success;
        }
        
       /// <summary>
       /// Sql script witb all database initialization . Important fields: device  data and history data.
       /// </summary>
        private static string API_DB_CREATION_SQL = @"
  CREATE TABLE IF NOT EXISTS ClientDeviceData (
  [SerialNumber] NVARCHAR(20), 
  [DeviceName] NVARCHAR(50),
  [IsApproved] BOOL,
  [CanReadDocuments] BOOL,
  [CanWriteDocuments] BOOL, 
  [CreatedAt] TIMESTAMP DEFAULT CURRENT_TIMESTAMP NOT NULL,
  CONSTRAINT [] PRIMARY KEY ([SerialNumber]));
  CREATE TABLE IF NOT EXISTS CommHistory (
  [SerialNumber] NVARCHAR(20) NOT NULL, 
  [OperationType] NVARCHAR(500) NOT NULL,
  [OperationAt] TIMESTAMP NOT NULL)";
    }
}
