/*
 * Holds fixed file names and derives the relative paths of the SQLite database and the JMI-Serwer
 * executable from one working directory.
 */
using System.IO;
using ZenveTraApi.Models;

namespace ZenveTraApi.Infrastructure
{
    public class DefaultPathsRepo : IDefaultPathsRepo
    {
        public string SqliteDbFileName { get; } = "JMobileInwDatabase3.5v4.db";
        public string SQLiteDatabase { get; }

        public string JmiServerName { get; } = "JMI-Serwer.exe";
        public string JmiServerFullPath { get;}
        public string JmiServerRelativeWorkingDirectory { get; } = Path.Combine(".", "ZenveTraAPIExchange");
        public string ApiSQLiteDatabase { get; set; } = "ZenveTraApiSqliteDb.db";

        public DefaultPathsRepo()
        {
            // Built once here from the get-only directory, e.g.
            // "./ZenveTraAPIExchange/JMobileInwDatabase3.5v4.db" with a slash separator. The
            // settable ApiSQLiteDatabase plays no part in these paths.
            this.SQLiteDatabase = Path.Combine(JmiServerRelativeWorkingDirectory, SqliteDbFileName);
            this.JmiServerFullPath = Path.Combine(JmiServerRelativeWorkingDirectory, JmiServerName);
        }
    }
}
