using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;

using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Services;

namespace PELRIMEX.Core.FinishedProduct
{
    /// <summary>
    /// Wraps a stored option group and exposes its options as finished-option proxies, which can be
    /// narrowed to the allowed options of a limitation list.
    /// </summary>
    public class FinishedOptionGroup : AFinshedItemAncestor, IOPTION_GROUP, IIDSEntity
    {
        #region Private Attributes

        protected IOPTION_GROUP _objGroup;
        protected ObservableCollection<FinishedOption> _lstSubOptions;
        protected ReadOnlyObservableCollection<FinishedOption> _lstReadOnlySubOptions; //proxy to expose options and all that jazz
        private int _iSelectedOptionIndex = -1;
        private LimitationObservableCollection _lstLimitations = new LimitationObservableCollection();
        private bool _bRequiresLimiting; //flag to add limitation
        private bool? _bHasTextures = null;

        #endregion Private Attributes

        #region Constructors / Destructors

        /// <summary>
        /// Looks the group up through the manager for the library's location; a group number that
        /// resolves to nothing is rejected at once.
        /// </summary>
        public FinishedOptionGroup(ILIBRARY objLibrary, string sGroupNumber)
        {
            // Get the option group object
            _objGroup = ServiceManager.Current.GetManager(objLibrary.Location).OptionServices.GetOptionGroup(objLibrary, sGroupNumber);
            if (_objGroup == null)
                throw new ArgumentNullException("sGroupNumber", string.Format("Invalid group number: {0}", sGroupNumber));
        }

        public FinishedOptionGroup(IOPTION_GROUP objGroup)
        {
            if (objGroup == null)
                throw new ArgumentNullException("objGroup");
            _objGroup = objGroup;
        }

        /// <summary>
        /// Builds the proxy list lazily on first access to SubOptions or first filtering, with one
        /// proxy per stored option, in the stored order.
        /// </summary>
        private void LoadSubOptionProxies()
        {
            _lstSubOptions = new ObservableCollection<FinishedOption>();
            foreach (var objOption in _objGroup.Options)
            {
                _lstSubOptions.Add(ServiceManager.Current.EntitiesFactory.FinishedProductFactory.CreateOption(objOption));
            }
            // The read-only wrapper tracks _lstSubOptions, so later clears and adds in
            // DoFilterLimitations show through it without replacing the wrapper.
            _lstReadOnlySubOptions = new ReadOnlyObservableCollection<FinishedOption>(_lstSubOptions);
        }

        /// <summary>
        /// Clears the limitation list and resets the limitations with the list range
        /// </summary>
        public void ClearAndAddRange(IList<IOPTION_LIMITATION> lstRange)
        {
            // Only marks the list dirty; the actual filtering waits until the next SubOptions
            // read, so listeners raised by the event below rebuild from the filtered list.
            _bRequiresLimiting = true;
            _lstLimitations.ClearAndAddRange(lstRange);
            FirePropertyChanged("SubOptions");
        }

        /// <summary>
        /// filter the option list to only show the limited options
        /// </summary>
        public void FilterLimitations()
        {
            // With no limitations the current list is kept, so an empty range never empties the
            // options.
            if (_lstLimitations.Count == 0) return;
            if (_lstSubOptions == null)
                LoadSubOptionProxies();
            FinishedOption objSelected = null;
            // The selected option is captured before filtering because the index refers to the
            // unfiltered order.
            if (SelectedOptionIndex >= 0 && _lstSubOptions.Count > SelectedOptionIndex)
                objSelected = _lstSubOptions[SelectedOptionIndex];

            DoFilterLimitations();

            // Restores the selection by number in the new order; if the option was filtered out,
            // the selection is cleared.
            if (objSelected != null)
            {
                for (int i = 0; i < _lstSubOptions.Count; i++)
                {
                    if (_lstSubOptions[i].Number.Equals(objSelected.Number, StringComparison.InvariantCultureIgnoreCase))
                    {
                        SelectedOptionIndex = i;
                        return;
                    }
                }
                SelectedOptionIndex = -1;
            }
        }

