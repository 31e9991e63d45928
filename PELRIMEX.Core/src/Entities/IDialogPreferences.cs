using System.Linq;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing the dialog preferences.
    /// </summary>
    public interface IDialogPreferences
    {
        /// <summary>
        /// True palette starts automatically, false otherwise.
        /// </summary>
        bool AutoStartPalette { get; }
        
        /// <summary>
        /// True to use the new finishes dialog, false to use the legacy finish dialog.
        /// </summary>
        bool UseNewFinishesDialog { get; }
        
        /// <summary>
        /// True if auto render is on, false otherwise.
        /// </summary>
        bool AutoRender { get; }
        
        /// <summary>
        /// The auto render time in milli seconds. The values range from 0 milliseconds to 100 milliseconds.
        /// </summary>
        int AutoRenderTime { get; }

        /// <summary>
        /// True if the application should contain product information from smart palette cloud, false otherwise.
        /// The smart palette cloud stores additional product information like hardware and code information.
        /// </summary>
        bool SmartPaletteCloudContext { get; }
    }
}
