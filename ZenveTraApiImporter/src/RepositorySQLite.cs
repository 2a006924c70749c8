/*
 * Prepares a SQLite database file for the exchange tool by creating its folder, the file and five
 * tables when the file is missing. The constructor fixes the path, and CreateBase works only from
 * that path. Tables are built only in the same call that creates the file, so an existing file is
 * left untouched, even if it lacks tables.
 */
using System;
using System.Data.Common;
using System.IO;
using Microsoft.Data.Sqlite;

namespace ZenveTraApiImporter
{
    public class RepositorySQLite
    {
        private string baseFile;

        /// <summary>
        /// An empty string counts as no argument and selects the default path, which is relative
        /// and so resolves against the process's current directory, not the application base
        /// directory.
        /// </summary>
        public RepositorySQLite(string BaseFile = null)
        {
            if (string.IsNullOrEmpty(BaseFile))
                baseFile = @".\ZenveTraApiExchange\JMobileInwDatabase3.5v4.db";
            else
                baseFile = BaseFile;
        }

        /// <summary>
        /// Create new sqlite base file and database if base file not exist.
        /// </summary>
       
        public void CreateBase()
        {
            string dir = string.Empty;
            try
            {
                dir = Path.GetDirectoryName(baseFile);
                // GetDirectoryName returns an empty string for a bare file name; that case is
                // skipped and the file goes in the current directory.
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                //If base file not exists, create it with the tables
                if (!File.Exists(baseFile))
                {
                    // Closing the handle from File.Create at once leaves an empty file that SQLite
                    // then opens and fills as a new database.
                    File.Create(baseFile).Close();

                    using (var connection = new SqliteConnection("Data Source=" + baseFile))
                    {
                        connection.Open();
                        // The one command object is reused: each CommandText is set and executed
                        // in turn, so the statements run one by one with no explicit transaction.
                        DbCommand c = connection.CreateCommand();

                        // create table for export documents

                        c.CommandText = @"CREATE TABLE IF NOT EXISTS DocTable1(
                            DocId INTEGER PRIMARY KEY AUTOINCREMENT,
                            DocOpis NVARCHAR(100) NOT NULL UNIQUE,
                            DocIlosc FLOAT(8),
                            DocTyp NVARCHAR(10),
                            DocIloscZad FLOAT(8),
                            DocDoEksportu BOOL)";
                        c.ExecuteNonQuery();

                        c.CommandText = @"CREATE TABLE Table1(
  KodKreskowy NVARCHAR(25) NOT NULL, 
  Nazwa NVARCHAR(60), 
  CenaPC FLOAT(8), 
  CenaPC2 FLOAT(8), 
  IloscPC FLOAT(8), 
  Indeks NVARCHAR(40), 
  Jednostka NVARCHAR(10), 
  CenaZaJednostke NVARCHAR(14), 
  Gramatura NVARCHAR(10), 
  Dzielnik FLOAT(8), 
  CONSTRAINT [] PRIMARY KEY (KodKreskowy)) WITHOUT ROWID;";
                        c.ExecuteNonQuery();

                        c.CommandText = @"CREATE TABLE [Table2] (
  [Id1] BIGINT(8), 
  [KodKreskowy1] NVARCHAR(25), 
  [Ilosc] FLOAT(8), 
  [DocId1] BIGINT(8), 
  [Table2Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, 
  [IloscZad] FLOAT(8))";
                        c.ExecuteNonQuery();

                        c.CommandText = @"CREATE TABLE [TowAlias] (
  [KodAlias] NVARCHAR(25) NOT NULL, 
  [Kod] NVARCHAR(25) NOT NULL, 
  CONSTRAINT [] PRIMARY KEY ([KodAlias]))";
                        c.ExecuteNonQuery();
                        
                        c.CommandText = @"CREATE TABLE [Table1Info] (
  [Parametr_Name] NVARCHAR(20), 
  [Wartosc] NVARCHAR(5000), 
  CONSTRAINT [] PRIMARY KEY ([Parametr_Name]))";
                        c.ExecuteNonQuery();
                    } 
                }                
            }                  
            catch (Exception e)
            {
                
                throw e;
            }


        }
    }
}
