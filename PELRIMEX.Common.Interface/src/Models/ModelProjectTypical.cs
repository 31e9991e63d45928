/*
 * Builds the editable model of a typical placed in a project. It starts from a clone of the stored
 * project and finds a reference typical, from the library, the local typicals or the stored copy,
 * to learn every product the typical can hold. It groups those products into
 * ModelLibraryTypicalItem entries, each marked used when the stored project already holds matching
 * products. It then replaces the project with a clone of the reference, carries over option fields
 * by handle and removes the products of unused groups. Afterwards, each item adds or removes its
 * products through AddProduct or RemoveProduct when its IsUsed changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Documents;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities;
using PELRIMEX.IO.File.Data;

namespace PELRIMEX.Common.Interface.Models
{
    public class ModelProjectTypical : AModelAncestor
    {
        #region Private members

        private string _sHandle;
        private string _sAuthorNumber;
        private string _sLibraryNumber;
        private PELRIMEX.IO.File.Data.PELRIMEXProject _objProject;
        private ObservableCollection<ModelLibraryTypicalItem> _lstItems;
        #endregion

        #region Constructors

        public ModelProjectTypical(string sHandle, LibraryTypicalMainInfo objTypicalKey)
        {
            Initialize(sHandle, objTypicalKey, true);
        }

        /// <summary>
        /// When bInitializeAttributes is false, _lstItems stays null, so Items returns null, and
        /// the project is only the clone of objTypicalKey.Project.
        /// </summary>
        public ModelProjectTypical(string sHandle, LibraryTypicalMainInfo objTypicalKey, bool bInitializeAttributes)
        {
            Initialize(sHandle, objTypicalKey, bInitializeAttributes);
        }

        private void Initialize(string sHandle, LibraryTypicalMainInfo objTypicalKey, bool bInitializeAttributes)
        {
            _sHandle = sHandle;
            _sAuthorNumber = objTypicalKey.AuthorNumber;
            _sLibraryNumber = objTypicalKey.LibraryNumber;

            _objProject = PELRIMEXProject.Clone(objTypicalKey.Project);

            if (bInitializeAttributes)
            {
                InitializeAttributes();
            }
        }

        /// <summary>
        /// The order matters: items are matched against the stored project while _objProject still
        /// holds it, and only then is _objProject replaced by the reference.
        /// </summary>
        private void InitializeAttributes()
        {
            _lstItems = new ObservableCollection<ModelLibraryTypicalItem>();

            // Search for the original typical/library typical
            PELRIMEXProject objBaseProject = SearchOriginalProject();
            if (null == objBaseProject)
            {
                // It is not in the local nor the library => Use the typical from the backup project file
                objBaseProject = PELRIMEXProject.Clone(_objProject);

                // A local typical with the same number is used in preference to the stored copy,
                // but only if both the typical and its project are found.
                ModelLocalTypical objLocalTypical = ServiceTypical.GetLocalTypical(objBaseProject.Number);
                if(null != objLocalTypical)
                {
                    PELRIMEXProject objLocalTypicalProject = ServiceTypical.GetProject(objLocalTypical);
                    if (null != objLocalTypicalProject)
                    {
                        objBaseProject = objLocalTypicalProject;
                    }
                }
            }

            // List the different products handled by this typical
            var objGroupProducts = GroupSimilarProducts(objBaseProject);

            // Each group of products with the same author, library and id becomes one item.
            foreach (List<PELRIMEXProduct> lstProduct in objGroupProducts.Values)
            {
                PELRIMEXProduct objProduct = lstProduct[0];

                // do not take care of the option/variation (PM is optional object and not part of the project properly speaking...)
                List<PELRIMEXProduct> lstProductFound;
                // When a main part exists, the product with the main part handle is left out of
                // the match, so the main part alone never marks a group as used.
                if (!string.IsNullOrEmpty(objBaseProject.MainPartNumberHandle))
                {
                    lstProductFound =
                        _objProject.GetProducts()
                            .Where(
                                objItem =>
                                objItem.AuthorId.Equals(objProduct.AuthorId, StringComparison.InvariantCultureIgnoreCase) &&
                                objItem.LibraryId.Equals(objProduct.LibraryId, StringComparison.InvariantCultureIgnoreCase) &&
                                objItem.Id.Equals(objProduct.Id, StringComparison.InvariantCultureIgnoreCase) &&
                                !objBaseProject.MainPartNumberHandle.Equals(objItem.Handle, StringComparison.InvariantCultureIgnoreCase)).ToList();
                    // A single remaining match that carries the main part's author, library and
                    // part number is treated as no match, so that group starts unused.
                    if (lstProductFound.Count == 1 &&
                        lstProductFound[0].AuthorId.Equals(objBaseProject.MainPartNumberAuthor, StringComparison.InvariantCultureIgnoreCase) &&
                        lstProductFound[0].LibraryId.Equals(objBaseProject.MainPartNumberLibrary, StringComparison.InvariantCultureIgnoreCase) &&
                        lstProductFound[0].ProductPartNumber.Equals(objBaseProject.MainPartNumber, StringComparison.InvariantCultureIgnoreCase))
                    {
                        lstProductFound.Clear();
                    }
                }
                else
                {
                    // With no main part, any stored product with the same author, library and id,
                    // compared case-insensitively, counts as a match.
                    lstProductFound =
                        _objProject.GetProducts()
                            .Where(
                                objItem =>
                                objItem.AuthorId.Equals(objProduct.AuthorId, StringComparison.InvariantCultureIgnoreCase) &&
                                objItem.LibraryId.Equals(objProduct.LibraryId, StringComparison.InvariantCultureIgnoreCase) &&
                                objItem.Id.Equals(objProduct.Id, StringComparison.InvariantCultureIgnoreCase)).ToList();
                }

                // The item is marked used if at least one matching product was found in the stored
                // project.
                _lstItems.Add(new ModelLibraryTypicalItem(this, lstProduct, lstProductFound.Count > 0));
            }

            //Add the main part
            if (!string.IsNullOrEmpty(objBaseProject.MainPartNumberHandle))
            {
                // The main part is inserted at index 0 as a used, non-optional item. It is added
                // only if a reference product carries the main part handle.
                PELRIMEXProduct objProduct = objBaseProject.Products.FirstOrDefault(objItem => objItem.Handle.Equals(objBaseProject.MainPartNumberHandle, StringComparison.InvariantCultureIgnoreCase));
                if (null != objProduct)
                {
                    var objLstProduct = new List<PELRIMEXProduct>();
                    objLstProduct.Add(objProduct);
                    _lstItems.Insert(0, new ModelLibraryTypicalItem(this, objLstProduct, true, false));
                }
            }

            // Update the project with all the possible product
            PELRIMEXProject objActualProject = _objProject;
            // The project now holds every reference product. The earlier project is kept in
            // objActualProject only to copy option fields from it.
            _objProject = PELRIMEXProject.Clone(objBaseProject);

            // If there was already an project, do some copy from the previous
            if (null != objActualProject)
            {
                // Products are keyed by handle; if two share a handle, the later one wins.
                var dctActualProduct = new Dictionary<string, PELRIMEXProduct>();
                foreach (PELRIMEXProduct objActualProduct in objActualProject.GetItems())
                {
                    dctActualProduct[objActualProduct.Handle] = objActualProduct;
                }

                // Update the new product fields for items only
                foreach (PELRIMEXProduct objNewProduct in _objProject.GetItems())
                {
                    if (dctActualProduct.ContainsKey(objNewProduct.Handle))
                    {
                        PELRIMEXProduct objActualProduct = dctActualProduct[objNewProduct.Handle];
                        objNewProduct.OptionsNumber = objActualProduct.OptionsNumber;
                        objNewProduct.OptionsDescription = objActualProduct.OptionsDescription;
                    }
                }
            }

            // Products of unused groups are removed by handle from the new project. This must run
            // after the replacement, because the reference holds every possible product.
            foreach (ModelLibraryTypicalItem objItem in _lstItems)
            {
                if (!objItem.IsUsed)
                {
                    RemoveProduct(objItem.Products);
                }
            }
        }

        /// <summary>
        /// Groups products under the key "author_library_id". For example, two products with author
        /// 1, library 2 and id X share the key "1_2_X". For the main part's key, a group holding
        /// only the main part is dropped. In a larger group, only the entry with the main part
        /// handle is taken out, and its siblings stay listed.
        /// </summary>
        private Dictionary<string, List<PELRIMEXProduct>> GroupSimilarProducts(PELRIMEXProject objBaseProject)
        {
            var dctResult = new Dictionary<string, List<PELRIMEXProduct>>();

            foreach (PELRIMEXProduct objProduct in objBaseProject.Products)
            {
                string sPartNumberKey = string.Format("{0}_{1}_{2}", objProduct.AuthorId, objProduct.LibraryId, objProduct.Id);

                if (dctResult.ContainsKey(sPartNumberKey))
                {
                    dctResult[sPartNumberKey].Add(objProduct);
                }
                else
                {
                    var lstTemp = new List<PELRIMEXProduct>();
                    lstTemp.Add(objProduct);
                    dctResult[sPartNumberKey] = lstTemp;
                }
            }

            // Unselect the main product is useless and take some place
            if (!string.IsNullOrEmpty(objBaseProject.MainPartNumberHandle))
            {
                string sPartNumberKey = string.Format("{0}_{1}_{2}", objBaseProject.MainPartNumberAuthor, objBaseProject.MainPartNumberLibrary, objBaseProject.MainPartNumber);

                if (dctResult.ContainsKey(sPartNumberKey))
                {
                    List<PELRIMEXProduct> lstDupplicated = dctResult[sPartNumberKey];
                    if (lstDupplicated.Count == 1)
                    {
                        dctResult.Remove(sPartNumberKey);
                    }
                    else
                    {
                        for (int i = 0; i < lstDupplicated.Count; ++i)
                        {
                            PELRIMEXProduct objProduct = lstDupplicated[i];
                            if (objBaseProject.MainPartNumberHandle.Equals(objProduct.Handle, StringComparison.InvariantCultureIgnoreCase))
                            {
                                lstDupplicated.Remove(objProduct);
                                break;
                            }
                        }
                    }
                }
            }

            return dctResult;
        }

        /// <summary>
        /// Looks up a library typical when both numbers are set, and a local typical by project
        /// number otherwise. It returns null when nothing is found, or when the found Project is
        /// not a PELRIMEXProject.
        /// </summary>
        private PELRIMEXProject SearchOriginalProject()
        {
            if (!string.IsNullOrEmpty(_sAuthorNumber) && !string.IsNullOrEmpty(_sLibraryNumber))
            {
                ModelLibraryTypical objModelLibraryTypical = ServiceTypical.GetLibraryTypical(_objProject.Number, _sLibraryNumber, _sAuthorNumber);
                if (null != objModelLibraryTypical)
                {
                    return objModelLibraryTypical.Project as PELRIMEXProject;
                }
            }
            else
            {
                ModelLocalTypical objModelLocalTypical = ServiceTypical.GetLocalTypical(_objProject.Number);
                if (null != objModelLocalTypical)
                {
                    return objModelLocalTypical.Project as PELRIMEXProject;
                }
            }

            return null;
        }

        #endregion Constructors

        #region Public members

        /// <summary>
        /// Creates a product with a new GUID string from the model's part number, library and
        /// author, adds it to the project and lists it as a new used, optional item.
        /// </summary>
        public void AddProduct(ModelProduct objModelProduct)
        {
            var objProduct = new PELRIMEXProduct(objModelProduct.PartNumber, Guid.NewGuid().ToString(), objModelProduct.Library.Number, objModelProduct.Author.Number);
            objProduct.Author.Name = objModelProduct.Author.Name;
            objProduct.Library.Name = objModelProduct.Library.Name;
            objProduct.Description = objModelProduct.Description;
            _objProject.AddProduct(objProduct);

            var lstProduct = new List<PELRIMEXProduct>();
            lstProduct.Add(objProduct);

            var objItem = new ModelLibraryTypicalItem(this, lstProduct, true, true);

            _lstItems.Add(objItem);

            FirePropertyChanged("Items");
        }

        /// <summary>
        /// Adds each product as given, with no check for duplicates and no property notification.
        /// </summary>
        public void AddProduct(ICollection<PELRIMEXProduct> lstProducts)
        {
            foreach (PELRIMEXProduct objProduct in lstProducts)
            {
                _objProject.AddProduct(objProduct);
            }
        }

        /// <summary>
        /// Removal is by handle, so any product with the same handle as a listed one is removed
        /// from the project.
        /// </summary>
        public void RemoveProduct(ICollection<PELRIMEXProduct> lstProducts)
        {
            foreach (PELRIMEXProduct objProduct in lstProducts)
            {
                _objProject.RemoveProduct(objProduct.Handle);
            }
        }
        #endregion Public members

        #region Public properties

        public string Handle
        {
            get { return _sHandle; }
        }

        public string Name
        {
            get { return _objProject.Name; }
        }

        public string AuthorNumber
        {
            get
            {
                return _sAuthorNumber;
            }
        }

        public string LibraryNumber
        {
            get
            {
                return _sLibraryNumber;
            }
        }

        public PELRIMEXProject Project
        {
            get { return _objProject; }
        }

        public ObservableCollection<ModelLibraryTypicalItem> Items
        {
            get { return _lstItems; }
        }

        #endregion Public properties

    }
}
