/*
 * Wraps a saved search of a location. Its number, search and location are fixed at construction,
 * and its name raises a change notification when set, so a bound tree can rename it in place.
 */
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;

namespace PELRIMEX.Common.Interface.Models
{
    /// <summary>
    /// A saved search of a location, shown (and renamed) in the catalogue tree.
    /// </summary>
    public class ModelSmartSearch : NotifyPropertyChangedBase, ISmartSearch
    {
        private string _sName;

        public ModelSmartSearch(string sNumber, string sName, ISearch objSearch, ILOCATION objLocation)
        {
            Number = sNumber;
            _sName = sName;
            Search = objSearch;
            Location = objLocation;
        }

        public string Number { get; private set; }

        public string Name
        {
            get { return _sName; }
            set
            {
                // The notification is raised even when the new name equals the old one.
                _sName = value;
                FirePropertyChanged("Name");
            }
        }

        public ISearch Search { get; private set; }

        public ILOCATION Location { get; private set; }
    }
}
