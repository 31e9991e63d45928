using System.Collections.Generic;
using System.Linq;
using PELRIMEX.Core.Entities;
using PELRIMEX.IO.File.Util;

namespace PELRIMEX.IO.File.Data
{
    /// <summary>
    /// The content of a .pelrimex file: placed products and typicals with the layers, phases,
    /// groups, views and units they refer to.
    /// </summary>
    public class PELRIMEXProject : IProject
    {
        private List<PELRIMEXProjectLayer> _lstLayers = new List<PELRIMEXProjectLayer>();
        private List<PELRIMEXProjectPhase> _lstPhases = new List<PELRIMEXProjectPhase>();
        private List<PELRIMEXProjectGroup> _lstGroups = new List<PELRIMEXProjectGroup>();
        private List<PELRIMEXProjectView> _lstViews = new List<PELRIMEXProjectView>();
        private List<PELRIMEXTypical> _lstTypicals = new List<PELRIMEXTypical>();

        public PELRIMEXProject()
        {
            Products = new List<PELRIMEXProduct>();
            LengthUnit = new PELRIMEXLengthUnit();
            AngleUnit = new PELRIMEXAngleUnit();
        }

        public string Name { get; set; }
        public string Number { get; set; }
        public string Description { get; set; }
        public string MainPartNumber { get; set; }
        public string MainPartNumberHandle { get; set; }
        public string MainPartNumberLibrary { get; set; }
        public string MainPartNumberAuthor { get; set; }
        public string Version { get; set; }
        public PELRIMEXLengthUnit LengthUnit { get; set; }
        public PELRIMEXAngleUnit AngleUnit { get; set; }
        public bool RespectLevelsAndElevations { get; set; }

        /// <summary>
        /// The file the project was read from or is to be written to.
        /// </summary>
        public string Filename { get; set; }
        public List<PELRIMEXProduct> Products { get; private set; }

        public bool AddLayer(PELRIMEXProjectLayer objLayer) { return Add(_lstLayers, objLayer); }
        public bool AddPhase(PELRIMEXProjectPhase objPhase) { return Add(_lstPhases, objPhase); }
        public bool AddGroup(PELRIMEXProjectGroup objGroup) { return Add(_lstGroups, objGroup); }

        public bool AddView(PELRIMEXProjectView objView)
        {
            if (!AddViewWithOriginalProject(objView)) return false;
            objView.Project = this;
            return true;
        }

        /// <summary>
        /// Adds the view but leaves it pointing at the project it came from.
        /// </summary>
        public bool AddViewWithOriginalProject(PELRIMEXProjectView objView)
        {
            return Add(_lstViews, objView);
        }

        public bool AddTypical(PELRIMEXTypical objTypical) { return Add(_lstTypicals, objTypical); }
        public bool AddProduct(PELRIMEXProduct objProduct) { return Add(Products, objProduct); }

        public void AddProducts(IEnumerable<PELRIMEXProduct> lstProducts) { foreach (PELRIMEXProduct objProduct in lstProducts) AddProduct(objProduct); }
        public void AddTypicals(IEnumerable<PELRIMEXTypical> lstTypicals) { foreach (PELRIMEXTypical objTypical in lstTypicals) AddTypical(objTypical); }
        public bool RemoveProduct(PELRIMEXProduct objProduct) { return Products.Remove(objProduct); }
        public bool RemoveProduct(string sHandle) { return Products.Remove(FindByHandle(sHandle)); }
        public void ClearProducts() { Products.Clear(); }
        public void ClearViews() { _lstViews.Clear(); }

        public PELRIMEXProduct FindByHandle(string sHandle)
        {
            return Products.FirstOrDefault(o => string.Equals(o.Handle, sHandle, System.StringComparison.InvariantCultureIgnoreCase));
        }

        public bool HasProduct(string sHandle) { return FindByHandle(sHandle) != null; }
        public PELRIMEXProduct FindProduct(string sId) { return Products.FirstOrDefault(o => string.Equals(o.Id, sId, System.StringComparison.InvariantCultureIgnoreCase)); }

        /// <summary>
        /// How many times the product (same part number, library, author and finish) is placed.
        /// </summary>
        public int GetProductCount(PELRIMEXProduct objProduct)
        {
            return Products.Count(o => ProductKey(o) == ProductKey(objProduct));
        }

        public PELRIMEXProjectLayer[] GetLayers() { return _lstLayers.ToArray(); }
        public PELRIMEXProjectPhase[] GetPhases() { return _lstPhases.ToArray(); }
        public PELRIMEXProjectGroup[] GetGroups() { return _lstGroups.ToArray(); }
        public PELRIMEXProjectView[] GetViews() { return _lstViews.ToArray(); }
        public PELRIMEXTypical[] GetTypicals() { return _lstTypicals.ToArray(); }
        public PELRIMEXProduct[] GetProducts() { return Products.ToArray(); }
        public IProjectItem[] GetItems() { return Products.ToArray(); }

        /// <summary>
        /// The libraries the products come from, each once.
        /// </summary>
        public PELRIMEXLibrary[] GetUsedLibraries()
        {
            return Products.Select(o => o.Library).Distinct().ToArray();
        }

        /// <summary>
        /// The given products gathered by product (part number, library, author and finish).
        /// </summary>
        public PELRIMEXProductGroup[] GetProductsGroup(PELRIMEXProduct[] arrProducts)
        {
            return arrProducts.GroupBy(ProductKey)
                .Select(g => new PELRIMEXProductGroup(g.ToArray())).ToArray();
        }

        /// <summary>
        /// A deep copy: products, views and the rest are copies, not shared.
        /// </summary>
        public static PELRIMEXProject Clone(PELRIMEXProject objProject)
        {
            PELRIMEXProject objClone = (PELRIMEXProject)objProject.MemberwiseClone();
            objClone.Products = objProject.Products.Select(o => PELRIMEXProduct.Clone(o)).ToList();
            objClone.LengthUnit = objProject.LengthUnit == null ? null : objProject.LengthUnit.Clone();
            objClone.AngleUnit = objProject.AngleUnit == null ? null : objProject.AngleUnit.Clone();
            objClone._lstLayers = new List<PELRIMEXProjectLayer>(objProject._lstLayers);
            objClone._lstPhases = new List<PELRIMEXProjectPhase>(objProject._lstPhases);
            objClone._lstGroups = new List<PELRIMEXProjectGroup>(objProject._lstGroups);
            objClone._lstTypicals = new List<PELRIMEXTypical>(objProject._lstTypicals);
            objClone._lstViews = objProject._lstViews.Select(o => PELRIMEXProjectView.Clone(o)).ToList();
            return objClone;
        }

        public override string ToString() { return Name; }

        private static string ProductKey(PELRIMEXProduct objProduct)
        {
            return string.Join("|", objProduct.Id, objProduct.LibraryId, objProduct.AuthorId, objProduct.OptionsNumber).ToLowerInvariant();
        }

        private static bool Add<T>(List<T> lstItems, T objItem) where T : class
        {
            if (objItem == null) return false;
            lstItems.Add(objItem);
            return true;
        }
    }
}
