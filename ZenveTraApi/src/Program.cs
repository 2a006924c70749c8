/*
 * Creates the terminal SQLite database, then builds and runs the web host. It registers the
 * repositories and shared services, adds controllers with two global filters and Newtonsoft JSON,
 * Razor pages from /src/Pages and a SignalR chat hub. Once the server is listening, the port of
 * its first URL is stored in SignalRAPI.Port.
 */
using ElteTixCommon.Models;
using ElteTixCommon.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using System;
using System.Linq;
using ZenveTraApi.Filters;
using ZenveTraApi.Hubs;
using ZenveTraApi.Infrastructure;
using ZenveTraApi.Models;
using ZenveTraApi.Repository;
using ZenveTraApiImporter;

namespace ZenveTraApi
{
    public class Program
    {
        /// <summary>
        /// The terminal database, the same file as DefaultPathsRepo.SQLiteDatabase
        /// </summary>
        public static string SQLiteTerminalDbPath = new DefaultPathsRepo().SQLiteDatabase;

        public static string mainVersionInfo = VersionInfo.ZenveTraApiVersion;

        public static void Main(string[] args)
        {
            // CreateBase runs on the terminal database file before the host is built or any
            // request is served.
            new RepositorySQLite(SQLiteTerminalDbPath).CreateBase();

            var builder = WebApplication.CreateBuilder(args);

            // Singletons are shared for the host's lifetime, while the scoped repositories below
            // get a new instance for each request.
            builder.Services.AddSingleton<IDefaultPathsRepo, DefaultPathsRepo>();
            builder.Services.AddScoped<IRepoReadableParameterSettings, RepoReadableParameterSettings>();
            builder.Services.AddScoped<IRepoReadableStockItem, RepoReadableStockItemSqliteDb>();
            builder.Services.AddScoped<IRepoReadWriteInventoryDocument, RepoReadWriteInventoryDocumentSqliteDb>();
            builder.Services.AddScoped<IRepoReadWriteApiInternalDb, RepoReadWriteApiInternalDb>();
            builder.Services.AddSingleton<IDBServices, DBSQLiteServices>();
            builder.Services.AddSingleton<ISignalRAPIService, SignalRAPIService>();
            // The options bind to the configuration section named exactly ApiControlOptions.
            builder.Services.Configure<ApiControlOptions>(builder.Configuration.GetSection(nameof(ApiControlOptions)));

            builder.Services.AddControllers(options =>
            {
                options.Filters.Add<JsonExceptionFilter>();
                options.Filters.Add(new DeviceAccessGuardAttribute());
            }).AddNewtonsoftJson();
            builder.Services.AddApiVersioning(options => options.AssumeDefaultVersionWhenUnspecified = true);
            builder.Services.AddLocalization();
            builder.Services.AddRazorPages(options => options.RootDirectory = "/src/Pages");
            builder.Services.AddSignalR();

            var app = builder.Build();

            app.UseStaticFiles();
            app.MapControllers();
            app.MapRazorPages();
            app.MapHub<ChatHub>("/SignalRChat/chathub");

            app.Start();
            SignalRAPI.Port = new Uri(app.Urls.First()).Port;
            app.WaitForShutdown();
        }
    }
}
