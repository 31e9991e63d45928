/*
 * Presents a catalogue product of a location with its graphics, thumbnail and tags. Graphic
 * wrappers are built on first use and cached per instance. The static GetGraphics picks graphics
 * from many products for a display type, and calls itself once per kind for All or a combination
 * of kinds. RefreshThumbnail asks the location's ProductServices for the first up-to-date cached
 * thumbnail. Tags mix the library's product tags with user tags kept by a DAO for the location.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PELRIMEX.Core.DAO;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Services;
using PELRIMEX.IO.File.Data;

namespace PELRIMEX.Common.Interface.Models
{
    /// <summary>
    /// A catalogue product of a location with its graphics (RFA, RVT, DWG 2D/3D) and thumbnail.
    /// </summary>
    public class ModelProduct : AModelAncestor
    {
        /// <summary>
        /// This stays null until Graphics is first read. After that the list is never rebuilt, so
        /// later changes to the product's graphic entries are not reflected.
        /// </summary>
        private List<AModelProductGraphic> _lstGraphics;
        private string _sThumbnailPath;
        /// <summary>
        /// This is created on the first read of GraphicDWG2D3D that finds a drawing.
        /// </summary>
        private ModelProductGraphicDWG2D3D _objGraphicDWG2D3D;

        public ModelProduct(ModelLocation objLocation, IPRODUCT objProduct)
        {
            Location = objLocation;
            Product = objProduct;
        }

        public ModelLocation Location { get; private set; }
        public IPRODUCT Product { get; private set; }
        /// <summary>
        /// The author is looked up by number, ignoring case, among the location's authors on every
        /// read. When it is absent this is null, and Library then throws NullReferenceException.
        /// </summary>
        public ModelAuthor Author { get { return Location.GetAuthor(Product.Library.Author.Number); } }
        public ModelLibrary Library { get { return Author.GetLibrary(Product.Library.Number); } }
        public string LibraryNumber { get { return Product.Library.Number; } }
        public string PartNumber { get { return Product.PartNumber; } }
        public string Description { get { return Product.Description; } }
        public ILIBRARY_ITEM LibraryItem { get { return Product; } }
        public IOPTION_RULE Rule { get { return Product.Rule; } }
        /// <summary>
        /// Each read builds a new wrapper, so two reads are different objects with separate graphic
        /// caches.
        /// </summary>
        public ModelProduct MirrorProduct { get { return Product.MirrorProduct == null ? null : new ModelProduct(Location, Product.MirrorProduct); } }

        /// <summary>
        /// The product's graphics, in the order RFA, RVT, DWG 3D, DWG 2D.
        /// </summary>
        public IList<AModelProductGraphic> Graphics
        {
            get
            {
                // The fixed order of the checks sets the order of Graphics, which
                // GetGraphicByFilename and RefreshThumbnail rely on to pick their first match.
                if (_lstGraphics == null)
                {
                    _lstGraphics = new List<AModelProductGraphic>();
                    if (HasGraphicRFA) _lstGraphics.Add(new ModelProductGraphicRFA(this));
                    if (HasGraphicRVT) _lstGraphics.Add(new ModelProductGraphicRVT(this));
                    if (HasGraphicDWG3D) _lstGraphics.Add(new ModelProductGraphicDWG3D(this));
                    if (HasGraphicDWG2D) _lstGraphics.Add(new ModelProductGraphicDWG2D(this));
                }
                return _lstGraphics;
            }
        }

        public bool HasGraphicRFA { get { return Product.RFA != null; } }
        public bool HasGraphicRVT { get { return Product.RVT != null; } }
        public bool HasGraphicDWG2D { get { return Product.DWG2D != null; } }
        public bool HasGraphicDWG3D { get { return Product.DWG3D != null; } }

        /// <summary>
        /// These search the cached list by type and give null when the product lacks that graphic.
        /// </summary>
        public ModelProductGraphicRFA GraphicRFA { get { return Graphics.OfType<ModelProductGraphicRFA>().FirstOrDefault(); } }
        public ModelProductGraphicRVT GraphicRVT { get { return Graphics.OfType<ModelProductGraphicRVT>().FirstOrDefault(); } }
        public ModelProductGraphicDWG2D GraphicDWG2D { get { return Graphics.OfType<ModelProductGraphicDWG2D>().FirstOrDefault(); } }
        public ModelProductGraphicDWG3D GraphicDWG3D { get { return Graphics.OfType<ModelProductGraphicDWG3D>().FirstOrDefault(); } }

        /// <summary>
        /// The DWG graphics as one: null when the product has neither a 2D nor a 3D drawing.
        /// </summary>
        /// <summary>
        /// The graphics of the products (and library typicals) a view shows for the display type;
        /// All, or a combination of types, gives every graphic of the kinds it holds.
        /// </summary>
        public static List<AModelProductGraphic> GetGraphics(IEnumerable<ModelProduct> lstProducts, IEnumerable<ILIBRARY_ITEM> lstTypicals, DisplayGraphicType enumType)
        {
            // The sequence is materialized once so it is enumerated only once, and the same list
            // is reused by the recursive calls below.
            var lstProductList = lstProducts.ToList();
            switch (enumType)
            {
                case DisplayGraphicType.RFA: return lstProductList.Where(o => o.HasGraphicRFA).Select(o => (AModelProductGraphic)o.GraphicRFA).ToList();
                // Only RFA graphics whose file size is 0 are kept.
                case DisplayGraphicType.EmptyRFAFile: return lstProductList.Where(o => o.HasGraphicRFA && o.Product.RFA.FileSize == 0).Select(o => (AModelProductGraphic)o.GraphicRFA).ToList();
                case DisplayGraphicType.RvtFile: return lstProductList.Where(o => o.HasGraphicRVT).Select(o => (AModelProductGraphic)o.GraphicRVT).ToList();
                // RFA and RVT graphics come grouped per product in product order, unlike the
                // RFA-then-RVT order of the fallback loop.
                case DisplayGraphicType.Revit: return lstProductList.SelectMany(o => o.Graphics.Where(g => g is ModelProductGraphicRFA || g is ModelProductGraphicRVT)).ToList();
                case DisplayGraphicType.AutoCAD2D: return lstProductList.Where(o => o.HasGraphicDWG2D).Select(o => (AModelProductGraphic)o.GraphicDWG2D).ToList();
                case DisplayGraphicType.AutoCAD3D: return lstProductList.Where(o => o.HasGraphicDWG3D).Select(o => (AModelProductGraphic)o.GraphicDWG3D).ToList();
                // Each product having either drawing gives one combined graphic; products with
                // neither give null and are dropped.
                case DisplayGraphicType.AutoCAD2D3D: return lstProductList.Select(o => (AModelProductGraphic)o.GraphicDWG2D3D).Where(g => g != null).ToList();
                // Only library items that are ModelLibraryTypical count; a null from Create is
                // dropped.
                case DisplayGraphicType.Typical: return lstTypicals.OfType<ModelLibraryTypical>().Select(ModelProductGraphicTypical.Create).Where(g => g != null).Cast<AModelProductGraphic>().ToList();
            }
            // For All, or a value the switch does not match, each of the five kinds is tested as a
            // bit. E.g. RFA combined with AutoCAD2D gives every RFA graphic, then every 2D
            // graphic. A value with none of the five bits gives an empty list.
            var lstAll = new List<AModelProductGraphic>();
            foreach (DisplayGraphicType enumKind in new[] { DisplayGraphicType.RFA, DisplayGraphicType.RvtFile, DisplayGraphicType.AutoCAD3D, DisplayGraphicType.AutoCAD2D, DisplayGraphicType.Typical })
            {
                if (enumType == DisplayGraphicType.All || (enumType & enumKind) == enumKind)
                    lstAll.AddRange(GetGraphics(lstProductList, lstTypicals, enumKind));
            }
            return lstAll;
        }

        public ModelProductGraphicDWG2D3D GraphicDWG2D3D
        {
            get
            {
                // While the product has neither drawing this stays null and is re-checked on each
                // read.
                if (_objGraphicDWG2D3D == null && (HasGraphicDWG2D || HasGraphicDWG3D))
                    _objGraphicDWG2D3D = new ModelProductGraphicDWG2D3D(this);
                return _objGraphicDWG2D3D;
            }
        }

        public AModelProductGraphic GetGraphicByFilename(string sFilename)
        {
            // The file name is compared ignoring case; the first match in Graphics order wins.
            return Graphics.FirstOrDefault(objGraphic => objGraphic.GetAssociatedGraphic().Filename.Equals(sFilename, StringComparison.InvariantCultureIgnoreCase));
        }

        public string ThumbnailPath
        {
            get { return _sThumbnailPath; }
            private set
            {
                _sThumbnailPath = value;
                FirePropertyChanged("ThumbnailPath");
            }
        }

        /// <summary>
        /// Points ThumbnailPath at the cached thumbnail of the first graphic that has one.
        /// </summary>
        public void RefreshThumbnail()
        {
            var objServices = Location.Manager.ProductServices;
            // The first graphic whose cached thumbnail is up to date is used, in Graphics order.
            // With none, ThumbnailPath becomes null.
            var objGraphic = Graphics.Select(objItem => objItem.GetAssociatedGraphic()).FirstOrDefault(objServices.IsGraphicThumbUpToDate);
            ThumbnailPath = objGraphic == null ? null : objServices.GetGraphicThumbFullPath(objGraphic);
        }

        #region Tags
        private IUserTagDAO UserTags
        {
            // The DAO is fetched for the product's location on each use.
            get { return ServiceManager.Current.DAOFactory.GetUserTagDAO(Location.Location); }
        }

        /// <summary>
        /// The library's tags of the product, then the user's.
        /// </summary>
        public ReadOnlyObservableCollection<IModelItemTag> ReadOnlyModelTags
        {
            get
            {
                // A new collection is built on each read. The ReadOnlyModelTags notifications
                // after adding or removing a tag make bound views read it again.
                var lstTags = new ObservableCollection<IModelItemTag>();
                LoadCommonTags(new List<ModelProduct> { this }, lstTags);
                return new ReadOnlyObservableCollection<IModelItemTag>(lstTags);
            }
        }

        public void AddNewTag(string sTag)
        {
            UserTags.Associate(Product, sTag);
            FirePropertyChanged("ReadOnlyModelTags");
        }

        public void RemoveTag(string sTag)
        {
            UserTags.Dissociate(Product, sTag);
            FirePropertyChanged("ReadOnlyModelTags");
        }

        /// <summary>
        /// The tags all the products share: library tags, then user tags.
        /// </summary>
        public static void LoadCommonTags(IList<ModelProduct> lstProducts, IList<IModelItemTag> lstTags)
        {
            // An empty list leaves lstTags untouched; without this return, lstUserTags would be
            // null in the loop below.
            if (lstProducts.Count == 0)
                return;
            var lstProductTags = new List<string>();
            // The library tags for the whole list come from the first product's location services.
            lstProducts[0].Location.Manager.ProductServices.LoadCommonProductTags(lstProductTags, lstProducts.Select(o => o.Product).ToList());
            IEnumerable<string> lstUserTags = null;
            foreach (var objProduct in lstProducts)
            {
                var lstItemTags = new List<string>();
                objProduct.UserTags.LoadUserTags(lstItemTags, objProduct.Product);
                // User tags are intersected ignoring case, keeping the first product's spelling,
                // e.g. {Red, blue} and {BLUE} give {blue}.
                lstUserTags = lstUserTags == null ? lstItemTags : lstUserTags.Intersect(lstItemTags, StringComparer.InvariantCultureIgnoreCase).ToList();
            }
            // Tags are appended to whatever lstTags already holds, library tags first, then user
            // tags.
            foreach (var sTag in lstProductTags)
                lstTags.Add(new ModelProductTag(sTag));
            foreach (var sTag in lstUserTags)
                lstTags.Add(new ModelUserTag(sTag));
        }
        #endregion

        public PELRIMEXProduct ToPELRIMEXProduct()
        {
            // A new GUID is made on each call, so two conversions of the same product get distinct
            // identifiers.
            var objProduct = new PELRIMEXProduct(PartNumber, Guid.NewGuid().ToString(), LibraryNumber, Product.Library.Author.Number);
            objProduct.Author.Name = Product.Library.Author.Name;
            objProduct.Library.Name = Product.Library.Name;
            objProduct.Description = Description;
            return objProduct;
        }
    }
}
