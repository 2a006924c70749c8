using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ElteTixCommon.Models;
using ElteTixCommon.Services;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xunit;

namespace ZenveTra.Tests
{
    /// <summary>
    /// The REST jobs A1–A13, through the running service.
    /// </summary>
    [Collection("service")]
    public class ApiTests
    {
        private readonly Service _service;

        public ApiTests(Services services)
        {
            _service = services.Main;
            _service.TerminalSql("DELETE FROM Table1; DELETE FROM Table1Info; DELETE FROM DocTable1; DELETE FROM Table2;" +
                "INSERT INTO Table1(KodKreskowy, Nazwa, CenaPC, CenaPC2, IloscPC) VALUES ('5900001', 'Milk', 2.5, 3.99, 10), ('5900002', 'Bread', 1, 2.49, 5);" +
                "INSERT INTO Table1Info VALUES ('info_last_product', '2026-12-01 10:00'), ('info_label', 'L1')");
        }

        private async Task<JToken> Get(string path) => JToken.Parse(await _service.Http.GetStringAsync(path));

        private Task<HttpResponseMessage> PostDocuments(string json) =>
            _service.Http.PostAsync("/InventoryDoc", new StringContent(json, Encoding.UTF8, "application/json"));

        /// <summary>
        /// One upload holds the device serial TESTSERIAL01 and a single document with the given
        /// name and CC flag. That document has one position, for Milk's barcode, with the given
        /// amount and an expected amount of 3.
        /// </summary>
        private static string Document(string name, int docIsCC, decimal amount) =>
            "{\"DeviceData\":{\"UniqueIdentifier\":\"TESTSERIAL01\"},\"Items\":[{\"Name\":\"" + name + "\",\"DocumentType\":\"INW\",\"DocIsCC\":" + docIsCC +
            ",\"Positions\":[{\"BarCode\":\"5900001\",\"Amount\":" + amount + ",\"AmountExpected\":3}]}]}";

        [Fact]
        public async Task Root_links_the_resources()
        {
            var root = await Get("/root");

            // The links are absolute URLs on localhost port 5000, one for each resource.
            Assert.Equal("http://localhost:5000/Product", (string)root["product"]);
            Assert.Equal("http://localhost:5000/InventoryDoc", (string)root["inventoryDocuments"]);
            Assert.Equal("http://localhost:5000/Setting", (string)root["settings"]);
            Assert.Equal("http://localhost:5000/Jsoperations", (string)root["jsOperations"]);
        }

        [Fact]
        public async Task Product_page_holds_size_items_and_the_total_count()
        {
            // Page 2 of size 1 gives the second product, Bread, while length counts both rows.
            // Bread's CenaPC2 of 2.49 comes back as sellingPrice and its CenaPC of 1 as
            // purchasePrice.
            var page = await Get("/Product?Page=2&Size=1");

            Assert.Equal(2, (int)page["length"]);
            Assert.Equal("Bread", (string)page["items"].Single()["name"]);
            Assert.Equal(2.49m, (decimal)page["items"][0]["sellingPrice"]);
            Assert.Equal(1m, (decimal)page["items"][0]["purchasePrice"]);
        }

        [Fact]
        public async Task Product_by_barcode_gives_its_products_or_an_empty_list()
        {
            Assert.Equal("Milk", (string)(await Get("/Product/5900001"))["items"].Single()["name"]);
            // An unknown barcode still gives a normal answer, with an empty items list.
            Assert.Empty((await Get("/Product/0000000"))["items"]);
        }

        [Fact]
        public async Task Documents_are_saved_a_doubled_name_rejected_and_a_CC_document_replaces_the_stored_one()
        {
            // The first upload stores INW/1 with amount 2. The second, with the same name and
            // DocIsCC 0, is refused. The third, with DocIsCC 1, is accepted, and the list then
            // holds one document with amount 7, so the CC upload replaced the stored one.
            Assert.Contains("DocumentSavedConfirmation INW/1", await (await PostDocuments(Document("INW/1", 0, 2))).Content.ReadAsStringAsync());
            Assert.Contains("DocumentRejectedDoubledName INW/1", await (await PostDocuments(Document("INW/1", 0, 5))).Content.ReadAsStringAsync());
            Assert.Contains("DocumentSavedConfirmation INW/1", await (await PostDocuments(Document("INW/1", 1, 7))).Content.ReadAsStringAsync());

            var documents = await Get("/InventoryDoc");
            var document = documents["items"].Single();
            Assert.Equal(1, (int)documents["length"]);
            Assert.Equal(1, (int)document["docIsCC"]);
            Assert.Equal(7m, (decimal)document["positions"].Single()["amount"]);
            Assert.Equal(3m, (decimal)document["positions"].Single()["amountExpected"]);
        }

