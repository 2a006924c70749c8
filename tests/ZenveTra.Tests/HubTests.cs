/*
 * Tests the SignalR chat hub as a carrier of device commands. HubClient connects to the hub's
 * chathub route, keeps every ReceiveMessage text in a queue and polls that queue. HubTests sends
 * JSON commands built from a per-test serial and phone, then checks the broadcast answers, the
 * stored devices and the sessions that /Jsoperations reports. In these commands, ApiCommands 2
 * carries a device status and 4 a device operation, while 5 asks for the device list, answered by
 * 6, and 7 asks for a customer's session, answered by 8. The last tests run SignalRAPIService
 * against a closed port and start ElteTixClient as a child process, once with the service up and
 * once with it stopped.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ElteTixCommon.Models.DBModels.Enums;
using ElteTixCommon.Services;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ZenveTra.Tests
{
    /// <summary>
    /// A SignalR client of the chat hub that keeps every message it receives.
    /// </summary>
    public sealed class HubClient : IAsyncDisposable
    {
        private readonly HubConnection _connection;
        public readonly ConcurrentQueue<string> Received = new ConcurrentQueue<string>();

        public HubClient(Service service)
        {
            _connection = new HubConnectionBuilder().WithUrl(service.Url + "/SignalRChat/chathub").Build();
            _connection.On<string, string>("ReceiveMessage", (user, message) => Received.Enqueue(message));
            // Blocks until the connection is up, so Send can be called right after construction.
            _connection.StartAsync().Wait();
        }

        public Task Send(string message) => _connection.InvokeAsync("SendMessage", "tester", message);

        /// <summary>
        /// Polls every 100 ms for up to 50 rounds, about five seconds, and returns the first kept
        /// message that the predicate accepts. Messages are never removed, so an earlier match is
        /// found again unless the caller clears Received.
        /// </summary>
        public async Task<string> WaitFor(Func<string, bool> match)
        {
            for (int i = 0; i < 50; i++)
            {
                var found = Received.FirstOrDefault(match);
                if (found != null) return found;
                await Task.Delay(100);
            }
            throw new TimeoutException("No such message arrived");
        }

        public ValueTask DisposeAsync() => _connection.DisposeAsync();
    }

    /// <summary>
    /// The hub's jobs H1–H5 and the ElteTixClient program (C1), against the running service.
    /// </summary>
    [Collection("service")]
    public class HubTests
    {
        private readonly Service _service;
        private readonly DBSQLiteServices _database = new DBSQLiteServices();
        private readonly string _serial = "HUB-" + DateTime.Now.Ticks;
        /// <summary>
        /// A "5" followed by the last eight digits of the ticks, unique enough per run to keep this
        /// test's sessions apart.
        /// </summary>
        private readonly string _phone = "5" + DateTime.Now.Ticks % 100000000;

        public HubTests(Services services) => _service = services.Main;

        /// <summary>
        /// ApiCommands 2 is a DeviceStatus for this test's serial, with the given power source and
        /// charge.
        /// </summary>
        private string Status(int powerSource, int charge) =>
            "{\"CommandType\":{\"ApiCommands\":2,\"CommandName\":\"DeviceStatus\"},\"DeviceId\":\"" + _serial +
            "\",\"DeviceName\":\"Tablet\",\"PowerSource\":" + powerSource + ",\"ChargeLevel\":" + charge + "}";

        /// <summary>
        /// ApiCommands 4 is a DeviceOperation. In the tests below, power source 1 opens a session
        /// for the phone and 2 ends it.
        /// </summary>
        private string Operation(int powerSource, int battery, string phone = null) =>
            "{\"CommandType\":{\"ApiCommands\":4,\"CommandName\":\"DeviceOperation\"},\"DeviceIdSerial\":\"" + _serial +
            "\",\"DeviceName\":\"Tablet\",\"CustomerPhone\":\"" + (phone ?? _phone) + "\",\"PowerSource\":" + powerSource + ",\"BatteryLevel\":" + battery + "}";

        private string IsUserUsingDeviceRequest() =>
            "{\"CommandType\":{\"ApiCommands\":7},\"CustomerPhone\":\"" + _phone + "\"}";

        [Fact]
        public async Task Every_message_is_broadcast_to_all_clients()
        {
            await using var sender = new HubClient(_service);
            await using var other = new HubClient(_service);
            var text = "hello " + _serial;

            await sender.Send(text);

            // The sender gets its own message back, as every connected client does.
            await sender.WaitFor(m => m == text);
            await other.WaitFor(m => m == text);
        }

        /// <summary>
        /// The plain text GetDeviceList and the command with ApiCommands 5 must both get the list
        /// answer, ApiCommands 6.
        /// </summary>
        [Theory]
        [InlineData("GetDeviceList")]
        [InlineData("{\"CommandType\":{\"ApiCommands\":5}}")]
        public async Task GetDeviceList_is_answered_with_the_stored_devices(string request)
        {
            await using var hub = new HubClient(_service);
            await hub.Send(Status(2, 90));

            await hub.Send(request);

            // The list carries the device stored by the status sent just before, with its charge
            // of 90.
            var list = JObject.Parse(await hub.WaitFor(m => m.Contains("\"ApiCommands\":6")));
            Assert.Contains(list["Devices"], d => (string)d["DeviceID"] == _serial && (int)d["ChargeLevel"] == 90);
        }

        [Fact]
        public async Task IsUserUsingDevice_answers_the_customers_open_session_or_none()
        {
            await using var hub = new HubClient(_service);
            await hub.Send(Operation(1, 80));

            await hub.Send(IsUserUsingDeviceRequest());
            var open = JObject.Parse(await hub.WaitFor(m => m.Contains("\"ApiCommands\":8")));
            Assert.Equal(_serial, (string)open["Operation"]["DeviceIdSerial"]);

            await hub.Send(Operation(2, 70));
            // Clears the queue so that the wait below cannot pick up the first answer, which also
            // contains ApiCommands 8.
            hub.Received.Clear();
            await hub.Send(IsUserUsingDeviceRequest());
            var ended = JObject.Parse(await hub.WaitFor(m => m.Contains("\"ApiCommands\":8")));
            Assert.Equal(JTokenType.Null, ended["Operation"].Type);
        }

        [Fact]
        public async Task DeviceStatus_stores_the_device_then_updates_it()
        {
            await using var hub = new HubClient(_service);

            // InvokeAsync completes once the hub method has run, so the database can be read
            // straight after. Power source 3 stores the device as Available.
            await hub.Send(Status(3, 55));
            var stored = _database.GetDevices().Single(d => d.DeviceID == _serial);
            Assert.Equal(TypeStatusDevices.Available, stored.StatusId);
            Assert.Equal(55, stored.ChargeLevel);

            // A second status with power source 1 updates the same row, which keeps its Id, to
            // InUse with charge 54.
            await hub.Send(Status(1, 54));
            var updated = _database.GetDevices().Single(d => d.DeviceID == _serial);
            Assert.Equal(stored.Id, updated.Id);
            Assert.Equal(TypeStatusDevices.InUse, updated.StatusId);
            Assert.Equal(54, updated.ChargeLevel);
        }

        [Fact]
        public async Task DeviceOperation_on_battery_opens_a_session_and_on_mains_ends_it()
        {
            await using var hub = new HubClient(_service);
            await hub.Send(Status(2, 100));

            await hub.Send(Operation(1, 100));
            // Filtering by this test's serial leaves a single session. While open, it has no
            // dateEnd, and batteryLevelStart is taken from the first operation.
            var open = JObject.Parse(await _service.Http.GetStringAsync("/Jsoperations?DeviceIdSerial=" + _serial))["items"].Single();
            Assert.Equal(JTokenType.Null, open["dateEnd"].Type);
            Assert.Equal(100, (int)open["batteryLevelStart"]);

            // The mains operation closes that same session, setting dateEnd, batteryLevelEnd 60
            // and usedSecond, and keeping the customer's phone.
            await hub.Send(Operation(2, 60));
            var ended = JObject.Parse(await _service.Http.GetStringAsync("/Jsoperations?DeviceIdSerial=" + _serial))["items"].Single();
            Assert.NotEqual(JTokenType.Null, ended["dateEnd"].Type);
            Assert.Equal(60, (int)ended["batteryLevelEnd"]);
            Assert.NotEqual(JTokenType.Null, ended["usedSecond"].Type);
            Assert.Equal(_phone, (string)ended["customerPhone"]);
        }

        [Fact]
        public async Task The_hub_client_reports_a_failed_connect_and_send_and_connects_again_after_a_close()
        {
            // Port 0 makes the system pick a free port, and stopping the listener leaves that port
            // with nothing answering.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var freePort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var errors = new ConcurrentQueue<string>();
            var unreachable = new SignalRAPIService("localhost", freePort);
            unreachable.OnReceivedMessage += (sender, e) => errors.Enqueue(e.Message);

            await unreachable.ConnectAsync();
            await unreachable.SendMessageAsync("tester", "lost");
            // The failed connect and the failed send are each reported once through
            // OnReceivedMessage.
            Assert.Equal(2, errors.Count);

            var client = new SignalRAPIService("localhost", 5000);
            // The connection is stopped by hand. The loop then waits up to five seconds for the
            // client to be connected again on its own.
            await client.hubConnection.StopAsync();
            for (int i = 0; i < 50 && client.hubConnection.State != HubConnectionState.Connected; i++) await Task.Delay(100);
            Assert.Equal(HubConnectionState.Connected, client.hubConnection.State);
        }

        private string RunClient(string message)
        {
            // The child runs in a fresh temp folder, where it writes ElteTixClient.Logs.txt.
            var folder = Directory.CreateTempSubdirectory("eltetix").FullName;
            var startInfo = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardOutput = true };
            startInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "ElteTixClient.dll"));
            startInfo.ArgumentList.Add(message);
            using var process = Process.Start(startInfo);
            // Reading the output to its end before WaitForExit keeps the child from blocking on a
            // full output pipe.
            process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return File.ReadAllText(Path.Combine(folder, "ElteTixClient.Logs.txt"));
        }

        [Fact]
        public async Task ElteTixClient_sends_its_message_and_logs_Success_or_NoConnect()
        {
            await using var hub = new HubClient(_service);

            // The client logs Success with the message it sent, the hub broadcasts that message,
            // and the status sets the stored charge to 33.
            Assert.Contains("=> Success: " + Status(2, 33), RunClient(Status(2, 33)));
            await hub.WaitFor(m => m == Status(2, 33));
            Assert.Equal(33, _database.GetDevices().Single(d => d.DeviceID == _serial).ChargeLevel);

            // With the service stopped, the client must log NoConnect. The finally block starts
            // the service again for the other tests in the collection.
            _service.Stop();
            try
            {
                Assert.Contains("=> NoConnect: GetDeviceList", RunClient("GetDeviceList"));
            }
            finally
            {
                _service.Start();
            }
        }
    }
}
