/*
 * Creates one shared DBSQLiteServices the first time Database is read, which opens the database,
 * and returns that same instance on every later read.
 */
using ElteTixCommon.Services;

namespace ElteTixCommon.Models
{
    public static class DBSQLiteRepo
    {
        static DBSQLiteServices database;

        public static DBSQLiteServices Database
        {
            get
            {
                if (database == null)
                {
                    database = new DBSQLiteServices();
                }
                return database;
            }
        }
    }

}
