/*
 * Reads key/value parameter rows from the SQLite database file named by the paths repository and
 * hands them out as a string dictionary. The constructor checks that file once. Each GetDictionary
 * call then replaces the Settings field and fills it through ReadParamSettingsFromDB on a fresh
 * connection. Read errors are logged, and the dictionary is returned with whatever rows were added
 * before the failure.
 */
using ZenveTraApi.Infrastructure;
using TalroRo.Abstractions.DbAbstraction;
using TalroRo.Models.Enums;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace ZenveTraApi.Repository
{
    public class RepoReadableParameterSettings : IRepoReadableParameterSettings
    {
        private string _dbPath;
        Dictionary<string, string> Settings = new Dictionary<string, string>();
        private ILogger<RepoReadableStockItemSqliteDb> _logger;

        public RepoReadableParameterSettings(IDefaultPathsRepo pathsRepo, ILogger<RepoReadableStockItemSqliteDb> logger)
        {
            _logger = logger;
            // Fails at construction, so a missing database file surfaces when the repository is
            // created rather than at the first read.
            if (pathsRepo == null || !File.Exists(pathsRepo?.SQLiteDatabase))
            {
                string errorMsg = "Data base file doesn't exists " + pathsRepo?.SQLiteDatabase;
                _logger.LogError(errorMsg);
                throw new Exception(errorMsg);
            }
            _dbPath = pathsRepo?.SQLiteDatabase;
        }

        public async Task<Dictionary<string, string>> GetDictionary()
        {
            // Each call reads into a new dictionary, so a second call sees the current rows.
            Settings = new Dictionary<string, string>();
            await ReadParamSettingsFromDB();
            return Settings;
        }

        private async Task<StatusEnum> ReadParamSettingsFromDB()
        {
            SqliteConnectionStringBuilder connectionStringBuilder = new SqliteConnectionStringBuilder() { DataSource = this._dbPath };

            var statusEnum = StatusEnum.StatusOk;
            // The connection is disposed when the method exits, on both the success and the error
            // path.
            await using SqliteConnection connection = new SqliteConnection(connectionStringBuilder.ConnectionString);

            try
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = $@"SELECT {ParamSettingsDbAbstraction.KeyColumnName}, {ParamSettingsDbAbstraction.ValueColumnName} FROM {ParamSettingsDbAbstraction.DbTable}";
                await using SqliteDataReader reader = await command.ExecuteReaderAsync();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // Rows with a null or whitespace key are skipped, and a null value becomes
                        // an empty string.
                        if (!reader.IsDBNull(0) && !String.IsNullOrWhiteSpace(reader.GetString(0)))
                        {
                            var key = reader.GetString(0);
                            var value = reader.IsDBNull(1) ? String.Empty : reader.GetString(1);

                            // Dictionary.Add throws on a repeated key, which lands in the catch
                            // below: the read stops there and the rows added so far stay in
                            // Settings.
                            Settings.Add(key, value);
                        }
                    }

                }

                connection.Close();
                return statusEnum;
            }
            catch (Exception e)
            {
                _logger?.LogError($"Error at reading parameters from database: " + e.Message);
                statusEnum = StatusEnum.DbReadError;
            }

            return statusEnum;
        }
    }
}
