using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.Services
{
    /// <summary>
    /// Told how a change of a location's name or path ended.
    /// </summary>
    public interface IChangeLocationListener
    {
        void LocationChanged(ILOCATION objLocation);
        void LocationDoesntExists();
        void NameAlreadyExists();
        void PathAlreadyExists();
        void PathNotFound();
        void PathInnaccessibleToRead();
        void PathInnaccessibleToWrite();
    }
}
