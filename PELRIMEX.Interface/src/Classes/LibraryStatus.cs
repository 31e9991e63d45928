/*
 * Provides one ILibraryStatus class per library state, each returning its title from a Resources
 * property. The not-published, not-downloaded, not-found and outdated states each have a private
 * constructor and a static SingleInstance, so callers share one object per state. The search-error
 * state also offers SingleInstance, but its implicit public constructor still allows other
 * instances. The installed state has no shared instance and is created with new, as
 * PELRIMEXInvalidLibraryInfo does when an install finishes.
 */
using PELRIMEX.Interface.Properties;

namespace PELRIMEX.Interface.Classes
{
    // SERVICE CLASSES
    public class LibraryNotPublishedStatus : ILibraryStatus
    {
        public static LibraryNotPublishedStatus SingleInstance = new LibraryNotPublishedStatus();

        /// <summary>
        /// Private, so SingleInstance is the only instance of this status and code can hold or test
        /// that one reference.
        /// </summary>
        private LibraryNotPublishedStatus()
        {
        }

        #region ILibraryStatus Members

        public string GetStatusTitle()
        {
            // The title is read from Resources on each call rather than stored in the instance.
            return Resources.ILibraryStatus_NotPublished;
        }

        #endregion
    }

    public class LibraryNotDownloadedStatus : ILibraryStatus
    {
        public static LibraryNotDownloadedStatus SingleInstance = new LibraryNotDownloadedStatus();
        
        private LibraryNotDownloadedStatus()
        {
        }

        #region ILibraryStatus Members

        public string GetStatusTitle()
        {
            return Resources.ILibraryStatus_NotDownloaded;
        }

        #endregion
    }

    public class LibraryNotFoundStatus : ILibraryStatus
    {
        public static LibraryNotFoundStatus SingleInstance = new LibraryNotFoundStatus();

        private LibraryNotFoundStatus()
        {
        }

        #region ILibraryStatus Members

        public string GetStatusTitle()
        {
            return Resources.ILibraryStatus_NotFound;
        }

        #endregion
    }

    public class LibraryOutdatedStatus : ILibraryStatus
    {
        public static LibraryOutdatedStatus SingleInstance = new LibraryOutdatedStatus();

        private LibraryOutdatedStatus()
        {
        }

        #region ILibraryStatus Members

        public string GetStatusTitle()
        {
            return Resources.ILibraryStatus_Outdated;
        }

        #endregion
    }

    public class LibrarySearchErrorStatus : ILibraryStatus
    {
        public static LibrarySearchErrorStatus SingleInstance = new LibrarySearchErrorStatus();

        public string GetStatusTitle()
        {
            return Resources.ILibraryStatus_Error;
        }
    }

    public class LibraryInstalledStatus : ILibraryStatus
    {
        /// <summary>
        /// Has no SingleInstance, so every new instance is a separate object returning the same
        /// title.
        /// </summary>
        public string GetStatusTitle()
        {
            return Resources.ILibraryStatus_Installed;
        }
    }
}
