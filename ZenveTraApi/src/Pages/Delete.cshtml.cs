/*
 * Razor page model that shows one device and deletes it on post. OnGet loads the device through
 * the injected repository, and OnPostAsync passes the form-bound currentDeviceData to
 * DeleteDevice, then redirects to the Index page.
 */
using System.Threading.Tasks;
using ZenveTraApi.Models;
using ZenveTraApi.Repository;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace ZenveTraApi.Pages
{
    public class DeviceDelete: PageModel
    {
        private IRepoReadWriteApiInternalDb _apiInternalDb;
        [BindProperty]
        public ApiBasicClientData currentDeviceData { get; set; }
        private ApiBasicClientData deviceToUpdate { get; set; }

        public DeviceDelete(IRepoReadWriteApiInternalDb apiInternalDb)
        {
            _apiInternalDb = apiInternalDb;
        }

        public async Task OnGet(string id)
        {
            // Blank ids or ids of nine characters or fewer skip the lookup, so currentDeviceData
            // stays null.
            if (string.IsNullOrWhiteSpace(id) || id.Length <= 9)
            {
                return;
            }

            currentDeviceData = await _apiInternalDb.GetDeviceAsync(id);
        }

        public async Task<IActionResult> OnPostAsync()
        {
            await _apiInternalDb.DeleteDevice(currentDeviceData);
            return RedirectToPage("./Index");
        }
    }
}
