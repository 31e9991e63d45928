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
        public bool IsReadOnly { get { return Location.Location.Access != LocationAccess.ReadWrite; } }

        public ObservableCollection<ISmartSearch> ChildrenSmartSearches
        {
            get
            {
                if (_lstSmartSearches == null)
                {
                    var lstSearches = new List<ISmartSearch>();
                    if (IsAvailable)
                        Location.Manager.SmartSearchServices.LoadSmartSearches(lstSearches);
                    _lstSmartSearches = new ObservableCollection<ISmartSearch>(lstSearches);
                }
                return _lstSmartSearches;
            }
        }

        protected override void LoadChildren()
        {
            if (!IsAvailable)
                return;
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
            foreach (var objClassification in lstClassifications.OrderBy(objItem => objItem.Order))
                Children.Add(new ViewModelProductClassification(this, this, objClassification));
        }

        public void ShowInWindowsExplorer()
        {
            Process.Start(Directory.GetParent(ServiceManager.GetCurrentLocationLibraryCommonPath(Library.Library)).FullName);
        }
    }

    /// <summary>
    /// A classification of a library with its sub-classifications and products.
    /// </summary>
    public class ViewModelProductClassification : TreeViewItemViewModel
    {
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
                    _lstProducts = Classification.Products.Select(objProduct => new ModelProduct(objLocation, objProduct)).ToList();
                }
                return _lstProducts;
            }
        }

        protected override void LoadChildren()
        {
            foreach (var objChild in Classification.Children.OrderBy(objItem => objItem.Order))
                Children.Add(new ViewModelProductClassification(ParentLibrary, this, objChild));
        }

        public override void Refresh()
        {
            _lstProducts = null;
            base.Refresh();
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

        public ViewModelSharedFolder AddNewSharedFolder(string sName)
        {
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
            SharedFolder = objSharedFolder;
        }

        public ISharedFolder SharedFolder { get; private set; }
        public string Number { get { return SharedFolder.Number; } }
        public string Name { get { return SharedFolder.Name; } }

        public bool IsEditing
        {
            get { return _bIsEditing; }
            set { _bIsEditing = value; FirePropertyChanged("IsEditing"); }
        }

        private SharedFolderServices Services
        {
            get { return ServiceManager.Current.GetManager(SharedFolder.Location).SharedFolderServices; }
        }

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

        public ViewModelSharedFolder AddNewSharedFolder(string sName)
        {
            var objFolder = Services.CreateNewSharedFolder(sName, SharedFolder);
            if (objFolder == null)
                return null;
            IsExpanded = true;
            var objViewModel = new ViewModelSharedFolder(this, objFolder);
            Children.Add(objViewModel);
            return objViewModel;
        }
    }

    public class ViewModelSharedSmartSearch : TreeViewItemViewModel
    {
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
