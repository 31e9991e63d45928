/*
 * Fetches thumbnails from their URLs in the background for a set of items, through one shared
 * instance. AddToQueue cancels any pass that is running, stores the new item set and starts a main
 * BackgroundWorker. That worker queues every item whose thumbnail reports IsValid false. It then
 * dequeues them, starting one sub-worker per item while fewer than four are running, tracked by an
 * interlocked counter. Each sub-worker downloads the bytes with WebClient; on an exception it sets
 * an image loaded from the thumbnail's FailedUri instead. The abstract thumbnail class keeps the
 * raw bytes, decodes them into a frozen BitmapImage and raises PropertyChanged when Image is set.
 */
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows.Media.Imaging;

namespace PELRIMEX.Common.Interface.Models
{
    public class ModelOnlineThumbnailManager
    {
       
        /// <summary>
        /// Upper limit on sub-workers running at once; the main loop compares _iProcessingQuantity
        /// against it before starting another download.
        /// </summary>
        const int CONST_I_MAX_PROCESSOR = 4;
        private static ModelOnlineThumbnailManager _objModelThumbnailManager;

        /// <summary>
        /// The constructor is private and this static constructor builds the single instance, so
        /// Current is the only way to reach it.
        /// </summary>
        static ModelOnlineThumbnailManager()
        {
            _objModelThumbnailManager = new ModelOnlineThumbnailManager();
        }

        

        public static ModelOnlineThumbnailManager Current
        {
            get
            {
                return _objModelThumbnailManager;
            }
        }

        /// <summary>
        /// Replaces the item set rather than adding to it. Stop runs first so an active pass is
        /// cancelled and its queue cleared before Start creates a new worker.
        /// </summary>
        public void AddToQueue(IEnumerable<IModelThumbnailAncestor> lstItems)
        {
            this.Stop();
            this._lstModelThumbnailAncestor = lstItems;
            this.Start();
        }
        /// <summary>
        /// Enumerated later on the main worker thread, not here, so the caller's sequence is read
        /// after AddToQueue has returned.
        /// </summary>
        private IEnumerable<IModelThumbnailAncestor> _lstModelThumbnailAncestor;
        private BackgroundWorker _objMainWorker;
        private Queue<IModelThumbnailAncestor> _queueItemsToDownload;
        /// <summary>
        /// Number of sub-workers started and not yet completed. It is incremented in the main loop
        /// and decremented in DownloadSubWorker_RunWorkerCompleted, both through Interlocked.
        /// </summary>
        private int _iProcessingQuantity;
        private ModelOnlineThumbnailManager()
        {
            _queueItemsToDownload = new Queue<IModelThumbnailAncestor>();
        }

        ~ModelOnlineThumbnailManager()
        {
            this.Stop();
            this._lstModelThumbnailAncestor = null;
        }

        /// <summary>
        /// Acts only while the worker is busy and not already cancelling. Handlers are detached
        /// before the field is cleared, so the cancelled worker's completion no longer reaches this
        /// class. Sub-workers already started are not cancelled and finish their downloads.
        /// </summary>
        public void Stop()
        {
            if (_objMainWorker != null)
            {
                if (IsActive())
                {
                    _objMainWorker.CancelAsync();
                    lock (_queueItemsToDownload)
                    {
                        _queueItemsToDownload.Clear();
                    }
                    _objMainWorker.DoWork -= DownloadWorker_DoWork;
                    _objMainWorker.RunWorkerCompleted -= _objMainWorker_RunWorkerCompleted;
                    _objMainWorker = null;
                    
                }
            }
        }
        /// <summary>
        /// False when there is no worker, when it has finished, or when cancellation was already
        /// requested.
        /// </summary>
        private bool IsActive()
        {
            return _objMainWorker != null && _objMainWorker.IsBusy && !_objMainWorker.CancellationPending;
        }

        private void Start()
        {
            _objMainWorker = new BackgroundWorker();
            _objMainWorker.WorkerSupportsCancellation = true;
            _objMainWorker.DoWork += DownloadWorker_DoWork;
            _objMainWorker.RunWorkerCompleted += _objMainWorker_RunWorkerCompleted;
            _objMainWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Unhooks both handlers from the worker held in _objMainWorker; the field itself stays
        /// set, which Stop tolerates because IsActive then returns false.
        /// </summary>
        void _objMainWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (_objMainWorker != null)
            {
                _objMainWorker.DoWork -= DownloadWorker_DoWork;
                _objMainWorker.RunWorkerCompleted -= _objMainWorker_RunWorkerCompleted;
            }
        }

        /// <summary>
        /// Frees a slot for the main loop. It runs after each sub-worker, whether or not the
        /// download succeeded, because DoDownloadThumbnailOnline catches the download exceptions
        /// itself.
        /// </summary>
        private void DownloadSubWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            System.Threading.Interlocked.Decrement(ref _iProcessingQuantity);
            var objBgWorker = (sender as BackgroundWorker);
            if (objBgWorker != null)
            {
                objBgWorker.DoWork -= DownloadSubWorker_DoWork;
                objBgWorker.RunWorkerCompleted -= DownloadSubWorker_RunWorkerCompleted;
            }
        }

        private void DownloadWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var objWorker = sender as BackgroundWorker;
            
