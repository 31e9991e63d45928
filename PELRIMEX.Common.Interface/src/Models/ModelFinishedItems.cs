/*
 * Gives the interface its own subclasses of core's finished-product classes, each constructor
 * passing straight to the base. ModelFinishedProduct also keeps the cached product model, either
 * handed over when built through GetFinishedProduct or looked up on first read of ProductModel.
 */
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.FinishedProduct;
using PELRIMEX.Common.Interface.Services;

namespace PELRIMEX.Common.Interface.Models
{
    // The interface's names for core's finished-product classes (same members); ModelFinishedItemFactory
    // hands these to core so the windows bind to what core builds.

    public class ModelOptionGroupPosition : FinishedOptionGroupPosition
    {
        public ModelOptionGroupPosition(FinishedOptionGroup objGroup) : base(objGroup) { }
    }

    public class ModelOptionGroup : FinishedOptionGroup
    {
        public ModelOptionGroup(ILIBRARY objLibrary, string sGroupNumber) : base(objLibrary, sGroupNumber) { }
        public ModelOptionGroup(IOPTION_GROUP objGroup) : base(objGroup) { }
    }

    public class ModelOption : FinishedOption
    {
        public ModelOption(ILIBRARY objLibrary, string sOptionNumber) : base(objLibrary, sOptionNumber) { }
        public ModelOption(ILIBRARY objLibrary, IOPTION_GROUP objGroup, string sOptionDisplayNumber) : base(objLibrary, objGroup, sOptionDisplayNumber) { }
        public ModelOption(IOPTION objOption) : base(objOption) { }
    }

    public class ModelSelectedOption : FinishedSelectedOption
    {
        public ModelSelectedOption(FinishedOption objOptionModel) : base(objOptionModel) { }
    }

    public class ModelFinishedProduct : FinishedItem
    {
        /// <summary>
        /// These constructors take a core product, so ProductModel is found by a cache lookup on
        /// first read.
        /// </summary>
        public ModelFinishedProduct(string sHandle, IPRODUCT objProduct) : base(sHandle, objProduct) { }
        public ModelFinishedProduct(string sHandle, IPRODUCT objProduct, string sFinishValue) : base(sHandle, objProduct, sFinishValue) { }

        /// <summary>The product is looked up in the cache; one that is not installed throws NullReferenceException.</summary>
        public ModelFinishedProduct(string sHandle, string sLibraryNumber, string sPartNumber, string sFinishValue)
            : this(sHandle, ServiceCache.SearchProduct(sLibraryNumber, sPartNumber), sFinishValue) { }

        /// <summary>The finished product of the installed product; null for one not found.</summary>
        public static ModelFinishedProduct GetFinishedProduct(string sHandle, string sPartNumber, string sLibraryNumber, string sFinishValue)
        {
            // The parameters here come as part then library, but the cache search takes library
            // then part.
            ModelProduct objProduct = ServiceCache.SearchProduct(sLibraryNumber, sPartNumber);
            return objProduct == null ? null : new ModelFinishedProduct(sHandle, objProduct, sFinishValue);
        }

        /// <summary>
        /// Passes the core product to the base and keeps the model, so ProductModel needs no
        /// lookup.
        /// </summary>
        private ModelFinishedProduct(string sHandle, ModelProduct objProduct, string sFinishValue) : base(sHandle, objProduct.Product, sFinishValue)
        {
            _objProductModel = objProduct;
        }

        private ModelProduct _objProductModel;

        public ModelProduct ProductModel
        {
            // Cached after a successful lookup; a null result is not stored, so the search runs
            // again on the next read.
            get { return _objProductModel ?? (_objProductModel = ServiceCache.SearchProduct(Product.Library.Number, Product.PartNumber)); }
        }
    }
}
