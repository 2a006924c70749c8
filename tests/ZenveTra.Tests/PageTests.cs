/*
 * Drives the running service's admin pages over HTTP and checks the HTML they return. Each test
 * makes its own device data in one of two ways: it calls the service with a unique serial in
 * X-DeviceId, or it writes straight to the device database. It then reads the pages back with the
 * shared Main service's client. Form posts go through PostForm so they carry an antiforgery token.
 * Hub-bound buttons are checked by waiting for their message on a HubClient.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using ElteTixCommon.Models;
using ElteTixCommon.Models.DBModels;
using ElteTixCommon.Services;
using Xamarin.Essentials;
using Xunit;

namespace ZenveTra.Tests
{
    /// <summary>
    /// The admin pages P1–P8, on data the tests make.
    /// </summary>
    [Collection("service")]
    public class PageTests
    {
        private readonly Service _service;
        /// <summary>
        /// Rows written through this appear on the RTCOperations and RTCTools pages, so tests can
        /// seed sessions and devices without going through the API.
        /// </summary>
        private readonly DBSQLiteServices _database = new DBSQLiteServices();
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own tick-based serial
        /// and picks out only its own rows among those other tests leave behind.
        /// </summary>
        private readonly string _serial = "PAGE" + DateTime.Now.Ticks;

        public PageTests(Services services) => _service = services.Main;

        private Task<string> Page(string path) => _service.Http.GetStringAsync(path);

        private async Task RegisterDevice()
        {
            // A separate client is needed because the shared one always sends X-DeviceId
            // TESTSERIAL01; this one sends the test serial instead.
            var client = new HttpClient { BaseAddress = _service.Http.BaseAddress };
            client.DefaultRequestHeaders.Add("X-DeviceId", _serial);
            // Any call carrying the header registers the serial. The from= query marks this call
            // so the History test can find it.
            await client.GetAsync("/Setting?from=" + _serial);
        }

        [Fact]
        public async Task Index_links_the_pages()
        {
            var index = await Page("/");

            foreach (var page in new[] { "/Info", "/History", "/RTCOperations", "/RTCTools", "/SignalRChat" })
                Assert.Contains($"href=\"{page}\"", index);
        }

        [Fact]
        public async Task Info_shows_the_service_and_the_registered_devices()
        {
            await RegisterDevice();

            var info = await Page("/Info");

            Assert.Contains("ZenveTraApi 1.0.0.0", info);
            Assert.Contains("Base path: " + _service.Folder, info);
            Assert.Contains("Terminal database file location: ./ZenveTraAPIExchange/JMobileInwDatabase3.5v4.db", info);
            Assert.Contains("Device limit active: False", info);
            Assert.Contains($"<a href=\"/Update?id={_serial}\">Update</a> <a href=\"/Delete?id={_serial}\">Delete</a>", info);
        }

        [Fact]
        public async Task History_lists_the_calls_newest_first()
        {
            await RegisterDevice();
            await _service.Http.GetAsync("/Setting?second=" + _serial);

            var history = await Page("/History");

            // The newer call must come first: its index has to lie between 0 and the older call's
            // index. A missing entry on either side gives -1, which fails the range.
            Assert.InRange(history.IndexOf("/Setting - ?second=" + _serial), 0, history.IndexOf("/Setting - ?from=" + _serial));
        }

        [Fact]
        public async Task Update_saves_the_device()
        {
            await RegisterDevice();
            Assert.Contains($"value=\"{_serial}\"", await Page("/Update?id=" + _serial));

            var response = await _service.PostForm("/Update?id=" + _serial, "", ("currentDeviceData.SerialNumber", _serial),
                ("currentDeviceData.DeviceName", "Shelf tablet"), ("currentDeviceData.CanReadDocs", "true"));

            // A successful save redirects to the index page. PostForm turns redirects off, so the
            // Location header can be read here.
            Assert.Equal("/", response.Headers.Location.OriginalString);
            // Splitting on <tr> isolates the device's table row; Single fails if the serial is in
            // no row or in several.
            var row = (await Page("/Info")).Split("<tr>").Single(r => r.Contains(_serial));
            // Only CanReadDocs was posted as true, so exactly one of the three flag cells reads
            // True and the unposted flags read False.
            Assert.Contains("<td>Shelf tablet</td>\n                <td>False</td>\n                <td>True</td>\n                <td>False</td>", row);

            // Posting an empty name still redirects, so a blank name is accepted.
            var cleared = await _service.PostForm("/Update?id=" + _serial, "", ("currentDeviceData.SerialNumber", _serial), ("currentDeviceData.DeviceName", ""));
            Assert.Equal(HttpStatusCode.Redirect, cleared.StatusCode);
        }

        [Fact]
        public async Task Delete_removes_the_device()
        {
            await RegisterDevice();

            var response = await _service.PostForm("/Delete?id=" + _serial, "", ("currentDeviceData.SerialNumber", _serial));

            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.DoesNotContain(_serial, await Page("/Info"));
        }

        [Fact]
        public async Task RTCOperations_reports_the_sessions_the_filters_choose()
        {
            foreach (var phone in new[] { "700100200", "700100300" })
                _database.InsertOrUpdate(new DeviceOperation { DeviceIdSerial = _serial, DeviceName = "Report tablet", CustomerPhone = phone, PowerSource = BatteryPowerSource.Battery });

            // Split gives one more part than there are matches, so Length - 1 counts the serial's
            // occurrences: one per seeded session.
            Assert.Equal(2, (await Page("/RTCOperations")).Split(_serial).Length - 1);

            // 00300 is only the tail of 700100300, so the filter must match on part of the phone.
            // DateFrom of today keeps both sessions in range, which leaves the phone to choose
            // between them.
            var response = await _service.PostForm("/RTCOperations", "?handler=GetOperationsByFilters",
                ("FilterDeviceIdSerial", _serial), ("FilterCustomerPhone", "00300"), ("FilterDateFrom", DateTime.Today.ToString("yyyy-MM-dd")));
            var report = await response.Content.ReadAsStringAsync();

            Assert.Contains($"Raport: Urządzenie: {_serial} Telefon: 00300 Od: {DateTime.Today:yyyy-MM-dd}", WebUtility.HtmlDecode(report));
            // The serial occurs three times here: once in the report header, once elsewhere
            // outside the rows, and once in the single session that matches.
            Assert.Equal(1, report.Split(_serial).Length - 3);
            Assert.Contains("700100300", report);
            Assert.DoesNotContain("700100200", report);
        }

        [Fact]
        public async Task RTCTools_shows_devices_and_its_buttons_reach_the_hub()
        {
            _database.InsertOrUpdate(new Devices { DeviceID = _serial, Name = "Tool tablet", ChargeLevel = 42, LastStatusUpdate = DateTime.Now });
            Assert.Contains("<td>Tool tablet</td>", await Page("/RTCTools"));
            // Opened before any handler is posted; await using disposes it when the test ends.
            await using var hub = new HubClient(_service);

            var status = await (await _service.PostForm("/RTCTools", "?handler=GetDeviceStatus")).Content.ReadAsStringAsync();
            Assert.Contains("Messagess Qty: 1", WebUtility.HtmlDecode(status));
            Assert.Contains("<td>Tool tablet</td>", status);
            await hub.WaitFor(m => m == "GetDeviceStatus");

            var cradle = await (await _service.PostForm("/RTCTools", "?handler=SetCradleBlink")).Content.ReadAsStringAsync();
            Assert.Contains("<pre>Start " + DateTime.Now.ToString("yyyy-MM-dd"), cradle);
            await hub.WaitFor(m => m == "UnCradle");

            await _service.PostForm("/RTCTools", "?handler=SetSpendDevice", ("CmdDevicePin", "1234"), ("CmdLanguage", "pl"),
                ("CmdCustomerPhone", "700100400"), ("CmdDeviceSerial", _serial));
            // Waits for the hub message whose ApiCommands value is 3. It must be addressed to the
            // test serial and carry the posted PIN, language and phone together with the device's
            // database id.
            var spend = await hub.WaitFor(m => m.Contains("\"ApiCommands\":3"));
            Assert.Contains($"\"Receiver\":[\"{_serial}\"]", spend);
            Assert.Contains($"\"UnlockPin\":1234,\"Language\":\"pl\",\"CustomersId\":0,\"CustomersPhone\":\"700100400\",\"DeviceId\":{_database.GetDeviceIdBySerial(_serial)}", spend);

            // The serial goes into the handler query because PostForm keeps only that query on the
            // post.
            var deleted = await _service.PostForm("/RTCTools", "?handler=DeleteDevice&id=" + _serial);
            Assert.Equal(HttpStatusCode.Redirect, deleted.StatusCode);
            // Checked in the database, not on the page, so the delete must reach the stored device
            // row.
            Assert.DoesNotContain(_database.GetDevices(), d => d.DeviceID == _serial);
        }

        [Fact]
        public async Task SignalRChat_page_talks_to_the_hub_with_the_served_client()
        {
            var chat = await Page("/SignalRChat");

            Assert.Contains("<script src=\"/lib/signalr.min.js\"></script>", chat);
            Assert.Contains("withUrl(\"/SignalRChat/chathub\")", chat);
            Assert.Contains("connection.invoke(\"SendMessage\"", chat);
            Assert.Contains("connection.on(\"ReceiveMessage\"", chat);
            Assert.Contains("signalR", await Page("/lib/signalr.min.js"));
        }
    }
}
