/*
 * Reads stock items from the SQLite database file named by the paths repository, after the
 * constructor checks that the file exists. GetAll and GetBarcode each reload every row of the
 * stock table into the shared _stockItems list through ReadStockItemFromDB. They then return
 * either all of that list or only the rows matching one barcode. GetRepoItemsCount runs its own
 * COUNT query on a separate connection. Database errors are logged rather than thrown, so callers
 * get a partial list or a sentinel count.
 */
using ZenveTraApi.Infrastructure;
using TalroRo.Abstractions.DbAbstraction;
using TalroRo.Models.StockItems;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ZenveTraApi.Repository
{
    public class RepoReadableStockItemSqliteDb : IRepoReadableStockItem
    {
        private string _dbPath;
        private List<StockItem> _stockItems;
        private ILogger<RepoReadableStockItemSqliteDb> _logger;

        public RepoReadableStockItemSqliteDb(IDefaultPathsRepo pathsRepo, ILogger<RepoReadableStockItemSqliteDb> logger)
        {
            _logger = logger;
            if (pathsRepo == null || !File.Exists(pathsRepo?.SQLiteDatabase))
            {
                string errorMsg = "Data base file doesn't exists " + pathsRepo?.SQLiteDatabase;
                _logger.LogError(errorMsg);
                throw new Exception(errorMsg);
            }
            _dbPath = pathsRepo?.SQLiteDatabase;
            _stockItems = new List<StockItem>();
        }

        public async Task<int> GetRepoItemsCount()
        {
            // -1 is returned when opening the connection throws, and -999999999 when running the
            // query or converting its result throws.
            int count = -1;
            SqliteConnectionStringBuilder connectionStringBuilder = new SqliteConnectionStringBuilder() { DataSource = this._dbPath };

            await using SqliteConnection connection = new SqliteConnection(connectionStringBuilder.ConnectionString);
            try
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = $@"Select COUNT(*) from {StockItemDbAbstraction.DbTable}";
                try
                {
                    count = Convert.ToInt32(await command.ExecuteScalarAsync());
                }
                catch (Exception ee)
                {
                    _logger.LogError(ee, "Exception at conversion to integer");
                    count = -999999999;
                }
                connection.Close();
            }
            catch (Exception e)
            {
                _logger.LogError(e, "");
            }

            return count;
        }

        public async Task<IEnumerable<StockItem>> GetAll()
        {
            await ReadStockItemFromDB();
            return _stockItems;
        }

        public async Task<IEnumerable<StockItem>> GetBarcode(string barcode)
        {
            await ReadStockItemFromDB();
            // Filters by exact, case-sensitive string equality on BarCode after a full reload of
            // the table.
            return _stockItems.Where(item => item.BarCode == barcode).ToList();
        }

        private async Task ReadStockItemFromDB()
        {
            // Clearing first means a failed read leaves only the rows read before the error. Any
            // list earlier returned by GetAll is also emptied and refilled here, because it is
            // this same instance.
            _stockItems.Clear();
            SqliteConnectionStringBuilder connectionStringBuilder = new SqliteConnectionStringBuilder() { DataSource = this._dbPath };

            await using SqliteConnection connection = new SqliteConnection(connectionStringBuilder.ConnectionString);

            try
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = $@"SELECT * FROM {StockItemDbAbstraction.DbTable}";
                await using SqliteDataReader reader = await command.ExecuteReaderAsync();
                if (reader.HasRows)
                {
                    int fieldCount = reader.FieldCount;
                    while (reader.Read())
                    {
                        // Columns are read by position from SELECT *, so the table's column order
                        // must match this mapping: barcode, name, purchase price, selling price,
                        // amount, index, unit, unit price, weight, divider. A null column gives a
                        // null property.
                        var stockItem = new StockItemDAL();
                        stockItem.BarCode = reader.IsDBNull(0) ? null : reader.GetString(0);
                        stockItem.Name = reader.IsDBNull(1) ? null : reader.GetString(1);
                        stockItem.PurchasePriceString = reader.IsDBNull(2) ? null : reader.GetString(2);
                        stockItem.SellingPriceString = reader.IsDBNull(3) ? null : reader.GetString(3);
                        stockItem.AmountInStockString = reader.IsDBNull(4) ? null : reader.GetString(4);
                        stockItem.Index = reader.IsDBNull(5) ? null : reader.GetString(5);
                        stockItem.Unit = reader.IsDBNull(6) ? null : reader.GetString(6);
                        stockItem.UnitPrice = reader.IsDBNull(7) ? null : reader.GetString(7);
                        stockItem.Weight = reader.IsDBNull(8) ? null : reader.GetString(8);
                        stockItem.DividerString = reader.IsDBNull(9) ? null : reader.GetString(9);

                        // Runs once all ten string fields are set and before the item joins the
                        // list, which stores it as a StockItem.
                        stockItem.MakeSafeConversions();

                        _stockItems.Add(stockItem);
                    }
                }

                connection.Close();
            }
            catch (Exception e)
            {
                // Only the message is logged. The exception is swallowed, and the caller receives
                // the list as it stands.
                _logger?.LogError($"Error at reading stock from data base: " + e.Message);
            }

            return;
        }


    }


}
