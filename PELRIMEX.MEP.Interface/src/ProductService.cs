/*
 * Keeps one shared product view and a cache of products grouped by string key, all through static
 * members, so Initialize must run before anything else touches them. Callers fill the cache with
 * AddCacheProduct and AddCacheSuggestedProducts, and InsertCacheProducts later copies one key's
 * entry into the view's product list. The styles offered in the view are narrowed in stages:
 * FilterStylesBySysType rebuilds them from every supplier's styles, then FilterStylesByEntityType
 * and FilterStylesByDiameter each shrink the current list. The remaining lookups search the view's
 * product list by part number, type or category, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PELRIMEX.MEP.Interface.ViewModel;
using PELRIMEX.MEP.Interface.Service;

namespace PELRIMEX.MEP.Interface
{
    /// <summary>
    /// Holds only static state; the private constructor keeps it from being instantiated.
    /// </summary>
    public class ProductService
    {
        /// <summary>
        /// The one view every member reads through CurrentProductView; it is null until Initialize
        /// runs, so any earlier call throws NullReferenceException.
        /// </summary>
        private static ProductView _objProductView;
        private static string _sEntityTypeFilter;
        /// <summary>
        /// Read by FilterStylesByDiameter as the exact value a style's property values must
        /// contain, so it must be set before that filter runs.
        /// </summary>
        private static string _sDiameterFilter;
        /// <summary>
        /// Maps a cache key to its regular and suggested products; it is null until Initialize.
        /// </summary>
        private static Dictionary<string, CacheProduts> _dictCacheProduts;

        private ProductService() {}

        /// <summary>
        /// Calling this again replaces both the view and the cache, which drops every cached
        /// product and the current selection.
        /// </summary>
        public static void Initialize()
        {
           _objProductView = new ProductView();
            _dictCacheProduts = new Dictionary<string, CacheProduts>();
        }

        public static ProductView CurrentProductView
        {
            get
            {
                return _objProductView;
            }
        }

        /// <summary>
        /// Passes straight through to the view, so it fails the same way before Initialize.
        /// </summary>
        public static ProductProxy SelectedProduct
        {
            get
            {
                return CurrentProductView.SelectedProduct;
            }
            set
            {
                CurrentProductView.SelectedProduct = value;
            }
        }

        public static string EntityTypeFilter
        {
            get
            {
                return _sEntityTypeFilter;
            }
            set
            {
                _sEntityTypeFilter = value;
            }
        }

        public static string DiameterFilter
        {
            get
            {
                return _sDiameterFilter;
            }
            set
            {
                _sDiameterFilter = value;
            }
        }

        #region Cache_of_Products_of_Styles

        /// <summary>
        /// The first call for a key creates its entry. A later call with the same key and part
        /// number replaces the earlier product rather than adding a second one.
        /// </summary>
        public static void AddCacheProduct(string sLineGUID_EntityID_Diameter, string sPartNumber, ProductProxy oProd)
        {
            CacheProduts oCacheProducts;
            if (!_dictCacheProduts.ContainsKey(sLineGUID_EntityID_Diameter))
            {
                oCacheProducts = new CacheProduts();
                oCacheProducts.AddProduct(sPartNumber, oProd);
                _dictCacheProduts.Add(sLineGUID_EntityID_Diameter, oCacheProducts);
            }
            else
            {
                oCacheProducts = _dictCacheProduts[sLineGUID_EntityID_Diameter];
                oCacheProducts.AddProduct(sPartNumber, oProd);
                _dictCacheProduts[sLineGUID_EntityID_Diameter] = oCacheProducts;
            }
        }

        public static void AddCacheSuggestedProducts(string sLineGUID_EntityID_Diameter, string sPartNumber, ProductProxy oProd)
        {
            CacheProduts oCacheProducts;
            if (!_dictCacheProduts.ContainsKey(sLineGUID_EntityID_Diameter))
            {
                oCacheProducts = new CacheProduts();
                oCacheProducts.AddSuggestedProduct(sPartNumber, oProd);
                _dictCacheProduts.Add(sLineGUID_EntityID_Diameter, oCacheProducts);
            }
            else
            {
                oCacheProducts = _dictCacheProduts[sLineGUID_EntityID_Diameter];
                oCacheProducts.AddSuggestedProduct(sPartNumber, oProd);
                _dictCacheProduts[sLineGUID_EntityID_Diameter] = oCacheProducts;
            }
        }

        /// <summary>
        /// Returns true for a key whose entry holds only suggested products, so CountCacheProducts
        /// can still return 0 when this returns true.
        /// </summary>
        public static bool ExistCacheProduct(string sLineGUID_EntityID_Diameter)
        {
            if (_dictCacheProduts.ContainsKey(sLineGUID_EntityID_Diameter))
                return true;
            return false;
        }

        /// <summary>
        /// Empties only the suggested list; the key and its regular products stay, so
        /// ExistCacheProduct still returns true.
        /// </summary>
        public static void ClearCacheSuggestedProducts(string sLineGUID_EntityID_Diameter)
        {
            if (_dictCacheProduts.ContainsKey(sLineGUID_EntityID_Diameter))
                _dictCacheProduts[sLineGUID_EntityID_Diameter].ClearSuggestedProducts();
        }

        /// <summary>
        /// When this returns false, oProd keeps the value the caller passed in.
        /// </summary>
        public static bool GetCacheProduct(string sLineGUID_EntityID_Diameter, string sPartNumber, ref ProductProxy oProd)
        {
            if (_dictCacheProduts.ContainsKey(sLineGUID_EntityID_Diameter) && _dictCacheProduts[sLineGUID_EntityID_Diameter].GetProduct(sPartNumber, ref oProd))
                return true;
            return false;
        }

        /// <summary>
        /// Appends to whatever the view already holds, because nothing here clears it; callers use
        /// ClearProducts first for a fresh list. The sort runs before the suggested products go in,
        /// so they are not sorted by category. Each suggested product is inserted at index 0, which
        /// pushes earlier ones down. If A then B are enumerated, the list begins B, A, followed by
        /// the sorted products.
        /// </summary>
        public static void InsertCacheProducts(string sLineGUID_EntityID_Diameter)
        {
            if (_dictCacheProduts.ContainsKey(sLineGUID_EntityID_Diameter))
            {
                Dictionary<string, ProductProxy> oProducts = _dictCacheProduts[sLineGUID_EntityID_Diameter].GetProducts();
                foreach (ProductProxy oProduct in oProducts.Values)
                {
                    AddProduct(oProduct);
                }

                OrderProductsByCategory();

                Dictionary<string, ProductProxy> oSuggestedProducts = _dictCacheProduts[sLineGUID_EntityID_Diameter].GetSuggestedProducts();
                foreach (ProductProxy oProduct in oSuggestedProducts.Values)
                {
                    InsertProduct(0, oProduct);
                }
            }
        }

        /// <summary>
        /// Counts only regular products; suggested ones are left out.
        /// </summary>
        public static int CountCacheProducts(string sLineGUID_EntityID_Diameter)
        {
            if (_dictCacheProduts.ContainsKey(sLineGUID_EntityID_Diameter))
                return _dictCacheProduts[sLineGUID_EntityID_Diameter].GetProducts().Count;

            return 0;
        }

        #endregion

        public static void AddProduct(ProductProxy objProduct)
        {
            CurrentProductView.Products.Add(objProduct);
        }

        public static void InsertProduct(int iIndex, ProductProxy objProduct)
        {
            CurrentProductView.Products.Insert(iIndex, objProduct);
        }

        public static void ClearProducts()
        {
            CurrentProductView.Products.Clear();
        }

        /// <summary>
        /// This is a bit test. With iSysType 3, a style is kept when its parent's SysType has bit 1
        /// or bit 2 set. With 0, no style is kept.
        /// </summary>
        public static void FilterStylesBySysType(int iSysType)
        {
            CurrentProductView.Styles = (from n in StyleService.GetAllStyles()
                                         where ((n.Parent.SysType & iSysType) != 0)
                                         select n).ToList();
        }

        /// <summary>
        /// Works on the current Styles, so it narrows whatever an earlier filter left. Any entity
        /// type other than fitting, pipe or equipment leaves the list empty.
        /// </summary>
        public static void FilterStylesByEntityType(int nEntityType)
        {
            List<StyleProxy> lStylesAux = new List<StyleProxy>();
            lStylesAux = (from n in CurrentProductView.Styles
                          where
                              (nEntityType == (int)EntityType.kPipingFitting) ? n.HasFitting :
                              (nEntityType == (int)EntityType.kPipingPipe) ? n.HasPipe :
                              (nEntityType == (int)EntityType.kPipingEquipment) ? n.HasEquipment : false
                          select n).ToList();
            // Clearing empties the old list object itself, so anyone still holding a reference to
            // it sees it empty.
            CurrentProductView.Styles.Clear();
            CurrentProductView.Styles = lStylesAux;
        }

        /// <summary>
        /// Returns the first product whose part number matches ignoring case, or null when none
        /// does.
        /// </summary>
        public static ProductProxy FindProductByPartNumber(string sPartNumber)
        {
            IEnumerable<ProductProxy> oCollection = from p in CurrentProductView.Products
                                                    where p.PartNumber.Equals(sPartNumber, StringComparison.CurrentCultureIgnoreCase)
                                                    select p;

            return oCollection.ToList().Count > 0 ? oCollection.ToList().ElementAt<ProductProxy>(0) : null;
        }

        /// <summary>
        /// A style is kept only if it has a property whose ID matches sPropertyID ignoring case,
        /// and that property's Values contain DiameterFilter exactly, with case counted. Styles
        /// without such a property are dropped.
        /// </summary>
        public static void FilterStylesByDiameter(string sPropertyID)
        {
            List<StyleProxy> lStylesAux = new List<StyleProxy>();
            foreach (StyleProxy oStyle in CurrentProductView.Styles)
            {
                PropertyProxy oProperty = oStyle.Properties.Find(x => x.ID.Equals(sPropertyID, StringComparison.CurrentCultureIgnoreCase));
                if (oProperty != null && oProperty.Values.Contains(DiameterFilter))
                {
                    lStylesAux.Add(oStyle);
                }
            }

            CurrentProductView.Styles.Clear();
            CurrentProductView.Styles = lStylesAux;
        }

        // Para seleccióna el primer producto de un tipo solo
        public static ProductProxy ProductByType(string sType)
        {
            // Returns the first product whose Type matches ignoring case, or null.
            IEnumerable<ProductProxy> oCollection = from x in CurrentProductView.Products
                                                    where x.Type.Equals(sType, StringComparison.CurrentCultureIgnoreCase)
                                                    select x;

            if (oCollection.Count() > 0)
                return oCollection.First<ProductProxy>();

            return null;
        }

        // Seleccionar un producto de forma automática pasándole el partnumber
        public static ProductProxy AutoProduct(string sPartNumber)
        {
            // Uses the same case-insensitive part number match as FindProductByPartNumber and also
            // returns the first hit or null.
            IEnumerable<ProductProxy> oCollection = from x in CurrentProductView.Products
                                                    where x.PartNumber.Equals(sPartNumber, StringComparison.CurrentCultureIgnoreCase)
                                                    select x;

            if (oCollection.Count() > 0)
                return oCollection.First<ProductProxy>();

            return null;
        }

        /// <summary>
        /// Looks at every product in the view, not only suggested ones, so a regular product with
        /// that category also gives true.
        /// </summary>
        public static bool HasSuggestedProduct(string sSuggestedCategory)
        {
            IEnumerable<ProductProxy> oCollection = from x in CurrentProductView.Products
                                                    where x.Category.Equals(sSuggestedCategory, StringComparison.CurrentCultureIgnoreCase)
                                                    select x;
            return oCollection.Count() > 0;
        }

        /// <summary>
        /// The query is deferred and runs inside InitProducts. Copying into oList first means it
        /// reads a separate list that rebuilding the view cannot change. LINQ orderby is stable, so
        /// products with the same category keep their previous relative order.
        /// </summary>
        public static void OrderProductsByCategory()
        {
            IList<ProductProxy> oList = new List<ProductProxy>(CurrentProductView.Products);
            
            CurrentProductView.InitProducts(from x in oList orderby x.Category select x);
        }
    }

    /// <summary>
    /// Keeps regular and suggested products in separate dictionaries keyed by part number, so the
    /// same part number can appear in both.
    /// </summary>
    public class CacheProduts
    {
        private Dictionary<string, ProductProxy> _dictProducts;
        private Dictionary<string, ProductProxy> _dictSuggestedProducts;

        public CacheProduts()
        {
            _dictProducts = new Dictionary<string, ProductProxy>();
            _dictSuggestedProducts = new Dictionary<string, ProductProxy>();
        }

        /// <summary>
        /// Adds a new product or replaces an existing one, so the last write wins. Keys use the
        /// default case-sensitive comparer, unlike the case-insensitive lookups on the view list.
        /// </summary>
        public void AddProduct(string sPartNumber, ProductProxy oProd)
        {
            if (!_dictProducts.ContainsKey(sPartNumber))
            {
                _dictProducts.Add(sPartNumber, oProd);
            }
            else
            {
                _dictProducts[sPartNumber] = oProd;
            }
        }

        public void AddSuggestedProduct(string sPartNumber, ProductProxy oProd)
        {
            if (!_dictSuggestedProducts.ContainsKey(sPartNumber))
            {
                _dictSuggestedProducts.Add(sPartNumber, oProd);
            }
            else
            {
                _dictSuggestedProducts[sPartNumber] = oProd;
            }
        }

        public bool GetProduct(string sPartNumber, ref ProductProxy oProd)
        {
            if (_dictProducts.ContainsKey(sPartNumber))
            {
                oProd = _dictProducts[sPartNumber];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the live dictionary rather than a copy, so any change the caller makes shows up
        /// in the cache.
        /// </summary>
        public Dictionary<string, ProductProxy> GetProducts()
        {
            return _dictProducts;
        }

        public Dictionary<string, ProductProxy> GetSuggestedProducts()
        {
            return _dictSuggestedProducts;
        }

        public void ClearSuggestedProducts()
        {
            _dictSuggestedProducts.Clear();
        }
    }
}
