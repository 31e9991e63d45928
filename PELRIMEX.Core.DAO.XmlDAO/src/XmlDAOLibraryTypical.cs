/*
 * Serves library typicals stored as project files named "<number>.typ.pelrimex" in a "typicals"
 * folder under the library's common path, each with an optional "<number>.typ.img" preview next to
 * it. Each lookup builds a path or lists the folder, asks the project manager to open the project,
 * and wraps the project and its preview into an editable typical through the library typical
 * factory. Lookups by product scan every project file in the folder and keep nonempty results in
 * two case-insensitive dictionaries keyed per author, library, product library and part number.
 * Refresh swaps in empty dictionaries, so the next product lookup scans the folder again.
 */
#region using

using System;
using System.Collections.Generic;
using System.IO;

using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Typicals.LibraryTypicals;
using PELRIMEX.Core.Factories;
using PELRIMEX.Core.Services;
using PELRIMEX.Core.Utils.IOLongPaths;

using PELRIMEX.Core.Utils;


#endregion using

namespace PELRIMEX.Core.DAO.XmlDAO
{
    /// <summary>
    /// This is the Library Typical DAO implemented using project files stored in the library location
    /// </summary>	
    public class XmlDAOLibraryTypical : AXMLLocationAwareDAO, ILibraryTypicalDAO, IIDSLocationAwareDAO,
        PELRIMEX.Core.Requirements.R_RALMETEC2013_0010, PELRIMEX.Core.Requirements.R_RALMETEC2013_0011,
        PELRIMEX.Core.Requirements.R_RALMETEC2013_0035, PELRIMEX.Core.Requirements.R_RALMETEC2013_0038
    {
        #region Constants

        /// <summary>
        /// Defines the targeted file name (typical project) in the location of the library.
        /// </summary>
        private const string CONST_S_TYPICALS_PROJECT_FILENAME_FORMAT = "{0}.typ.pelrimex";

        /// <summary>
        /// Defines the targeted file name (typical thumbnail) in the location of the library.
        /// </summary>
        private const string CONST_S_TYPICALS_PREVIEW_FILENAME_FORMAT = "{0}.typ.img";

        /// <summary>
        /// Subfolder under the library's common path that holds every typical project and preview
        /// file.
        /// </summary>
        private const string CONST_S_PATH_LIBRARY_COMMON_TYPICALS = "typicals";

        #endregion Constants

        #region Fields

        /// <summary>
        /// Opens the project files; a null result from GetProject is treated as "no typical here"
        /// by every caller in this class.
        /// </summary>
        protected IProjectManager _objProjectManager;

        /// <summary>
        /// Taken once from ServiceManager in the constructor and used for every typical this DAO
        /// builds.
        /// </summary>
        private ILibraryTypicalFactory _objLibraryTypicalFactory;

        /// <summary>
        /// Cache for LoadTypicalsByProduct, keyed by GetKey; only nonempty results are stored, so a
        /// product with no typicals is rescanned on each call.
        /// </summary>
        private Dictionary<string, List<IEDITABLE_TYPICAL>> _mapAllTypicalsByPartNumber;

        /// <summary>
        /// Cache for LoadTypicalsByMainProduct, filled the same way as the product cache but only
        /// with typicals whose main product matches.
        /// </summary>
        private Dictionary<string, List<IEDITABLE_TYPICAL>> _mapTypicalsByMainPartNumber;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The library typical factory is read from ServiceManager here, so ServiceManager.Current
        /// must be set up before this DAO is constructed.
        /// </summary>
        public XmlDAOLibraryTypical(ILOCATION objLocation, IProjectManager objProjectManager)
            : base(objLocation)
        {
            _objProjectManager = objProjectManager;
            _objLibraryTypicalFactory = ServiceManager.Current.EntitiesFactory.LibraryTypicalFactory;

            InitializeDictionaries();
        }

        private void InitializeDictionaries()
        {
            // Both caches ignore case in their keys, matching the case-insensitive comparisons
            // used when they are filled; Refresh calls this again to drop everything cached.
            this._mapAllTypicalsByPartNumber = new Dictionary<string, List<IEDITABLE_TYPICAL>>(StringComparer.InvariantCultureIgnoreCase);
            this._mapTypicalsByMainPartNumber = new Dictionary<string, List<IEDITABLE_TYPICAL>>(StringComparer.InvariantCultureIgnoreCase);
        }

        #endregion Constructors

        #region Helpers

        /// <summary>
        /// Creates the typicals folder when it does not exist, so every path helper and lookup that
        /// passes through here can create the directory even when it only reads.
        /// </summary>
        protected static string GetTypicalsBasePath(ILIBRARY objLibrary)
        {
            string typicalsBasePath = ZlpPathHelper.Combine(ServiceManager.GetCurrentLocationLibraryCommonPath(objLibrary), CONST_S_PATH_LIBRARY_COMMON_TYPICALS);
            if (!ZlpIOHelper.DirectoryExists(typicalsBasePath))
            {
                ZlpIOHelper.CreateDirectory(typicalsBasePath);
            }
            return typicalsBasePath;
        }

        /// <summary>
        /// Substitutes the number into the file name format; number "A12" with the project format
        /// gives "&lt;library common path&gt;/typicals/A12.typ.pelrimex".
        /// </summary>
        protected static string FormatTypicalsFilePath(ILIBRARY objLibrary, string sNumber, string sFilenameFormat)
        {
            return ZlpPathHelper.Combine(GetTypicalsBasePath(objLibrary), string.Format(sFilenameFormat, sNumber));
        }

        /// <summary>
        /// Same as the overload above, but takes the library and number from an existing typical.
        /// </summary>
        protected static string FormatTypicalsFilePath(IEDITABLE_TYPICAL objTypical, string sFilenameFormat)
        {
            return ZlpPathHelper.Combine(GetTypicalsBasePath(objTypical.Library), string.Format(sFilenameFormat, objTypical.Number));
        }


        /// <summary>
        /// Path that GetTypical opens and that the Load methods list, one project file per typical
        /// number.
        /// </summary>
        protected internal static string GetTypicalProjectFilePath(ILIBRARY objLibrary, string sNumber)
        {
            return FormatTypicalsFilePath(objLibrary, sNumber, CONST_S_TYPICALS_PROJECT_FILENAME_FORMAT);
        }

        /// <summary>
        /// Preview image path for a typical; the file may be absent, which LocalThumbnail handles
        /// at each access.
        /// </summary>
        protected internal static string GetTypicalPreviewFilePath(ILIBRARY objLibrary, string sNumber)
        {
            return FormatTypicalsFilePath(objLibrary, sNumber, CONST_S_TYPICALS_PREVIEW_FILENAME_FORMAT);
        }

        /// <summary>
        /// Rebuilds a typical from a project file that was found by listing the folder, so the
        /// number has to be recovered from the file name rather than passed in.
        /// </summary>
        private IEDITABLE_TYPICAL GetProjectTypical(ILIBRARY objLibrary, string sProjectFilePath, IProject objProject)
        {
            // The format with an empty number yields just the fixed suffix, so its length is how
            // much to strip from the file name to get the typical number back; for
            // "A12.typ.pelrimex" the suffix is 13 characters and "A12" remains.
            int iCutLength = string.Format(CONST_S_TYPICALS_PROJECT_FILENAME_FORMAT, string.Empty).Length;
            var sFilename = Path.GetFileName(sProjectFilePath);
            var sNumber = sFilename.Remove(sFilename.Length - iCutLength, iCutLength);

            // The thumbnail keeps only the path, so a missing preview file does not stop the
            // typical from being built.
            LocalThumbnail objThumbnail = new LocalThumbnail(GetTypicalPreviewFilePath(objLibrary, sNumber));
            LibraryTypicalInfo objLibTypInfo = new LibraryTypicalInfo(objProject.Name, sNumber, objProject.Description, objProject, objThumbnail);

            IEDITABLE_TYPICAL objTypical = _objLibraryTypicalFactory.CreateTypicalInstance(objLibTypInfo, objLibrary);

            return objTypical;
        }

        /// <summary>
        /// A product with no library contributes an empty segment; author "AU", library "L1", no
        /// product library and part "P9" give "AU_L1__P9".
        /// </summary>
        private string GetKey(ILIBRARY objLibrary, IPRODUCT objProduct)
        {
            // The key joins author, library, product library and part number so the same part number
            // in different libraries, product libraries or authors gets separate cache entries;
            // lookups on it ignore case.
            string sKey = string.Format("{0}_{1}_{2}_{3}", objLibrary.Author.Number, objLibrary.Number,
                objProduct.Library != null ? objProduct.Library.Number : string.Empty, objProduct.PartNumber);
            return sKey;
        }

        #endregion Helpers


        #region ILIbraryTypicalDAO implementation

        /// <summary>
        /// Opens one project file directly by number, with no folder scan and no caching; returns
        /// null when the project manager finds no project at that path.
        /// </summary>
        public IEDITABLE_TYPICAL GetTypical(ILIBRARY objLibrary, string sNumber)
        {
            IProject objTempProject;

            objTempProject = _objProjectManager.GetProject(GetTypicalProjectFilePath(objLibrary, sNumber));

            if (objTempProject == null)
            {
                return null;
            }

            LocalThumbnail objThumbnail = new LocalThumbnail(GetTypicalPreviewFilePath(objLibrary, sNumber));
            LibraryTypicalInfo objLibTypInfo = new LibraryTypicalInfo(objTempProject.Name, sNumber, objTempProject.Description, objTempProject, objThumbnail);

            IEDITABLE_TYPICAL objTypical = _objLibraryTypicalFactory.CreateTypicalInstance
                (objLibTypInfo, objLibrary);
          
            return objTypical;
        }
        /// <summary>
        /// Appends every readable typical in the folder to the caller's list without clearing it;
        /// files that the project manager cannot open are skipped.
        /// </summary>
        public void LoadAllTypicals(IList<IEDITABLE_TYPICAL> lstTypicals, ILIBRARY objLibrary)
        {
            var basePath = GetTypicalsBasePath(objLibrary);
            if (!ZlpIOHelper.DirectoryExists(basePath))
            {
                return;
            }
            // Formatting with "*" gives the wildcard "*.typ.pelrimex", which matches every typical
            // project file in the folder.
            var sSearchPattern = string.Format(CONST_S_TYPICALS_PROJECT_FILENAME_FORMAT, "*");

            foreach (var projectPath in Directory.GetFiles(basePath, sSearchPattern))
            {
                IProject objProject = _objProjectManager.GetProject(projectPath);
                if (objProject != null)
                {
                    IEDITABLE_TYPICAL objTypical = GetProjectTypical(objLibrary, projectPath, objProject);
                    lstTypicals.Add(objTypical);
                }
            }
        }

        /// <summary>
        /// Load typicals by name.
        /// Search is performed on internal project name, no on the number.
        /// </summary>
        /// <param name="lstTypicals">The LST typicals.</param>
        /// <param name="objLibrary">The obj library.</param>
        /// <param name="sSearchedName">Name of the S searched.</param>
        public void LoadTypicalsByName(IList<IEDITABLE_TYPICAL> lstTypicals, ILIBRARY objLibrary, string sSearchedName)
        {
            string sBasePath = GetTypicalsBasePath(objLibrary);
            if (!ZlpIOHelper.DirectoryExists(sBasePath))
            {
                return;
            }

            string sSearchPattern = string.Format(CONST_S_TYPICALS_PROJECT_FILENAME_FORMAT, "*");

            IProject objProject;

            foreach (string sProjectPath in Directory.GetFiles(sBasePath, sSearchPattern))
            {
                objProject = _objProjectManager.GetProject(sProjectPath);

                // sSearchedName must not be null, because Equals is called on it; the match
                // ignores case and uses the project's name, not the number in the file name.
                if (objProject != null && sSearchedName.Equals(objProject.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    lstTypicals.Add(GetProjectTypical(objLibrary, sProjectPath, objProject));
                }
            }
        }

        /// <summary>
        /// Returns typicals whose project names this product as its main product, first from the
        /// cache and otherwise by scanning the folder, appending to the caller's list in both
        /// cases.
        /// </summary>
        public void LoadTypicalsByMainProduct(IList<IEDITABLE_TYPICAL> lstTypicals, ILIBRARY objLibrary, IPRODUCT objProduct)
        {
            string sKey = GetKey(objLibrary, objProduct);
            // On a cache hit the cached typical objects are appended as they are; the folder is
            // not looked at, so files added since the first scan stay unseen until Refresh.
            if (this._mapTypicalsByMainPartNumber.ContainsKey(sKey))
            {
                this._mapTypicalsByMainPartNumber[sKey].ForEach(objItem => lstTypicals.Add(objItem));
                return;
            }

            List<IEDITABLE_TYPICAL> lstTempTypicals = new List<IEDITABLE_TYPICAL>();

            string basePath = GetTypicalsBasePath(objLibrary);

            string sSearchPattern = string.Format(CONST_S_TYPICALS_PROJECT_FILENAME_FORMAT, "*");
            int iCutLength = string.Format(CONST_S_TYPICALS_PROJECT_FILENAME_FORMAT, string.Empty).Length;

            // No existence check is needed here, because GetTypicalsBasePath has just created the
            // folder if it was missing.
            foreach (string sProjectPath in Directory.GetFiles(basePath, sSearchPattern))
            {
                IProject objProject = _objProjectManager.GetProject(sProjectPath);
                if (objProject != null)
                {
                    try
                    {
                        // Both the main part number and its library must match, ignoring case; a
                        // null main part library or a product without a library throws
                        // NullReferenceException, and the catch below skips that project.
                        if (objProject.MainPartNumber != null && objProject.MainPartNumber.Equals(objProduct.PartNumber, StringComparison.InvariantCultureIgnoreCase)
                            && objProject.MainPartNumberLibrary.Equals(objProduct.Library.Number, StringComparison.InvariantCultureIgnoreCase))
                        {
                            lstTempTypicals.Add(GetProjectTypical(objLibrary, sProjectPath, objProject));
                        }
                    }
                    catch (NullReferenceException)
                    {
                        // Ignore older Project which can not be cast as IEntityTypical.
                    }
                }
            }

            // Only nonempty results go into the cache, and the cached list is a separate copy from
            // the caller's list, so later changes to the caller's list do not affect it.
            if (lstTempTypicals.Count > 0)
            {
                this._mapTypicalsByMainPartNumber[sKey] = new List<IEDITABLE_TYPICAL>();
                foreach (IEDITABLE_TYPICAL objTypical in lstTempTypicals)
                {
                    this._mapTypicalsByMainPartNumber[sKey].Add(objTypical);
                    lstTypicals.Add(objTypical);
                }
            }
        }


        /// <summary>
        /// Matches typicals whose main product is this product, or that contain at least one item
        /// with the same part number and library number, ignoring case.
        /// </summary>
        public void LoadTypicalsByProduct(IList<IEDITABLE_TYPICAL> lstTypicals, ILIBRARY objLibrary, IPRODUCT objProduct)
        {
            string sKey = GetKey(objLibrary, objProduct);
            if (this._mapAllTypicalsByPartNumber.ContainsKey(sKey))
            {
                this._mapAllTypicalsByPartNumber[sKey].ForEach(objItem => lstTypicals.Add(objItem));
                return;
            }

            List<IEDITABLE_TYPICAL> lstTempTypicals = new List<IEDITABLE_TYPICAL>();

            string basePath = GetTypicalsBasePath(objLibrary);

            string sSearchPattern = string.Format(CONST_S_TYPICALS_PROJECT_FILENAME_FORMAT, "*");

            foreach (string sProjectPath in Directory.GetFiles(basePath, sSearchPattern))
            {
                IProject objProject = _objProjectManager.GetProject(sProjectPath);
                if (objProject != null)
                {
                    try
                    {
                        if (objProject.MainPartNumber != null && objProject.MainPartNumber.Equals(objProduct.PartNumber, StringComparison.InvariantCultureIgnoreCase)
                            && objProject.MainPartNumberLibrary.Equals(objProduct.Library.Number, StringComparison.InvariantCultureIgnoreCase))
                        {
                            lstTempTypicals.Add(GetProjectTypical(objLibrary, sProjectPath, objProject));
                        }
                        else
                        {
                            // The loop stops at the first matching item, so each project is added
                            // at most once however many items match.
                            foreach (IProjectItem objItem in objProject.GetItems())
                            {
                                if (string.Equals(objItem.ProductPartNumber, objProduct.PartNumber, StringComparison.InvariantCultureIgnoreCase)
                                    && string.Equals(objItem.LibraryNumber, objProduct.Library.Number, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    lstTempTypicals.Add(GetProjectTypical(objLibrary, sProjectPath, objProject));
                                    break;
                                }
                            }
                        }
                    }
                    catch (NullReferenceException)
                    {
                        // Ignore older Project which can not be cast as IEntityTypical.
                        foreach (IProjectItem objItem in objProject.GetItems())
                        {
                            // This is the fallback when the main-product comparison throws, and it
                            // uses the same item test; if objProduct.Library is null this test
                            // throws again, and that exception is not caught here.
                            if (string.Equals(objItem.ProductPartNumber, objProduct.PartNumber, StringComparison.InvariantCultureIgnoreCase)
                                && string.Equals(objItem.LibraryNumber, objProduct.Library.Number, StringComparison.InvariantCultureIgnoreCase))
                            {
                                lstTempTypicals.Add(GetProjectTypical(objLibrary, sProjectPath, objProject));
                                break;
                            }
                        }
                    }
                }
            }
            
            // The same rule as the main-product cache applies: an empty result is not stored, and
            // a nonempty one is kept until Refresh.
            if(lstTempTypicals.Count > 0)
            {
                this._mapAllTypicalsByPartNumber[sKey] = new List<IEDITABLE_TYPICAL>();
                foreach (IEDITABLE_TYPICAL objTypical in lstTempTypicals)
                {
                    this._mapAllTypicalsByPartNumber[sKey].Add(objTypical);
                    lstTypicals.Add(objTypical);
                }
            }
        }

        /// <summary>
        /// Drops both product caches by creating new empty dictionaries; GetTypical,
        /// LoadAllTypicals and LoadTypicalsByName do not use the caches, so Refresh does not affect
        /// them.
        /// </summary>
        public void Refresh()
        {
            this.InitializeDictionaries();
        }

        #endregion ILIbraryTypicalDAO implementation

        # region subclasses
        /// <summary>
        /// Holds only the preview path and checks whether the file exists on every call, so a
        /// preview written after the typical was built is still found.
        /// </summary>
        private class LocalThumbnail : IThumbnail, PELRIMEX.Requirements.R0002, PELRIMEX.Requirements.R0003
        {

            private string _sFilePath;
            public LocalThumbnail(string sFilePath)
            {
                this._sFilePath = sFilePath;
            }

            /// <summary>
            /// Gets a new Stream instance containing this Thumbnail's contents.
            /// </summary>
            /// <returns></returns>
            public Stream GetNewImageStreamInstance()
            {
                // Opens a new read stream on each call and returns null when the file is missing;
                // the caller owns the stream and must dispose it.
                if (this.IsValid())
                {
                    return File.OpenRead(_sFilePath);
                }
                return null;
            }

            /// <summary>
            /// Returns true if this Thumbnail instance is valid, for example if it points to a valid location or contains valid data, etc.
            /// </summary>
            /// <returns>true or false</returns>
            public bool IsValid()
            {
                // Existence is checked through the long-path helper, but the reads below go
                // through System.IO.File.
                return ZlpIOHelper.FileExists(this._sFilePath);
            }


            /// <summary>
            /// Reads the whole preview into memory on each call, and returns null rather than an
            /// empty array when the file is missing.
            /// </summary>
            public byte[] AsArray()
            {
                if(this.IsValid())
                {
                    return File.ReadAllBytes(_sFilePath);
                }
                return null;
            }
        }

        #endregion
        #region ILocationAwareDAO Members



        /// <summary>
        /// Both caching overrides do nothing, so the product caches stay on no matter what; only
        /// Refresh clears them.
        /// </summary>
        public override void DisableCaching()
        {
            
        }

        public override void EnableCaching()
        {
           
        }


        #endregion
    }
}