        /// <summary>
        /// Replaces the whole sub-option list with proxies of the allowed options only; limitations
        /// whose allowed option is not an IOPTION are skipped.
        /// </summary>
        protected void DoFilterLimitations()
        {
            // Loads the proxies first if SubOptions has not built _lstSubOptions yet.
            if (_lstSubOptions == null)
                LoadSubOptionProxies();
            _lstSubOptions.Clear();
            IOPTION objOption;
            foreach (IOPTION_LIMITATION objLimit in _lstLimitations)
            {
                objOption = objLimit.AllowedOption;
                if (objOption != null)
                    _lstSubOptions.Add(ServiceManager.Current.EntitiesFactory.FinishedProductFactory.CreateOption(objOption));
            }
            _bRequiresLimiting = false;
        }

        /// <summary>
        /// Get an option by its number
        /// </summary>
        /// <param name="sNumber">The number of the option</param>
        /// <returns></returns>
        private IOPTION GetOption(string sNumber)
        {
            return Options.Where(objOption => objOption.Number.Equals(sNumber, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
        }

        #endregion Constructors / Destructors

        #region IOPTION_GROUP Methods / Attributes

        public ILIBRARY Library { get { return _objGroup.Library; } }
        public string Number { get { return _objGroup.Number; } }
        /// <summary>
        /// Library number followed directly by group number with no separator, e.g. "12" and "3"
        /// give "123", the same as "1" and "23".
        /// </summary>
        public string UniqueIdentifier { get { return string.Format("{0}{1}", Library.Number, Number); } }
        public string Name { get { return _objGroup.Name; } }

        /// <summary>
        /// Texture layer proxy to database texture layer object
        /// </summary>  
        public System.Collections.ObjectModel.ReadOnlyCollection<ITEXTURE_LAYER> TextureLayers { get { return _objGroup.TextureLayers; } }

        /// <summary>
        /// Option proxy to database option object
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<IOPTION> Options { get { return _objGroup.Options; } }

        #endregion IOPTION_GROUP Methods / Attributes

        #region Public Methods / Attributes

        public int SelectedOptionIndex
        {
            get { return _iSelectedOptionIndex; }
            set
            {
                // The event is raised only on a real change, so setting the same index twice
                // notifies once.
                if (_iSelectedOptionIndex != value)
                {
                    _iSelectedOptionIndex = value;
                    FirePropertyChanged("SelectedOptionIndex");
                }
            }
        }

        /// <summary>
        /// gets the options for this option group
        /// </summary>
        public ReadOnlyCollection<FinishedOption> SubOptions
        {
            get
            {
                if (_lstReadOnlySubOptions == null)
                    LoadSubOptionProxies();
                // Filtering is applied on read only while the dirty flag is set, so repeated reads
                // do not rebuild the list.
                if (_bRequiresLimiting && _lstLimitations != null && _lstLimitations.Count > 0)
                    DoFilterLimitations();
                return _lstReadOnlySubOptions;
            }
        }

        /// <summary>
        /// Limitaion list for the suboptions
        /// </summary>
        public ObservableCollection<IOPTION_LIMITATION> Limitations
        {
            get { return _lstLimitations; }
        }

        /// <summary>
        /// Does this option group have textures?
        /// </summary>
        public bool HasTextures
        {
            get
            {
                // Computed once and cached; later changes to the stored group's textures are not
                // seen.
                if (!_bHasTextures.HasValue)
                {
                    // Does this group have textures?
                    _bHasTextures = _objGroup.TextureLayers.FirstOrDefault(objItem => objItem.Texture != null) != null ||
                        _objGroup.Options.FirstOrDefault(objItem => objItem.MainTexture != null || objItem.TextureLayers.Count > 0) != null;                    
                }
                return _bHasTextures.Value;
            }
        }

        #endregion Public Methods / Attributes

        #region AFinishedItemAncestor Methods / Attributes

        /// <summary>
        /// The number of the group
        /// </summary>
        public string DisplayNumber
        {
            get { return Number; }
        }

        /// <summary>
        /// The text description of the group
        /// </summary>
        public string Description
        {
            get { return Name; }
        }

        #endregion AFinishedItemAncestor Methods / Attributes

        #region Nested Types

        /// <summary>
        /// Fills the underlying Items directly so that a range of any size raises one Reset instead
        /// of one Add per item.
        /// </summary>
        private class LimitationObservableCollection : ObservableCollection<IOPTION_LIMITATION>
        {
            /// <summary>
            /// Replaces the contents with the given range and raises a single reset notification
            /// </summary>
            public void ClearAndAddRange(IList<IOPTION_LIMITATION> lstRange)
            {
                Items.Clear();
                foreach (IOPTION_LIMITATION objLimit in lstRange)
                    Items.Add(objLimit);
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        #endregion Nested Types
    }
}
