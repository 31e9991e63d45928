/*
 * Keeps one ModelThumbnail per item key and fills their image data on a background worker.
 * AddToQueue binds to an observable collection: it drops the previous binding and pending queue,
 * queues every item, and hooks CollectionChanged so later additions are queued too. The worker
 * drains the queue in batches. For each entry it uses the on-disk cache file if one exists;
 * otherwise it runs the local strategy (ServiceCache default, then product graphic files). Every
 * entry without a cache file then goes to the online strategy, which may generate from the RFA
 * graphic or download and save to the disk cache. Connectivity events swap the online strategy for
 * a no-op while offline. The queue, the worker field and the map are guarded by
 * _objUpdateThumbLocker.
 */
using PELRIMEX.Common.Interface.Models.Metro;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Services;
using PELRIMEX.Core.Utils;
using PELRIMEX.Core.Utils.IOLongPaths;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;

namespace PELRIMEX.Common.Interface.Models
{
    public class ModelThumbnailManager
    {
        private static ModelThumbnailManager _objModelThumbnailManager;

        

        static ModelThumbnailManager()
        {
            _objModelThumbnailManager = new ModelThumbnailManager();
        }

        public static ModelThumbnailManager Current
        {
            get
            {
                return _objModelThumbnailManager;
            }
        }

       
        /// <summary>
        /// Entries are added and never removed, so repeated AddToQueue calls reuse the same
        /// ModelThumbnail for an item; it is only touched from DoQueueItem under the lock.
        /// </summary>
        private Dictionary<ItemNumber, ModelThumbnail> _mapThumbnails = new Dictionary<ItemNumber, ModelThumbnail>();

        /// <summary>
        /// Guards the pending queue, the map and the swaps of _objWorker between callers and the
        /// worker thread.
        /// </summary>
        private readonly object _objUpdateThumbLocker = new object();
        private Queue<ModelThumbnail> _queueThumbnailsToBeUpdated = new Queue<ModelThumbnail>();
        private INotifyCollectionChanged _objCurrentCollection;
        private NotifyCollectionChangedEventHandler _objCurrentCollectionHandler;

        /// <summary>
        /// Per-entry handlers called by the worker; the online one is replaced on connectivity
        /// events without taking the lock, and the worker uses whichever delegate is set at the
        /// moment of each call.
        /// </summary>
        Action<ModelThumbnail> _evCurrentLocalStrategy;
        Action<ModelThumbnail> _evCurrentOnlineStrategy;
        private ModelThumbnailManager()
        {
            _evCurrentLocalStrategy = UpdatedEmptyThumbnailLocal;
            // The initial online strategy follows the connectivity state at construction; the
            // NetworkOnline and NetworkOffline handlers switch it afterwards.
            if (InternetConnectivityListener.ConnectionOnline)
                _evCurrentOnlineStrategy = UpdatedThumbnailOnline;
            else
                _evCurrentOnlineStrategy = objModelThumbnail => { };

            InternetConnectivityListener.NetworkOnline += InternetConnectivityListener_NetworkOnline;
            InternetConnectivityListener.NetworkOffline += InternetConnectivityListener_NetworkOffline;
        }

        void InternetConnectivityListener_NetworkOffline()
        {
            _evCurrentOnlineStrategy = objModelThumbnail => { };
        }

        void InternetConnectivityListener_NetworkOnline()
        {
            _evCurrentOnlineStrategy = UpdatedThumbnailOnline;
        }

