/*
 * Runs catalogue searches against a location's local catalogue on a BackgroundWorker. The caller
 * builds conditions from a term, plus an author or library condition when one is given.
 * SearchAdvancedOffline drops any running search, clears the results and starts a worker that
 * searches and builds the graphic models off the UI thread. Its completion is marshalled to the UI
 * thread through ServiceMain.Invoke. There, only the latest worker may replace Search and fill
 * SearchResultsOffline before OnSearchOfflineCompleted fires. GetGraphicFilter maps the display
 * type onto the catalogue's graphic filter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Core.Entities.Search.Criterias;
using PELRIMEX.Core.Services;

namespace PELRIMEX.Common.Interface.Services
{
    /// <summary>
    /// What a quick search in the catalogue tree looks for.
    /// </summary>
    public enum ProductSearchContextType
    {
        ProductAndSmartSearch
    }

    /// <summary>
    /// The search in a location's catalogue, run on a worker; its graphics land in
    /// SearchResultsOffline on the UI thread.
    /// </summary>
    public static partial class ServiceSearch
    {
        /// <summary>
        /// The worker whose results are still wanted. A new search or StopSearchOffline replaces it
        /// or sets it to null, which makes any older worker's completion do nothing.
        /// </summary>
        private static BackgroundWorker _objOfflineWorker;

        public static event EventHandler OnSearchOfflineRunning;
        public static event EventHandler OnSearchOfflineCompleted;

        public static ObservableCollection<ModelOfflineProductGraphic> SearchResultsOffline { get; private set; }

        /// <summary>
        /// The last search run (its conditions can be saved as a smart search).
        /// </summary>
        public static AllConditionsSearch Search { get; private set; }

        /// <summary>
        /// Seeds an empty result list and an empty search over all graphic kinds, so both
        /// properties are non-null before the first search finishes.
        /// </summary>
        static ServiceSearch()
        {
            SearchResultsOffline = new ObservableCollection<ModelOfflineProductGraphic>();
            Search = new AllConditionsSearch(new List<SearchCondition>(), SearchServices.GetFilterStrategy(SearchGraphicFilter.ALL));
        }

        /// <summary>
        /// The graphic kinds a display type shows; a combination of display types gives all their kinds.
        /// </summary>
        public static SearchGraphicFilter GetGraphicFilter(DisplayGraphicType enumType)
        {
            // Named display types map directly; the remaining values are treated as flag
            // combinations below.
            switch (enumType)
            {
                case DisplayGraphicType.RFA:
                case DisplayGraphicType.EmptyRFAFile: return SearchGraphicFilter.RFA;
                case DisplayGraphicType.RvtFile: return SearchGraphicFilter.RVT;
                case DisplayGraphicType.Revit: return SearchGraphicFilter.RFA | SearchGraphicFilter.RVT;
                case DisplayGraphicType.AutoCAD2D: return SearchGraphicFilter.DWG2D;
                case DisplayGraphicType.AutoCAD3D: return SearchGraphicFilter.DWG3D;
                case DisplayGraphicType.AutoCAD2D3D: return SearchGraphicFilter.GraphicDWG2D3D;
                case DisplayGraphicType.Typical: return SearchGraphicFilter.Typical;
                case DisplayGraphicType.All:
                case DisplayGraphicType.Image:
                case DisplayGraphicType.GD_ALL: return SearchGraphicFilter.ALL;
                case DisplayGraphicType.GD_MEP: return SearchGraphicFilter.GraphicDWG2D3D | SearchGraphicFilter.RFA;
            }
            // A value that matches no case gets the filters of each basic kind it contains. For
            // example, a value combining RFA and AutoCAD2D gives RFA | DWG2D. A value containing
            // none of them stays NONEGraphicType.
            var enumFilter = SearchGraphicFilter.NONEGraphicType;
            foreach (DisplayGraphicType enumKind in new[] { DisplayGraphicType.RFA, DisplayGraphicType.RvtFile, DisplayGraphicType.AutoCAD2D, DisplayGraphicType.AutoCAD3D, DisplayGraphicType.Typical })
            {
                if ((enumType & enumKind) == enumKind)
                    enumFilter |= GetGraphicFilter(enumKind);
            }
            return enumFilter;
        }

        /// <summary>
        /// The term in any field, within the author or library when one is given.
        /// </summary>
        public static void SearchOffline(ViewModelLocation objLocation, ViewModelAuthor objAuthor, ViewModelLibrary objLibrary, string sTerm, ProductSearchContextType enumContext, DisplayGraphicType enumDisplayType)
        {
            // One contains-condition per word, so a blank term gives no term conditions and only
            // the author or library condition, if any.
            var lstConditions = CreateNewCondition(sTerm);
            // A library wins over an author when both are given, because a library already narrows
            // the search further.
            if (objLibrary != null)
            {
                // First() throws if the library field offers no LibraryEqualCriteria.
                lstConditions.Add(new SearchCondition(SearchServices.LibraryField, SearchServices.LibraryField.CriteriaType.AvaliableCriterias.OfType<LibraryEqualCriteria>().First(), objLibrary.Library.Library));
            }
            else if (objAuthor != null)
            {
                lstConditions.Add(new SearchCondition(SearchServices.AuthorField, SearchServices.AuthorField.CriteriaType.AvaliableCriterias.OfType<AuthorEqualCriteria>().First(), objAuthor.Author.Author));
            }
            SearchAdvancedOffline(objLocation, lstConditions, enumDisplayType);
        }

        public static void SearchStandAlone(ViewModelLocation objLocation, string sTerm, DisplayGraphicType enumDisplayType)
        {
            // A quick search over the whole location, with no author or library narrowing.
            SearchOffline(objLocation, null, null, sTerm, ProductSearchContextType.ProductAndSmartSearch, enumDisplayType);
        }

        /// <summary>
        /// All the conditions in the location; a search still running is dropped.
        /// </summary>
        public static void SearchAdvancedOffline(ViewModelLocation objLocation, IList<SearchCondition> lstConditions, DisplayGraphicType enumDisplayType)
        {
            // Must run before the new worker is stored, so the previous worker is no longer the
            // current one and its completion is ignored.
            StopSearchOffline();
            SearchResultsOffline.Clear();
            // Conditions is updated at once, while Search is replaced only when this search
            // succeeds.
            Conditions = lstConditions;
            var objWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
            _objOfflineWorker = objWorker;
            objWorker.DoWork += (sender, e) =>
            {
                // Runs on the worker thread, so nothing here touches the UI-bound collections.
                var objSearch = objLocation.Location.Manager.SearchServices.SearchAllConditions(lstConditions, GetGraphicFilter(enumDisplayType));
                var lstItems = objSearch.Results.Select(objResult => objResult.Item).ToList();
                var lstProducts = lstItems.OfType<IPRODUCT>().Select(objProduct => new ModelProduct(objLocation.Location, objProduct));
                // Search and graphics travel together in one array, unpacked by position at
                // completion.
                e.Result = new object[] { objSearch, ModelProduct.GetGraphics(lstProducts, lstItems.Where(objItem => !(objItem is IPRODUCT)), enumDisplayType) };
            };
            // Completion is marshalled to the UI thread because it modifies the observable
            // collection and raises events.
            objWorker.RunWorkerCompleted += (sender, e) => ServiceMain.Invoke(() =>
            {
                // A superseded or stopped worker returns here without touching results or raising
                // the completed event.
                if (objWorker != _objOfflineWorker)
                    return;
                _objOfflineWorker = null;
                // On failure the error is logged, results stay empty and Search keeps its previous
                // value. The completed event still fires.
                if (e.Error != null)
                {
                    ServiceLogger.LogError(e.Error);
                }
                else
                {
                    var arrResult = (object[])e.Result;
                    Search = (AllConditionsSearch)arrResult[0];
                    // The cast requires GetGraphics to return a List<AModelProductGraphic>; any
                    // other type throws here on the UI thread.
                    foreach (var objGraphic in (List<AModelProductGraphic>)arrResult[1])
                        SearchResultsOffline.Add(new ModelOfflineProductGraphic(objGraphic));
                }
                // Copying the handler first keeps an unsubscription between the null check and the
                // call from causing a null call. The sender is null because the class is static.
                var evCompleted = OnSearchOfflineCompleted;
                if (evCompleted != null)
                    evCompleted(null, EventArgs.Empty);
            });
            // Raised on the calling thread before the worker starts.
            var evRunning = OnSearchOfflineRunning;
            if (evRunning != null)
                evRunning(null, EventArgs.Empty);
            objWorker.RunWorkerAsync();
        }

        public static void StopSearchOffline()
        {
            if (_objOfflineWorker != null)
            {
                // Clearing the field is what drops the result; CancelAsync only raises the
                // worker's cancellation flag.
                _objOfflineWorker.CancelAsync();
                _objOfflineWorker = null;
            }
        }
    }
}
