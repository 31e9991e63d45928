/*
 * Holds a shared folder of a location and a saved search kept in one. ModelSharedFolder keeps its
 * number, parent and owning location fixed, while Name and IsVisible raise change notifications
 * when set. Through its base it draws its graphic items from the location's shared folder
 * services, which fill a fresh list on each load. ModelSharedSmartSearch adds nothing to
 * ModelSmartSearch beyond also being an ISharedSmartSearch.
 */
using System.Collections.Generic;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;

namespace PELRIMEX.Common.Interface.Models
{
    /// <summary>
    /// A shared folder of a location (built by SharedFolderFactory for the core).
    /// </summary>
    public class ModelSharedFolder : AModelGraphicsSource, ISharedFolder
    {
        private string _sName;
        private bool _bIsVisible;

        /// <summary>
        /// A folder built with this constructor has a null Parent.
        /// </summary>
        public ModelSharedFolder(string sNumber, string sName, ModelLocation objLocation) : this(sNumber, sName, objLocation, null)
        {
        }

        public ModelSharedFolder(string sNumber, string sName, ModelLocation objLocation, ISharedFolder objParent)
        {
            Number = sNumber;
            _sName = sName;
            ModelLocation = objLocation;
            Parent = objParent;
        }

        public string Number { get; private set; }
        public string Name
        {
            get { return _sName; }
            set { _sName = value; FirePropertyChanged("Name"); }
        }
        public ISharedFolder Parent { get; private set; }
        public ModelLocation ModelLocation { get; private set; }
        /// <summary>
        /// Location reads through ModelLocation on every call, so ModelLocation must be set before
        /// it is used.
        /// </summary>
        public ILOCATION Location { get { return ModelLocation.Location; } }

        /// <summary>
        /// Shown in the location's tree (the user's choice in Preferences).
        /// </summary>
        public bool IsVisible
        {
            get { return _bIsVisible; }
            set { _bIsVisible = value; FirePropertyChanged("IsVisible"); }
        }

        protected override ModelLocation GraphicsLocation { get { return ModelLocation; } }

        /// <summary>
        /// Called through the base class; the services receive this folder and append its items to
        /// the list.
        /// </summary>
        protected override IEnumerable<ILIBRARY_ITEM> LoadGraphicItems()
        {
            var lstItems = new List<ILIBRARY_ITEM>();
            ModelLocation.Manager.SharedFolderServices.LoadFolderItems(this, lstItems);
            return lstItems;
        }
    }

    /// <summary>
    /// A saved search kept in a shared folder.
    /// </summary>
    public class ModelSharedSmartSearch : ModelSmartSearch, ISharedSmartSearch
    {
        public ModelSharedSmartSearch(string sNumber, string sName, ISearch objSearch, ILOCATION objLocation) : base(sNumber, sName, objSearch, objLocation)
        {
        }
    }
}
