using System.Linq;
using PELRIMEX.Common.Interface.PELRIMEXSearchLibraryService;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Common.Interface.Models
{
    /// <summary>
    /// A product found by the online search; it can be inserted once its library is installed.
    /// </summary>
    public class ModelOnlineProductGraphic : AModelAncestor
    {
        private readonly DisplayGraphicType _enumDisplayType;

        public ModelOnlineProductGraphic(SearchResult objResult, DisplayGraphicType enumDisplayType)
        {
            Result = objResult;
            _enumDisplayType = enumDisplayType;
        }

        public SearchResult Result { get; private set; }
        public string PartNumber { get { return Result.PartNumber; } }
        public string Description { get { return Result.Description; } }
        public string LibraryNumber { get { return Result.LibraryNumber; } }

        public bool IsFavorite
        {
            get { var objGraphic = GetModelGraphic(); return objGraphic != null && objGraphic.IsFavorite; }
        }

        /// <summary>
        /// The installed product's graphic of the searched kind; null while its library is not installed.
        /// </summary>
        public AModelProductGraphic GetModelGraphic()
        {
            ModelProduct objProduct = ServiceCache.SearchProduct(LibraryNumber, PartNumber);
            if (objProduct == null) return null;
            return ModelProduct.GetGraphics(new[] { objProduct }, Enumerable.Empty<ILIBRARY_ITEM>(), _enumDisplayType).FirstOrDefault();
        }
    }
}
