/*
 * Each operation has a path overload and a Stream overload.
 */
using System.IO;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Reads and writes project files.
    /// </summary>
    public interface IProjectManager
    {
        IProject GetProject(string sPath);
        IProject GetProject(Stream objStream);
        /// <summary>
        /// Number, name and description are passed separately, since IProject has no Number and no
        /// setters.
        /// </summary>
        void SaveProject(IProject objProject, string sPath, string sNumber, string sName, string sDescription);
        void SaveProject(IProject objProject, Stream objStream, string sNumber, string sName, string sDescription);
        void Refresh();
    }
}
