using System;
using System.Collections.Generic;

namespace PELRIMEX.Interface.Model
{
    /// <summary>
    /// Data Class
    /// </summary>
    public class Site
    {
        /// <summary>
        /// Name given by the user
        /// </summary>
        string _sName;

        /// <summary>
        /// Description given by the user
        /// </summary>
        String _sDescription;

        /// <summary>
        /// List of elements Ids that compound the selection
        /// </summary>
        IList<object> _lstElementsIds;     

        /// <summary>
        /// Construtor
        /// </summary>
        public Site(string sName, string sDescription)
        {
            // The element list starts empty so ElementsIdsQtd never fails on a new site.
            _sName = sName;
            _sDescription = sDescription;
            _lstElementsIds = new List<Object>();
        }

        /// <summary>
        /// Name given by the user
        /// </summary>
        public string Name
        {
            get
            {
                return _sName;
            }
            set
            {
                _sName = value;
            }
        }

        /// <summary>
        /// Description given by the user
        /// </summary>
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

        /// <summary>
        /// List of elements Ids that compound the selection
        /// </summary>
        public IList<object> ElementsIds
        {
            get
            {
                return _lstElementsIds;
            }
            // The setter accepts null, and ElementsIdsQtd would then throw.
            set
            {
                _lstElementsIds = value;
            }
        }

        /// <summary>
        /// Total of elements in this Site
        /// </summary>
        public int ElementsIdsQtd
        {
            get
            {
                // This is a live count of the current list; it is not stored separately.
                return _lstElementsIds.Count;
            }
        }

        /// <summary>
        /// The display text is the name, so a null name shows as empty in list controls.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
    
}
