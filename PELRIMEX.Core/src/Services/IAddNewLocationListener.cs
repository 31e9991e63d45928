/*
 * Each SaveNewLocation call makes exactly one of these calls on every listener. Only LocationSaved
 * carries the new location; each of the others names the check that failed.
 */
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.Services
{
    /// <summary>
    /// Told how LocationServices.SaveNewLocation ended.
    /// </summary>
    public interface IAddNewLocationListener
    {
        void LocationSaved(ILOCATION objLocation);
        void NameAlreadyExists();
        void PathAlreadyExists();
        void PathNotFound();
        void PathInnaccessibleToRead();
        void PathInnaccessibleToWrite();
    }
}