        [Fact]
        public async Task Documents_keep_their_CC_flag_when_the_table_gains_CreatedAt()
        {
            // Recreates DocTable1 without a CreatedAt column and with one row flagged CC. The read
            // must still return that row with DocIsCC 1.
            _service.TerminalSql("DROP TABLE DocTable1; CREATE TABLE DocTable1(DocId INTEGER PRIMARY KEY AUTOINCREMENT, DocOpis NVARCHAR(100) NOT NULL UNIQUE," +
                " DocIlosc FLOAT(8), DocTyp NVARCHAR(10), DocIloscZad FLOAT(8), DocDoEksportu BOOL, DocIsCC INTEGER);" +
                " INSERT INTO DocTable1(DocOpis, DocTyp, DocIsCC) VALUES ('INW/CC', 'INW', 1)");

            var document = (await Get("/InventoryDoc"))["items"].Single();

            Assert.Equal("INW/CC", (string)document["name"]);
            Assert.Equal(1, (int)document["docIsCC"]);
        }

        [Fact]
        public async Task A_document_upload_without_device_data_is_a_bad_request()
        {
            // A body with items but no DeviceData must be refused with 400.
            var response = await PostDocuments("{\"Items\":[]}");

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        }

        [Fact]
        public async Task Settings_hold_the_table_and_the_registered_device_name()
        {
            var settings = await Get("/Setting");

            // The two seeded rows plus info_device_name make three. Its value is the serial
            // TESTSERIAL01 followed by an underscore.
            Assert.Equal(3, (int)settings["length"]);
            Assert.Equal("L1", (string)settings["settings"]["info_label"]);
            Assert.Equal("TESTSERIAL01_", (string)settings["settings"]["info_device_name"]);
            Assert.Equal("2026-12-01 10:00", (string)(await Get("/Setting/info_last_product"))["value"]);
        }

        [Fact]
        public async Task Download_gives_the_terminal_database_or_the_last_product_update()
        {
            var bytes = await _service.Http.GetByteArrayAsync("/Download/getbase");

            // Every SQLite database file starts with the 15 characters SQLite format 3, so this is
            // a raw database file, byte for byte the one in the exchange folder.
            Assert.Equal("SQLite format 3", Encoding.ASCII.GetString(bytes, 0, 15));
            Assert.Equal(File.ReadAllBytes(_service.ExchangePath("JMobileInwDatabase3.5v4.db")), bytes);
            Assert.Equal("2026-12-01 10:00", (string)(await Get("/Download/lastupdate"))["value"]);
        }

        [Theory]
        [InlineData("/Import", "ImportMessage", "ImportProducts")]
        [InlineData("/Export", "ExportMessage", "ExportDocuments")]
        public async Task Import_and_export_run_the_exchange_tool_in_its_working_folder(string path, string message, string command)
        {
            // GET only answers the page. The POST below is what runs the tool.
            Assert.Equal(HttpStatusCode.OK, (await _service.Http.GetAsync(path)).StatusCode);

            var answer = await (await _service.Http.PostAsync(path, null)).Content.ReadAsStringAsync();

            Assert.Contains("Successful" + message, answer);
            Assert.EndsWith($" {command} {Path.Combine(_service.Folder, "ZenveTraAPIExchange")}",
                File.ReadAllLines(_service.ExchangePath("JMI-Serwer.log")).Last());

            var tool = _service.ExchangePath("JMI-Serwer.exe");
            // The real tool is moved aside and a script exiting with 3 takes its place, so the
            // action must answer 500 with the Failed message. The finally block moves the tool
            // back over the script.
            File.Move(tool, tool + ".away");
            try
            {
                File.WriteAllText(tool, "#!/bin/sh\nexit 3\n");
                // The new script must be executable for the service to start it.
                File.SetUnixFileMode(tool, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
                var failed = await _service.Http.PostAsync(path, null);

                Assert.Equal(HttpStatusCode.InternalServerError, failed.StatusCode);
                Assert.Contains("Failed" + message, await failed.Content.ReadAsStringAsync());
            }
            finally
            {
                File.Move(tool + ".away", tool, true);
            }
        }

        [Fact]
        public async Task Jsoperations_give_a_filtered_page_of_device_sessions()
        {
            // The phone is taken from the clock so that rows from earlier runs in the shared
            // database don't match. For example, ticks ending in 12345678 give 612345678.
            var phone = "6" + DateTime.Now.Ticks % 100000000;
            // The two sessions are written straight through DBSQLiteServices, not through the hub.
            var database = new DBSQLiteServices();
            foreach (var serial in new[] { "JS-DEV-1", "JS-DEV-2" })
                database.InsertOrUpdate(new DeviceOperation { DeviceIdSerial = serial, DeviceName = "Tab " + serial, CustomerPhone = phone, PowerSource = BatteryPowerSource.Battery });

            // Both sessions match the phone and today's date. Page 1 of size 1 shows one of them,
            // JS-DEV-2, while length still counts both. The DeviceName filter JS-DEV-3 matches
            // neither.
            var page = await Get($"/Jsoperations?Page=1&Size=1&CustomerPhone={phone}&DateStart={DateTime.Today:yyyy-MM-dd}&DateEnd={DateTime.Today:yyyy-MM-dd}");

            Assert.Equal(2, (int)page["length"]);
            Assert.Equal("JS-DEV-2", (string)page["items"].Single()["deviceIdSerial"]);
            Assert.Empty((await Get($"/Jsoperations?CustomerPhone={phone}&DeviceName=JS-DEV-3"))["items"]);
        }

        [Fact]
        public async Task An_error_in_an_action_comes_back_as_a_json_ApiError()
        {
            var database = _service.ExchangePath("JMobileInwDatabase3.5v4.db");
            // With the database moved away, the product query fails. The answer must be a 500
            // whose JSON holds the fixed message and a detail starting with the error text. The
            // finally block puts the file back.
            File.Move(database, database + ".away");
            try
            {
                var response = await _service.Http.GetAsync("/Product");
                var error = JToken.Parse(await response.Content.ReadAsStringAsync());

                Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
                Assert.Equal("Server error occured.", (string)error["message"]);
                Assert.StartsWith("Data base file doesn't exists", (string)error["detail"]);
            }
            finally
            {
                File.Move(database + ".away", database);
            }
        }
    }

