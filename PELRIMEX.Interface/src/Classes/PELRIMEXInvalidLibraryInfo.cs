/*
 * Holds a library's identity, size and status for display, and passes install progress on to bound
 * views through property-change notifications. Built from community author and content data, it
 * creates a ModelOnlineLibrary, listens to its PropertyChanged event and copies progress, step
 * text and completion into its own properties. Built from plain names, it has no online model, a
 * size of zero and an empty number. Install hands off to the online model when there is one;
 * otherwise ReportInstallDone marks the item installed at once, setting progress to 100, the done
 * message and an installed status object.
 */
using System;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Interface.Properties;
using PELRIMEX.Common.Interface;
using PELRIMEX.Common.Interface.PELRIMEXLibraryService;

namespace PELRIMEX.Interface.Classes
{
    public class PELRIMEXInvalidLibraryInfo : AModelAncestor
    {
        private string _sAuthorName;
        private string _sLibraryName;
        private string _sVersion;
        private long _iBytes;
        private ModelOnlineLibrary _objOnlineLibrary;
        private ILibraryStatus _objLibraryStatus;

        private int _iInstallProgress;
        private string _sInstallStatus;
        private bool _bInstalled;

        /// <summary>
        /// Copies name, version and metadata length out of the content so the display properties
        /// don't read the online model, while the handler subscribed here feeds install changes
        /// back.
        /// </summary>
        public PELRIMEXInvalidLibraryInfo(ContentCommunityAuthor objAuthor, ContentCommunityLibrary objContent, ILibraryStatus objLibraryStatus)
        {
            _objOnlineLibrary = new ModelOnlineLibrary(new ModelOnlineAuthor(objAuthor), objContent);
            _objOnlineLibrary.PropertyChanged += _objOnlineLibrary_PropertyChanged;
            _sAuthorName = objAuthor.Name;
            _sLibraryName = objContent.Name;
            _sVersion = objContent.Version;
            _iBytes = objContent.MetadataLength;
            _objLibraryStatus = objLibraryStatus;
            InitializeAttributes();
        }

        /// <summary>
        /// No online model is created, so Install completes immediately through ReportInstallDone,
        /// LibraryNumber returns empty and Size formats 0 bytes.
        /// </summary>
        public PELRIMEXInvalidLibraryInfo(string sAuthorName, string sLibraryName, string sVersion, ILibraryStatus objLibraryStatus)
        {
            _sAuthorName = sAuthorName;
            _sLibraryName = sLibraryName;
            _sVersion = sVersion;
            _iBytes = 0;
            _objLibraryStatus = objLibraryStatus;
            InitializeAttributes();
        }

        /// <summary>
        /// Shared starting install state for both constructors: progress 0, empty step text, not
        /// installed.
        /// </summary>
        private void InitializeAttributes()
        {
            _iInstallProgress = 0;
            _sInstallStatus = string.Empty;
            _bInstalled = false;
        }

        /// <summary>
        /// Property names match regardless of case. A fractional progress is truncated toward zero
        /// by the int cast, so 42.9 becomes 42. Completion is reported only when JustInstalled is
        /// true at the moment of the notification.
        /// </summary>
        void _objOnlineLibrary_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("LibraryInstallProgress", StringComparison.InvariantCultureIgnoreCase))
            {
                InstallProgress = (int)_objOnlineLibrary.LibraryInstallProgress; 
            }

            if (e.PropertyName.Equals("CurrentStatus", StringComparison.InvariantCultureIgnoreCase))
            {
                InstallStatus = _objOnlineLibrary.CurrentStatus;
            }

            if (e.PropertyName.Equals("JustInstalled", StringComparison.InvariantCultureIgnoreCase))
            {
                if (_objOnlineLibrary.JustInstalled)
                {
                    ReportInstallDone();                  
                }
            }
        }

        /// <summary>
        /// Progress and step text notify through their own setters, but Installed and Status have
        /// no setters, so their notifications are raised here after the status object is swapped
        /// for a new LibraryInstalledStatus.
        /// </summary>
        private void ReportInstallDone()
        {
            InstallProgress = 100;
            InstallStatus = Resources.msgDone;
            _bInstalled = true;
            _objLibraryStatus = new LibraryInstalledStatus();
            FirePropertyChanged("Installed");
            FirePropertyChanged("Status");
        }

        public void Install()
        {
            if (_objOnlineLibrary != null)
            {
                _objOnlineLibrary.Install();
            }
            else
            {
                ReportInstallDone();
            }
        }

        #region Properties

        /// <summary>
        /// Name of the library
        /// </summary>
        public string LibraryName
        {
            get { return _sLibraryName; }
        }

        /// <summary>
        /// Number of the library
        /// </summary>
        public string LibraryNumber
        {
            // Reads from the online model; instances built from plain names have no number and
            // return an empty string.
            get { return _objOnlineLibrary != null ? _objOnlineLibrary.Number : string.Empty; }
        }

        /// <summary>
        /// Version of the library
        /// </summary>
        public string LibraryVersion
        {
            get { return _sVersion; }
        }

        /// <summary>
        /// Owner's name
        /// </summary>
        public string OwnerName
        {
            get { return _sAuthorName; }
        }

        /// <summary>
        /// Library's status
        /// </summary>
        public ILibraryStatus LibraryStatus
        {
            get { return _objLibraryStatus; }
        }

        /// <summary>
        /// Status title
        /// </summary>
        public string Status
        {
            // Delegates to the current status object, so the title changes once ReportInstallDone
            // replaces it; a null status given to a constructor makes this throw.
            get { return _objLibraryStatus.GetStatusTitle(); }
        }

        /// <summary>
        /// Install progress (0-100)
        /// </summary>
        public int InstallProgress
        {
            get { return _iInstallProgress; }
            set 
            {
                _iInstallProgress = value;
                FirePropertyChanged("InstallProgress");
            } 
        }

        /// <summary>
        /// Status description for the installation.
        /// This is not the same as the status of the library,
        /// but the procedure it is being on when being installed
        /// </summary>
        public string InstallStatus
        {
            get { return _sInstallStatus; }
            set
            {
                _sInstallStatus = value;
                FirePropertyChanged("InstallStatus");
            }
        }

        public bool Installed
        {
            get { return _bInstalled; }
        }

        public string Size
        {
            // Formats the content's metadata length, or 0 for instances built from plain names.
            get { return BytesFormatter.FormatBytes(_iBytes); }
        }

        #endregion
    }
}
