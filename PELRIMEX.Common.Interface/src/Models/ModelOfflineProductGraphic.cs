/*
 * Wraps a graphic that the installed-library search found, exposing its values for a result list.
 * For typical graphics, the description, type label and typical come from the typical side
 * instead. GetModelGraphic checks again that the product is still in the cache before handing out
 * the graphic. It can also tell the user when the product is missing.
 */
using System.Windows.Forms;
using PELRIMEX.Common.Interface.Classes;
using PELRIMEX.Common.Interface.Services;

namespace PELRIMEX.Common.Interface.Models
{
    /// <summary>
    /// A graphic found by the search in the installed libraries.
    /// </summary>
    public class ModelOfflineProductGraphic : AModelAncestor
    {
        private readonly AModelProductGraphic _objGraphic;

        public ModelOfflineProductGraphic(AModelProductGraphic objGraphic)
        {
            _objGraphic = objGraphic;
        }

        public ModelProduct ProductOwner { get { return _objGraphic.ProductOwner; } }
        public ModelAuthor Author { get { return _objGraphic.Author; } }
        public ModelLibrary Library { get { return _objGraphic.Library; } }
        public string PartNumber { get { return _objGraphic.PartNumber; } }
        /// <summary>
        /// A typical has no product description, so the text comes from the library typical.
        /// </summary>
        public string Description { get { return IsProduct ? _objGraphic.Description : ModelLibraryTypical.Description; } }
        public bool IsProduct { get { return _objGraphic.IsProduct; } }
        public string GraphicType { get { return IsProduct ? _objGraphic.GraphicType : Properties.Resources.ModelOfflineProduct_GraphicTypeTypical; } }
        /// <summary>
        /// Any graphic with IsProduct false must be a ModelProductGraphicTypical, or this cast
        /// throws InvalidCastException.
        /// </summary>
        public ModelLibraryTypical ModelLibraryTypical { get { return IsProduct ? null : ((ModelProductGraphicTypical)_objGraphic).ModelLibraryTypical; } }
        public ModelLibraryTypical Typical { get { return ModelLibraryTypical; } }

        public bool IsFavorite
        {
            get { return _objGraphic.IsFavorite; }
            // The flag is written through to the wrapped graphic, then this wrapper's listeners
            // are notified.
            set { _objGraphic.IsFavorite = value; FirePropertyChanged("IsFavorite"); }
        }

        /// <summary>
        /// The graphic, while its product is still installed; otherwise null (and, when asked,
        /// the user is told).
        /// </summary>
        public AModelProductGraphic GetModelGraphic(bool bShowErrors)
        {
            // The lookup uses the graphic's library number and part number. On success the wrapped
            // instance is returned as is, not the product found.
            if (ServiceCache.SearchProduct(_objGraphic.LibraryNumber, PartNumber) != null)
            {
                return _objGraphic;
            }
            if (bShowErrors)
            {
                TopMostMessageBox.Show(string.Format(Properties.Resources.ModelOfflineProduct_ProductNotFoundError, PartNumber), Properties.Resources.ModelOfflineProduct_ProductNotFoundErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return null;
        }
    }
}