    /// <summary>
    /// The device access guard (A13) on the service whose device limit is on.
    /// </summary>
    [Collection("service")]
    public class DeviceAccessGuardTests
    {
        private readonly Service _service;

        /// <summary>
        /// The Limited instance is the one with the device check on. Main, used by ApiTests, is
        /// not.
        /// </summary>
        public DeviceAccessGuardTests(Services services) => _service = services.Limited;

        /// <summary>
        /// A client whose connections leave from the given loopback address.
        /// </summary>
        private HttpClient ClientFrom(string address, string serial)
        {
            // ConnectCallback replaces the handler's own connect. It binds the socket to the given
            // address with port 0, so any free port is used, then connects to loopback on the port
            // from the request, so the service sees the request come from that address.
            var handler = new SocketsHttpHandler
            {
                ConnectCallback = async (context, token) =>
                {
                    var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    socket.Bind(new IPEndPoint(IPAddress.Parse(address), 0));
                    await socket.ConnectAsync(IPAddress.Loopback, context.DnsEndPoint.Port, token);
                    return new NetworkStream(socket, true);
                }
            };
            var client = new HttpClient(handler) { BaseAddress = new Uri(_service.Url) };
            // The serial travels in the X-DeviceId header on every request from this client.
            client.DefaultRequestHeaders.Add("X-DeviceId", serial);
            return client;
        }

        private async Task<string> History() => await _service.Http.GetStringAsync("/History");

        [Fact]
        public async Task An_unapproved_device_from_another_address_is_registered_logged_and_rejected()
        {
            // A serial from the clock is new to the service on every run, so it starts
            // unregistered.
            var serial = "GUARD" + DateTime.Now.Ticks;

            var answer = await ClientFrom("127.0.0.2", serial).GetStringAsync("/Setting");

            // The refusal comes with a success status, carrying the text in items instead of
            // settings. The serial still appears on /Info, and the request appears in /History
            // marked as coming from an unregistered device.
            Assert.Equal("{\"items\":[\"Unregistered device can't interact with API\"]}", answer);
            Assert.Contains(serial, await _service.Http.GetStringAsync("/Info"));
            Assert.Contains("GET - /Setting -  | IP: 127.0.0.2 (Unregistered device)", await History());
        }

        [Fact]
        public async Task The_servers_own_address_and_an_approved_device_pass()
        {
            var serial = "GUARD" + DateTime.Now.Ticks;
            Assert.Contains("\"settings\"", await ClientFrom("127.0.0.1", serial).GetStringAsync("/Setting"));

            // Posting the device edit form with IsActive true approves the serial. A redirect is
            // the form's success answer, after which the same serial also passes from 127.0.0.2.
            var saved = await _service.PostForm("/Update?id=" + serial, "", ("currentDeviceData.SerialNumber", serial), ("currentDeviceData.IsActive", "true"));
            Assert.Equal(HttpStatusCode.Redirect, saved.StatusCode);

            Assert.Contains("\"settings\"", await ClientFrom("127.0.0.2", serial).GetStringAsync("/Setting"));
        }

        [Fact]
        public async Task A_short_serial_is_not_registered()
        {
            // SHORT1234 is logged in /History but gets no table cell on /Info.
            await ClientFrom("127.0.0.2", "SHORT1234").GetStringAsync("/Setting");

            Assert.DoesNotContain("SHORT1234</td>", await _service.Http.GetStringAsync("/Info"));
            Assert.Contains("SHORT1234", await History());
        }
    }
}
