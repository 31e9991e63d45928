using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.DAO
{
    /// <summary>
    /// Interface that defines how corporate global settings are delivered
    /// </summary>
    public interface ICorporateGlobalSettingsDAO
    {
        /// <summary>
        /// Returns the global settings that this source provides.
        /// </summary>
        IGlobalSettings LoadGlobalSettings();
    }
}
