/*
 * Captures an option's number, display number, description, colours, textures and sub-group into a
 * standalone object. Two constructors look the option up through the option services of the
 * manager chosen by the library's Location: one by group and display number, one by number. The
 * third reads from an option already in hand. When a lookup returns null, Initialize is skipped
 * and every field except the library keeps its default, so Number is null, which FinishedItem
 * treats as not found.
 */
using System.Collections.ObjectModel;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Services;

namespace PELRIMEX.Core.FinishedProduct
{
    public class FinishedOption : IOPTION, IIDSEntity
    {
        protected ILIBRARY _objLibrary;
        protected string _sNumber;
        protected string _sDisplayNumber;
        protected string _sDescription;
        protected ITEXTURE _objMainTexture;
        protected int _iColor;
        protected int _iColorR;
        protected int _iColorG;
        protected int _iColorB;
        protected ReadOnlyCollection<ITEXTURE_LAYER> _lstTextureLayers;
        protected FinishedOptionGroup _objSubGroupModel;

        #region Ctors

        /// <summary>
        /// Resolves the display number within the given group.
        /// </summary>
        public FinishedOption(ILIBRARY objLibrary, IOPTION_GROUP objGroup, string sOptionDisplayNumber)
        {
            IOPTION objOption = ServiceManager.Current.GetManager(objLibrary.Location).OptionServices.GetOption(objLibrary, objGroup, sOptionDisplayNumber);
            _objLibrary = objLibrary;
            if (objOption != null) 
                Initialize(objOption);
        }

        /// <summary>
        /// Resolves by option number, without a group.
        /// </summary>
        public FinishedOption(ILIBRARY objLibrary, string sOptionNumber)
        {
            IOPTION objOption = ServiceManager.Current.GetManager(objLibrary.Location).OptionServices.GetOption(objLibrary, sOptionNumber);
            _objLibrary = objLibrary;
            if (objOption != null) 
                Initialize(objOption);
        }

        /// <summary>
        /// Takes the library from the option itself; a null option throws on that access.
        /// </summary>
        public FinishedOption(IOPTION objOption)
        {
            _objLibrary = objOption.Library;
            Initialize(objOption);
        }

        /// <summary>
        /// The sub-group is wrapped by the factory only when the source has one, so SubGroup stays
        /// null for options without a sub-group.
        /// </summary>
        private void Initialize(IOPTION objOption)
        {
            _sNumber = objOption.Number;
            _sDisplayNumber = objOption.DisplayNumber;
            _sDescription = objOption.Description;
            _iColor = objOption.Color;
            _iColorR = objOption.ColorR;
            _iColorG = objOption.ColorG;
            _iColorB = objOption.ColorB;
            _objMainTexture = objOption.MainTexture;
            _lstTextureLayers = objOption.TextureLayers;
            if (objOption.SubGroup != null)
            {
                _objSubGroupModel = ServiceManager.Current.EntitiesFactory.FinishedProductFactory.CreateGroup(objOption.SubGroup);
            }
        }

        #endregion

        /// <summary>
        /// Display text is the display number and description joined by " - "; DisplayDescription
        /// returns the same string.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} - {1}", DisplayNumber, Description);
        }

        public ILIBRARY Library
        {
            get { return _objLibrary; }
        }
        public string Number
        {
            get { return _sNumber; }
        }
        public string DisplayNumber
        {
            get { return _sDisplayNumber; }
        }
        public string Description
        {
            get { return _sDescription; }
        }
        public int Color
        {
            get { return _iColor; }
        }
        public int ColorR
        {
            get { return _iColorR; }
        }
        public int ColorG
        {
            get { return _iColorG; }
        }
        public int ColorB
        {
            get { return _iColorB; }
        }
        public string DisplayDescription
        {
            get { return ToString(); }
        }
        public ReadOnlyCollection<ITEXTURE_LAYER> TextureLayers
        {
            get { return _lstTextureLayers; }
        }
        /// <summary>
        /// SubGroup and SubGroupModel return the same object, typed as the interface and as the
        /// concrete group.
        /// </summary>
        public IOPTION_GROUP SubGroup
        {
            get { return _objSubGroupModel; }
        }
        public ITEXTURE MainTexture
        {
            get { return _objMainTexture; }
        }
        public FinishedOptionGroup SubGroupModel
        {
            get { return _objSubGroupModel; }
        }
    }
}
