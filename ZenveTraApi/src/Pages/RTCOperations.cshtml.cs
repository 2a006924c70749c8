/*
 * Razor page model listing device operations from IDBServices, filtered by customer phone, device
 * serial, device name and a date range. Both GET and the filter POST run the same routine, which
 * stores the records, a status line with the record count and a report header naming the filters
 * used.
 */
using ElteTixCommon.Models.DBModels;
using ElteTixCommon.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElteTixCommon.Models;

namespace ZenveTraApi.Pages
{
    public class RTCOperations : PageModel
    {
        private readonly IDBServices _dBServices;

        /// <summary>
        /// [BindProperty] binds only on POST by default, so on GET the text filters stay null and
        /// the dates keep their initial value of today.
        /// </summary>
        [BindProperty]
        public string FilterCustomerPhone { get; set; }
        [BindProperty]
        public string FilterDeviceIdSerial { get; set; }
        [BindProperty]
        public string FilterDeviceName { get; set; }
        [BindProperty]
        public DateTime? FilterDateFrom { get => _FilterDateFrom; set => _FilterDateFrom = value; }
        [BindProperty]
        public DateTime? FilterDateTo { get => _FilterDateTo; set => _FilterDateTo = value; }



        public string CommandReturn { get; set; }
        public string FiltersUsed { get; set; }

        public IEnumerable<Operations> deviceOperations { get; set; }

        private DateTime? _FilterDateFrom = DateTime.Today;

        private DateTime? _FilterDateTo = DateTime.Today;

        string DTformat = "yyyy-MM-dd HH:mm:ss";

        public RTCOperations(IDBServices dBServices)
        {
            _dBServices = dBServices;

        }

        public async Task OnGet()
        {
            // GetByFilters contains no await, so it runs to completion synchronously before OnGet
            // returns, even though its task is not awaited.
            GetByFilters();

        }
        /// <summary>
        /// Unfiltered variant that loads every operation and sets the header to its bare label.
        /// </summary>
        IEnumerable<Operations> GetAll()
        {
            deviceOperations = _dBServices.GetOperations();

            CommandReturn = $"Stan na: {DateTime.Now.ToString(DTformat)} ( pobrano rekordów: {deviceOperations.Count()} )";
            FiltersUsed = "Raport: ";
            return deviceOperations;
        }


        async Task GetByFilters()
        {


            var filter = new DeviceOperationFilters
            {
                CustomerPhone = FilterCustomerPhone,
                DeviceIdSerial = FilterDeviceIdSerial,
                DeviceName = FilterDeviceName,
                DateStart = FilterDateFrom,
                DateEnd = FilterDateTo
            };


            deviceOperations = _dBServices.GetOperationsByFilters(filter);

            CommandReturn = $"Stan na: {DateTime.Now.ToString(DTformat)} ( pobrano rekordów: {deviceOperations.Count()} )";

            //..... Filter used

            string FiltersStr = string.Empty;

            // Each filter adds a labelled part only when set. For example, serial "A1" with both
            // dates cleared gives "Urządzenie: A1  -> Wygenerowano: …".
            FiltersStr += !string.IsNullOrEmpty(FilterDeviceIdSerial) ? $"Urządzenie: {FilterDeviceIdSerial} " : "";
            FiltersStr += !string.IsNullOrEmpty(FilterDeviceName) ? $"Opis: {FilterDeviceName} " : "";
            FiltersStr += !string.IsNullOrEmpty(FilterCustomerPhone) ? $"Telefon: {FilterCustomerPhone} " : "";
            FiltersStr += FilterDateFrom != null ? $"Od: {FilterDateFrom?.ToString("yyyy-MM-dd")} " : "";
            FiltersStr += FilterDateTo != null ? $"Do: {FilterDateTo?.ToString("yyyy-MM-dd")} " : "";
            FiltersStr += $" -> Wygenerowano: {DateTime.Now.ToString(DTformat)} ( rekordów: {deviceOperations.Count()} )";
            // FiltersStr always ends with the generation stamp, so the empty case never occurs
            // here and the header is "Raport: " plus that text.
            FiltersUsed = !string.IsNullOrEmpty(FiltersStr) ? $"Raport: {FiltersStr}" : "Raport:";


        }

        public async Task OnPostGetOperationsByFilters()
        {
            GetByFilters();
        }
    }
}
