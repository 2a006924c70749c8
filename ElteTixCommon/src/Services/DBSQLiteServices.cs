/*
 * Keeps devices and usage sessions in a SQLite file and answers lookups over them, blocking on
 * each async sqlite-net call with Result or Wait. Devices are matched by serial through
 * GetDeviceIdBySerial, and its 0 result decides between insert and update. A session is an
 * Operations row: a battery-powered report opens one, and a later report on other power closes the
 * device's newest open row. When no open row exists, that later report is stored as a row holding
 * only the end. GetOperationsByFilters and GetOperationsByCustomerPhone read these rows back,
 * highest Id first.
 */
using ElteTixCommon.Models;
using ElteTixCommon.Models.DBModels;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Essentials;
using BatteryPowerSource = Xamarin.Essentials.BatteryPowerSource;

namespace ElteTixCommon.Services
{
    public class DBSQLiteServices : IDBServices
    {
        private readonly SQLiteAsyncConnection _database;

        /// <summary>
        /// Both tables exist before the constructor returns, so every later query finds them;
        /// CreateTableAsync keeps tables that already exist and their rows.
        /// </summary>
        public DBSQLiteServices()
        {
            // The database file lives in the application's base directory.
            string dbPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ElteTixSqliteDb.db");
            // DateTime values are stored as text rather than ticks.
            _database = new SQLiteAsyncConnection(dbPath, storeDateTimeAsTicks: false);
            _database.CreateTableAsync<Devices>().Wait();
            _database.CreateTableAsync<Operations>().Wait();
        }

        /// <summary>
        /// Returns the Id of the first device whose DeviceID equals the serial, or 0 when none
        /// matches; callers read 0 as no such device.
        /// </summary>
        public int GetDeviceIdBySerial(string deviceSerial)
        {
            var device = _database.Table<Devices>().Where(m => m.DeviceID == deviceSerial).FirstOrDefaultAsync().Result;

            if (device is null)
            {
                return 0;
            }
            else
            {
                return device.Id;
            }
        }

        /// <summary>
        /// Get all saved devices in database
        /// </summary>
        /// <returns>List</returns>
        public IEnumerable<Devices> GetDevices()
        {
            // Sorted by serial text descending, not by when rows were added.
            return _database.Table<Devices>().OrderByDescending(x => x.DeviceID).ToListAsync().Result;
        }

        /// <summary>
        /// Get all saved operations in database
        /// </summary>
        /// <returns>List</returns>
        public IEnumerable<Operations> GetOperations()
        {
            // Highest Id first, so the newest recorded operation leads.
            return _database.Table<Operations>().OrderByDescending(x => x.Id).ToListAsync().Result;
        }

