/*
 * Holds the home page's list sources from MetroDataManager.Current and starts the first load of
 * any that is still empty and idle. The three fixed lists are fetched once in the constructor. The
 * search list is replaced on each StartSearch and cleared on CancelSearch, and only that property
 * raises PropertyChanged, since the others never change after construction.
 */
using System.ComponentModel;

namespace PELRIMEX.Common.Interface.DataSources
{
    /// <summary>
    /// The lists of the palette's home page, taken from MetroDataManager: top for you, recent, this
    /// project and the current search. A list is asked for its first page when nothing is loaded yet.
    /// </summary>
    public class MetroInsertDataSource : INotifyPropertyChanged
    {
        private DoubleSource _objSearchedItems;

        public MetroInsertDataSource()
        {
            TopForYouItems = Loaded(MetroDataManager.Current.GetTopForYouSource());
            RecentItems = Loaded(MetroDataManager.Current.GetRecentSource());
            ThisProjectItems = Loaded(MetroDataManager.Current.GetCurrentProjectSource());
        }

        public DoubleSource TopForYouItems { get; private set; }
        public DoubleSource RecentItems { get; private set; }
        public DoubleSource ThisProjectItems { get; private set; }

        public DoubleSource SearchedItems
        {
            get { return _objSearchedItems; }
            private set
            {
                _objSearchedItems = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("SearchedItems"));
            }
        }

        public void StartSearch(string sSearchTerm)
        {
            // Every call logs the term before fetching its source, so repeating the same search
            // logs it again.
            MetroDataManager.Current.LogSearch(sSearchTerm);
            SearchedItems = Loaded(MetroDataManager.Current.GetSearchSource(sSearchTerm));
        }

        public void CancelSearch()
        {
            if (SearchedItems != null)
                SearchedItems.ClearAll();
            SearchedItems = null;
        }

        private static DoubleSource Loaded(DoubleSource objSource)
        {
            // A source that already has items, or is loading, is returned unchanged, so it is not
            // asked for its first page twice.
            if (objSource.FullItems.Count == 0 && !objSource.FullItems.IsLoading)
                objSource.LoadNextAsync();
            return objSource;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
