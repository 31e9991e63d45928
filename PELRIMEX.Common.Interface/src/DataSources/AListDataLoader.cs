/*
 * Runs a derived loader's page read on a BackgroundWorker and, once it finishes, copies the page
 * into the caller's collection on the UI thread through ServiceMain.Invoke. Each public load
 * method wraps one of the two abstract reads in a lambda and passes it to RunAsync. RunAsync
 * gathers the results in a private list, so the caller's collection is touched only on completion.
 * After Dispose, a read that completes later adds nothing and calls neither callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PELRIMEX.Common.Interface.Models.Metro;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities.Search;

namespace PELRIMEX.Common.Interface.DataSources
{
    /// <summary>
    /// Base of the start-page loaders: a page is read on a worker thread and handed to the list on
    /// the UI thread. Pages start at 1.
    /// </summary>
    public abstract class AListDataLoader : IListDataLoader
    {
        protected SearchGraphicFilter _objGraphicType;
        private bool _bDisposed;

        protected AListDataLoader(SearchGraphicFilter objGraphicType)
        {
            _objGraphicType = objGraphicType;
        }

        protected abstract void LoadItems(ICollection<IMetroItem> lstItems, int iPageSize);

        protected abstract void LoadNextItems(ICollection<IMetroItem> lstItems, int iPage, int iPageSize);

        public void LoadItemsAsync(ICollection<IMetroItem> lstItems, int iPageSize, Action evSuccess, Action<Exception> evCancel)
        {
            RunAsync(lstPage => LoadItems(lstPage, iPageSize), lstItems, evSuccess, evCancel);
        }

        public void LoadNextItemsAsync(ICollection<IMetroItem> lstItems, int iPage, int iPageSize, Action evSuccess, Action<Exception> evCancel)
        {
            RunAsync(lstPage => LoadNextItems(lstPage, iPage, iPageSize), lstItems, evSuccess, evCancel);
        }

        /// <summary>
        /// Reads the first iOffset + iPageSize items as one page and keeps those after iOffset.
        /// </summary>
        public void LoadNextItemsAsyncWithOffset(ICollection<IMetroItem> lstItems, int iOffset, int iPageSize, Action evSuccess, Action<Exception> evCancel)
        {
            RunAsync(lstPage =>
            {
                var lstAll = new List<IMetroItem>();
                // Reads page 1 with a size of iOffset + iPageSize and lets the Skip below keep
                // what follows the offset. For iOffset 10 and iPageSize 20 it asks for 30 items
                // and keeps items 11 to 30. A shorter source yields fewer items or none.
                LoadNextItems(lstAll, 1, iOffset + iPageSize);
                foreach (IMetroItem objItem in lstAll.Skip(iOffset))
                    lstPage.Add(objItem);
            }, lstItems, evSuccess, evCancel);
        }

        private void RunAsync(Action<List<IMetroItem>> evLoad, ICollection<IMetroItem> lstItems, Action evSuccess, Action<Exception> evCancel)
        {
            // The worker fills this list rather than lstItems, so the target collection is never
            // changed off the UI thread.
            var lstPage = new List<IMetroItem>();
            var objWorker = new BackgroundWorker();
            objWorker.DoWork += (sender, e) => evLoad(lstPage);
            objWorker.RunWorkerCompleted += (sender, e) => ServiceMain.Invoke(() =>
            {
                // A loader replaced in the meantime hands nothing on.
                if (_bDisposed)
                    return;
                // On failure the partially filled page is dropped and only evCancel runs;
                // evSuccess is not called.
                if (e.Error != null)
                {
                    evCancel(e.Error);
                    return;
                }
                foreach (IMetroItem objItem in lstPage)
                    lstItems.Add(objItem);
                evSuccess();
            });
            objWorker.RunWorkerAsync();
        }

        public virtual void Dispose()
        {
            _bDisposed = true;
        }
    }
}
