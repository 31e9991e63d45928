using System.Collections.Generic;
using System.Linq;
using PELRIMEX.Interface.Model;

namespace PELRIMEX.Interface.Services
{
    /// <summary>
    /// Services for Site
    /// </summary>
    public class SiteService
    {
        /// <summary>
        /// This is a static flag shared by all callers, with no locking.
        /// </summary>
        private static bool _bSelectingElements = false;

        public static bool SelectingElements
        {
            get { return _bSelectingElements; }
            set { _bSelectingElements = value; }
        }
 
        /// <summary>   
        /// Save a new Site in Extensible Storage
        /// </summary>
        public static SaveExtensibleStorage OnSaveExstensibleStorage;

        /// <summary>
        /// Load Sites from Extensible Storage
        /// </summary>
        public static LoadExtensibleStorage OnLoadExstensibleStorage;

        /// <summary>
        /// Apply Site in the project
        /// </summary>
        public static ApplySite OnApplySite;

        /// <summary>
        /// Save a new Site in Extensible Storage
        /// </summary>
        /// <param name="lstSites"></param>
        /// <returns></returns>
        public delegate bool SaveExtensibleStorage(IList<Site> lstSites);

        /// <summary>
        /// Load Sites from Extensible Storage
        /// </summary>
        /// <returns></returns>
        public delegate bool LoadExtensibleStorage(ref IList<Site> lstSites);

        /// <summary>
        /// Apply Site in the project
        /// </summary>
        /// <param name="lstElementIds"></param>
        /// <returns></returns>
        public delegate bool ApplySite(ref IList<object> lstElementIds);
    }


}