        /// <summary>
        /// Get all saved operations in database with filter
        /// </summary>
        /// <returns>List</returns>
        public IEnumerable<Operations> GetOperationsByFilters(DeviceOperationFilters opFilters)
        {
            // With no filter object, every operation comes back, newest first.
            if (opFilters is null)
            {
                return _database.Table<Operations>().OrderByDescending(x => x.Id).ToListAsync().Result;
            }
            else
            {
                // The end bound is moved one day later so that rows ending during that day still
                // pass; an end filter at midnight of a day becomes midnight of the next day.
                DateTime? _DateEnd = null;
                if (opFilters.DateEnd != null)
                {
                    _DateEnd = opFilters.DateEnd.Value.AddDays(1);
                }
                // CreateInsertEndOperation leaves DateStart unset; rows whose DateStart equals
                // DateTime.MinValue are matched by their end date below instead.
                DateTime _DateStartDefault = DateTime.MinValue;

                // Each expression gets its own Where, so every collected condition must hold
                // together.
                var condition = new List<System.Linq.Expressions.Expression<Func<Operations, bool>>>();
                if ((opFilters.DateStart != null && opFilters.DateEnd != null))
                {
                    // A row passes if it starts on or after the start bound. A row whose DateStart
                    // is the MinValue default passes if its end falls between the start bound and
                    // the widened end.
                    condition.Add(a => (a.DateStart >= opFilters.DateStart
                    || ((a.DateStart == _DateStartDefault) &&
                        a.DateEnd <= _DateEnd &&
                        a.DateEnd >= opFilters.DateStart
                      )));

                    // Open rows, whose DateEnd is null, pass this end test.
                    condition.Add(a => a.DateEnd <= _DateEnd || a.DateEnd == null);

                    // Drops rows that start after the widened end, open ones included.
                    condition.Add(a => a.DateStart <= _DateEnd);
                }
                else if (opFilters.DateStart != null)
                {
                    // With only a start bound, the end is not checked, and rows with a MinValue
                    // start fall out.
                    condition.Add(a => (a.DateStart >= opFilters.DateStart));
                }
                else if (opFilters.DateEnd != null)
                {
                    // With only an end bound, rows that end by the widened end pass, and so do
                    // open rows.
                    condition.Add(a => a.DateEnd <= _DateEnd || a.DateEnd == null);
                }

                // Text filters match substrings, and a null or empty filter adds nothing.
                if (!string.IsNullOrEmpty(opFilters.CustomerPhone))
                {
                    condition.Add(a => a.CustomerPhone.Contains(opFilters.CustomerPhone));
                }
                if (!string.IsNullOrEmpty(opFilters.DeviceIdSerial))
                {
                    condition.Add(a => a.DeviceIdSerial.Contains(opFilters.DeviceIdSerial));
                }
                if (!string.IsNullOrEmpty(opFilters.DeviceName))
                {
                    condition.Add(a => a.DeviceName.Contains(opFilters.DeviceName));
                }

                AsyncTableQuery<Operations> query = _database.Table<Operations>();

                if (condition?.Count > 0)
                {
                    foreach (System.Linq.Expressions.Expression<Func<Operations, bool>> model in condition)
                    {
                        query = query.Where(model);
                    }
                }

                // Highest Id first, as in GetOperations.
                return query.OrderByDescending(x => x.Id).ToListAsync().Result;
            }
        }

