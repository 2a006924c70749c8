/*
 * Razor page model that sends commands to devices through a SignalR service and shows device rows
 * from IDBServices. Each POST handler sends as sender "API", fills CommandReturn from the
 * service's recent messages, and reloads the device list. The status request waits three seconds
 * and then shows only recently updated devices.
 */
using ElteTixCommon.Helpers;
using ElteTixCommon.Models;
using ElteTixCommon.Models.DBModels;
using ElteTixCommon.Models.Enums;
using ElteTixCommon.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZenveTraApi.Pages
{
    public class RTCTools : PageModel
    {
        private readonly IDBServices _dBServices;

        private ISignalRAPIService _signalRService;
        public string CommandReturn { get; set; }

        [BindProperty]
        public string CmdDevicePin { get; set; }

        [BindProperty]
        public string CmdLanguage { get; set; }

        [BindProperty]
        public string CmdCustomerPhone { get; set; }

        [BindProperty]
        public string CmdDeviceSerial { get; set; }

        public IEnumerable<Devices> deviceStatuses { get; set; }

        public RTCTools(IDBServices dBServices, ISignalRAPIService signalRService)
        {
            _dBServices = dBServices;
            _signalRService = signalRService;
        }

        public void OnGet()
        {
            deviceStatuses = _dBServices.GetDevices();

        }


        public async Task OnPostGetDeviceStatus()
        {
            int TimeInSecond = 3;

            _signalRService.GetLastMessages();
            DateTime TimeStart = DateTime.Now;


            await _signalRService.SendMessageAsync("API", "GetDeviceStatus");

            // The fixed three-second wait gives devices time to answer before the message count
            // and device list are read.
            await Task.Delay(TimeInSecond * 1000);

            CommandReturn = TimeStart.ToString("HH:mm:ss") + Environment.NewLine +
                $"Messagess Qty: {_signalRService.GetLastMessages().Count}" + Environment.NewLine +
                 DateTime.Now.ToString("HH:mm:ss");

            // Keeps devices whose LastStatusUpdate is later than five seconds before the request
            // started; a request at 10:00:00 keeps updates after 09:59:55.
            this.deviceStatuses = _dBServices.GetDevices().Where(m => m.LastStatusUpdate > TimeStart.AddSeconds(-5));


        }

        public async Task OnPostSetCradleBlink()
        {
            await _signalRService.SendMessageAsync("API", "UnCradle");
            CommandReturn = _signalRService.GetLastTime() + " => " + string.Join(Environment.NewLine, _signalRService.GetLastMessages().ToArray());

            this.deviceStatuses = _dBServices.GetDevices();
        }

        public async Task OnPostSetSpendDevice()
        {
           // The serial text is split on commas for the receiver list, but passed whole to
           // GetDeviceIdBySerial. Convert.ToInt32 throws FormatException for a non-numeric PIN and
           // yields 0 for a null one.
           var cmdSetSpendDevice = new SetSpendDevice
            {
                CommandType = new CommandType()
                {
                    ApiCommands = ApiCommandsEnum.SetSpendDevice,
                    Receiver = CmdDeviceSerial.Split(",").ToList()
                },
                Language = CmdLanguage,
                UnlockPin = Convert.ToInt32(CmdDevicePin),
                CustomersPhone = CmdCustomerPhone,
                DeviceId = _dBServices.GetDeviceIdBySerial(CmdDeviceSerial)
            };


            // A null serialization result is replaced by an empty message before sending.
            await _signalRService.SendMessageAsync("API", JSonHelpers.MessageSerialize(cmdSetSpendDevice) ?? "");

            CommandReturn = _signalRService.GetLastTime() + " => " + string.Join(Environment.NewLine, _signalRService.GetLastMessages().ToArray());

            this.deviceStatuses = _dBServices.GetDevices();
        }

        public async Task<IActionResult> OnPostDeleteDevice(string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                var cnt = _dBServices.DeleteDevice(new Devices
                {
                    DeviceID = id
                });
            }

            this.deviceStatuses = _dBServices.GetDevices();

            // The redirect triggers a fresh GET, so OnGet reloads the device list shown after the
            // delete.
            return RedirectToPage("./RTCTools");
        }
    }
}
