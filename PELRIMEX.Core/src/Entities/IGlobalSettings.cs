using System.Linq;
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing the global dialog settings.
    /// </summary>
    public interface IGlobalSettings
    {      
        /// <summary>
        /// Gets the proxy settings.
        /// </summary>
        IProxySetting Proxy { get; }

        /// <summary>
        /// Gets the dialog preferences.
        /// </summary>
        IDialogPreferences DialogPreferences { get; }

        /// <summary>
        /// Has permission to update the host application.
        /// </summary>
        bool HasPermissionUpdateApp { get; }

        /// <summary>
        /// Has permission to update the library information and images.
        /// </summary>
        bool HasPermissionUpdateLibrary { get; }

        /// <summary>
        /// Has permission to install a library from an author folder.
        /// </summary>
        bool HasPermissionInstallLibrary { get; }

        /// <summary>
        /// Has permission to change the application preferences.
        /// </summary>
        bool HasPermissionChangePreferences { get; }

        /// <summary>
        /// Should backup the library before an update.
        /// </summary>
        bool ShouldBackupLibrary { get; }
    }
}
