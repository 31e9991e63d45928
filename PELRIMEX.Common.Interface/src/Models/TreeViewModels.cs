/*
 * Builds the catalogue tree on the lazy base node. A location holds a root shared-folder node and
 * then one node per author; an author holds its libraries; a library holds its classifications; a
 * classification holds its sub-classifications. Shared folders hold sub-folders and then their
 * saved searches. Each node fills its children on first expansion from the services of its
 * location manager. Products, graphics and the saved searches of a location are read on demand
 * through separate properties rather than as tree children. Edits to shared folders and libraries
 * call the services first and then update the tree collections to match.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Core.Services;

namespace PELRIMEX.Common.Interface.Models
{
    /// <summary>
    /// A location: its shared folders first, then its authors; its saved searches apart.
    /// </summary>
    public class ViewModelLocation : TreeViewItemViewModel
    {
        /// <summary>
        /// Built on first read and then kept; Refresh does not clear it.
        /// </summary>
        private ObservableCollection<ISmartSearch> _lstSmartSearches;

        public ViewModelLocation(ILOCATION objLocation) : base(null, true)
        {
            Location = new ModelLocation(objLocation);
        }

        public ModelLocation Location { get; private set; }
        public string Number { get { return Location.Number; } }
        public string Name { get { return Location.Name; } }
        public string Path { get { return Location.Path; } }
        public bool IsAvailable { get { return Location.IsAvailable; } }
        /// <summary>
        /// Any access other than ReadWrite counts as read-only.
        /// </summary>
        public bool IsReadOnly { get { return Location.Location.Access != LocationAccess.ReadWrite; } }

        public ObservableCollection<ISmartSearch> ChildrenSmartSearches
        {
            get
            {
                if (_lstSmartSearches == null)
                {
                    var lstSearches = new List<ISmartSearch>();
                    // An unavailable location yields an empty collection, which is cached as well,
                    // so the searches are not loaded even if the location later becomes available.
                    if (IsAvailable)
                        Location.Manager.SmartSearchServices.LoadSmartSearches(lstSearches);
                    _lstSmartSearches = new ObservableCollection<ISmartSearch>(lstSearches);
                }
                return _lstSmartSearches;
            }
        }

        protected override void LoadChildren()
        {
            // An unavailable location gets no children. The placeholder is already gone by this
            // point, so expanding again does not retry; only Refresh loads again.
            if (!IsAvailable)
                return;
            // Added before the authors, so the root shared-folder node is the first child of an
            // available location.
            Children.Add(new ViewModelRootSharedFolder(this));
            foreach (var objAuthor in Location.Authors)
                Children.Add(new ViewModelAuthor(this, objAuthor));
        }
    }

    public class ViewModelAuthor : TreeViewItemViewModel
    {
        public ViewModelAuthor(ViewModelLocation objParent, ModelAuthor objAuthor) : base(objParent, true)
        {
            Author = objAuthor;
        }

        public ModelAuthor Author { get; private set; }
        public string Number { get { return Author.Number; } }
        public string Name { get { return Author.Name; } }

        protected override void LoadChildren()
        {
            foreach (var objLibrary in Author.Libraries)
                Children.Add(new ViewModelLibrary(this, objLibrary));
        }

        public void ShowInWindowsExplorer()
        {
            // Starts the folder Libraries\<author number> under the location path as a process,
            // which the shell opens in Explorer.
            Process.Start(System.IO.Path.Combine(Author.Location.Path, "Libraries", Number));
        }
    }

    public class ViewModelLibrary : TreeViewItemViewModel
    {
        public ViewModelLibrary(ViewModelAuthor objParent, ModelLibrary objLibrary) : base(objParent, true)
        {
            Library = objLibrary;
        }

        public ModelLibrary Library { get; private set; }
        public string Number { get { return Library.Number; } }
        public string Name { get { return Library.Name; } }

        protected override void LoadChildren()
        {
            var lstClassifications = new List<IPRODUCT_CLASSIFICATION>();
            Library.Location.Manager.ProductServices.LoadClassifications(lstClassifications, Library.Library);
            // Classifications are ordered by Order, and equal values keep the order the services
            // returned, since OrderBy is stable. The library node is both the parent library and
            // the tree parent of the top-level classifications.
            foreach (var objClassification in lstClassifications.OrderBy(objItem => objItem.Order))
                Children.Add(new ViewModelProductClassification(this, this, objClassification));
        }

        /// <summary>
        /// Deletes the library from its location and from the tree.
        /// </summary>
        public void RemoveLibrary()
        {
            // The service call comes before the two tree removals, so an exception from the
            // services leaves the author list and the tree unchanged.
            Library.Location.Manager.LibraryServices.RemoveLibrary(Library.Library);
            Library.Author.Libraries.Remove(Library);
            Parent.Children.Remove(this);
        }

        public void ShowInWindowsExplorer()
        {
            // Opens the parent directory of the library's common path for the current location.
            Process.Start(Directory.GetParent(ServiceManager.GetCurrentLocationLibraryCommonPath(Library.Library)).FullName);
        }
    }

    /// <summary>
    /// A classification of a library with its sub-classifications and products.
    /// </summary>
    public class ViewModelProductClassification : TreeViewItemViewModel
    {
        /// <summary>
        /// Products are wrapped once on first read; Refresh resets this cache, so the next read
        /// wraps them again.
        /// </summary>
        private List<ModelProduct> _lstProducts;

        public ViewModelProductClassification(ViewModelLibrary objParentLibrary, TreeViewItemViewModel objParent, IPRODUCT_CLASSIFICATION objClassification) : base(objParent, true)
        {
            ParentLibrary = objParentLibrary;
            Classification = objClassification;
        }

        public ViewModelLibrary ParentLibrary { get; private set; }
        public IPRODUCT_CLASSIFICATION Classification { get; private set; }
        public string Number { get { return Classification.Number; } }
        public string Name { get { return Classification.Name; } }

        public IList<ModelProduct> Products
        {
            get
            {
                if (_lstProducts == null)
                {
                    var objLocation = ParentLibrary.Library.Location;
                    // Every product is paired with the location of the parent library.
                    _lstProducts = Classification.Products.Select(objProduct => new ModelProduct(objLocation, objProduct)).ToList();
                }
                return _lstProducts;
            }
        }

        protected override void LoadChildren()
        {
            // Sub-classifications keep the same ParentLibrary, so products at any depth are bound
            // to that library's location.
            foreach (var objChild in Classification.Children.OrderBy(objItem => objItem.Order))
                Children.Add(new ViewModelProductClassification(ParentLibrary, this, objChild));
        }

        public override void Refresh()
        {
            _lstProducts = null;
            base.Refresh();
        }

        /// <summary>
        /// A new ClassificationGraphics is built on each read, so any state the graphics base keeps
        /// per instance starts over on every property call.
        /// </summary>
        private ClassificationGraphics Graphics { get { return new ClassificationGraphics(this); } }
        public List<AModelProductGraphic> GetProductAllGraphics(DisplayGraphicType enumTypes) { return Graphics.GetProductAllGraphics(enumTypes); }
        public List<AModelProductGraphic> ProductEmptyGraphics { get { return Graphics.ProductEmptyGraphics; } }
        public List<AModelProductGraphic> ProductRFAGraphics { get { return Graphics.ProductRFAGraphics; } }
        public List<AModelProductGraphic> ProductRVTGraphics { get { return Graphics.ProductRVTGraphics; } }
        public List<AModelProductGraphic> ProductRevitGraphics { get { return Graphics.ProductRevitGraphics; } }
        public List<AModelProductGraphic> ProductDWG2DGraphics { get { return Graphics.ProductDWG2DGraphics; } }
        public List<AModelProductGraphic> ProductDWG3DGraphics { get { return Graphics.ProductDWG3DGraphics; } }
        public List<AModelProductGraphic> ProductDWG2D3DGraphics { get { return Graphics.ProductDWG2D3DGraphics; } }
        public List<AModelProductGraphic> ProductTypicalGraphics { get { return Graphics.ProductTypicalGraphics; } }

        private class ClassificationGraphics : AModelGraphicsSource
        {
            private readonly ViewModelProductClassification _objOwner;
            public ClassificationGraphics(ViewModelProductClassification objOwner) { _objOwner = objOwner; }
            protected override ModelLocation GraphicsLocation { get { return _objOwner.ParentLibrary.Library.Location; } }
            protected override IEnumerable<ILIBRARY_ITEM> LoadGraphicItems()
            {
                // Graphic items are the classification's products followed by its typicals, all as
                // library items.
                return _objOwner.Classification.Products.Cast<ILIBRARY_ITEM>().Concat(_objOwner.Classification.Typicals);
            }
        }
    }

    /// <summary>
    /// The shared folders of a location.
    /// </summary>
    public class ViewModelRootSharedFolder : TreeViewItemViewModel
    {
        public ViewModelRootSharedFolder(ViewModelLocation objParent) : base(objParent, true)
        {
            ParentLocation = objParent;
        }

        public ViewModelLocation ParentLocation { get; private set; }

        protected override void LoadChildren()
        {
            var lstFolders = new List<ISharedFolder>();
            ParentLocation.Location.Manager.SharedFolderServices.LoadVisibleRootFolders(lstFolders);
            foreach (var objFolder in lstFolders)
                Children.Add(new ViewModelSharedFolder(this, objFolder));
        }

        public ViewModelSharedFolder AddNewSharedFolder(string sName = "New folder")
        {
            // A null result means no folder was created, and the tree is left as it was.
            var objFolder = ParentLocation.Location.Manager.SharedFolderServices.CreateNewSharedFolder(sName);
            if (objFolder == null)
                return null;
            var objViewModel = new ViewModelSharedFolder(this, objFolder);
            Children.Add(objViewModel);
            return objViewModel;
        }
    }

    public class ViewModelSharedFolder : TreeViewItemViewModel
    {
        private bool _bIsEditing;

        public ViewModelSharedFolder(TreeViewItemViewModel objParent, ISharedFolder objSharedFolder) : base(objParent, true)
        {
            // The cast requires the services to hand back ModelSharedFolder instances; any other
            // ISharedFolder throws InvalidCastException.
            SharedFolder = (ModelSharedFolder)objSharedFolder;
        }

        public ModelSharedFolder SharedFolder { get; private set; }
        public string Number { get { return SharedFolder.Number; } }

        /// <summary>
        /// Renaming saves the folder and ends the editing.
        /// </summary>
        public string Name
        {
            get { return SharedFolder.Name; }
            set
            {
                SharedFolder.Name = value;
                // The renamed folder is saved through the services of its own location before
                // editing ends.
                Services.Post(SharedFolder);
                IsEditing = false;
                FirePropertyChanged("Name");
            }
        }

        public void Rename()
        {
            IsEditing = true;
        }

        public void RemoveSharedFolder()
        {
            Services.RemoveFolder(SharedFolder);
            Parent.Children.Remove(this);
        }

        /// <summary>
        /// Adds the graphics' products (or typicals) to the folder.
        /// </summary>
        public void AddItemLibrary(IList<AModelProductGraphic> lstGraphics)
        {
            foreach (var objGraphic in lstGraphics)
            {
                var objTypical = objGraphic as ModelProductGraphicTypical;
                // A typical graphic adds its library typical; any other graphic adds the library
                // item of the product that owns it.
                Services.AddItem(SharedFolder, objTypical != null ? (ILIBRARY_ITEM)objTypical.ModelLibraryTypical : objGraphic.ProductOwner.LibraryItem);
            }
        }

        public void CopySmartSearch(ISmartSearch objSmartSearch)
        {
            var objCopy = Services.CopySearchToFolder(SharedFolder, objSmartSearch);
            // While the folder is still unexpanded, the copy is only stored, because the first
            // expansion loads it with the other searches. Adding it to Children now would also
            // make HasDummyChild false, so the placeholder would never be replaced.
            if (objCopy != null && !HasDummyChild)
                Children.Add(new ViewModelSharedSmartSearch(this, objCopy));
        }

        /// <summary>
        /// Saves an edited shared search: the old one leaves the folder and the edited one is stored in its place.
        /// </summary>
        public void PostSharedSmartSearch(ViewModelSharedSmartSearch objOld, ISmartSearch objEdited)
        {
            // The old search is removed first. If the copy then returns null, the search is gone
            // from both the folder and the tree; otherwise the new node goes to the end of the
            // children.
            RemoveSmartSearch(objOld);
            CopySmartSearch(objEdited);
        }

        public void MoveSmartSearch(ISharedSmartSearch objSmartSearch, ISharedFolder objSource, ISharedFolder objDestination)
        {
            // Only the services are called; no tree node is updated here.
            Services.MoveSearch(objSmartSearch, objSource, objDestination);
        }

        public void RemoveSmartSearch(ViewModelSharedSmartSearch objSmartSearch)
        {
            Services.RemoveSearch(SharedFolder, objSmartSearch.SharedSmartSearch);
            Children.Remove(objSmartSearch);
        }

        public bool IsEditing
        {
            get { return _bIsEditing; }
            set { _bIsEditing = value; FirePropertyChanged("IsEditing"); }
        }

        private SharedFolderServices Services
        {
            // Looked up on each use from the manager of the folder's own location.
            get { return ServiceManager.Current.GetManager(SharedFolder.Location).SharedFolderServices; }
        }

        /// <summary>
        /// Sub-folders are added before saved searches, so after a load the folders come first.
        /// </summary>
        protected override void LoadChildren()
        {
            var lstFolders = new List<ISharedFolder>();
            Services.LoadSubFolders(lstFolders, SharedFolder);
            foreach (var objFolder in lstFolders)
                Children.Add(new ViewModelSharedFolder(this, objFolder));
            var lstSearches = new List<ISharedSmartSearch>();
            Services.LoadFolderSearches(SharedFolder, lstSearches);
            foreach (var objSearch in lstSearches)
                Children.Add(new ViewModelSharedSmartSearch(this, objSearch));
        }

        public ViewModelSharedFolder AddNewSharedFolder(string sName = "New folder")
        {
            var objFolder = Services.CreateNewSharedFolder(sName, SharedFolder);
            if (objFolder == null)
                return null;
            // Expanding first loads the existing children and removes the placeholder. The new
            // node is then added after them, and HasDummyChild stays correct.
            IsExpanded = true;
            var objViewModel = new ViewModelSharedFolder(this, objFolder);
            Children.Add(objViewModel);
            return objViewModel;
        }
    }

    public class ViewModelSharedSmartSearch : TreeViewItemViewModel
    {
        /// <summary>
        /// Built without lazy loading, so a search node has no placeholder and no children.
        /// </summary>
        public ViewModelSharedSmartSearch(ViewModelSharedFolder objParent, ISharedSmartSearch objSharedSmartSearch) : base(objParent, false)
        {
            SharedSmartSearch = objSharedSmartSearch;
        }

        public ISharedSmartSearch SharedSmartSearch { get; private set; }
        public string Number { get { return SharedSmartSearch.Number; } }
        public string Name { get { return SharedSmartSearch.Name; } }
        public ILOCATION Location { get { return SharedSmartSearch.Location; } }
        public ISearch Search { get { return SharedSmartSearch.Search; } }
    }
}
