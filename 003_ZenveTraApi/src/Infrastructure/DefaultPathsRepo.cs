using ZenveTraApi.Models;

namespace ZenveTraApi.Infrastructure
{
    public class DefaultPathsRepo : IDefaultPathsRepo
    {
        public string SqliteDbFileName { get; } = "JMobileInwDatabase3.5v4.db";
        public string SQLiteDatabase { get; }

        public string JmiServerName { get; } = "JMI-Serwer.exe";
        public string JmiServerFullPath { get;}
        public string JmiServerRelativeWorkingDirectory { get; } = ".\\ZenveTraAPIExchange";
        public string ApiSQLiteDatabase { get; set; } = "ZenveTraApiSqliteDb.db";

        public DefaultPathsRepo()
        {
            this.SQLiteDatabase = JmiServerRelativeWorkingDirectory + "\\" + SqliteDbFileName;
            this.JmiServerFullPath = JmiServerRelativeWorkingDirectory + "\\" + JmiServerName;
        }
    }
}
