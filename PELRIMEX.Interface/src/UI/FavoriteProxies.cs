/*
 * Wraps favorite groups and their favorites in change-notifying objects for the user interface. A
 * group proxy builds one child proxy per stored favorite. It picks a project or product proxy by
 * the favorite's runtime type and drops any other kind. Renaming a group or a project favorite
 * saves through ServiceFavorite only when the new name is non-null and differs from the old one.
 * Preview images load lazily: project favorites read stored image bytes or fall back to a packaged
 * default, while product favorites wait for a thumbnail change on the product's graphic.
 * LoadFavorites must run before Favorites or AddFavorite are used, because it creates the list
 * they share.
 */
using System;
using System.Collections.ObjectModel;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Services;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Common.Interface.Models;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;
using PELRIMEX.Common.Interface;

namespace PELRIMEX.Interface.UI
{
    public class FavoriteGroupProxy : NotifyPropertyChangedBase, IEditable
    {
        /// <summary>
        /// Editing flag for the UI only; it is not stored in the group and is not checked against
        /// IsEditable.
        /// </summary>
        private bool _bIsEditing;
        private PELRIMEXFavoriteGroup _objGroup;
        /// <summary>
        /// Stays null until LoadFavorites creates it.
        /// </summary>
        protected ObservableCollection<FavoriteProxy> _lstFavorites;

        public FavoriteGroupProxy(PELRIMEXFavoriteGroup objGroup)
        {
            this._objGroup = objGroup;
        }

        /// <summary>
        /// Replaces the list with a new one on each call, so calling it again rebuilds every child
        /// proxy instead of appending duplicates; the new list instance is not announced through a
        /// property change.
        /// </summary>
        public void LoadFavorites()
        {
            this._lstFavorites = new ObservableCollection<FavoriteProxy>();

            foreach (IIDSFavorite objFavorite in this._objGroup.Favorites)
            { AddFavorite(objFavorite); }
        }

        /// <summary>
        /// Returns null and adds nothing in two cases: favorites that are neither project nor
        /// product favorites, and product favorites whose Product is null. Callers must allow for
        /// that null.
        /// </summary>
        public virtual FavoriteProxy AddFavorite(IIDSFavorite objFavorite)
        {
            FavoriteProxy objProxy = null;

            if (objFavorite is PELRIMEXProjectFavorite)
            { 
                objProxy = new ProjectFavoriteProxy((PELRIMEXProjectFavorite)objFavorite);
            }
            else if (objFavorite is PELRIMEXProductFavorite && ((PELRIMEXProductFavorite)objFavorite).Product != null)
            { 
                objProxy = new ProductFavoriteProxy((PELRIMEXProductFavorite)objFavorite);
            }
            else
            { 
                //NopProxy
                return null;
            }

            this._lstFavorites.Add(objProxy);
            return objProxy;
        }

        public PELRIMEXFavoriteGroup GetGroup()
        {
            return this._objGroup;
        }

        private void SaveGroup()
        {
            ServiceFavorite.SaveGroup(this._objGroup);
        }

        public string Number { get { return this._objGroup.Number; } }

        public string Name
        {
            get { return this._objGroup.Name; }
            set 
            {
                // The group takes the new value even when it is null or unchanged, but it is saved
                // only when the value is non-null and differs; e.g. renaming "A" to "A" raises the
                // notification without a save.
                String sOldValue = this._objGroup.Name;
                this._objGroup.Name = value;

                if (value != null && !value.Equals(sOldValue))
                { SaveGroup(); }

                base.FirePropertyChanged("Name"); 
            }
        }

        public bool IsLocked
        {
            get { return this._objGroup.Locked; }
        }

        /// <summary>
        /// A locked group is reported as not editable.
        /// </summary>
        public bool IsEditable()
        { 
            return !IsLocked;
        }

