/*
 * Pairs one product of the selection with the handles it is placed at and the typicals that hold
 * it, and lets the user narrow those typicals and pick one. The constructor records the first
 * handle and fills two lists once through SearchTypicals, each from the location's library
 * services and then the local services: typicals holding the product, and typicals holding it as
 * main product. AvailableTypicals is rebuilt on each read from the list chosen by
 * SearchOnlyMainItem and filtered by the search text, so both setters announce a change to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Services;
using PELRIMEX.IO.File.Data;

namespace PELRIMEX.Common.Interface.Models
{
    /// <summary>
    /// A product of the selection (with every handle placed of it), the library and local typicals
    /// that hold it, filtered by main item and search text, and the typical chosen for it.
    /// </summary>
    public class ModelProductXTypical : NotifyPropertyChangedBase
    {
        private readonly List<string> _lstHandles = new List<string>();
        private readonly List<ITypical> _lstTypicals;
        private readonly List<ITypical> _lstMainTypicals;
        private bool _bSearchOnlyMainItem;
        /// <summary>
        /// Never null, since the setter maps null to empty; empty text turns the filter off.
        /// </summary>
        private string _sSearchCriteria = string.Empty;

        public ModelProductXTypical(string sHandle, ModelProduct objProduct) : this(sHandle, objProduct, null) { }

        public ModelProductXTypical(string sHandle, ModelProduct objProduct, string sTypicalNumber)
        {
            Product = objProduct;
            _lstHandles.Add(sHandle);
            _lstTypicals = SearchTypicals(false);
            _lstMainTypicals = SearchTypicals(true);
            // The number is looked up in the full list, not the main-item list; a number with no
            // match leaves SelectedTypical null.
            if (sTypicalNumber != null)
                SelectedTypical = _lstTypicals.FirstOrDefault(t => t.Number == sTypicalNumber);
        }

        public ModelProduct Product { get; private set; }

        public ITypical SelectedTypical { get; private set; }

        public bool SearchOnlyMainItem
        {
            get { return _bSearchOnlyMainItem; }
            set { _bSearchOnlyMainItem = value; FirePropertyChanged("AvailableTypicals"); }
        }

        public string AvailableTypicalsSearchCriteria
        {
            get { return _sSearchCriteria; }
            set { _sSearchCriteria = value ?? string.Empty; FirePropertyChanged("AvailableTypicals"); }
        }

        public IList<ITypical> AvailableTypicals
        {
            get
            {
                // Example: with the text "pan", a typical stays when its name, number or
                // description contains "pan" in any case. The result is a new list on every read,
                // so changing it does not change the model.
                return (_bSearchOnlyMainItem ? _lstMainTypicals : _lstTypicals)
                    .Where(t => _sSearchCriteria.Length == 0 || Contains(t.Name) || Contains(t.Number) || Contains(t.Description)).ToList();
            }
        }

        public void SetTypical(ITypical objTypical)
        {
            SelectedTypical = objTypical;
            FirePropertyChanged("SelectedTypical");
        }

        public void AddHandle(string sHandle)
        {
            if (!HasHandle(sHandle))
                _lstHandles.Add(sHandle);
        }

        public bool HasHandle(string sHandle)
        {
            return _lstHandles.Contains(sHandle);
        }

        public bool EqualsProduct(PELRIMEXProduct objProduct)
        {
            return string.Equals(objProduct.LibraryId, Product.LibraryNumber, StringComparison.InvariantCultureIgnoreCase)
                && string.Equals(objProduct.Id, Product.PartNumber, StringComparison.InvariantCultureIgnoreCase);
        }

        public override string ToString()
        {
            // Example: a product at three handles with no typical chosen gives "<description> (3)
            // - -".
            return string.Format("{0} ({1}) - {2}", Product.Description, _lstHandles.Count, SelectedTypical == null ? "-" : SelectedTypical.Name);
        }

        private bool Contains(string sText)
        {
            // Null fields never match. Empty criteria would match every non-null field, but
            // AvailableTypicals handles empty criteria before calling this.
            return sText != null && sText.IndexOf(_sSearchCriteria, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        private List<ITypical> SearchTypicals(bool bMainOnly)
        {
            var lstTypicals = new List<ITypical>();
            // Library typicals come from the product's own location manager and local ones from
            // the current service manager; both append into one list, library results first.
            var objLibraryServices = Product.Location.Manager.LibraryTypicalServices;
            var objLocalServices = ServiceManager.Current.LocalTypicalServices;
            if (bMainOnly)
            {
                objLibraryServices.SearchTypicalsByMainProduct(lstTypicals, Product.Product);
                objLocalServices.SearchTypicalsByMainProduct(lstTypicals, Product.Product);
            }
            else
            {
                objLibraryServices.SearchTypicalsByProduct(lstTypicals, Product.Product);
                objLocalServices.SearchTypicalsByProduct(lstTypicals, Product.Product);
            }
            return lstTypicals;
        }
    }
}
