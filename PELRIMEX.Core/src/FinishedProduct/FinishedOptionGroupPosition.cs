using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.ComponentModel;

using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.FinishedProduct
{
    /// <summary>
    /// One position on a finished product for an option group; it holds the chain of selected
    /// options and derives the finished code, the description and the filled state from it.
    /// </summary>
    public class FinishedOptionGroupPosition : AFinshedItemAncestor, IFinishedPosition
    {
        #region Private Attributes

        private const string CONST_S_DEFAULT_FINISHED_VALUE = "(none applied)";
        private const string COSNT_S_SUBOPTIONS_PROPERTY = "SubOptions";

        private FinishedOptionGroup _objGroupModel;
        private FinishedSelectedOption _objFirstSelectedOption;
        private string _sFinishedValue;
        private string _sFinishedDescription;
        private ObservableCollection<ITEXTURE> _lstTextures;
        private bool _bIsAllFilled; //represents whether this option group is filled completely

        #endregion Private Attributes

        #region Constructors / Destructors

        public FinishedOptionGroupPosition(FinishedOptionGroup objGroup)
        {
            if (objGroup == null)
                throw new ArgumentNullException("ModelOptionGroup");
            _objGroupModel = objGroup;
            // Subscribes so that a change to the group's sub-options can drop a selection that is
            // no longer allowed.
            _objGroupModel.PropertyChanged += new PropertyChangedEventHandler(objGroup_PropertyChanged);
            InitializeAttributes();
        }

        /// <summary>
        /// The finalizer unsubscribes with a new delegate of the same target and method, which
        /// removes the handler by delegate equality.
        /// </summary>
        ~FinishedOptionGroupPosition()
        {
            _objGroupModel.PropertyChanged -= new PropertyChangedEventHandler(objGroup_PropertyChanged);
        }

        private void InitializeAttributes()
        {
            _objFirstSelectedOption = null;
            _sFinishedValue = CONST_S_DEFAULT_FINISHED_VALUE;
            _sFinishedDescription = CONST_S_DEFAULT_FINISHED_VALUE;
            _lstTextures = new ObservableCollection<ITEXTURE>();
        }

        private void objGroup_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(COSNT_S_SUBOPTIONS_PROPERTY, StringComparison.InvariantCultureIgnoreCase))
            {
                RebuildSelectedValues();
            }
        }

        private void RebuildSelectedValues()
        {
            // With no selection there is nothing to invalidate.
            if (_objFirstSelectedOption == null || _objFirstSelectedOption.OptionModel == null) return;
            var xOption = _objGroupModel.SubOptions.Where(objModel => objModel.Number.Equals(_objFirstSelectedOption.OptionModel.Number, StringComparison.InvariantCultureIgnoreCase));
            // Only the first option of the chain is checked against the current sub-options;
            // deeper selections are not revalidated here.
            if (xOption.Count() == 0)
            {
                // A previously selected option now no longer appears in the sub options list, reset the selection
                InitializeAttributes();
                UpdateOptionInfo();
                FirePropertyChanged("FirstSelectedOption");
                FirePropertyChanged("FinishedValue");
                FirePropertyChanged("FinishedDescription");
                FirePropertyChanged("Textures");
            }
        }

        #endregion Constructors / Destructors

        #region Public Methods / Attributes

        /// <summary>
        /// sets the first selected option on this group
        /// </summary>
        /// <param name="objFirstSelectedOption">first selected option</param>
        public void SetFirstSelectedOption(FinishedSelectedOption objFirstSelectedOption)
        {
            // Does not recompute the finished strings; UpdateOptionInfo must be called afterwards.
            _objFirstSelectedOption = objFirstSelectedOption;
        }

        /// <summary>
        /// returns the first selected option on this group
        /// </summary>
        /// <returns></returns>
        public FinishedSelectedOption GetFirstSelectedOption()
        {
            return _objFirstSelectedOption;
        }

        /// <summary>
        /// Clears the limitation list and adds limitations to the object pointed to by _objGroupModel
        /// </summary>
        /// <param name="lstRange"></param>
        public void ClearAndAddRange(IList<IOPTION_LIMITATION> lstRange)
        {
            if (_objGroupModel != null)
                _objGroupModel.ClearAndAddRange(lstRange);
        }

        /// <summary>
        /// updates the textures, give attributes and strings that describe this group
        /// </summary>
        public void UpdateOptionInfo()
        {
            // Walks the chain of selections from the first option down through each selected
            // sub-option.
            ISelectedOption objSelectedOption = _objFirstSelectedOption;
            _bIsAllFilled = false;

            // Each level overwrites the flag, so the final value comes from the deepest selection:
            // filled unless that option has a non-empty sub-group and nothing is chosen in it.
            if (objSelectedOption != null)   //check to see if the first selection is null, if it is then no options are select and no need to crawl the selections
            {
                StringBuilder sbFinishedValue = new StringBuilder();
                StringBuilder sbFinishedDescription = new StringBuilder();
                
                while (objSelectedOption != null)
                {
                    //check to see if this group is filled
                    if (objSelectedOption.Option != null && objSelectedOption.Option.SubGroup != null
                        && objSelectedOption.Option.SubGroup.Options.Count > 0)
                    {
                        //only one that counts as fullfilled is if another selection is made
                        if (objSelectedOption.SelectedSubOption == null)
                            _bIsAllFilled = false;
                        else
                            _bIsAllFilled = true;
                    }
                    else
                        _bIsAllFilled = true;

                    //append the values together, number for finished value and number - description for the finished description
                    //this value will not have a trailing backslash
                    if (objSelectedOption.Option != null)
                    {
                        sbFinishedValue.Append(string.Format(@"{0}\", objSelectedOption.Option.DisplayNumber));
                        // Each level adds "number - description\", e.g. "A - Oak\B - Matte\".
                        sbFinishedDescription.Append(string.Format(@"{0} - {1}\", objSelectedOption.Option.DisplayNumber, objSelectedOption.Option.Description));
                    }
                    objSelectedOption = objSelectedOption.SelectedSubOption;
                }

                _sFinishedValue = sbFinishedValue.ToString();
                _sFinishedDescription = sbFinishedDescription.ToString();
                // Cuts the last backslash, e.g. "A\B\" becomes "A\B". Levels without an option
                // append nothing, so with no text the default value is used instead.
                if (_sFinishedValue.Length > 0)
                {
                    _sFinishedValue = _sFinishedValue.Remove(_sFinishedValue.LastIndexOf("\\"));
                    _sFinishedDescription = _sFinishedDescription.Remove(_sFinishedDescription.LastIndexOf("\\"));
                }
                else
                {
                    _sFinishedValue = CONST_S_DEFAULT_FINISHED_VALUE;
                    _sFinishedDescription = CONST_S_DEFAULT_FINISHED_VALUE;
                }
                

            }
            else //nothing made on this level
            {
                _sFinishedValue = CONST_S_DEFAULT_FINISHED_VALUE;
                _sFinishedDescription = CONST_S_DEFAULT_FINISHED_VALUE;

                // A group with no options at all counts as filled even with nothing selected.
                if (_objGroupModel.SubOptions.Count > 0) //check to see if on this level there are suboptions, it does then that means it is not filled
                    _bIsAllFilled = false;
                else
                    _bIsAllFilled = true;

            }


            FirePropertyChanged("FinishedValue");
            FirePropertyChanged("FinishedDescription");
            FirePropertyChanged("IsAllFilled");
        }

        #endregion Public Methods / Attributes

        #region AFinishedItemAncestor

        /// <summary>
        /// Name of the option group
        /// </summary>
        public string Name
        {
            get { return _objGroupModel.Name; }
        }

        /// <summary>
        /// option group model linked to this position
        /// </summary>
        public FinishedOptionGroup PositionModel
        {
            get { return _objGroupModel; }
        }

        /// <summary>
        /// string that represents the finished value of this option group
        /// </summary>
        public string FinishedValue
        {
            get { return _sFinishedValue; }
        }

        /// <summary>
        /// string that represents the finished description of this option group
        /// </summary>
        public string FinishedDescription
        {
            get { return _sFinishedDescription; }
        }

        /// <summary>
        /// The textures that are attached to the options in this group.
        /// </summary>
        public ObservableCollection<ITEXTURE> Textures
        {
            get { return _lstTextures; }
            set
            {
                _lstTextures = value;
                FirePropertyChanged("Textures");
            }
        }

        /// <summary>
        /// Limitation list for the options in this group
        /// </summary>
        public ObservableCollection<IOPTION_LIMITATION> Limitations
        {
            get { return _objGroupModel.Limitations; }
        }

        /// <summary>
        /// gets whether there has been selections made to options
        /// </summary>
        public bool IsAllFilled
        {
            get { return _bIsAllFilled; }
        }

        #endregion AFinishedItemAncestor

        #region IFinishedPosition Methods / Attributes

        public IOPTION_GROUP Group
        {
            get { return _objGroupModel; }
        }

        public ILIBRARY Library
        {
            get { return _objGroupModel.Library; }
        }

        public ISelectedOption StartSelection
        {
            get { return _objFirstSelectedOption; }
        }

        #endregion IFinishedPosition Methods / Attributes
    }
}
