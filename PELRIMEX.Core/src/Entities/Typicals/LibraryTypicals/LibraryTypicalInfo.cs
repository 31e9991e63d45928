/*
 * Stores descriptive data for one library typical: name, number, description, project and
 * thumbnail. Name, description and thumbnail can be reassigned freely, with no validation or
 * notification. Number and project are fixed at construction.
 */
using PELRIMEX.Requirements;

namespace PELRIMEX.Core.Entities.Typicals.LibraryTypicals
{
    public class LibraryTypicalInfo : ILibraryTypicalInfo, R0014, R0013
    {
        private string _sName = null;
        private string _sNumber = null;
        private string _sDescription = null;
        private IThumbnail _objThumbnail = null;
        private IProject _objProject = null;

        /// <summary>
        /// Parameter order is name then number, the reverse of the ALocalTypical constructor.
        /// </summary>
        public LibraryTypicalInfo(string sName, string sNumber, string sDescription, IProject objProject, IThumbnail objThumbnail)
        {
            _sName = sName;
            _sNumber = sNumber;
            _sDescription = sDescription;
            _objThumbnail = objThumbnail;
            _objProject = objProject;
        }

        #region ITypicalInfo METHODS

        public string Name
        {
            get
            {
                return _sName;
            }
            // Unlike ALocalTypical.Name, any value is accepted here, including null or over-length
            // names.
            set
            {
                _sName = value;
            }
        }

        public string Number
        {
            get
            {
                return _sNumber;
            }
        }

        public string Description
        {
            get
            {
                return _sDescription;
            }
            set
            {
                _sDescription = value;
            }
        }

        public IThumbnail Thumbnail
        {
            get
            {
                return _objThumbnail;
            }
            set
            {
                _objThumbnail = value;
            }
        }

        public IProject Project
        {
            get
            {
                return _objProject;
            }
        }

        #endregion
    }
}
