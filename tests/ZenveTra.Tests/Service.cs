/*
 * Runs ZenveTraApi as a child dotnet process and gives tests HTTP and SQL access to it. Each
 * Service makes its own temporary working folder holding ZenveTraAPIExchange with JMI-Serwer.exe
 * in it. It then starts the service there with the repo's ZenveTraApi folder as content root and
 * polls /root until the service answers. Dispose kills the process and removes the folder.
 * Services starts two instances on fixed URLs; every test in the "service" collection shares them,
 * and parallel runs are off for the whole assembly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenveTra.Tests
{
    /// <summary>
    /// The service as its start joins it: ZenveTraApi.dll run by dotnet in a working folder of its own,
    /// with the exchange tool's stand-in in ZenveTraAPIExchange and the project folder as content root.
    /// </summary>
    public sealed class Service : IDisposable
    {
        /// <summary>
        /// Found by walking up from the test output folder to the folder that holds ZenveTra.slnx.
        /// </summary>
        public static readonly string Repo = FindRepo();
        public readonly string Url;
        public readonly string Folder = Directory.CreateTempSubdirectory("zenvetra").FullName;
        public readonly HttpClient Http;
        private readonly string[] _args;
        private Process _process;

        public Service(string url, params string[] args)
        {
            Url = url;
            _args = args;
            Directory.CreateDirectory(Path.Combine(Folder, "ZenveTraAPIExchange"));
            File.Copy(Path.Combine(Repo, "stubs", "JMI-Serwer.exe"), ExchangePath("JMI-Serwer.exe"));
            Http = new HttpClient { BaseAddress = new Uri(url) };
            // Every request through Http carries this serial unless a test builds its own client.
            Http.DefaultRequestHeaders.Add("X-DeviceId", "TESTSERIAL01");
            Start();
        }

        public string ExchangePath(string name) => Path.Combine(Folder, "ZenveTraAPIExchange", name);

        public void Start()
        {
            // Output is redirected and read asynchronously below, so the pipe is drained and
            // cannot fill up and block the service.
            var startInfo = new ProcessStartInfo("dotnet") { WorkingDirectory = Folder, RedirectStandardOutput = true };
            // The caller's extra arguments come last, for example
            // --ApiControlOptions:LimitDeviceAccess=true for Limited.
            foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "ZenveTraApi.dll"), "--urls", Url,
                         "--contentRoot", Path.Combine(Repo, "ZenveTraApi") }.Concat(_args))
                startInfo.ArgumentList.Add(arg);
            _process = Process.Start(startInfo);
            _process.BeginOutputReadLine();
            // Up to 100 tries 200 ms apart, about 20 seconds in all. A refused connection surfaces
            // as AggregateException from .Result and is retried the same way as a non-success
            // code.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    if (Http.GetAsync("/root").Result.IsSuccessStatusCode) return;
                }
                catch (AggregateException) { }
                Thread.Sleep(200);
            }
            throw new TimeoutException("ZenveTraApi did not start at " + Url);
        }

        public void Stop()
        {
            // Kills the whole process tree and waits for exit, so the folder's files are released
            // before Dispose deletes it.
            _process.Kill(true);
            _process.WaitForExit();
        }

        /// <summary>
        /// Runs SQL on the terminal database that the service created at its start.
        /// </summary>
        public void TerminalSql(string sql, params (string, object)[] parameters)
        {
            using var connection = new SqliteConnection("Data Source=" + ExchangePath("JMobileInwDatabase3.5v4.db"));
            connection.Open();
            var command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (var (name, value) in parameters) command.Parameters.AddWithValue(name, value);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Posts a page's form the way a browser does: the antiforgery token and cookie of a GET first.
        /// </summary>
        public async Task<HttpResponseMessage> PostForm(string page, string handlerQuery, params (string, string)[] fields)
        {
            // The new handler keeps its own cookies, so the antiforgery cookie from the GET goes
            // back with the POST. Redirects are off so callers see the 302 and its Location. This
            // client sends no X-DeviceId header.
            var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = Http.BaseAddress };
            var form = await client.GetStringAsync(page);
            // If the page has no token field, Groups[1].Value is empty and the form is posted with
            // an empty token.
            var token = Regex.Match(form, "__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)").Groups[1].Value;
            var content = new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2))
                .Append(new KeyValuePair<string, string>("__RequestVerificationToken", token)));
            // The page's query is dropped and the handler query appended. "/RTCTools" with
            // "?handler=GetDeviceStatus" posts to /RTCTools?handler=GetDeviceStatus, while
            // "/Update?id=X" with "" posts to /Update.
            return await client.PostAsync(page.Split('?')[0] + handlerQuery, content);
        }

        public void Dispose()
        {
            Stop();
            Directory.Delete(Folder, true);
        }

        private static string FindRepo()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "ZenveTra.slnx"))) dir = dir.Parent;
            return dir.FullName;
        }
    }

    /// <summary>
    /// The service on http://localhost:5000, where ElteTixClient sends, and a second one with the device
    /// limit on, on 127.0.0.1:5056.
    /// </summary>
    public sealed class Services : IDisposable
    {
        public readonly Service Main = new Service("http://localhost:5000");
        /// <summary>
        /// Both instances start at construction, each waiting until it answers. Dispose stops Main
        /// first.
        /// </summary>
        public readonly Service Limited = new Service("http://127.0.0.1:5056", "--ApiControlOptions:LimitDeviceAccess=true");

        public void Dispose()
        {
            Main.Dispose();
            Limited.Dispose();
        }
    }

    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<Services> { }
}
