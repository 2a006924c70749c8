/*
 * Checks rules of the device and session store in DBSQLiteServices, of the registered-device
 * repository, and of terminal database creation. Sessions come from DeviceOperation records whose
 * power source drives the outcome: Battery opens a session, while AC or Usb closes the newest one,
 * as the tests trace. Every serial starts with a per-instance tick-based prefix, and Filtered
 * narrows by that prefix, so a test sees only its own sessions in the shared store. The registry
 * tests each get a new temporary folder, so their files start empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElteTixCommon.Models;
using ElteTixCommon.Models.DBModels;
using ElteTixCommon.Services;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging.Abstractions;
using TalroRo.Models.Enums;
using Xamarin.Essentials;
using Xunit;
using ZenveTraApi.Infrastructure;
using ZenveTraApi.Repository;
using ZenveTraApiImporter;

namespace ZenveTra.Tests
{
    /// <summary>
    /// The rules of the device/session database that the hub jobs and the session reports rest on.
    /// </summary>
    public class DeviceDatabaseRuleTests
    {
        private readonly DBSQLiteServices _database = new DBSQLiteServices();
        private readonly string _serial = "RULE" + DateTime.Now.Ticks;

        /// <summary>
        /// Each session uses the test serial plus a suffix, the name "Shelf " plus that suffix, and
        /// battery level 50, which later shows up as the end level.
        /// </summary>
        private void Session(string suffix, string phone, BatteryPowerSource source) =>
            _database.InsertOrUpdate(new DeviceOperation { DeviceIdSerial = _serial + suffix, DeviceName = "Shelf " + suffix, CustomerPhone = phone, PowerSource = source, BatteryLevel = 50 });

        /// <summary>
        /// Only the bare prefix is passed, yet the results hold suffixed serials, so the serial
        /// filter matches on part of the value: prefix RULE…, row RULE…C1.
        /// </summary>
        private List<Operations> Filtered(DateTime? start, DateTime? end, string phone = null, string name = null) =>
            _database.GetOperationsByFilters(new DeviceOperationFilters { DeviceIdSerial = _serial, DateStart = start, DateEnd = end, CustomerPhone = phone, DeviceName = name }).ToList();

        /// <summary>
        /// Gives the session the phone is currently using, or null when it has none.
        /// </summary>
        private Operations UsingDevice(string phone) =>
            _database.GetOperationsByCustomerPhone(new GetIsUserUsingDevice { CustomerPhone = phone });

        [Fact]
        public void A_date_range_takes_in_the_whole_end_day_and_open_sessions()
        {
            Session("A", "800000001", BatteryPowerSource.Battery);
            var today = DateTime.Today;

            // A session opened now falls in today..today only because the end bound takes in the
            // whole day. A null bound leaves that side open. A past range, or a start of tomorrow,
            // leaves the session out.
            Assert.Single(Filtered(today, today));
            Assert.Single(Filtered(null, today));
            Assert.Single(Filtered(today, null));
            Assert.Empty(Filtered(today.AddDays(-2), today.AddDays(-1)));
            Assert.Empty(Filtered(today.AddDays(1), null));
        }

        [Fact]
        public void A_session_with_no_start_is_placed_by_its_end()
        {
            _database.InsertOrUpdate(new Devices { DeviceID = _serial + "B" });
            // With the device registered, an AC record and no open session give a row that has an
            // end but a default start and no used seconds. The date filter finds that row by its
            // end day.
            Session("B", "800000002", BatteryPowerSource.AC);
            var today = DateTime.Today;

            var ended = Filtered(today, today).Single();
            Assert.Equal(default, ended.DateStart);
            Assert.Null(ended.UsedSecond);
            Assert.Empty(Filtered(today.AddDays(1), today.AddDays(1)));
        }

        [Fact]
        public void Text_filters_match_parts_of_the_phone_serial_and_name()
        {
            Session("C1", "800000031", BatteryPowerSource.Battery);
            Session("C2", "800000032", BatteryPowerSource.Battery);

            Assert.Equal(2, Filtered(null, null).Count);
            // 0032 occurs only in 800000032 and "elf C1" only in "Shelf C1", so each filter picks
            // a single session.
            Assert.Equal(_serial + "C2", Filtered(null, null, phone: "0032").Single().DeviceIdSerial);
            Assert.Equal(_serial + "C1", Filtered(null, null, name: "elf C1").Single().DeviceIdSerial);
        }

        [Fact]
        public void The_customers_session_counts_while_open_and_newest_on_its_device()
        {
            _database.InsertOrUpdate(new Devices { DeviceID = _serial + "D" });
            Session("D", "800000041", BatteryPowerSource.Battery);
            Assert.Equal(_serial + "D", UsingDevice("800000041").DeviceIdSerial);

            // A newer session on the same device stops the older customer's session from counting,
            // even though nothing ended it.
            Session("D", "800000042", BatteryPowerSource.Battery);
            Assert.Null(UsingDevice("800000041"));
            Assert.Equal(_serial + "D", UsingDevice("800000042").DeviceIdSerial);

            // Usb power ends the open session, after which the phone has none; a phone never seen
            // also gives null.
            Session("D", "800000042", BatteryPowerSource.Usb);
            Assert.Null(UsingDevice("800000042"));
            Assert.Null(UsingDevice("800000049"));
        }

        [Fact]
        public void Mains_power_ends_only_the_newest_session_of_that_device()
        {
            _database.InsertOrUpdate(new Devices { DeviceID = _serial + "E" });
            Session("E", "800000051", BatteryPowerSource.Battery);
            Session("E", "800000052", BatteryPowerSource.Battery);

            // This AC record closes 052, the newest session, and takes its battery level 50 as the
            // end level. The older 051 stays open.
            Session("E", "800000052", BatteryPowerSource.AC);
            // A Usb record for a phone with no session still yields a row, and its end level is
            // this record's 40.
            _database.InsertOrUpdate(new DeviceOperation { DeviceIdSerial = _serial + "E", CustomerPhone = "800000053", PowerSource = BatteryPowerSource.Usb, BatteryLevel = 40 });

            var sessions = Filtered(null, null);
            Assert.NotNull(sessions.Single(s => s.CustomerPhone == "800000052").DateEnd);
            Assert.Equal(50, sessions.Single(s => s.CustomerPhone == "800000052").BatteryLevelEnd);
            Assert.Null(sessions.Single(s => s.CustomerPhone == "800000051").DateEnd);
            Assert.Equal(40, sessions.Single(s => s.CustomerPhone == "800000053").BatteryLevelEnd);
        }

        [Fact]
        public void A_device_is_kept_once_by_its_serial_and_deleted_by_it()
        {
            _database.InsertOrUpdate(new Devices { DeviceID = _serial, ChargeLevel = 10 });
            var id = _database.GetDeviceIdBySerial(_serial);

            // The differing Id is ignored because the serial decides the row: the charge level is
            // updated and the stored id stays the same.
            _database.InsertOrUpdate(new Devices { Id = 999999, DeviceID = _serial, ChargeLevel = 20 });

            Assert.Equal(20, _database.GetDevices().Single(d => d.DeviceID == _serial).ChargeLevel);
            Assert.Equal(id, _database.GetDeviceIdBySerial(_serial));
            // DeleteDevice returns the number of rows removed, so an unknown serial gives 0. Once
            // the device is deleted, GetDeviceIdBySerial gives 0.
            Assert.Equal(0, _database.DeleteDevice(new Devices { DeviceID = _serial + "X" }));
            Assert.Equal(1, _database.DeleteDevice(new Devices { DeviceID = _serial }));
            Assert.Equal(0, _database.GetDeviceIdBySerial(_serial));
        }
    }

    /// <summary>
    /// The rules of the registered-device database and of the terminal database's creation.
    /// </summary>
    public class TerminalAndDeviceRegistryRuleTests
    {
        /// <summary>
        /// Each test instance gets a new temporary folder, so the databases made below start with
        /// no rows.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("zenvetra-rules").FullName;

        [Fact]
        public async Task A_serial_registers_once_and_only_a_registered_one_updates()
        {
            var paths = new DefaultPathsRepo { ApiSQLiteDatabase = Path.Combine(_folder, "api.db") };
            var registry = new RepoReadWriteApiInternalDb(paths, NullLogger<RepoReadWriteApiInternalDb>.Instance);

            // First insert gives Success and a repeat gives AlreadyAuthorized. Update and delete
            // of an unknown serial give RepoFailed. A newly registered device is not yet active.
            Assert.Equal(StatusEnum.Success, await registry.InsertNewDevice("SERIAL7777777"));
            Assert.Equal(StatusEnum.AlreadyAuthorized, await registry.InsertNewDevice("SERIAL7777777"));
            Assert.Equal(StatusEnum.RepoFailed, await registry.UpdateDevice(new ZenveTraApi.Models.ApiBasicClientData { SerialNumber = "SERIAL0000000" }));
            Assert.False(await registry.IsDeviceActiveAsync("SERIAL7777777"));
            Assert.Equal(StatusEnum.RepoFailed, await registry.DeleteDevice(new ZenveTraApi.Models.ApiBasicClientData { SerialNumber = "SERIAL0000000" }));
        }

        [Fact]
        public void CreateBase_makes_the_terminal_database_with_its_tables_and_leaves_an_existing_one_alone()
        {
            var file = Path.Combine(_folder, "exchange", "JMobileInwDatabase3.5v4.db");

            new RepositorySQLite(file).CreateBase();
            // Pooling is off so disposing the connection closes the file before CreateBase runs on
            // it a second time.
            using (var connection = new SqliteConnection("Data Source=" + file + ";Pooling=False"))
            {
                connection.Open();
                var command = connection.CreateCommand();
                // Table names are sorted and comma-joined, leaving out SQLite's internal sqlite_
                // tables, so one string compares the whole set.
                command.CommandText = "SELECT group_concat(name) FROM (SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%' ORDER BY name)";
                Assert.Equal("DocTable1,Table1,Table1Info,Table2,TowAlias", command.ExecuteScalar());
                // A marker row; finding it after the second CreateBase shows that an existing file
                // is left alone.
                command.CommandText = "INSERT INTO Table1Info VALUES ('info_label', 'kept')";
                command.ExecuteNonQuery();
            }

            new RepositorySQLite(file).CreateBase();

            using var again = new SqliteConnection("Data Source=" + file);
            again.Open();
            var read = again.CreateCommand();
            read.CommandText = "SELECT Wartosc FROM Table1Info";
            Assert.Equal("kept", read.ExecuteScalar());
        }
    }
}
