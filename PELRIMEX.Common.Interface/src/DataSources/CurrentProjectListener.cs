/*
 * Keeps a static, de-duplicated set of the products in the current project and tells subscribers
 * when that set changes. Each product is keyed by joining its author, library and part numbers, so
 * only the first product with a given key is stored. ChangeCurrentProject and ReloadUniqueProducts
 * rebuild the whole set and raise UniqueProductsChanged; ItemAdded and ItemRemoved update one
 * entry and raise the matching event only when the set really changed. All state is static and
 * shared by every caller.
 */
using System.Collections.Generic;
using System.Windows;
using System;
using PELRIMEX.IO.File.Data;
using System.Linq;
using System.Windows.Threading;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Common.Interface.DataSources
{
    public class CurrentProjectListener
    {
        /// <summary>
        /// Maps the joined author, library and part number string to the first product seen with
        /// that key.
        /// </summary>
        static Dictionary<string, PELRIMEXProduct> _mapProjectProducts = new Dictionary<string, PELRIMEXProduct>();

        public static event Func<PELRIMEXProject> GetProjectFromUI;
        public static event Action<PELRIMEXProduct[]> UniqueProductsChanged;
        public static event Action<PELRIMEXProduct> UniqueProductsAdded;
        public static event Action<PELRIMEXProduct> UniqueProductsRemoved;

        private static bool AddItem(PELRIMEXProduct objProduct)
        {
            // Plain concatenation: author "A1", library "L2" and part "P3" give the key "A1L2P3".
            string sUniqueNumber = objProduct.AuthorNumber + objProduct.LibraryNumber + objProduct.ProductPartNumber;

            // A product whose key is already present is ignored, so the first one stored wins and
            // false is returned.
            if (!_mapProjectProducts.ContainsKey(sUniqueNumber))
            {
                _mapProjectProducts[sUniqueNumber] = objProduct;
                return true;
            }
            return false;
        }

        private static bool RemoveItem(PELRIMEXProduct objProduct)
        {
            string sUniqueNumber = objProduct.AuthorNumber + objProduct.LibraryNumber + objProduct.ProductPartNumber;
            if (_mapProjectProducts.ContainsKey(sUniqueNumber))
            {
                _mapProjectProducts.Remove(sUniqueNumber);
                return true;
            }
            return false;
        }

        private static void AddItems(PELRIMEXProject objProject)
        {
            foreach (PELRIMEXProduct objProduct in objProject.Products)
            {
                AddItem(objProduct);
            }
        }

        /// <summary>
        /// Clears before adding so products from a previous project do not remain; subscribers get
        /// an array copy of the values, not the live collection.
        /// </summary>
        public static void ChangeCurrentProject(PELRIMEXProject objProject)
        {
            _mapProjectProducts.Clear();
            AddItems(objProject);
            if (UniqueProductsChanged != null)
            {
                UniqueProductsChanged(_mapProjectProducts.Values.ToArray());
            }
        }

        public static void ItemAdded(PELRIMEXProduct objProduct)
        {
            if (objProduct == null) return;

            // The event fires only when the key was new, so adding a duplicate product raises
            // nothing.
            if (AddItem(objProduct))
            {
                if (UniqueProductsAdded != null)
                {
                    UniqueProductsAdded(objProduct);
                }
            }
        }

        public static void ItemRemoved(PELRIMEXProduct objProduct)
        {
            if (objProduct == null) return;

            // Removal is by key, so any product with the same three numbers removes the stored
            // entry.
            if (RemoveItem(objProduct))
            {
                if (UniqueProductsRemoved != null)
                {
                    UniqueProductsRemoved(objProduct);
                }
            }
        }


        /// <summary>
        /// The set is cleared even when no handler is attached or the handler returns null; in
        /// those cases it stays empty and no event is raised.
        /// </summary>
        public static void ReloadUniqueProducts()
        {            
            _mapProjectProducts.Clear();
            if (GetProjectFromUI != null)
            {
                // With several handlers attached, a multicast Func returns the last handler's
                // result.
                PELRIMEXProject objProject = GetProjectFromUI();
                if (objProject != null)
                {
                    ChangeCurrentProject(objProject);
                }
            }
        }

        public static ICollection<PELRIMEXProduct> UniqueProducts
        {
            // Returns the dictionary's live value collection, so later adds, removes and clears
            // show through it.
            get { return _mapProjectProducts.Values; }
        }


        /// <summary>
        /// The catalogue products of the unique products (those installed), which a use of another
        /// product is related to.
        /// </summary>
        public static List<ILIBRARY_ITEM> GetUniqueLibraryItems()
        {
            // Looks each product up by library and part number only, drops products the cache does
            // not find, and casts each found entry's Product to ILIBRARY_ITEM.
            return _mapProjectProducts.Values.Select(objProduct => ServiceCache.SearchProduct(objProduct.LibraryNumber, objProduct.ProductPartNumber))
                .Where(objProduct => objProduct != null).Select(objProduct => (ILIBRARY_ITEM)objProduct.Product).ToList();
        }

        public static int UniqueProductsCount
        {
            get { return _mapProjectProducts.Count; }
        }
    }
}