        /// <summary>
        /// Returns the customer's newest operation only while it is still open and no higher Id
        /// exists for the same device serial; otherwise it returns null. Example: if the phone's
        /// newest row is Id 12 with no end, it is returned when the device's newest row is also 12.
        /// It is null when a row with Id 15 follows on that device.
        /// </summary>
        public Operations GetOperationsByCustomerPhone(GetIsUserUsingDevice getIsUserUsingDevice)
        {
            var recOperationByCustomerPhone =
                _database.Table<Operations>().Where(y => y.CustomerPhone == getIsUserUsingDevice.CustomerPhone).OrderByDescending(x => x.Id).FirstOrDefaultAsync();

            var recOperationByCustomerPhoneResult = recOperationByCustomerPhone.Result;

            if (recOperationByCustomerPhoneResult is null)
            {
                return null;
            }

            // An ended newest session means the customer is not using a device now.
            if (recOperationByCustomerPhoneResult.DateEnd != null)
            {
                return null;
            }

            // A higher Id on the same serial means the device had a later operation, so this row
            // is no longer current.
            var recOperationByDeviceIdSerial =
                _database.Table<Operations>().Where(y => y.DeviceIdSerial == recOperationByCustomerPhoneResult.DeviceIdSerial).OrderByDescending(x => x.Id).FirstOrDefaultAsync();

            if (recOperationByDeviceIdSerial.Result != null && recOperationByCustomerPhoneResult.Id >= recOperationByDeviceIdSerial.Result.Id)
            {
                return recOperationByCustomerPhoneResult;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Record create or update
        /// </summary>
        public int InsertOrUpdate(Devices devices)
        {
            // The serial decides identity: the passed object's Id is replaced by the stored row's
            // Id, or 0, so any Id the caller set is ignored.
            devices.Id = GetDeviceIdBySerial(devices.DeviceID);

            if (devices.Id != 0)
            {
                // Returns the number of rows sqlite-net reports as updated.
                return _database.UpdateAsync(devices).Result;
            }
            else
            {
                // CreateDate is stamped only when the device is first inserted.
                devices.CreateDate = DateTime.Now;
                return _database.InsertAsync(devices).Result;
            }
        }

        /// <summary>
        /// Delete record
        /// </summary>
        public int DeleteDevice(Devices devices)
        {
            // The row is found through the serial; an unknown serial deletes nothing and returns
            // 0.
            devices.Id = GetDeviceIdBySerial(devices.DeviceID);

            if (devices.Id != 0)
            {
                return _database.DeleteAsync(devices).Result;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Builds a new open session. The start time is now and there is no end yet. The reported
        /// battery level is the start level, and DeviceId comes from the serial, which is 0 if the
        /// device was never stored.
        /// </summary>
        private Operations CreateInsertStartOperation(DeviceOperation deviceOperation)
        {
            Operations operations = new Operations()
            {
                CustomerPhone = deviceOperation.CustomerPhone,
                DeviceIdSerial = deviceOperation.DeviceIdSerial,
                DeviceName = deviceOperation.DeviceName,
                DateStart = DateTime.Now,
                DateEnd = null,
                BatteryLevelStart = deviceOperation.BatteryLevel,
                BatteryLevelEnd = null,
                DeviceId = GetDeviceIdBySerial(deviceOperation.DeviceIdSerial),
                LastProductUpdate = deviceOperation.LastProductUpdate,
            };

            return operations;
        }

        /// <summary>
        /// Builds the row for an end report that has no open session to close; DateStart and
        /// BatteryLevelStart stay unset.
        /// </summary>
        private Operations CreateInsertEndOperation(DeviceOperation deviceOperation)
        {
            Operations operations = new Operations()
            {
                CustomerPhone = deviceOperation.CustomerPhone,
                DeviceIdSerial = deviceOperation.DeviceIdSerial,
                DeviceName = deviceOperation.DeviceName,
                DateEnd = DateTime.Now,
                BatteryLevelEnd = deviceOperation.BatteryLevel,
                DeviceId = GetDeviceIdBySerial(deviceOperation.DeviceIdSerial),
                LastProductUpdate = deviceOperation.LastProductUpdate,
            };

            return operations;
        }

        /// <summary>
        /// Closes the given open row in place. The end time is now and the end battery level comes
        /// from the report. UsedSecond is taken from the span between DateStart and DateEnd,
        /// rounded to two decimal places.
        /// </summary>
        private Operations CreateUpdateEndOperation(DeviceOperation deviceOperation, Operations operation)
        {
            operation.DateEnd = DateTime.Now;
            operation.BatteryLevelEnd = deviceOperation.BatteryLevel;
            operation.UsedSecond = Math.Round(
               operation.DateEnd.Value.Subtract(operation.DateStart).TotalMinutes, 2
               );

            return operation;
        }

        /// <summary>
        /// Records a session event by power source: Battery opens a new row, and any other source
        /// closes the device's newest row if it is still open.
        /// </summary>
        public int InsertOrUpdate(DeviceOperation deviceOperation)
        {
            int resultDb = 0;

            // Running on battery counts as the start of use; GetDeviceStatusType marks such a
            // device InUse as well.
            if (deviceOperation.PowerSource == BatteryPowerSource.Battery)
            {
                resultDb = _database.InsertAsync(CreateInsertStartOperation(deviceOperation)).Result;
            }
            else
            {
                // An unknown serial gives 0, which then matches only rows stored with DeviceId 0.
                int _DeviceId = GetDeviceIdBySerial(deviceOperation.DeviceIdSerial);

                // Only the device's newest row is looked at; older open rows are left as they are.
                var currentOperation =
                _database.Table<Operations>().OrderByDescending(x => x.Id).Where(m => m.DeviceId == _DeviceId).FirstOrDefaultAsync().Result;

                // A newest session that has already ended is kept, and this end is stored alone.
                if (currentOperation is null || currentOperation.DateEnd != null)
                {
                    resultDb = _database.InsertAsync(CreateInsertEndOperation(deviceOperation)).Result;
                }
                else
                {
                    resultDb = _database.UpdateAsync(CreateUpdateEndOperation(deviceOperation, currentOperation)).Result;
                }
            }

            // Returns the row count sqlite-net reports for the insert or update.
            return resultDb;
        }
    }
}
