/*
 * Models one selectable group of products inside a project typical, keeping in a new list the
 * result of PELRIMEXProduct.Clone for each product passed in. Changing IsUsed pushes the group
 * into the owner's project or takes it out again, through the owner's AddProduct or RemoveProduct,
 * and then raises a change notification. The display properties all read the first product, so the
 * group must hold at least one product. A non-optional item stands for the main part, and its
 * PartNumber carries a resource prefix.
 */
using System.Collections.Generic;
using PELRIMEX.IO.File.Data;

namespace PELRIMEX.Common.Interface.Models
{
    public class ModelLibraryTypicalItem : AModelAncestor
    {
        #region Private members

        private ModelProjectTypical _objOwner;
        private List<PELRIMEXProduct> _lstProducts;
        private bool _bIsUsed;
        private bool _bIsOptional;

        #endregion
        #region Constructors

        /// <summary>
        /// This overload always makes the item optional. The caller's collection itself is not
        /// kept, only the results of Clone, in a list owned by the item.
        /// </summary>
        public ModelLibraryTypicalItem(ModelProjectTypical objOwner, ICollection<PELRIMEXProduct> lstProducts, bool bIsUsed)
        {
            _objOwner = objOwner;
            _lstProducts = new List<PELRIMEXProduct>();
            foreach (PELRIMEXProduct objProduct in lstProducts)
            {
                _lstProducts.Add(PELRIMEXProduct.Clone(objProduct));
            }
            _bIsUsed = bIsUsed;
            _bIsOptional = true;
        }

        public ModelLibraryTypicalItem(ModelProjectTypical objOwner, ICollection<PELRIMEXProduct> lstProducts, bool bIsUsed, bool bIsOptional)
        {
            _objOwner = objOwner;
            _lstProducts = new List<PELRIMEXProduct>();
            foreach (PELRIMEXProduct objProduct in lstProducts)
            {
                _lstProducts.Add(PELRIMEXProduct.Clone(objProduct));
            }
            _bIsUsed = bIsUsed;
            _bIsOptional = bIsOptional;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Setting the current value again does nothing, so the owner never gets the same products
        /// added or removed twice in a row. The owner receives this item's own product list, and
        /// its RemoveProduct works by handle.
        /// </summary>
        private void SetIsUsed(bool bValue)
        {
            if (_bIsUsed == bValue)
            {
                return;
            }

            _bIsUsed = bValue;
            if (bValue)
            {
                _objOwner.AddProduct(_lstProducts);
            }
            else
            {
                _objOwner.RemoveProduct(_lstProducts);
            }
            FirePropertyChanged("IsUsed");
        }

        public bool IsUsed
        {
            get { return _bIsUsed; }
            set
            {
                SetIsUsed(value);
            }
        }

        public bool IsOptional
        {
            get
            {
                return _bIsOptional;
            }
        }

        public string PartNumber
        {
            get
            {
                // Only the main part, built with bIsOptional false, gets the prefix; optional
                // items show the bare Id.
                return _bIsOptional ? _lstProducts[0].Id : Properties.Resources.ModelLibraryTypicalItem_MainPrefix + _lstProducts[0].Id;
            }
        }
        public ICollection<PELRIMEXProduct> Products
        {
            get { return _lstProducts; }
        }

        public string AuthorName
        {
            get
            {
                return _lstProducts[0].Author.Name;
            }
        }
        public string LibraryName
        {
            get
            {
                return _lstProducts[0].Library.Name;
            }
        }
        /// <summary>
        /// This is the size of the group. For example, three products sharing author, library and
        /// id give 3.
        /// </summary>
        public int UseCount
        {
            get
            {
                return _lstProducts.Count;
            }
        }

        #endregion Public properties
    }
}
