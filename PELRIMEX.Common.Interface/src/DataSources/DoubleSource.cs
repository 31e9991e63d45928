/*
 * Pages items from an IListDataLoader into two bound collections: FullItems holds everything
 * loaded so far, and Items mirrors only the first FirstPageSize entries of it. LoadNextAsync
 * starts with a first full page and then asks for whole pages, first topping up a partial page by
 * offset. The loader's completion callbacks copy new items into Items, and the internal AddRange,
 * InsertAtRange and RemoveAll edit both lists directly and keep them in step. The IsLoading flags
 * on both collections mark work in progress, and the FullItems flag also stops overlapping loads.
 */
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Common.Interface.Classes;
using PELRIMEX.Common.Interface.Models.Metro;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace PELRIMEX.Common.Interface.DataSources
{
    public class DoubleSource: INotifyPropertyChanged
    {
        /// <summary>
        /// Set once through the private Identifier setter, which also raises PropertyChanged.
        /// </summary>
        private string _sIdentifier;

        private LoadableObservableCollection<IMetroItem> _lstItems;

        private LoadableObservableCollection<IMetroItem> _lstFullItems;

        private int _iTotal;

        private int _iFirstPageSize;

        /// <summary>
        /// False until the first load, AddRange or InsertAtRange; it decides whether LoadNextAsync
        /// does a fresh first load or asks for the next page.
        /// </summary>
        private bool _bFirstItemsLoaded;

        /// <summary>
        /// Kept at least as large as the first page, so one page can always fill Items.
        /// </summary>
        private int _iPageSize;

        private IListDataLoader _objLoader;


        public DoubleSource(string sIdentifier, int iFirstPageSize, int iPageSize, IListDataLoader objLoader)
        {
            Initialize(sIdentifier, iFirstPageSize, iPageSize, objLoader);
        }

        private void Initialize(string sIdentifier, int iFirstPageSize, int iPageSize, IListDataLoader objLoader)
        {
            FirstPageSize = iFirstPageSize;
            Identifier = sIdentifier;
            _objLoader = objLoader;
            _iPageSize = iPageSize;
            // For example, with a first page of 30 and a page size of 20, pages of 30 are
            // requested.
            if (iFirstPageSize > iPageSize)
            {
                _iPageSize = iFirstPageSize;
            }

            Items = new LoadableObservableCollection<IMetroItem>();
            FullItems = new LoadableObservableCollection<IMetroItem>();
            
        }

        /// <summary>
        /// Disposes the old loader before replacing it; a new load starts only when FullItems is
        /// empty and idle, otherwise the next LoadNextAsync call clears both lists and reloads.
        /// </summary>
        public void UpdateLoader(IListDataLoader objLoader)
        {
            _objLoader.Dispose();
            _objLoader = objLoader;
            _bFirstItemsLoaded = false;
            if (FullItems.Count == 0 && !FullItems.IsLoading && !FullItems.IsLoading)
            {
                this.LoadNextAsync();
            }
        }

        /// <summary>
        /// Items is always cleared, FullItems only when it has entries; the flags are set around
        /// each Clear.
        /// </summary>
        public void ClearAll()
        {
            _bFirstItemsLoaded = false;
            if (Items != null)
            {                
                Items.IsLoading = true;
                Items.Clear();
                Items.IsLoading = false;
            }

            if (FullItems != null && FullItems.Count > 0)
            {
                FullItems.IsLoading = true;
                FullItems.Clear();
                FullItems.IsLoading = false;
            }
        }

        /// <summary>
        /// Returns at once while FullItems is loading, so only one request runs at a time.
        /// </summary>
        public void LoadNextAsync()
        {
            if (FullItems.IsLoading)
                return;

            if (!_bFirstItemsLoaded)
            {
                // Both lists are cleared before the first request so the completion callback can
                // fill Items from index 0.
                Items.IsLoading = true;
                FullItems.IsLoading = true;               
                Items.Clear();
                FullItems.Clear();
                _bFirstItemsLoaded = true;
                _objLoader.LoadItemsAsync(FullItems, _iPageSize, FinishFirstTimeLoadingFullItems, CancelLoadingFullItems);                
            }
            else
            {
                // A partial last page is filled first: with a page size of 20 and 45 items, 45 %
                // 20 = 5, so 15 more are asked for at offset 45.
                if (FullItems.Count % _iPageSize > 0)
                { 
                    //We must load items to reach next page
                    int iNeedToAddCount = _iPageSize - FullItems.Count % _iPageSize;
                    LoadNextCountWithAsync(iNeedToAddCount);
                    return;
                }

                Items.IsLoading = true;
                FullItems.IsLoading = true;

                 //Pages start from index 1, collection start with 0 index, so, we must +1
                int iPageIndex = FullItems.Count/_iPageSize + 1;

                _objLoader.LoadNextItemsAsync(FullItems, iPageIndex, _iPageSize, FinishLoadingFullItems, CancelLoadingFullItems);                                
            }
        }

        /// <summary>
        /// Appends items not already in FullItems, checked with Contains, then tops Items up to
        /// FirstPageSize from the matching positions of FullItems.
        /// </summary>
        internal void AddRange(ICollection<IMetroItem> lstItems)
        {
            FullItems.IsLoading = true;
            Items.IsLoading = true;

            _bFirstItemsLoaded = true;

            IList<IMetroItem> lstUniqueItems = new List<IMetroItem>();
            foreach (IMetroItem objItem in lstItems)
            {
                if (!FullItems.Contains(objItem))
                    lstUniqueItems.Add(objItem);
            }

            foreach (IMetroItem objItem in lstUniqueItems)
            {
                FullItems.Add(objItem);
            }

            if (Items.Count < FirstPageSize && FullItems.Count>Items.Count)
            {                
                IEnumerable<IMetroItem> lstLoadItems = FullItems.Skip(Items.Count).Take(FirstPageSize - Items.Count);
                foreach (IMetroItem objItem in lstLoadItems)
                {
                    Items.Add(objItem);
                }
            }
            FullItems.IsLoading = false;
            Items.IsLoading = false;
        }

        /// <summary>
        /// Places the given items in order from iStartIndex. An item already present is moved there
        /// and a new one is inserted, so with a start of 2 and items X and Y, X ends at index 2 and
        /// Y at index 3.
        /// </summary>
        internal void InsertAtRange(int iStartIndex, ICollection<IMetroItem> lstItems)
        {
            FullItems.IsLoading = true;
            Items.IsLoading = true;

            _bFirstItemsLoaded = true;

            int iCurrIndex = iStartIndex;


            int iOldItemIndex;
            foreach (IMetroItem objItem in lstItems)
            {
                iOldItemIndex = FullItems.IndexOf(objItem);
                if(iOldItemIndex> -1)
                {
                    FullItems.Move(iOldItemIndex, iCurrIndex);
                }
                else
                {
                    FullItems.Insert(iCurrIndex, objItem);    
                }                
                iCurrIndex++;
            }

            // Items changes only when the insert point lies inside the first page; later positions
            // leave it as is.
            if (iStartIndex < FirstPageSize)
            {
                iCurrIndex = iStartIndex;
                int iItemFisrtPageIndex;
                foreach (IMetroItem objItem in lstItems)
                {
                    iItemFisrtPageIndex = Items.IndexOf(objItem);
                    if (iItemFisrtPageIndex > -1)
                    {
                        Items.Move(iItemFisrtPageIndex, iCurrIndex);
                    }
                    else
                    {
                        Items.Insert(iCurrIndex, objItem);
                    }
                    
                   
                    iCurrIndex++;
                }

                //remain items on first page
                while (Items.Count > FirstPageSize)
                {
                    Items.RemoveAt(FirstPageSize);
                }
            }
            FullItems.IsLoading = false;
            Items.IsLoading = false;
        }

        /// <summary>
        /// Removes each item from both lists, then refills Items from FullItems to keep the first
        /// page full.
        /// </summary>
        internal void RemoveAll(ICollection<IMetroItem> lstItems)
        {
            FullItems.IsLoading = true;
            Items.IsLoading = true;
            foreach (IMetroItem objItem in lstItems)
            {
                FullItems.Remove(objItem);
                Items.Remove(objItem);
            }

            if (FullItems.Count > 0)
            {
                if (Items.Count < FirstPageSize && FullItems.Count > Items.Count)
                {
                    IEnumerable<IMetroItem> lstLoadItems = FullItems.Skip(Items.Count).Take(FirstPageSize - Items.Count);
                    foreach (IMetroItem objItem in lstLoadItems)
                    {
                        Items.Add(objItem);
                    }
                }
            }
            else
            {
                // With nothing left, the next LoadNextAsync call does a fresh first load.
                _bFirstItemsLoaded = false;
            }
            FullItems.IsLoading = false;
            Items.IsLoading = false;
        }


        /// <summary>
        /// Called by the loader after a paged or offset load. Items is filled only up to
        /// FirstPageSize, so later pages change FullItems alone.
        /// </summary>
        private void FinishLoadingFullItems()
        {            
            FullItems.IsLoading = false;
            if (Items.Count < FirstPageSize && FullItems.Count > Items.Count)
            {
                IEnumerable<IMetroItem> lstLoadItems = FullItems.Skip(Items.Count).Take(FirstPageSize - Items.Count);
                foreach (IMetroItem objItem in lstLoadItems)
                {
                    Items.Add(objItem);
                }
            }   
            this.Items.IsLoading = false;
        }

        private void FinishLoadingFullItemsAtFirst(IList<IMetroItem> lstAddedItems)
        {
            int iCount = lstAddedItems.Count;
            for (int i = 0; i < iCount; i++)
            {
                IMetroItem objItem = lstAddedItems[i];
                FullItems.Insert(i, objItem);
                Items.Insert(i, objItem);
            }

            int iFirstPageSize = FirstPageSize;
            while (Items.Count > iFirstPageSize)
            {
                Items.RemoveAt(iFirstPageSize);
            }
            FullItems.IsLoading = false;
            this.Items.IsLoading = false;
        }

        /// <summary>
        /// Items was cleared before the first request, so this normally copies the first
        /// FirstPageSize items of FullItems.
        /// </summary>
        private void FinishFirstTimeLoadingFullItems()
        {
            FullItems.IsLoading = false;
            IEnumerable<IMetroItem> lstLoadItems = FullItems.Skip(Items.Count).Take(FirstPageSize - Items.Count);
            foreach (IMetroItem objItem in lstLoadItems)
            {
                Items.Add(objItem);
            }
                            this.Items.IsLoading = false;

        }

        /// <summary>
        /// Both flags are reset so loading can be retried; _bFirstItemsLoaded stays true, so the
        /// retry goes down the paging path.
        /// </summary>
        private void CancelLoadingFullItems(Exception excError)
        {
            FullItems.IsLoading = false;
            Items.IsLoading = false;
            ServiceLogger.LogError(excError);
        }

        private void LoadNextCountWithAsync(int iNeedToAddCount)
        {
            // Counts already loaded items as the offset, so the request continues right after the
            // last one.
            int iSkip = FullItems.Count;
            Items.IsLoading = true;
            FullItems.IsLoading = true;
            _objLoader.LoadNextItemsAsyncWithOffset(FullItems, iSkip, iNeedToAddCount, FinishLoadingFullItems, CancelLoadingFullItems);            
        }


        public string Identifier
        {
            get { return _sIdentifier; }
            private set
            {
                _sIdentifier = value;
                RaisePropertyChanged(ReflectOn<DoubleSource>.GetProperty(x => x.Identifier).Name);
            }
        }

        public LoadableObservableCollection<IMetroItem> Items
        {
            get { return _lstItems; }
            set
            {
                _lstItems = value;
                RaisePropertyChanged(ReflectOn<DoubleSource>.GetProperty(x => x.Items).Name);
            }
        }

        public LoadableObservableCollection<IMetroItem> FullItems
        {
            get { return _lstFullItems; }
            set
            {
                _lstFullItems = value;
                RaisePropertyChanged(ReflectOn<DoubleSource>.GetProperty(x => x.FullItems).Name);
            }
        }

        public int Total
        {
            get { return _iTotal; }
            set
            {
                _iTotal = value;
                RaisePropertyChanged(ReflectOn<DoubleSource>.GetProperty(x => x.Total).Name);
            }
        }

        public int FirstPageSize
        {
            get { return _iFirstPageSize; }
            set
            {
                _iFirstPageSize = value;
                RaisePropertyChanged(ReflectOn<DoubleSource>.GetProperty(x => x.FirstPageSize).Name);
            }
        }

        public bool FirstItemsFullyLoaded
        {
            get
            {
                // False whenever fewer than FirstPageSize items exist in total, even after loading
                // has finished.
                return _bFirstItemsLoaded && Items.Count == FirstPageSize;
            }
        }


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string sPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }

        #endregion

    }

}
