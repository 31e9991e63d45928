/*
 * Represents a catalogue-server library and runs its install into the main location on a
 * background thread. CurrentLibraryStatus is computed on each read by searching all locations
 * through ServiceCache. Install starts DoInstall under a lock, so only one install of this library
 * runs at a time. DoInstall reports status and progress through properties that raise change
 * events from the worker thread. It always signals the author's install count on exit.
 * WaitForInstall blocks until the current install thread ends.
 */
using System;
using System.Threading;
using PELRIMEX.Common.Interface.PELRIMEXLibraryService;
using PELRIMEX.Common.Interface.Properties;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Common.Interface.Models
{
    /// <summary>
    /// A library of the catalogue server, installed or updated into the main location on a worker
    /// thread (Install), with its progress and status for the lists that show it.
    /// </summary>
    public class ModelOnlineLibrary : AModelAncestor, IModelThumbnailAncestor
    {
        private readonly ModelOnlineLibraryThumbnail _objThumbnail = new ModelOnlineLibraryThumbnail();
        private Thread _objInstallThread;
        private double _dProgress;
        /// <summary>
        /// A new library starts in the ready-to-install state.
        /// </summary>
        private string _sStatus = Resources.ModelOnlineLibrary_Status_ReadyToInstall;
        private bool _bJustInstalled;

        public ModelOnlineLibrary(ModelOnlineAuthor objAuthor, ContentCommunityLibrary objLibrary) : this(objAuthor, objLibrary.Number, objLibrary.Name)
        {
            Library = objLibrary;
            // Only this constructor sets Library and Version. With the other, Version is null and
            // any installed copy counts as Installed.
            Version = objLibrary.Version;
        }

        public ModelOnlineLibrary(ModelOnlineAuthor objAuthor, string sNumber, string sName)
        {
            Author = objAuthor;
            Number = sNumber;
            Name = sName;
        }

        public ModelOnlineAuthor Author { get; private set; }
        public ContentCommunityLibrary Library { get; private set; }
        public string Number { get; private set; }
        public string Name { get; private set; }
        public string Version { get; private set; }

        public string ThumbnailUrl
        {
            get { return string.Format("{0}Thumbnails/{1}/{2}.png", ServiceWeb.BaseAddress, Uri.EscapeDataString(Author.Number), Uri.EscapeDataString(Number)); }
        }

        public string AuthorThumbnailUrl { get { return Author.AuthorThumbnailUrl; } }
        public AModelOnlineThumbnail Thumbnail { get { return _objThumbnail; } }

        /// <summary>
        /// Not in any location: Available; in one at another version than the server's: Outdated.
        /// </summary>
        public LibraryStatus CurrentLibraryStatus
        {
            get
            {
                ILIBRARY objInstalled = ServiceCache.SearchLibraryInAllLocations(Number);
                if (objInstalled == null)
                    return LibraryStatus.Available;
                // The comparison ignores case: server "2.1" against installed "2.0" is Outdated,
                // "2.1a" against "2.1A" is Installed.
                return Version != null && !Version.Equals(objInstalled.Version, StringComparison.InvariantCultureIgnoreCase) ? LibraryStatus.Outdated : LibraryStatus.Installed;
            }
        }

        public double LibraryInstallProgress
        {
            get { return _dProgress; }
            private set { _dProgress = value; FirePropertyChanged("LibraryInstallProgress"); }
        }

        public string CurrentStatus
        {
            get { return _sStatus; }
            private set { _sStatus = value; FirePropertyChanged("CurrentStatus"); }
        }

        public bool JustInstalled
        {
            get { return _bJustInstalled; }
            private set { _bJustInstalled = value; FirePropertyChanged("JustInstalled"); }
        }

        public bool IsInstalling
        {
            // IsAlive turns false once DoInstall returns, so a finished install no longer blocks a
            // new Install call.
            get { return _objInstallThread != null && _objInstallThread.IsAlive; }
        }

        /// <summary>
        /// Starts installing unless an install of this library is running.
        /// </summary>
        public void Install()
        {
            // Locking makes the running check and the thread start one step, so two concurrent
            // calls cannot both start a thread.
            lock (this)
            {
                if (IsInstalling)
                    return;
                JustInstalled = false;
                _objInstallThread = new Thread(DoInstall) { IsBackground = true, Name = "Install " + Number };
                // The author's counter is raised before Start, so the worker's EndLibraryInstall
                // in its finally block cannot run first.
                Author.BeginLibraryInstall();
                _objInstallThread.Start();
            }
        }

        public void WaitForInstall()
        {
            // The field is copied to a local so a concurrent Install replacing it cannot change
            // which thread is joined. With no install ever started, this returns at once.
            Thread objThread = _objInstallThread;
            if (objThread != null)
                objThread.Join();
        }

        public void Remove(ModelLocation objLocation)
        {
            // This works on the given location, not the main one. A library still installed in
            // another location keeps its status Installed or Outdated.
            ILIBRARY objLibrary = objLocation.Manager.LibraryServices.SearchLibrary(Number);
            if (objLibrary != null)
                objLocation.Manager.LibraryServices.RemoveLibrary(objLibrary);
            // The cache is reset so the status read after the notification sees the removal.
            ServiceCache.ResetCache();
            FirePropertyChanged("CurrentLibraryStatus");
        }

        private void DoInstall()
        {
            try
            {
                CurrentStatus = Resources.ModelOnlineLibrary_Status_StartingInstall;
                ModelLocation objLocation = ServiceCache.MainLocation;
                // Each early return still reaches the finally block, so the author's counter is
                // lowered on every exit path.
                if (!objLocation.IsAvailable)
                {
                    CurrentStatus = string.Format(Resources.ModelOnlineLibrary_LocationUnavailableMessageFormat, objLocation.Name);
                    return;
                }
                if (objLocation.Location.Access == LocationAccess.Read)
                {
                    CurrentStatus = string.Format(Resources.ModelOnlineLibrary_LocationReadOnlyMessageFormat, objLocation.Name);
                    return;
                }
                ILIBRARY objInstalled = objLocation.Manager.LibraryServices.SearchLibrary(Number);
                // The downloader gets the version installed in the main location, or null when
                // that location has none.
                var objDownloader = new LibraryDownloader(objInstalled == null ? null : objInstalled.Version);
                // Each report sets both values, e.g. 40 sets progress to 40 and formats 40 into
                // the status text.
                objDownloader.ProgressChanged += iPercent =>
                {
                    LibraryInstallProgress = iPercent;
                    CurrentStatus = string.Format(Resources.ModelOnlineLibrary_Status_DownloadingFormat, iPercent);
                };
                // On failure, progress stays at the last reported percent and JustInstalled stays
                // false.
                if (!objLocation.Manager.LibraryServices.DownloadLibrary(Author.Number, Number, objDownloader))
                {
                    CurrentStatus = Resources.ModelOnlineLibrary_Status_DownloadFailed;
                    return;
                }
                CurrentStatus = Resources.ModelOnlineLibrary_Status_Verifying;
                // The cache is reset before CurrentLibraryStatus is notified, so listeners re-read
                // the status from fresh data.
                ServiceCache.ResetCache();
                LibraryInstallProgress = 100;
                CurrentStatus = Resources.ModelOnlineLibrary_Status_Installed;
                JustInstalled = true;
                FirePropertyChanged("CurrentLibraryStatus");
            }
            catch (Exception exc)
            {
                // Any exception is logged and shown as a failed install; JustInstalled stays
                // false.
                ServiceLogger.LogError(exc);
                CurrentStatus = string.Format(Resources.ModelOnlineLibrary_InstallFailed, Name);
            }
            finally
            {
                Author.EndLibraryInstall();
            }
        }
    }
}
