/*
 * Every changed call gets the typical and the old value, so the new value is read from the typical
 * itself.
 */
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.Observers
{
    /// <summary>
    /// Told of each change to a local typical; CanChangeName may refuse a new name.
    /// </summary>
    public interface ILocalTypicalObserver
    {
        bool CanChangeName(ALocalTypical objTypical, string sNewName);
        void NameChanged(ALocalTypical objTypical, string sOldName);
        void ThumbnailChanged(ALocalTypical objTypical, IThumbnail objOldThumbnail);
        void DescriptionChanged(ALocalTypical objTypical, string sOldDescription);
        void ProjectChanged(ALocalTypical objTypical, IProject objOldProject);
        /// <summary>
        /// The Error calls get the refused value, not an old one.
        /// </summary>
        void ErrorTypicalNameAlreadyExists(ALocalTypical objTypical, string sName);
        void ErrorInvalidTypicalNewName(ALocalTypical objTypical, string sName);
        void ErrorInvalidTypicalNewDescription(ALocalTypical objTypical, string sDescription);
        void ErrorInvalidTypicalNewThumbnail(ALocalTypical objTypical, IThumbnail objThumbnail);
        void ErrorInvalidTypicalNewProject(ALocalTypical objTypical, IProject objProject);
    }
}
