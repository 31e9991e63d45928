/*
 * Models one graphic file of a catalogue product so that views can bind to it. Each subclass picks
 * which of the product's graphics it stands for through GetAssociatedGraphic, and the base class
 * reads every product datum live through ProductOwner. GetFullFilename asks the owner location's
 * product services for the file on disk and passes it a downloader whose events drive
 * GraphicDownloadPhase and GraphicDownloadPercent. CheckThumbnail fills Thumbnail from disk only.
 * IsFavorite reads and writes the shared favorites service and announces changes through
 * FavoritesListener. The typical subclass has no graphic at all and overrides the members that
 * would otherwise read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PELRIMEX.Common.Interface.DataSources;
using PELRIMEX.Common.Interface.DataSources.Listeners;
using PELRIMEX.Common.Interface.Models.Metro;
using PELRIMEX.Common.Interface.ProductDownloader;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities;
using PELRIMEX.IO.File.Data;

namespace PELRIMEX.Common.Interface.Models
{
    /// <summary>
    /// One graphic file of a product, fetched from the catalogue server when the location lacks it.
    /// </summary>
    public abstract class AModelProductGraphic : AModelAncestor
    {
        /// <summary>
        /// Backing fields for the bindable properties; each setter fires PropertyChanged even when
        /// the value is unchanged.
        /// </summary>
        private bool _bIsSelected;
        private int _iGraphicDownloadPercent;
        private Phase _enumGraphicDownloadPhase;
        private byte[] _arrThumbnail;

        /// <summary>
        /// Protected because only the subclasses fix which graphic of the owner is meant; the owner
        /// is fixed after construction.
        /// </summary>
        protected AModelProductGraphic(ModelProduct objProductOwner)
        {
            ProductOwner = objProductOwner;
        }

        public ModelProduct ProductOwner { get; private set; }
        /// <summary>
        /// GraphicType is a short label per subclass; GetAssociatedGraphic may return null, as the
        /// typical subclass always does and the combined drawing one does when both drawings are
        /// absent.
        /// </summary>
        public abstract string GraphicType { get; }
        public abstract IPRODUCT_GRAPHIC GetAssociatedGraphic();

        /// <summary>
        /// Virtual so the typical subclass, whose graphic is null, can show its name instead of a
        /// filename.
        /// </summary>
        public virtual string FilenameDisplay { get { return GetAssociatedGraphic().Filename; } }
        /// <summary>
        /// PartNumber and ProductPartNumber return the same owner value.
        /// </summary>
        public string PartNumber { get { return ProductOwner.PartNumber; } }
        public string ProductPartNumber { get { return ProductOwner.PartNumber; } }
        public string Description { get { return ProductOwner.Description; } }
        public ModelAuthor Author { get { return ProductOwner.Author; } }
        public ModelLibrary Library { get { return ProductOwner.Library; } }
        /// <summary>
        /// Reads the author through the core entity chain, not through the Author model above.
        /// </summary>
        public string AuthorNumber { get { return ProductOwner.Product.Library.Author.Number; } }
        public string LibraryNumber { get { return ProductOwner.LibraryNumber; } }
        /// <summary>
        /// Only the typical subclass overrides these two flags.
        /// </summary>
        public virtual bool IsProduct { get { return true; } }
        public virtual bool IsTypical { get { return false; } }

        public bool IsSelected
        {
            get { return _bIsSelected; }
            set { _bIsSelected = value; FirePropertyChanged("IsSelected"); }
        }

        public int GraphicDownloadPercent
        {
            get { return _iGraphicDownloadPercent; }
            private set { _iGraphicDownloadPercent = value; FirePropertyChanged("GraphicDownloadPercent"); }
        }

        public Phase GraphicDownloadPhase
        {
            get { return _enumGraphicDownloadPhase; }
            private set { _enumGraphicDownloadPhase = value; FirePropertyChanged("GraphicDownloadPhase"); }
        }

        /// <summary>
        /// Whether the product is in the user's favorite products; changing it saves the group
        /// and tells the start pages.
        /// </summary>
        public bool IsFavorite
        {
            // Each read asks the favorites service again, keyed by the object number built from
            // the core product; nothing is cached here.
            get { return ServiceFavorite.IsLinkedToGroup(PELRIMEXProductFavorite.GetObjectNumber(ProductOwner.Product), ServiceFavorite.CONST_S_PRODUCT_FAVORITES_GROUP); }
            set
            {
                // Leaving early when nothing changes avoids a second saved favorite, a failed
                // removal and duplicate listener events.
                if (value == IsFavorite)
                    return;
                var objGroup = ServiceFavorite.GetProductFavoritesGroup();
                var sObjectNumber = PELRIMEXProductFavorite.GetObjectNumber(ProductOwner.Product);
                // The listeners take a list, so the single changed product is wrapped as a
                // one-item start-page list.
                var lstItems = new List<IMetroItem> { MetroItemFactory.CreateItem(ProductOwner) };
                if (value)
                {
                    // A new favorite gets a fresh Guid string as its id and the product
                    // description as its text.
                    ServiceFavorite.SaveFavorite(new PELRIMEXProductFavorite(objGroup, Guid.NewGuid().ToString(), Description, sObjectNumber));
                    FavoritesListener.RaiseFavoritesAdded(lstItems);
                }
                else
                {
                    // Removes the first favorite of the group whose object number matches ignoring
                    // case; First throws InvalidOperationException if none matches.
                    ServiceFavorite.Remove(objGroup.Favorites.First(objFavorite => string.Equals(objFavorite.ObjectNumber, sObjectNumber, StringComparison.InvariantCultureIgnoreCase)));
                    FavoritesListener.RaiseFavoritesRemoved(lstItems);
                }
                // Fired only after the service change and the listener event, so a bound view
                // re-reading IsFavorite sees the saved state.
                FirePropertyChanged("IsFavorite");
            }
        }

        /// <summary>
        /// Makes sure the graphic file is on disk, downloading it (with progress) when the location lacks it.
        /// </summary>
        public bool CheckGraphicFilename()
        {
            // True when a full path came back; as a side effect the phase always ends at Done or
            // Failed.
            return GetFullFilename(GetAssociatedGraphic()) != null;
        }

        protected string GetFullFilename(IPRODUCT_GRAPHIC objGraphic)
        {
            // Phase goes Checking, then NeedDownload only if a download starts, then Done or
            // Failed.
            GraphicDownloadPhase = Phase.Checking;
            string sFilename = null;
            try
            {
                // The handlers are attached before the downloader is handed to
                // GetGraphicFileFullPath, so events raised during that call reach the bound
                // properties.
                var objDownloader = new Services.ProductDownloader(objGraphic, true);
                // The percent is reset to 0 before the phase changes, so a view does not show the
                // percent left from an earlier download.
                objDownloader.DownloadStarted += () => { GraphicDownloadPercent = 0; GraphicDownloadPhase = Phase.NeedDownload; };
                objDownloader.ProgressChanged += iPercent => GraphicDownloadPercent = iPercent;
                sFilename = ProductOwner.Location.Manager.ProductServices.GetGraphicFileFullPath(objGraphic, objDownloader);
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed; the caller sees only a null filename and the
                // Failed phase.
                ServiceLogger.LogError(e);
            }
            GraphicDownloadPhase = sFilename != null ? Phase.Done : Phase.Failed;
            return sFilename;
        }

        /// <summary>
        /// The overload without arguments uses the subclass's graphic; the protected one lets the
        /// combined drawing subclass fetch either of its two files.
        /// </summary>
        public string GetFullFilename()
        {
            return GetFullFilename(GetAssociatedGraphic());
        }

        /// <summary>
        /// The graphic's preview picture, set by CheckThumbnail.
        /// </summary>
        public byte[] Thumbnail
        {
            get { return _arrThumbnail; }
            private set { _arrThumbnail = value; FirePropertyChanged("Thumbnail"); }
        }

        /// <summary>
        /// Loads Thumbnail without downloading: the cached thumbnail while it is up to date, else the
        /// preview embedded in the graphic file when the location holds it.
        /// </summary>
        public void CheckThumbnail()
        {
            var objServices = ProductOwner.Location.Manager.ProductServices;
            var objGraphic = GetAssociatedGraphic();
            // The graphic path comes from the current location known to ServiceManager, while the
            // thumbnail checks go through the owner's location services.
            string sGraphicFile = System.IO.Path.Combine(PELRIMEX.Core.Services.ServiceManager.GetCurrentLocationLibraryGraphicsPath(objGraphic.Product.Library), objGraphic.Filename);
            // Thumbnail is set in every branch: cached bytes when the cache is current, else a
            // thumbnail extracted from the graphic file, else null when that file is not on disk.
            if (objServices.IsGraphicThumbUpToDate(objGraphic))
                Thumbnail = System.IO.File.ReadAllBytes(objServices.GetGraphicThumbFullPath(objGraphic));
            else
                Thumbnail = System.IO.File.Exists(sGraphicFile) ? ThumbnailCreator.GetThumbnail(sGraphicFile) : null;
        }

        /// <summary>
        /// Records the use of the product in the location's statistics (recent and top items), related
        /// to the products already in the current project.
        /// </summary>
        public Task TryLoggingContentUseAsync(string sSource)
        {
            // Read on the calling thread before the task starts, so the list reflects the project
            // at the time of the call.
            var lstPreviouslyUsed = CurrentProjectListener.GetUniqueLibraryItems();
            // The returned task completes normally even when LogUse throws; the failure is only
            // logged, with the part number and sSource.
            return Task.Run(() =>
            {
                try
                {
                    ProductOwner.Location.Manager.StatisticsServices.LogUse(lstPreviouslyUsed, ProductOwner.Product);
                }
                catch (Exception e)
                {
                    ServiceLogger.LogMessage(string.Format("*** ERROR logging the use of {0} ({1}).", PartNumber, sSource));
                    ServiceLogger.LogError(e);
                }
            });
        }

        public PELRIMEXProduct ToPELRIMEXProduct()
        {
            return ProductOwner.ToPELRIMEXProduct();
        }

        /// <summary>
        /// The Revit family the product belongs to, if any.
        /// </summary>
        public IPRODUCT_FAMILY GetProductFamily()
        {
            // Looked up by the owner's library and product through the owner location's services.
            return ProductOwner.Location.Manager.ProductServices.GetFamilyByProdPartNumber(ProductOwner.Product.Library, ProductOwner.Product);
        }

        /// <summary>
        /// Lists without a template show FilenameDisplay, which is the typical's name for typicals.
        /// </summary>
        public override string ToString()
        {
            return FilenameDisplay;
        }
    }

    public class ModelProductGraphicRFA : AModelProductGraphic
    {
        public ModelProductGraphicRFA(ModelProduct objProductOwner) : base(objProductOwner) { }
        public override string GraphicType { get { return "RFA"; } }
        public override IPRODUCT_GRAPHIC GetAssociatedGraphic() { return ProductOwner.Product.RFA; }
        /// <summary>
        /// Reads the owner's RFA graphic directly.
        /// </summary>
        public string FamilyType { get { return ProductOwner.Product.RFA.FamilyType; } }

        /// <summary>
        /// The products of the library that share this RFA file (types of one family).
        /// </summary>
        public IList<IPRODUCT> GetAllProductsSharingThisFamily()
        {
            var lstProducts = new List<IPRODUCT>();
            // Loads every product of the owner's library on each call.
            ProductOwner.Location.Manager.ProductServices.LoadAllProducts(lstProducts, ProductOwner.Product.Library);
            // Keeps products whose RFA filename equals this one ignoring case, the owner included;
            // "Chair.rfa" and "chair.RFA" match, and products without an RFA are skipped.
            return lstProducts.Where(objProduct => objProduct.RFA != null && objProduct.RFA.Filename.Equals(FilenameDisplay, StringComparison.InvariantCultureIgnoreCase)).ToList();
        }
    }

    /// <summary>
    /// This subclass and the two after it differ only in the label and in which graphic of the
    /// product they return.
    /// </summary>
    public class ModelProductGraphicRVT : AModelProductGraphic
    {
        public ModelProductGraphicRVT(ModelProduct objProductOwner) : base(objProductOwner) { }
        public override string GraphicType { get { return "RVT"; } }
        public override IPRODUCT_GRAPHIC GetAssociatedGraphic() { return ProductOwner.Product.RVT; }
    }

    public class ModelProductGraphicDWG2D : AModelProductGraphic
    {
        public ModelProductGraphicDWG2D(ModelProduct objProductOwner) : base(objProductOwner) { }
        public override string GraphicType { get { return "DWG2D"; } }
        public override IPRODUCT_GRAPHIC GetAssociatedGraphic() { return ProductOwner.Product.DWG2D; }
    }

    public class ModelProductGraphicDWG3D : AModelProductGraphic
    {
        public ModelProductGraphicDWG3D(ModelProduct objProductOwner) : base(objProductOwner) { }
        public override string GraphicType { get { return "DWG3D"; } }
        public override IPRODUCT_GRAPHIC GetAssociatedGraphic() { return ProductOwner.Product.DWG3D; }
    }

    /// <summary>
    /// The 2D and 3D drawings of a product as one graphic; the 2D one leads when both exist.
    /// </summary>
    public class ModelProductGraphicDWG2D3D : AModelProductGraphic
    {
        public ModelProductGraphicDWG2D3D(ModelProduct objProductOwner) : base(objProductOwner) { }
        public override string GraphicType { get { return "DWG2D3D"; } }
        /// <summary>
        /// The cast gives both operands of ?? the interface type; DWG2D wins when present, and the
        /// result is null when neither drawing exists.
        /// </summary>
        public override IPRODUCT_GRAPHIC GetAssociatedGraphic() { return (IPRODUCT_GRAPHIC)ProductOwner.Product.DWG2D ?? ProductOwner.Product.DWG3D; }
        /// <summary>
        /// Both flags come from the owner model, not from the graphic properties being non-null.
        /// </summary>
        public bool Has2D { get { return ProductOwner.HasGraphicDWG2D; } }
        public bool Has3D { get { return ProductOwner.HasGraphicDWG3D; } }
        /// <summary>
        /// Each goes through the full download path, so phase and percent show whichever file was
        /// fetched last; a missing drawing gives null without touching the phase.
        /// </summary>
        public string GetFullFilename2D() { return Has2D ? GetFullFilename(ProductOwner.Product.DWG2D) : null; }
        public string GetFullFilename3D() { return Has3D ? GetFullFilename(ProductOwner.Product.DWG3D) : null; }
    }

    /// <summary>
    /// A library typical shown among the products; its owner is the typical's main product.
    /// </summary>
    public class ModelProductGraphicTypical : AModelProductGraphic
    {
        /// <summary>
        /// The owner is the typical's main product; the typical itself is kept for its name.
        /// </summary>
        public ModelProductGraphicTypical(ModelProduct objProductOwner, ModelLibraryTypical objTypical) : base(objProductOwner)
        {
            ModelLibraryTypical = objTypical;
        }

        public ModelLibraryTypical ModelLibraryTypical { get; private set; }
        public override string GraphicType { get { return "Typical"; } }
        public override IPRODUCT_GRAPHIC GetAssociatedGraphic() { return null; }
        public override string FilenameDisplay { get { return ModelLibraryTypical.Name; } }
        public override bool IsProduct { get { return false; } }
        public override bool IsTypical { get { return true; } }

        /// <summary>
        /// The typical's graphic, or null when its main product is not in the catalogue.
        /// </summary>
        public static ModelProductGraphicTypical Create(ModelLibraryTypical objTypical)
        {
            var objProject = objTypical.GetPELRIMEXProject();
            // No project or no main part number means there is nothing to own the typical, so no
            // graphic is made.
            if (objProject == null || string.IsNullOrEmpty(objProject.MainPartNumber))
            {
                return null;
            }
            // Searched in the cache by the typical's library number and the main part number; null
            // when not installed.
            var objOwner = Services.ServiceCache.SearchProduct(objTypical.Library.Number, objProject.MainPartNumber);
            return objOwner == null ? null : new ModelProductGraphicTypical(objOwner, objTypical);
        }
    }
}
