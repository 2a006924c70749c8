/*
 * Turns hub message text into database writes and JSON replies through its own DBSQLiteServices.
 * Device status and device operation messages are saved inside GetCommandType. The device message
 * method calls GetCommandType first and then logs the message to a text file. The device list and
 * user-using-device methods answer only their own request, returning serialized JSON or an empty
 * string for any other text. Each public method stores the caller's user in _user, which the error
 * log reads, and does its work inside Task.Factory.StartNew.
 */
using ElteTixCommon.Models.DBModels.Enums;
using ElteTixCommon.Helpers;
using ElteTixCommon.Models;
using System.Threading.Tasks;
using ElteTixCommon.Models.DBModels;
using System;
using Xamarin.Essentials;
using ElteTixCommon.Models.Enums;
using System.Collections.Generic;
using System.IO;

namespace ElteTixCommon.Services
{
    public class MessageAnalysis
    {
        #region Props
        /// <summary>
        /// Each MessageAnalysis opens its own database connection in the constructor.
        /// </summary>
        DBSQLiteServices dbServices;
        string _user;
        #endregion

        public MessageAnalysis()
        {
            if (dbServices is null)
            {
                dbServices = new DBSQLiteServices();
            }
        }

        /// <summary>
        /// The returned task completes once the message has been parsed, any save is done and the
        /// log write has begun.
        /// </summary>
        public async Task AnalyzeMessageFromDevice_DeviceStatusOrDeviceOperation(string user, string message)
        {
            _user = user;

            await Task.Factory.StartNew(() =>
            {
                // Parsing and saving happen here. A null result means the text did not
                // deserialize, carried no command, or failed while saving.
                var command = GetCommandType(message);
                // The log shows the command name, or the raw text when no command was found; a
                // plain text message hello is logged as CommandType = hello.
                var commandType = command != null ? command.CommandName ?? "" : message ?? "";

                try
                {
                    // A synchronous failure when starting the log write is swallowed, so it cannot
                    // stop message handling.
                    File.AppendAllTextAsync("Log_message.txt", user + " => " + message + Environment.NewLine + "CommandType = " + commandType + Environment.NewLine);
                }
                catch {}
                return;
            });
        }

        #region GetDeviceList
        /// <summary>
        /// Answers a device list request, sent as JSON with GetDeviceList or as the plain text
        /// GetDeviceList, with DeviceList JSON of every stored device; any other message returns an
        /// empty string.
        /// </summary>
        public async Task<string> AnalyzeMessageGetDeviceList(string user, string message)
        {
            _user = user;
            string ret = string.Empty;
            await Task.Factory.StartNew(() =>
            {
                if (JSonHelpers.MessageDeSerialize<MessageType>(message)?.CommandType.ApiCommands == ApiCommandsEnum.GetDeviceList ||
                    message.Equals("GetDeviceList"))
                {
                    var devices = dbServices.GetDevices();

                    DeviceList getDeviceList = new DeviceList();
                    getDeviceList.CommandType = new CommandType() { ApiCommands = ApiCommandsEnum.DeviceList };
                    // The cast holds because GetDevices returns the List built by ToListAsync.
                    getDeviceList.Devices = (List<Devices>)devices;
                    ret = JSonHelpers.MessageSerialize(getDeviceList);
                }
                return;
            });

            return ret;
        }
        #endregion

        //DeviceStatus
        #region DeviceStatus
        private TypeStatusDevices GetDeviceStatusType(BatteryPowerSource value)
        {
            // AC or USB power maps to Available; every other source, battery and unknown included,
            // maps to InUse.
            if (value == BatteryPowerSource.AC || value == BatteryPowerSource.Usb)
            {
                return TypeStatusDevices.Available;
            }
            else
            {
                return TypeStatusDevices.InUse;
            }
        }

        /// <summary>
        /// Inserts or updates the device named by the message's DeviceId and stamps
        /// LastStatusUpdate with the local time.
        /// </summary>
        private int SaveDeviceStatus(string message)
        {
            DeviceStatus deviceStatus = JSonHelpers.MessageDeSerialize<DeviceStatus>(message);

            return dbServices.InsertOrUpdate(new Devices()
            {
                DeviceID = deviceStatus.DeviceId,
                Name = deviceStatus.DeviceName,
                LastStatusUpdate = DateTime.Now,
                StatusId = GetDeviceStatusType(deviceStatus.PowerSource),
                Type = 1,
                ChargeLevel = deviceStatus.ChargeLevel,
                LastProductUpdate = deviceStatus.LastProductUpdate,
            });
        }
        #endregion

        //DeviceOperation
        #region DeviceOperation
        private int SaveDeviceOperation(string message)
        {
            // The same text is read again as a DeviceOperation; the session rules are in
            // DBSQLiteServices.InsertOrUpdate.
            DeviceOperation deviceOperation = JSonHelpers.MessageDeSerialize<DeviceOperation>(message);

            return dbServices.InsertOrUpdate(deviceOperation);
        }
        #endregion

        #region GetCommandType
        /// <summary>
        /// Reads the command from the message and saves device status and device operation messages
        /// before returning it. Any exception is written to the error log and null is returned,
        /// even when parsing worked and only the save failed.
        /// </summary>
        private CommandType GetCommandType(
            string message)
        {
            CommandType commandType = null;
            try
            {
                MessageType messageType = JSonHelpers.MessageDeSerialize<MessageType>(message);

                if (messageType?.CommandType.ApiCommands == ApiCommandsEnum.DeviceStatus)
                {
                    SaveDeviceStatus(message);
                }else if (messageType?.CommandType.ApiCommands == ApiCommandsEnum.DeviceOperation)
                {
                    SaveDeviceOperation(message);
                }
              
                commandType = messageType?.CommandType;
            }
            catch (Exception ex)
            {
                File.AppendAllTextAsync("Log_message_error.txt", Environment.NewLine + " " + _user + " => " + message + Environment.NewLine + "Command Error = " + ex.Message + Environment.NewLine);
            }

            return commandType;
        }
        #endregion
        //IsUserUsingDevice
        #region IsUserUsingDevice
        public async Task<string> AnalyzeMessageGetIsUserUsingDevice(string user, string message)
        {
            // Answers a request asking whether a customer has a current session, sent as JSON or
            // as the plain text GetIsUserUsingDevice. The reply is IsUserUsingDevice JSON, with
            // Operation null when GetOperationsByCustomerPhone finds no current session.
            _user = user;
            string ret = string.Empty;
            await Task.Factory.StartNew(() =>
            {
                if (JSonHelpers.MessageDeSerialize<MessageType>(message)?.CommandType.ApiCommands == ApiCommandsEnum.GetIsUserUsingDevice ||
                    message.Equals("GetIsUserUsingDevice"))
                {
                    var messageToAnalyze = JSonHelpers.MessageDeSerialize<GetIsUserUsingDevice>(message);

                    var userUsingDevice = dbServices.GetOperationsByCustomerPhone(messageToAnalyze);
                    IsUserUsingDevice isUserUsingDevice = new IsUserUsingDevice();
                    isUserUsingDevice.CommandType = new CommandType() { ApiCommands = ApiCommandsEnum.IsUserUsingDevice };
                    isUserUsingDevice.Operation = userUsingDevice;
                    ret = JSonHelpers.MessageSerialize(isUserUsingDevice);
                }
                return;
            });

            return ret;
        }
        #endregion
    }
}
