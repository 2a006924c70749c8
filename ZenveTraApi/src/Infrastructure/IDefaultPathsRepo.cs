/*
 * Describes the configured paths and server names shared across the API. The controllers use
 * JmiServerName and JmiServerRelativeWorkingDirectory to launch server executables, and
 * ApiSQLiteDatabase is the only one that can be assigned.
 */
using Microsoft.Extensions.Configuration;
using NLog;

namespace ZenveTraApi.Infrastructure
{
    public interface IDefaultPathsRepo
    {
        string SQLiteDatabase { get; }
        string JmiServerName { get; }
        string JmiServerFullPath { get; }
        string SqliteDbFileName { get; }
        string JmiServerRelativeWorkingDirectory { get; }
        string ApiSQLiteDatabase { get; set; }
    }
}