        public bool IsEditing
        {
            get { return this._bIsEditing; }
            set 
            { 
                this._bIsEditing = value;
                FirePropertyChanged("IsEditing");
            }
        }

        public ObservableCollection<FavoriteProxy> Favorites { get { return this._lstFavorites; } }
    }

    /// <summary>
    /// Base for one favorite in a group; subclasses decide editability, whether the name can change
    /// and where the preview comes from.
    /// </summary>
    public abstract class FavoriteProxy : NotifyPropertyChangedBase, IEditable
    {
        protected IIDSFavorite _objFavorite;
        protected ImageSource _objPreviewImage;
        protected bool _bNameReadOnly;
        private bool _bIsEditing;

        public FavoriteProxy(IIDSFavorite objFavorite)
        {
            this._objFavorite = objFavorite;
        }

        public abstract bool IsEditable();
        public abstract void LoadImage();

        public IIDSFavorite GetSourceFavorite()
        { 
            return this._objFavorite;
        }

        /// <summary>
        /// LoadImage is called on every read while no image is cached, so a subclass that cannot
        /// produce an image at once keeps being asked until one is set.
        /// </summary>
        public ImageSource PreviewImage 
        {
            get
            {
                if (this._objPreviewImage == null)
                { LoadImage(); }

                return this._objPreviewImage;
            }
        }

        protected void SaveFavorite()
        {
            ServiceFavorite.SaveFavorite(this._objFavorite);
        }

        public abstract String Name { get; set; }

        public String Number { get { return this._objFavorite.Number; } }
        public String ObjectNumber { get { return this._objFavorite.ObjectNumber; } }

        public bool IsEditing
        {
            get { return this._bIsEditing; }
            set
            {
                this._bIsEditing = value;
                FirePropertyChanged("IsEditing");
            }
        }

        /// <summary>
        /// Mirrors IsEditable, so project favorites are never locked and product favorites always
        /// are.
        /// </summary>
        public bool IsLocked
        {
            get { return !IsEditable(); }
        }
    }

    public class ProjectFavoriteProxy : FavoriteProxy
    {
        public ProjectFavoriteProxy(PELRIMEXProjectFavorite objFavorite) : base(objFavorite)
        {
            // Project favorite names can be edited in place.
            this._bNameReadOnly = false;
        }

        /// <summary>
        /// Builds the packaged fallback image from a relative pack URI in this assembly, creating a
        /// new bitmap on each call.
        /// </summary>
        private static BitmapImage GetDefaultPreviewImage()
        {
            BitmapImage img = new BitmapImage();
            img.BeginInit();
            img.UriSource = new Uri("/PELRIMEX.Interface;component/Resources/imgTypicalDefault.png", UriKind.Relative);
            img.EndInit();
            return img;
        }

        public override bool IsEditable()
        { 
            return true;
        }

        /// <summary>
        /// Returns early when an image is already cached; UpdateImage clears the cache first to
        /// force a reload.
        /// </summary>
        public override void LoadImage()
        {
            if (this._objPreviewImage != null)
            { return; }

            Byte[] aImageData = ServiceFavorite.GetPreviewImage(this._objFavorite as PELRIMEXProjectFavorite);

            // Null bytes from the service mean no stored preview, so the default image is used
            // instead.
            if (aImageData != null)
            { this._objPreviewImage = BinaryImageConverter.ConvertToImageSource(aImageData); }
            else
            { this._objPreviewImage = GetDefaultPreviewImage(); }

            this.FirePropertyChanged("PreviewImage");
        }

        /// <summary>
        /// Discards the cached image and reloads it, which raises PreviewImage so bound views
        /// refresh.
        /// </summary>
        public void UpdateImage()
        {
            this._objPreviewImage = null;
            LoadImage();
        }

