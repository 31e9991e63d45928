/*
 * Searches the online libraries through ServiceWeb on a BackgroundWorker, in the same pattern as
 * the local catalogue search. Starting a search stops the previous one and clears both result
 * lists. The completion runs on the UI thread and is ignored unless its worker is still current.
 * From one flat array of results it builds a list of distinct libraries and a list of products
 * that have a part number.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.PELRIMEXSearchLibraryService;

namespace PELRIMEX.Common.Interface.Services
{
    /// <summary>
    /// The search in the online libraries, run on a worker; the libraries and products found land
    /// in SearchResultsOnlineLibraries and SearchResultOnlineProductGraphics on the UI thread.
    /// OnSearchOnlineCompleted's Result is true when the search ran to the end.
    /// </summary>
    public static partial class ServiceSearch
    {
        /// <summary>
        /// The current worker. Replacing it or setting it to null makes older completions return
        /// without effect.
        /// </summary>
        private static BackgroundWorker _objOnlineWorker;

        public static event EventHandler OnSearchOnlineRunning;
        public static event RunWorkerCompletedEventHandler OnSearchOnlineCompleted;

        public static readonly ObservableCollection<ModelOnlineLibrarySearchResult> SearchResultsOnlineLibraries = new ObservableCollection<ModelOnlineLibrarySearchResult>();
        public static readonly ObservableCollection<ModelOnlineProductGraphic> SearchResultOnlineProductGraphics = new ObservableCollection<ModelOnlineProductGraphic>();

        public static void SearchOnline(string sTerm, DisplayGraphicType enumDisplayType)
        {
            StopSearchOnline();
            SearchResultsOnlineLibraries.Clear();
            SearchResultOnlineProductGraphics.Clear();
            var objWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
            _objOnlineWorker = objWorker;
            // The graphic filter is sent to the web service as its integer value.
            objWorker.DoWork += (sender, e) => e.Result = ServiceWeb.SearchAllLibraries(sTerm, (int)GetGraphicFilter(enumDisplayType));
            objWorker.RunWorkerCompleted += (sender, e) => ServiceMain.Invoke(() =>
            {
                if (objWorker != _objOnlineWorker)
                    return;
                _objOnlineWorker = null;
                // Result of the event args below: false when the web call threw, which leaves both
                // lists empty.
                bool bCompleted = e.Error == null;
                if (!bCompleted)
                {
                    ServiceLogger.LogError(e.Error);
                }
                else
                {
                    var arrResults = (SearchResult[])e.Result;
                    // Groups by library number and keeps the first result of each group. For
                    // example, five hits in two libraries give two library entries, named and
                    // authored from each group's first hit.
                    foreach (var objLibrary in arrResults.GroupBy(objResult => objResult.LibraryNumber).Select(objGroup => objGroup.First()))
                    {
                        // The cached author is reused when its number matches; otherwise a model
                        // is built from the name in the result.
                        var objAuthor = ServiceCache.OnlineAuthors.FirstOrDefault(objItem => objItem.Number == objLibrary.AuthorNumber) ?? new ModelOnlineAuthor(objLibrary.AuthorNumber, objLibrary.AuthorName);
                        SearchResultsOnlineLibraries.Add(new ModelOnlineLibrarySearchResult(new ModelOnlineLibrary(objAuthor, objLibrary.LibraryNumber, objLibrary.LibraryName)));
                    }
                    // Hits without a part number count only for the library list.
                    foreach (var objProduct in arrResults.Where(objResult => !string.IsNullOrEmpty(objResult.PartNumber)))
                        SearchResultOnlineProductGraphics.Add(new ModelOnlineProductGraphic(objProduct, enumDisplayType));
                }
                var evCompleted = OnSearchOnlineCompleted;
                if (evCompleted != null)
                    evCompleted(null, new RunWorkerCompletedEventArgs(bCompleted, null, false));
            });
            var evRunning = OnSearchOnlineRunning;
            if (evRunning != null)
                evRunning(null, EventArgs.Empty);
            objWorker.RunWorkerAsync();
        }

        public static void StopSearchOnline()
        {
            if (_objOnlineWorker != null)
            {
                _objOnlineWorker.CancelAsync();
                _objOnlineWorker = null;
            }
        }
    }
}
