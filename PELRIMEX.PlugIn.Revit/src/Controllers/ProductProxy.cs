namespace PELRIMEX.PlugIn.Revit.Controllers
{
    using global::PELRIMEX.Core.Entities;
    using global::PELRIMEX.Core.Services;
    using global::PELRIMEX.IO.File.Data;
    using System;
    using System.Collections.ObjectModel;

    /// <summary>
    /// A product read from a model (PELRIMEXProduct) seen as an IPRODUCT: part number, description,
    /// library and author come from the product data; it has no catalogue graphics, rule or mirror.
    /// </summary>
    public class ProductProxy : IPRODUCT
    {
        private readonly PELRIMEXProduct _objProduct;

        public ProductProxy(PELRIMEXProduct objProduct)
        {
            _objProduct = objProduct;
            Library = new LibraryProxy(objProduct.Library);
        }

        public ILIBRARY Library { get; private set; }
        public string PartNumber { get { return _objProduct.Id; } }
        public string Description { get { return _objProduct.Description ?? string.Empty; } }
        public string Identifier { get { return PartNumber; } }
        public string EntityType { get { return ProductServices.CONST_S_LIBRARY_ITEM_TYPE; } }
        public IOPTION_RULE Rule { get { return null; } }
        public IPRODUCT MirrorProduct { get { return null; } }
        public IPRODUCT_DWG DWG2D { get { return null; } }
        public IPRODUCT_DWG DWG3D { get { return null; } }
        public IPRODUCT_RFA RFA { get { return null; } }
        public IPRODUCT_RVT RVT { get { return null; } }
        public IPRODUCT_SKP SKP2D { get { return null; } }
        public IPRODUCT_SKP SKP3D { get { return null; } }
        public ReadOnlyCollection<IPRODUCT_CLASSIFICATION> Classifications { get { return new ReadOnlyCollection<IPRODUCT_CLASSIFICATION>(new IPRODUCT_CLASSIFICATION[0]); } }
        public ReadOnlyCollection<ITEXTURE_LAYER> Layers { get { return new ReadOnlyCollection<ITEXTURE_LAYER>(new ITEXTURE_LAYER[0]); } }
        public DateTime LastModificationUTC { get { return default(DateTime); } }
        public double Width { get { return 0; } }
        public double Height { get { return 0; } }
        public double Length { get { return 0; } }
        public double DefaultHeight { get { return 0; } }

        private class LibraryProxy : ILIBRARY
        {
            private readonly PELRIMEXLibrary _objLibrary;
            public LibraryProxy(PELRIMEXLibrary objLibrary) { _objLibrary = objLibrary; Author = new AuthorProxy(objLibrary.Author); }
            public ILOCATION Location { get { return null; } }
            public IAUTHOR Author { get; private set; }
            public string Number { get { return _objLibrary.Id; } }
            public string Name { get { return _objLibrary.Name; } }
            public string Description { get { return _objLibrary.Name; } }
            public string Version { get { return null; } }
            public string CatalogCode { get { return null; } }
            public AngleUnitType AngleUnit { get { return default(AngleUnitType); } }
            public ScaleUnitType ScaleUnit { get { return default(ScaleUnitType); } }
            public bool IsPricingON { get { return false; } }
            public bool IsTexturesON { get { return false; } }
            public DateTime PricesMetadataDateUTC { get { return default(DateTime); } }
            public DateTime VersionDateUTC { get { return default(DateTime); } }
            public bool IsPrivate { get { return false; } }
            public bool IsPricesPrivate { get { return false; } }
        }

        private class AuthorProxy : IAUTHOR
        {
            private readonly PELRIMEXAuthor _objAuthor;
            public AuthorProxy(PELRIMEXAuthor objAuthor) { _objAuthor = objAuthor; }
            public ILOCATION Location { get { return null; } }
            public string Number { get { return _objAuthor.Id; } }
            public string Name { get { return _objAuthor.Name; } }
            public string AutoCADDefaultHeightName { get { return null; } }
            public string RevitDefaultHeightName { get { return null; } }
            public string ManufacturerCode { get { return null; } }
            public AngleUnitType AngleUnit { get { return default(AngleUnitType); } }
            public ScaleUnitType ScaleUnit { get { return default(ScaleUnitType); } }
            public bool ContainsTextures { get { return false; } }
            public DateTime TexturesMetadataDateUTC { get { return default(DateTime); } }
        }
    }
}
