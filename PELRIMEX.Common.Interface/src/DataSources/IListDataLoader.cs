/*
 * Fills a caller-supplied item collection asynchronously in pages, calling the success callback
 * when done or the cancel callback with the exception.
 */
namespace PELRIMEX.Common.Interface.DataSources
{
    #region Using Region

    using System;
    using System.Collections.Generic;

    using PELRIMEX.Common.Interface.Models.Metro;
    #endregion
    public interface IListDataLoader : IDisposable
    {
        #region Functions

        void LoadItemsAsync(ICollection<IMetroItem> lstItems, int iPageSize, Action evSuccess, Action<Exception> evCancel);

        void LoadNextItemsAsync(ICollection<IMetroItem> lstItems, int iPage, int iPageSize, Action evSuccess, Action<Exception> evCancel);

        /// <summary>
        /// Positions by item offset rather than by page number.
        /// </summary>
        void LoadNextItemsAsyncWithOffset(ICollection<IMetroItem> lstItems, int iOffset, int iPageSize, Action evSuccess, Action<Exception> evCancel);

        #endregion
    }
}