        ~ModelThumbnailManager()
        {
            Stop();
            _queueThumbnailsToBeUpdated = null;
        }
        private void Start()
        {

            _objWorker = new BackgroundWorker();
            _objWorker.WorkerSupportsCancellation = true;
            _objWorker.DoWork += _objWorker_DoWork;
           
            _objWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Requests cancellation without waiting and drops the reference. The old worker only
        /// checks CancellationPending in its online loop, so it can finish its current local pass
        /// first.
        /// </summary>
        private void Stop()
        {
            if (_objWorker != null)
            {
                _objWorker.CancelAsync();
                _objWorker = null;
            }
        }
        private bool IsActive()
        {
           return _objWorker != null && _objWorker.IsBusy && !_objWorker.CancellationPending;
        }



        private BackgroundWorker _objWorker;
        /// <summary>
        /// Runs batches until a drain of the queue finds it empty; any exception from a single
        /// entry is swallowed so the rest of the batch continues.
        /// </summary>
        public void _objWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var objWorker = sender as BackgroundWorker;

            IList<ModelThumbnail> lstThumbs = null; 
            lock (_objUpdateThumbLocker)
            {
                // Copying then clearing means items queued while this batch runs form the next
                // batch instead of changing this list.
                lstThumbs = new List<ModelThumbnail>(_queueThumbnailsToBeUpdated);
                _queueThumbnailsToBeUpdated.Clear();
                // The field is cleared only if it still refers to this worker, so a newer worker
                // started by AddToQueue is left alone. Because this happens under the same lock as
                // the IsActive check in AddToCurrent, an item added afterwards starts a fresh
                // worker.
                if (lstThumbs.Count == 0 && _objWorker == objWorker)
                    _objWorker = null;
            }
            while (lstThumbs.Count > 0)
            {
                // Cache hits are removed in place and i is stepped back. Example: for [A,B,C] with
                // A cached, A is removed at i=0, i becomes -1 then 0, and B is handled next at
                // index 0.
                for (var i = 0; i < lstThumbs.Count; i++)
                {
                    var objModelThumb = lstThumbs[i];
                    try
                    {
                        if (this.HasThumbnail(objModelThumb.Number))
                        {
                            objModelThumb.ImageData = this.GetCachedThumbnail(objModelThumb.Number);
                            ServiceCache.UpdateDefaultThumbnail(objModelThumb.Number.AuthorNumber, objModelThumb.Number.LibraryNumber, objModelThumb.Number.Number, objModelThumb.ImageData);
                            lstThumbs.RemoveAt(i);
                            i--;
                        }
                        else
                        {
                            _evCurrentLocalStrategy(objModelThumb);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                // Every entry without a disk cache file is still here, including those the local
                // strategy already filled; the online strategy decides whether to download.
                foreach (var objModelThumb in lstThumbs)
                {
                    try
                    {
                        // The only cancellation check in the method, so Stop takes effect between
                        // online entries.
                        if (objWorker.CancellationPending)
                        {
                            return;
                        }
                        _evCurrentOnlineStrategy(objModelThumb);
                    }
                    catch (Exception)
                    {
                        // Could not download for some reason
                    }
                }
                lock (_objUpdateThumbLocker)
                {
                    lstThumbs = new List<ModelThumbnail>(_queueThumbnailsToBeUpdated);
                    _queueThumbnailsToBeUpdated.Clear();
                    if (lstThumbs.Count == 0 && _objWorker == objWorker)
                        _objWorker = null;
                }
            }
        }

       
        /// <summary>
        /// The items are copied before the lock. Stop and Clear drop whatever was pending for the
        /// previous collection, whose CollectionChanged handler is detached before the new one is
        /// hooked. A worker is always started here, even for an empty collection.
        /// </summary>
        public void AddToQueue(ObservableCollection<IMetroItem> lstItems)
        {
            var lstList = lstItems.ToArray();
            lock (_objUpdateThumbLocker)
            {
                Stop();
                _queueThumbnailsToBeUpdated.Clear();
                if (_objCurrentCollection != null)
                {
                    _objCurrentCollection.CollectionChanged -= _objCurrentCollectionHandler;
                    _objCurrentCollection = null;
                    _objCurrentCollectionHandler = null;
                }
                _objCurrentCollection = lstItems;
                _objCurrentCollectionHandler = new NotifyCollectionChangedEventHandler(_objCurrentCollection_IMetroItem_CollectionChanged);
                _objCurrentCollection.CollectionChanged += _objCurrentCollectionHandler;
                foreach (var e in lstList)
                {
                    DoQueueItem(e);
                }
                Start();
            }
            
        }

        /// <summary>
        /// Callers hold _objUpdateThumbLocker. An item that already has a thumbnail keeps it, but
        /// its shared model is still queued. Contains prevents duplicates in the pending queue, but
        /// not against an entry already taken into a running batch.
        /// </summary>
        private void DoQueueItem(IMetroItem objItem)
        {
            var key = new ItemNumber(objItem);


            ModelThumbnail objModelThumb = null;
            if (_mapThumbnails.ContainsKey(key))
            {
                objModelThumb = _mapThumbnails[key];
            }
            else
            {
                objModelThumb = new ModelThumbnail(key);
                _mapThumbnails[key] = objModelThumb;
            }
            if (!objItem.IsThumbnailFilled())
            {
                objItem.Thumbnail = objModelThumb;
            }

            if (!_queueThumbnailsToBeUpdated.Contains(objModelThumb))
            {
                _queueThumbnailsToBeUpdated.Enqueue(objModelThumb);
            }
        }

        /// <summary>
        /// Remove and Move are ignored. Add and Replace pass their NewItems on; a Reset carries no
        /// NewItems and so queues nothing.
        /// </summary>
        void _objCurrentCollection_IMetroItem_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

            if (e.Action != NotifyCollectionChangedAction.Remove && e.Action != NotifyCollectionChangedAction.Move)
            {
                if (e.NewItems != null)
                {
                    AddToCurrent(e.NewItems);
                }
            }
        }
        public void AddToCurrent(IMetroItem objItem)
        {
            AddToCurrent(new IMetroItem[] { objItem });
        }
        /// <summary>
        /// Queues the items and starts a worker only when at least one was given and none is
        /// active.
        /// </summary>
        public void AddToCurrent(ICollection lstItems)
        {

            lock (_objUpdateThumbLocker)
            {

                foreach (IMetroItem objItem in lstItems)
                {


                    DoQueueItem(objItem);
                 
                }
                if (lstItems.Count > 0)
                {
                    if (!IsActive())
                        Start();
                }
            }
        }
        /// <summary>
        /// Goes online only when the thumbnail has no image data yet.
        /// </summary>
        private void UpdatedEmptyThumbnailOnline(ModelThumbnail objThumbnail)
        {
            if (objThumbnail.ImageData != null)
            {
                return;
            }

            UpdatedThumbnailOnline(objThumbnail);
        }
       
        private void UpdatedEmptyThumbnailLocal(ModelThumbnail objThumbnail)
        {
            if (objThumbnail.ImageData != null)
            {               
                return;
            }

            UpdatedThumbnailLocal(objThumbnail);
        }

        private void UpdatedThumbnailOnline(ModelThumbnail objThumbnail)
        {
            var client = new WebClient();
            try
            {
                // The product lookup may return null; the null-conditional access then skips
                // generation and falls through to the download.
                var objProduct = ServiceCache.SearchProduct(objThumbnail.Number.LibraryNumber, objThumbnail.Number.Number);


                // A catalogue item that is not installed has no product here: it is downloaded.
                IPRODUCT objIPRODUCT = objProduct?.Product;
                // With an RFA graphic, an image already present, or one generated from the RFA
                // file, is pushed to ServiceCache and no download is made.
                if (objIPRODUCT != null && objIPRODUCT.RFA != null)
                {
                    if (objThumbnail.ImageData == null)
                    {
                        objThumbnail.ImageData = DoGenerateGraphicTThumbnailLocal(objProduct.Location.Manager.ProductServices, objIPRODUCT.RFA);
                    }
                    if (objThumbnail.ImageData != null)
                    {
                        ServiceCache.UpdateDefaultThumbnail(objThumbnail.Number.AuthorNumber, objThumbnail.Number.LibraryNumber, objThumbnail.Number.Number, objThumbnail.ImageData);
                        return;
                    }

                }

                // Downloaded bytes are written to the disk cache, so a later batch finds the item
                // through HasThumbnail instead of downloading again.
                var arrBytes = client.DownloadData(ServiceWeb.GetMetroItemThumbnailUrl(objThumbnail.Number.Number, objThumbnail.Number.AuthorNumber, objThumbnail.Number.LibraryNumber));
                if (arrBytes != null)
                {
                    objThumbnail.ImageData = arrBytes;
                    SaveItemThumbnail(objThumbnail.Number, arrBytes);
                    ServiceCache.UpdateDefaultThumbnail(objThumbnail.Number.AuthorNumber, objThumbnail.Number.LibraryNumber, objThumbnail.Number.Number, objThumbnail.ImageData);
                    return;
                }
            }
            catch (Exception)
            {


            }
        }

     

        /// <summary>
        /// A default taken from ServiceCache is set first. DoUpdatedThumbnailLocal still runs and
        /// reassigns ImageData in any graphic branch it enters.
        /// </summary>
        private void UpdatedThumbnailLocal(ModelThumbnail objThumbnail)
        {
            if (ServiceCache.HasDefaultThumbnail(objThumbnail.Number.AuthorNumber, objThumbnail.Number.LibraryNumber, objThumbnail.Number.Number))
            {
                objThumbnail.ImageData = ServiceCache.GetDefaultThumbnail(objThumbnail.Number.AuthorNumber, objThumbnail.Number.LibraryNumber, objThumbnail.Number.Number);
            }


            this.DoUpdatedThumbnailLocal(objThumbnail);
        }
        /// <summary>
        /// Tries the graphics in the order RFA, RVT, DWG3D, DWG2D. For each it reads an up-to-date
        /// thumbnail file, else generates one from the graphic file, and the first non-null result
        /// is pushed to ServiceCache. A missing product surfaces as a NullReferenceException and is
        /// caught here. Other exceptions reach the worker's catch.
        /// </summary>
        private void DoUpdatedThumbnailLocal(ModelThumbnail objThumbnail)
        {
            try
            {
                var objProduct = ServiceCache.SearchProduct(objThumbnail.Number.LibraryNumber, objThumbnail.Number.Number);
                IPRODUCT objIPRODUCT = objProduct.Product;
                
                if (objIPRODUCT.RFA != null)
                {
                    objThumbnail.ImageData = DoGetGraphicThumbnailLocal(objProduct.Location.Manager.ProductServices, objIPRODUCT.RFA);
                    if (objThumbnail.ImageData == null)
                    {
                        objThumbnail.ImageData = DoGenerateGraphicTThumbnailLocal(objProduct.Location.Manager.ProductServices, objIPRODUCT.RFA);
                    }
                    if (objThumbnail.ImageData != null)
                    {
                        ServiceCache.UpdateDefaultThumbnail(objThumbnail.Number.AuthorNumber, objThumbnail.Number.LibraryNumber, objThumbnail.Number.Number, objThumbnail.ImageData);
                        return;
                    }
                   

                }
               
                if (objIPRODUCT.RVT != null)
                {
                    objThumbnail.ImageData = DoGetGraphicThumbnailLocal(objProduct.Location.Manager.ProductServices, objIPRODUCT.RVT);
                    if (objThumbnail.ImageData == null)
                    {
                        objThumbnail.ImageData = DoGenerateGraphicTThumbnailLocal(objProduct.Location.Manager.ProductServices, objIPRODUCT.RVT);
                    }
                    if (objThumbnail.ImageData != null)
                    {
                        ServiceCache.UpdateDefaultThumbnail(objThumbnail.Number.AuthorNumber, objThumbnail.Number.LibraryNumber, objThumbnail.Number.Number, objThumbnail.ImageData);
                        return;
                    }
                }
                if (objIPRODUCT.DWG3D != null)
                {
                    objThumbnail.ImageData = DoGetGraphicThumbnailLocal(objProduct.Location.Manager.ProductServices, objIPRODUCT.DWG3D);
                    if (objThumbnail.ImageData == null)
                    {
                        objThumbnail.ImageData = DoGenerateGraphicTThumbnailLocal(objProduct.Location.Manager.ProductServices, objIPRODUCT.DWG3D);
                    }
                    if (objThumbnail.ImageData != null)
                    {
                        ServiceCache.UpdateDefaultThumbnail(objThumbnail.Number.AuthorNumber, objThumbnail.Number.LibraryNumber, objThumbnail.Number.Number, objThumbnail.ImageData);
                        return;
                    }
                }
                if (objIPRODUCT.DWG2D != null)
                {
                    objThumbnail.ImageData = DoGetGraphicThumbnailLocal(objProduct.Location.Manager.ProductServices, objIPRODUCT.DWG2D);
                    if (objThumbnail.ImageData == null)
                    {
                        objThumbnail.ImageData = DoGenerateGraphicTThumbnailLocal(objProduct.Location.Manager.ProductServices, objIPRODUCT.DWG2D);
                    }
                    if (objThumbnail.ImageData != null)
                    {
                        ServiceCache.UpdateDefaultThumbnail(objThumbnail.Number.AuthorNumber, objThumbnail.Number.LibraryNumber, objThumbnail.Number.Number, objThumbnail.ImageData);
                        return;
                    }
                }
            }
            catch (NullReferenceException)
            {
            }
        }

        /// <summary>
        /// Returns the stored thumbnail file only when ProductServices reports it up to date;
        /// otherwise, or on any exception, it returns null so the caller generates one.
        /// </summary>
        private byte[] DoGetGraphicThumbnailLocal(ProductServices objProductServices, IPRODUCT_GRAPHIC objGraphic)
        {
            try
            {
                if (objProductServices.IsGraphicThumbUpToDate(objGraphic))
                {
                    string fileName = objProductServices.GetGraphicThumbFullPath(objGraphic);
                    return File.ReadAllBytes(fileName);

                }
            }
            catch 
            {
                
            }
            return null;
        }

        /// <summary>
        /// Builds the graphic's path under the current location's library graphics folder and
        /// renders a thumbnail from it. It returns null when the file is absent or anything throws.
        /// </summary>
        private byte[] DoGenerateGraphicTThumbnailLocal(ProductServices objProductServices, IPRODUCT_GRAPHIC objGraphic)
        {
            try
            {
                var pathLibraryGraphics = ServiceManager.GetCurrentLocationLibraryGraphicsPath(objGraphic.Product.Library);
                var path = ZlpPathHelper.Combine(pathLibraryGraphics, objGraphic.Filename);
                if (ZlpIOHelper.FileExists(path))
                {
                    return ThumbnailCreator.GetThumbnail(path);
                }
            }

            catch 
            {
   
            }
            return null;
        }

        /// <summary>
        /// Creates the cache directory first so WriteAllBytes does not fail on a missing folder.
        /// </summary>
        private void SaveItemThumbnail(ItemNumber objItem, byte[] arrBytes)
        {
            var objInfo = new FileInfo(this.GetCachePath(objItem));
            objInfo.Directory.Create();
            File.WriteAllBytes(objInfo.FullName, arrBytes);
        }

        private bool HasThumbnail(ItemNumber objItem)
        {
            return ZlpIOHelper.FileExists(this.GetCachePath(objItem));
        }


        private byte[] GetCachedThumbnail(ItemNumber objItem)
        {
            return File.ReadAllBytes(this.GetCachePath(objItem));
        }


        /// <summary>
        /// HasThumbnail, GetCachedThumbnail and SaveItemThumbnail all use this path, built from
        /// "PN_" plus the item number together with its author and library numbers.
        /// </summary>
        private string GetCachePath(ItemNumber objItem)
        {
            return ProductServices.GetGraphicThumbFullPath("PN_" + objItem.Number, objItem.AuthorNumber, objItem.LibraryNumber);
        }

    }
}
