/*
 * Serves the history page: a GET asks the injected internal database repository for its history
 * entries and exposes them through lastDayHistory for the view to render.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZenveTraApi.Models;
using ZenveTraApi.Repository;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace ZenveTraApi.Pages
{
    public class History: PageModel
    {
        private readonly IRepoReadWriteApiInternalDb _apiInternalDb;

        /// <summary>
        /// Stays null until OnGet assigns the repository's result.
        /// </summary>
        public IEnumerable<HistoryEntry> lastDayHistory { get; set; }

        public History(IRepoReadWriteApiInternalDb apiInternalDb)
        {
            _apiInternalDb = apiInternalDb;
        }

        /// <summary>
        /// Loads recent history entries for the page to list.
        /// </summary>
        public async Task OnGet()
        {
            lastDayHistory = await _apiInternalDb.GetHistory();
        }
        
    }
}