            // Same lock Stop takes to clear the queue, so a Clear cannot interleave with the
            // enqueuing loop.
            lock (_queueItemsToDownload)
            {
                if (objWorker.CancellationPending)
                {
                    return;
                }
                foreach (var objItem in this._lstModelThumbnailAncestor)
                {
                    if (!objItem.Thumbnail.IsValid())
                    {
                        _queueItemsToDownload.Enqueue(objItem);
                    }
                }
            }

            if (objWorker.CancellationPending)
            {
                return;
            }

            // Count is read without the lock here; it is checked again inside the lock before
            // Dequeue, so an emptied queue ends the method instead of throwing.
            while (_queueItemsToDownload.Count > 0)
            {
                // Example: with four downloads running, the loop sleeps 10 ms and polls
                // cancellation until a completion handler drops the counter to three.
                if (_iProcessingQuantity < CONST_I_MAX_PROCESSOR)
                {
                    IModelThumbnailAncestor objTarget;
                    lock (_queueItemsToDownload)
                    {
                        if (objWorker.CancellationPending || _queueItemsToDownload.Count == 0)
                        {
                            return;
                        }
                        objTarget = _queueItemsToDownload.Dequeue();
                    }
                    System.Threading.Interlocked.Increment(ref _iProcessingQuantity);
                    var subWorker = new BackgroundWorker();
                    subWorker.WorkerSupportsCancellation = true;
                    subWorker.DoWork += DownloadSubWorker_DoWork;
                    subWorker.RunWorkerCompleted += DownloadSubWorker_RunWorkerCompleted;
                    // The item travels to DownloadSubWorker_DoWork as e.Argument.
                    subWorker.RunWorkerAsync(objTarget);
                }
                else
                {
                    System.Threading.Thread.Sleep(10);
                    if (objWorker.CancellationPending)
                    {
                        return;
                    }
                }
            }
        }

        private void DownloadSubWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var objItem = e.Argument as IModelThumbnailAncestor;
            DoDownloadThumbnailOnline(objItem);
        }
        /// <summary>
        /// A new WebClient is created per item and disposed when the download or the fallback
        /// finishes.
        /// </summary>
        private void DoDownloadThumbnailOnline(IModelThumbnailAncestor objItem)
        {
            using (WebClient client = new WebClient())
            {
                try
                {
                    var arrBytes = client.DownloadData(objItem.ThumbnailUrl);
                    if (arrBytes != null)
                    {
                        objItem.Thumbnail.SetArrThumbnail(arrBytes);
                    }
                }
                catch (Exception)
                {
                    // Fallback image for a failed download. Freeze lets the bitmap, built on a
                    // worker thread, be used from the UI thread.
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.UriSource = new Uri(objItem.Thumbnail.FailedUri, UriKind.Absolute);
                    image.CacheOption = BitmapCacheOption.Default;
                    image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    image.EndInit();
                    image.Freeze();

                    objItem.Thumbnail.Image = image;
                }
            }
        }

       
    }

    public abstract class AModelOnlineThumbnail : PELRIMEX.Core.Entities.IThumbnail
    {


        private byte[] _arrThumbnail;

        

        public abstract string FailedUri { get; }

        public AModelOnlineThumbnail()
        {
        }

        /// <summary>
        /// CacheOption OnLoad makes EndInit read the whole stream, so the MemoryStream can be
        /// disposed when the using block ends. Assigning Image raises PropertyChanged.
        /// </summary>
        private void LoadImage()
        {
            var image = new System.Windows.Media.Imaging.BitmapImage();

            using (var streamImage = new System.IO.MemoryStream(_arrThumbnail))
            {
                image.BeginInit();
                image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                image.StreamSource = streamImage;
                image.EndInit();
                image.Freeze();
            }

            this.Image = image;
        }

        
       


       

        /// <summary>
        /// Stores the bytes and decodes them at once; AsArray and GetNewImageStreamInstance then
        /// return this same array.
        /// </summary>
        public void SetArrThumbnail(byte[] arrThumb)
        {
            this._arrThumbnail = arrThumb;
            LoadImage();
        }

        /// <summary>
        /// Each call wraps the stored array in a new stream, and the caller must dispose it.
        /// </summary>
        public System.IO.Stream GetNewImageStreamInstance()
        {
            return new MemoryStream(this._arrThumbnail);
        }
      


      

        /// <summary>
        /// A fallback image also counts as valid, so an item whose download failed is skipped by
        /// the next AddToQueue.
        /// </summary>
        public bool IsValid()
        {
            return this.Image != null;
        }


        public byte[] AsArray()
        {
            return this._arrThumbnail;
        }


      
        private System.Windows.Media.Imaging.BitmapImage _objImage;
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, on the calling thread, which for
        /// downloads is a sub-worker thread.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage Image
        {
            get { return _objImage; }
            set
            {
                _objImage = value;
                FirePropertyChanged("Image");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void FirePropertyChanged(string sPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(sPropertyName));
            }
        }
    }
    public class ModelOnlineAuthorThumbnail : AModelOnlineThumbnail
    {
        /// <summary>
        /// Pack URI of an image resource in the application assembly, loaded when a download fails.
        /// </summary>
        public override string FailedUri
        {
            get
            {
                return "pack://application:,,,/PELRIMEX.Common.Interface;component/Resources/imgAuthorDefault.png";
            }
        }
    }

    public class ModelOnlineLibraryThumbnail : AModelOnlineThumbnail
    {
        public override string FailedUri
        {
            get
            {
                return string.Empty;
            }
        }
    }
}