        public override string Name
        {
            get { return this._objFavorite.Name; }
            set
            {
                // The old name is read before SetName so the comparison below sees the previous
                // value.
                String sOldValue = this._objFavorite.Name;
                ((PELRIMEXProjectFavorite)this._objFavorite).SetName(value);

                if (value != null && !value.Equals(sOldValue))
                { SaveFavorite(); }

                base.FirePropertyChanged("Name");
            }
        }
    }

    public class ProductFavoriteProxy : FavoriteProxy
    {
        private ModelProduct _objInsertableProduct;

        public ProductFavoriteProxy(PELRIMEXProductFavorite objFavorite) : base(objFavorite)
        {
            // Product favorite names are read-only; the Name setter below ignores writes.
            this._bNameReadOnly = true;

            // Resolves the favorite's product through the cache, then starts the image load at
            // once instead of waiting for PreviewImage to be read.
            this._objInsertableProduct = ServiceCache.GetProduct(objFavorite.Product);
            LoadImage();
        }

        /// <summary>
        /// Reacts only to Thumbnail changes, matched without regard to case, and turns the sender's
        /// new thumbnail into the preview.
        /// </summary>
        private void _objInsertableProduct_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Thumbnail", StringComparison.InvariantCultureIgnoreCase))
            {
                UpdateImage(sender as AModelProductGraphic);
            }
        }

        private void UpdateImage(AModelProductGraphic objGraphic)
        {
            this._objPreviewImage = BinaryImageConverter.ConvertToImageSource(objGraphic.Thumbnail);
            base.FirePropertyChanged("PreviewImage");
        }

        /// <summary>
        /// Uses only the first graphic present, in the order RFA, RVT, DWG3D, DWG2D. The handler is
        /// removed before it is added, so repeated calls leave exactly one subscription;
        /// PreviewImage makes such calls while no image is set. If no graphic exists, nothing
        /// happens and the preview stays null.
        /// </summary>
        public override void LoadImage()
        {
            if (this._objInsertableProduct.HasGraphicRFA)
            {
                this._objInsertableProduct.GraphicRFA.PropertyChanged -= _objInsertableProduct_PropertyChanged;
                this._objInsertableProduct.GraphicRFA.PropertyChanged += _objInsertableProduct_PropertyChanged;
                this._objInsertableProduct.GraphicRFA.CheckThumbnail();
            }
            else if (this._objInsertableProduct.HasGraphicRVT)
            {
                this._objInsertableProduct.GraphicRVT.PropertyChanged -= _objInsertableProduct_PropertyChanged;
                this._objInsertableProduct.GraphicRVT.PropertyChanged += _objInsertableProduct_PropertyChanged;
                this._objInsertableProduct.GraphicRVT.CheckThumbnail();
            }
            else if (this._objInsertableProduct.HasGraphicDWG3D)
            {
                this._objInsertableProduct.GraphicDWG3D.PropertyChanged -= _objInsertableProduct_PropertyChanged;
                this._objInsertableProduct.GraphicDWG3D.PropertyChanged += _objInsertableProduct_PropertyChanged;
                this._objInsertableProduct.GraphicDWG3D.CheckThumbnail();
            }
            else if (this._objInsertableProduct.HasGraphicDWG2D)
            {
                this._objInsertableProduct.GraphicDWG2D.PropertyChanged -= _objInsertableProduct_PropertyChanged;
                this._objInsertableProduct.GraphicDWG2D.PropertyChanged += _objInsertableProduct_PropertyChanged;
                this._objInsertableProduct.GraphicDWG2D.CheckThumbnail();
            }
        }

        public override bool IsEditable()
        {
            return false;
        }

        public override string Name
        {
            get
            {
                return this._objFavorite.Name;
            }
            // Writes are ignored because product favorite names are not editable.
            set { }
        }

        public String AuthorName { get { return _objInsertableProduct.Author.Name; } }
        public String LibraryName { get { return _objInsertableProduct.Library.Name; } }
        public String Description { get { return _objInsertableProduct.Description; } }
    }
}
