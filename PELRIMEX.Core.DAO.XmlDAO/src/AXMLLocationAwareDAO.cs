using System.IO;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Services;

namespace PELRIMEX.Core.DAO.XmlDAO
{
    /// <summary>
    /// Base of the data-access objects that work on one location's files.
    /// </summary>
    public abstract class AXMLLocationAwareDAO : IIDSLocationAwareDAO
    {
        /// <summary>
        /// The library's own file in its common folder: the product list the search index is built
        /// from, so an index older than it is out of date.
        /// </summary>
        protected const string CONST_S_LIBRARY_FILENAME = "library.xml";

        protected ILOCATION _objLocation;

        protected AXMLLocationAwareDAO(ILOCATION objLocation)
        {
            _objLocation = objLocation;
        }

        public abstract void DisableCaching();

        public abstract void EnableCaching();

        protected string GetCurrentLocationLibraryFile(ILIBRARY objLibrary)
        {
            return Path.Combine(ServiceManager.GetCurrentLocationLibraryCommonPath(_objLocation, objLibrary.Author.Number, objLibrary.Number), CONST_S_LIBRARY_FILENAME);
        }
    }
}
