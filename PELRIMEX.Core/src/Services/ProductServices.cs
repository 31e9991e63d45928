using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.DAO;
using System.Linq;
using PELRIMEX.Core.Utils.IOLongPaths;

namespace PELRIMEX.Core.Services
{
	/// <summary>
	/// Service class to transfer data from DAOs.
	/// </summary>
	public class ProductServices
	{
		#region Constants

		public static readonly string CONST_S_LIBRARY_ITEM_TYPE = "PRODUCT";

		/// <summary>
		/// Keys follow the pattern author_library_filename and are shared by the graphic-file and
		/// thumb checked sets.
		/// </summary>
		private const string CONST_S_GRAPHIC_FILE_KEY_FORMAT = "{0}_{1}_{2}";

		/// <summary>
		/// The local root path for thumbnails. Example: C:\ProgramData\JaldeFen\Common\Thumbs\
		/// </summary>
		private static string CONST_S_THUMB_FILE_LOCAL_ROOT_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"JaldeFen\Common\Thumbs");
		private static string CONST_S_RENDER_FILE_LOCAL_ROOT_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"JaldeFen\Common\Renders");
		/// <summary>
		/// The online thumb directory path format.
		/// 1st parameter: {0} = Author number.
		/// 2nd parameter: {1} = Library number.
		/// </summary>
		private const string CONST_S_ONLINE_THUMB_DIRECTORY_PATH_FORMAT = "{0}/{1}/Thumbs/";
		/// <summary>
		/// The thumb file name using a key.
		/// 1st parameter: {0} = Author number.
		/// 2nd parameter: {1} = Library number.
		/// 3rd parameter: {2} = Graphic file name.
		/// </summary>
		private const string CONST_S_THUMB_FILE_KEY_FORMAT = "{0}_{1}_{2}";
		/// <summary>
		/// The thumb file extension. Example: bmp.
		/// </summary>
		private const string CONST_S_THUMB_FILE_EXTENSION = "bmp";

		#endregion

		/// <summary>
		/// Each checked set has its own lock, so graphic checks and thumb checks never block each
		/// other.
		/// </summary>
		private readonly object _objAlreadyCheckedFilesLocker = new object();
		private readonly object _objAlreadyCheckedPreviewLocker = new object();

		private ILOCATION _objLocation;
		private ILibraryDAO _objLibraryDAO;
		/// <summary>
		/// Contains the files already checked
		/// </summary>
		private HashSet<string> _lstAlreadyCheckedFiles;
		private HashSet<string> _lstAlreadyCheckedPreviewFiles;

		#region Constructors

		internal ProductServices(ILOCATION objLocation, ILibraryDAO objLibraryDAO)
		{
			this._objLocation = objLocation;
			this._objLibraryDAO = objLibraryDAO;
            this._lstAlreadyCheckedFiles = new HashSet<string>();
            this._lstAlreadyCheckedPreviewFiles = new HashSet<string>();
		}

		#endregion



		#region Classification Methods

		/// <summary>
		/// Gets a specific classification from its number.
		/// </summary>
		/// <param name="sClassificationNumber">The number.</param>
		/// <returns>The classification. Returns null if not found.</returns>
		/// <exception cref="ArgumentNullException">sClassificationNumber</exception>
		/// <exception cref="NullReferenceException">Environment was not set.</exception>
		/// <exception cref="DataAccessException">The data could not be read.</exception>
		public IPRODUCT_CLASSIFICATION GetClassification(string sClassificationNumber, ILIBRARY objLibrary)
		{
			return this._objLibraryDAO.GetClassification(sClassificationNumber, objLibrary);
		}

		/// <summary>
		/// Loads the classifications from a library.
		/// </summary>
		/// <param name="lstClassifications">The list to be loaded.</param>
		/// <param name="objLibrary">The library.</param>
		/// <exception cref="ArgumentNullException">lstClassifications or objLibrary</exception>
		/// <exception cref="NullReferenceException">Environment was not set.</exception>
		/// <exception cref="DataAccessException">The data could not be read.</exception>
		public void LoadClassifications(IList<IPRODUCT_CLASSIFICATION> lstClassifications, ILIBRARY objLibrary)
		{
			// Results go straight into the caller's list through this wrapper, and nothing is
			// returned.
			GenericDualList<IEDITABLE_PRODUCT_CLASSIFICATION, IPRODUCT_CLASSIFICATION> lstDual = new GenericDualList<IEDITABLE_PRODUCT_CLASSIFICATION, IPRODUCT_CLASSIFICATION>(lstClassifications);
			this._objLibraryDAO.LoadClassifications(lstDual, objLibrary);
		}

		/// <summary>
		/// Loads the classifications that are children of a certain classification.
		/// </summary>
		/// <param name="lstClassifications">The list to be loaded.</param>
		/// <param name="objLibrary">The library.</param>
		/// <param name="objParentClassification">The parent classification.</param>
		/// <exception cref="ArgumentNullException">lstClassifications or objLibrary or objParentClassification or objParentClassification.Library</exception>
		/// <exception cref="NullReferenceException">Environment was not set.</exception>
		/// <exception cref="DataAccessException">The data could not be read.</exception>
		public void LoadClassifications(IList<IPRODUCT_CLASSIFICATION> lstClassifications, ILIBRARY objLibrary, IEDITABLE_PRODUCT_CLASSIFICATION objParentClassification)
		{
			GenericDualList<IEDITABLE_PRODUCT_CLASSIFICATION, IPRODUCT_CLASSIFICATION> lstDual = new GenericDualList<IEDITABLE_PRODUCT_CLASSIFICATION, IPRODUCT_CLASSIFICATION>(lstClassifications);
			this._objLibraryDAO.LoadClassifications(lstDual, objLibrary, objParentClassification);
		}

		#endregion

		#region Product Methods

		/// <summary>
		/// Loads all the items from a specific library that were updated between a start and an end date.
		/// </summary>
		/// <param name="lstProducts">The list to be loaded.</param>
		/// <param name="objLibrary">The library.</param>
		/// <param name="dtStartFilter">The start filter. All datetimes used as filters are handled as a UTC DataTime (the time they were used on the database).
		/// To avoid problems when converting timezones, the GetUniversalDateTime extension method is used by default.</param>
		/// <param name="dtEndFilter">The end filter. All datetimes used as filters are handled as a UTC DataTime (the time they were used on the database).
		/// To avoid problems when converting timezones, the GetUniversalDateTime extension method is used by default.</param>
		/// <exception cref="ArgumentNullException">lstProducts or objLibrary</exception>
		/// <exception cref="NullReferenceException">Environment was not set.</exception>
		/// <exception cref="DataAccessException">The data could not be read.</exception>
		public void LoadAllProducts(IList<IPRODUCT> lstProducts, ILIBRARY objLibrary, DateTime dtStartFilter, DateTime dtEndFilter)
		{
			// The filters are converted to UTC before the DAO sees them. A value of kind
			// Unspecified is treated as local time by ToUniversalTime.
			dtStartFilter = dtStartFilter.ToUniversalTime();
			dtEndFilter = dtEndFilter.ToUniversalTime();
			// The caller's list is wrapped so the DAO can fill it with editable items while the
			// caller sees read-only product interfaces.
			GenericDualList<IEDITABLE_PRODUCT, IPRODUCT> lstDual = new GenericDualList<IEDITABLE_PRODUCT, IPRODUCT>(lstProducts);
			this._objLibraryDAO.LoadAllProducts(lstDual, objLibrary, dtStartFilter, dtEndFilter);
		}

		/// <summary>
		/// Loads all the items from a specific library and that could not exceed a specific limit.
		/// </summary>
		/// <param name="lstProducts">The list to be loaded.</param>
		/// <param name="objLibrary">The library.</param>
		/// <exception cref="ArgumentNullException">lstProducts or objLibrary</exception>
		/// <exception cref="System.NullReferenceException">Enviromment was not set.</exception>
		/// <exception cref="DataAccessException">The data could not be read.</exception>
		public void LoadAllProducts(IList<IPRODUCT> lstProducts, ILIBRARY objLibrary)
		{
			GenericDualList<IEDITABLE_PRODUCT, IPRODUCT> lstDual = new GenericDualList<IEDITABLE_PRODUCT, IPRODUCT>(lstProducts);
			this._objLibraryDAO.LoadAllProducts(lstDual, objLibrary);
		}

        /// <summary>
        /// Gets the item from a specific library.
        /// </summary>
        /// <param name="sPartNumber">The item part number.</param>
        /// <param name="objLibrary">The library.</param>
        /// <exception cref="ArgumentNullException">sPartNumber or objLibrary</exception>
        /// <exception cref="System.NullReferenceException">Enviromment was not set.</exception>
        /// <exception cref="DataAccessException">The data could not be read.</exception>
		public IPRODUCT GetProduct(string sPartNumber, ILIBRARY objLibrary)
		{
			return this._objLibraryDAO.GetProduct(sPartNumber, objLibrary);
		}

		/// <summary>
		/// Gets the path of a graphic file. This method will try to ensure that the file exists in the user's
		/// graphics folder. If the file is not in that folder (or the file is outdated), it will download the file from 
		/// the source library.
		/// </summary>
		/// <param name="objGraphic">The graphic.</param>
		/// <param name="objGraphicDownloader">The service to download the graphic file.</param>
		/// <exception cref="ArgumentNullException">objGraphic or objGraphicDownloader</exception>
		/// <exception cref="System.NullReferenceException">Enviromment was not set.</exception>
        /// <exception cref="System.ArgumentException">objGraphicDownloader does not have the proper configuration.</exception>
        public string GetGraphicFileFullPath(IPRODUCT_GRAPHIC objGraphic, IDownloadProductGraphic objGraphicDownloader)
        {
            // Define the full path of the graphic file
            var sFileGraphicsFolderFullPath = ServiceManager.GetCurrentLocationLibraryGraphicsPath(objGraphic.Product.Library);
            var sFileFullPath = Path.Combine(sFileGraphicsFolderFullPath, objGraphic.Filename); // ex: ...\JaldeFen\Assets\[AuthorNumber]\[LibraryNumber]\Graphic.mgf
            var oTmpGraphicFileInfo = new FileInfo(sFileFullPath); // Converts the path file to a FileInfo
            // The combined path is normalised through FileInfo, so the path returned and the path
            // handed to the downloader are the same absolute form.
            sFileFullPath = oTmpGraphicFileInfo.FullName;
            
            // The author and library numbers are part of the key because two libraries may hold
            // graphics with the same file name. For example, author "12", library "3" and
            // "Chair.mgf" give "12_3_Chair.mgf".
            var sGraphicFileKey = string.Format(CONST_S_GRAPHIC_FILE_KEY_FORMAT, objGraphic.Product.Library.Author.Number, objGraphic.Product.Library.Number, objGraphic.Filename);

            // If the file was already checked once, just return the file's path
            if (oTmpGraphicFileInfo.Exists && this._lstAlreadyCheckedFiles.Contains(sGraphicFileKey))
            {
                return sFileFullPath;
            }

            // If the file exists and (its size is zero or its size is the same as the objGraphic.FileSize) and its updated date
            // is newer than objGraphic.FileDateUTC, just return the file's path
            var bDoesFileExist = oTmpGraphicFileInfo.Exists;
            // When the metadata size is zero and the file exists, the date and size checks are
            // skipped and the file is accepted as it stands. A missing file is always handled by
            // the download branch, whatever the size.
            if (!bDoesFileExist || objGraphic.FileSize != 0)
            {
                var bIsFileDateUpToDate = bDoesFileExist && CompareDateNewer(objGraphic, oTmpGraphicFileInfo);
                var bIsFileSizeUpToDate = bDoesFileExist && oTmpGraphicFileInfo.Length == objGraphic.FileSize;

                // Only an existing file whose write time is at least the metadata date and whose
                // length matches exactly is kept. A missing, older or differently sized file is
                // fetched again.
                if (!bDoesFileExist || !bIsFileDateUpToDate || !bIsFileSizeUpToDate)
                {
                    //Ensures the directory exists
                    if (!ZlpIOHelper.DirectoryExists(oTmpGraphicFileInfo.Directory.FullName))
                    {
                        ZlpIOHelper.CreateDirectory(oTmpGraphicFileInfo.Directory.FullName);
                    }

                    // When the file is missing nothing is logged here. The date is tested first,
                    // so a file that is both older and of the wrong size is logged only as
                    // outdated.
                    if (bDoesFileExist)
                    {
                        if (!bIsFileDateUpToDate)
                        {
                            ServiceLoggerAncestor.TryLogMessage(String.Format("*** INFORMATION: the system will try to download the file {0} for the item {1} again because the file UTC date ({2}) is older than the metadata UTC date ({3}).", oTmpGraphicFileInfo.FullName, objGraphic.Product.PartNumber, oTmpGraphicFileInfo.LastWriteTimeUtc, objGraphic.FileDateUTC));
                        }
                        else
                        {
                            ServiceLoggerAncestor.TryLogMessage(String.Format("*** INFORMATION: the system will try to download the file {0} for the item {1} again because the file size ({2}) is different from the metadata file size ({3}).", oTmpGraphicFileInfo.FullName, objGraphic.Product.PartNumber, oTmpGraphicFileInfo.Length, objGraphic.FileSize));
                        }
                    }

                    // If the file doesn't exist
                    // 1) If downloader was present, try to download the file from the source library (and replace the file if already exists).
                    // 2) If downloader was not present, just return null (and not try to download the file).
                    if (objGraphicDownloader != null)
                    {
                        // If the download was successful
                        // 1) return the path of the downloaded file.
                        // If the download was not successful
                        // 1) if the local file (the file before the download) exists,
                        //    just return the path of the local file.
                        // 2) if the local file (the file before the download) does not exist,
                        //    return (or in this case, keep null) because there is not a local file to return and it was not possible to obtain the file.
                        // Done!
                        if (!objGraphicDownloader.DownloadFile(objGraphic, sFileFullPath))
                        {
                            // A failed download with no local copy returns null and leaves the key
                            // out of the checked set, so the next call tries again. With a local
                            // copy, the older file is returned and its key is recorded.
                            if (!bDoesFileExist)
                            {
                                ServiceLoggerAncestor.TryLogMessage(String.Format("*** ERROR: the system was not able to download the file {0} for the item {1}, and this files does not exist locally. Returning NULL. See details below.", oTmpGraphicFileInfo.FullName, objGraphic.Product.PartNumber));
                                ServiceLoggerAncestor.TryLogError(objGraphicDownloader.GetLastError());
                                return null;
                            }
                            else
                            {
                                ServiceLoggerAncestor.TryLogMessage(String.Format("*** WARNING: the system was not able to download the file {0} for the item {1}, but this file already exists locally. Returning the local file.", oTmpGraphicFileInfo.FullName, objGraphic.Product.PartNumber));
                                ServiceLoggerAncestor.TryLogError(objGraphicDownloader.GetLastError());
                            }
                        }
                    }
                    else if (!bDoesFileExist)
                    {
                        return null;
                    }
                }
            }

            // Adds are serialised with a lock, but the Contains reads above are not under it.
            lock(this._objAlreadyCheckedFilesLocker)
            {
                this._lstAlreadyCheckedFiles.Add(sGraphicFileKey);
            }
            return sFileFullPath;
        }

        /// <summary>
        /// Clears the thumbnail cache deleting the default thumbnail folder.
        /// </summary>
        public void ClearThumbnailCache()
        {
            // Only the subfolders of the thumb root are deleted. Files lying directly in the root
            // stay.
            foreach (ZlpDirectoryInfo oDirInfo in ZlpIOHelper.GetDirectories(ProductServices.CONST_S_THUMB_FILE_LOCAL_ROOT_PATH))
            {
				oDirInfo.Delete(true);
            }
			// Only the in-memory record of checked thumbs is reset, while the records of checked
			// graphic files stay. A thumb recreated later will go through the date check again.
			this._lstAlreadyCheckedPreviewFiles.Clear();
		}

        /// <summary>
        /// Clears the render cache deleting the default thumbnail folder.
        /// </summary>
        public void ClearRenderCache()
        {
            // Render files are not tracked in any checked set, so only the folders need removing.
            foreach (ZlpDirectoryInfo oDirInfo in ZlpIOHelper.GetDirectories(ProductServices.CONST_S_RENDER_FILE_LOCAL_ROOT_PATH))
            {
                oDirInfo.Delete(true);
            }
        }

		/// <summary>
		/// Gets the online address of the thumb for a given graphic.
		/// </summary>
		/// <param name="sAuthorNumber">Author number.</param>
		/// <param name="sLibraryNumber">Library number.</param>
		/// <param name="sGraphicFilename">The graphic file name.</param>
		/// <param name="sBaseWebAddress">The base web address.</param>
		/// <returns>The address of the online thumb for the graphic.</returns>
		public static Uri GetOnlineThumbFullPath(string sAuthorNumber, string sLibraryNumber, string sGraphicFilename, string sBaseWebAddress)
		{
			// The online thumb uses the graphic name with a bmp extension. For example,
			// "Chair.mgf" becomes "Chair.bmp" under "12/3/Thumbs/", giving
			// "12/3/Thumbs/Chair.bmp".
			string sThumbFileName = Path.ChangeExtension(sGraphicFilename, ProductServices.CONST_S_THUMB_FILE_EXTENSION);
			string sThumbDirectory = string.Format(ProductServices.CONST_S_ONLINE_THUMB_DIRECTORY_PATH_FORMAT, sAuthorNumber, sLibraryNumber);
			string sRelativeThumbPath = sThumbDirectory + sThumbFileName;

			// Relative resolution follows the Uri rules: if the base address does not end with a
			// slash, its last segment is replaced rather than extended.
			return new Uri(new Uri(sBaseWebAddress), sRelativeThumbPath);
		}

		/// <summary>
		/// Gets the base folder where the thumbnails from given artwork are stored in the local file system.
		/// </summary>
		/// <param name="sAuthorNumber">Author number</param>
		/// <param name="sLibraryNumber">Library number</param>
		/// <returns>Returns the base folder where the thumbnails from given artwork are stored in the local file system.</returns>
        public static string GetGraphicThumbRootFolder(string sAuthorNumber, string sLibraryNumber)
        {
            // The local layout is Thumbs\[author]\[library], the same folders that
            // GetGraphicThumbFullPath writes into and that ClearThumbnailCache removes.
            string sAuthorPath = ZlpPathHelper.Combine(ProductServices.CONST_S_THUMB_FILE_LOCAL_ROOT_PATH, sAuthorNumber);

            return ZlpPathHelper.Combine(sAuthorPath, sLibraryNumber);
        }

		/// <summary>
		/// Gets the base folder where the renders from given artwork are stored in the local file system.
		/// </summary>
		/// <param name="sAuthorNumber">Author number</param>
		/// <param name="sLibraryNumber">Library number</param>
		/// <returns>Returns the base folder where the renders from given artwork are stored in the local file system.</returns>
		public static string GetGraphicRenderRootFolder(string sAuthorNumber, string sLibraryNumber)
		{
			string sAuthorPath = ZlpPathHelper.Combine(ProductServices.CONST_S_RENDER_FILE_LOCAL_ROOT_PATH, sAuthorNumber);

			return ZlpPathHelper.Combine(sAuthorPath, sLibraryNumber);
		}

		/// <summary>
		/// Gets the full path of a thumb for a given graphic.
		/// </summary>
		/// <param name="sGraphicFileName">The graphic file name.</param>
		/// <param name="sAuthorNumber">Author number.</param>
		/// <param name="sLibraryNumber">Library number.</param>
		/// <returns>A string with the full path of the thumb for the graphic.</returns>
		public static string GetGraphicThumbFullPath(string sGraphicFileName, string sAuthorNumber, string sLibraryNumber)
		{
			// This must keep the same layout as GetGraphicThumbRootFolder, or thumbs would be
			// written outside the folder that root describes.
			string sThumbFileName = Path.ChangeExtension(sGraphicFileName, ProductServices.CONST_S_THUMB_FILE_EXTENSION);
			string sAuthorPath = ZlpPathHelper.Combine(ProductServices.CONST_S_THUMB_FILE_LOCAL_ROOT_PATH, sAuthorNumber);
			string sBaseThumbPath = ZlpPathHelper.Combine(sAuthorPath, sLibraryNumber);
			string sThumbFullPath = ZlpPathHelper.Combine(sBaseThumbPath, sThumbFileName);

			return sThumbFullPath;
		}

		/// <summary>
		/// Gets the full local thumb path for a graphic.
		/// </summary>
		/// <param name="objGraphic">The graphic.</param>
		/// <returns>Returns the local path of the thumbnail for graphic.</returns>
		public string GetGraphicThumbFullPath(IPRODUCT_GRAPHIC objGraphic)
		{
			return GetGraphicThumbFullPath(objGraphic.Filename, objGraphic.Product.Library.Author.Number, objGraphic.Product.Library.Number);
		}

		/// <summary>
		/// Gets the thumbnail for a graphic.
		/// </summary>
		/// <param name="objGraphic">The graphic.</param>
		/// <param name="objPreviewDownloader">The preview downloader.</param>
		/// <returns>The file (extracted from the source library) or NULL if the file could not be extracted.</returns>
		/// <exception cref="ArgumentNullException">objGraphic or objPreviewDownloader</exception>
		/// <exception cref="System.NullReferenceException">Enviromment was not set.</exception>
		/// <exception cref="PreviewServicesDownloadException">An error has occurred while downloading or caching the file.</exception>
		public string GetGraphicThumbFullPath(IPRODUCT_GRAPHIC objGraphic, IDownloadProductThumb objPreviewDownloader)
		{
			// The thumb path is built from the graphic's author and library numbers and its file
			// name with the extension changed to bmp.
			string sThumbFullPath = this.GetGraphicThumbFullPath(objGraphic);

			bool bIsUpToDate = this.IsGraphicThumbUpToDate(objGraphic);

			// When the download fails but an older thumb exists on disk, that file's path is still
			// returned, so callers may get a stale image rather than null.
			if (!bIsUpToDate)
			{
				bool bWasDownloaded = objPreviewDownloader.DownloadFile(objGraphic, sThumbFullPath);

				if (!bWasDownloaded && !ZlpIOHelper.FileExists(sThumbFullPath))
				{
					return null;
				}
			}

			return sThumbFullPath;
		}

		/// <summary>
		/// Checks if the thumb for a graphic is up to date.
		/// </summary>
		/// <param name="objGraphic">The graphic.</param>
		/// <returns>A boolean indicating if the thumb for the graphic is up to date.</returns>
		/// <exception cref="ArgumentNullException">objGraphic</exception>
		/// <exception cref="System.NullReferenceException">Enviromment was not set.</exception>
		public bool IsGraphicThumbUpToDate(IPRODUCT_GRAPHIC objGraphic)
		{
			ZlpFileInfo objThumbFileInfo = new ZlpFileInfo(this.GetGraphicThumbFullPath(objGraphic));
			var thumbFilePath = objThumbFileInfo.FullName;
			string sGraphicFileKey = string.Format(CONST_S_GRAPHIC_FILE_KEY_FORMAT, objGraphic.Product.Library.Author.Number, objGraphic.Product.Library.Number, objGraphic.Filename);

            // If the file was already checked once, just return that it is up to date
            if (objThumbFileInfo.Exists && this._lstAlreadyCheckedPreviewFiles.Contains(sGraphicFileKey))
            {
                return true;
            }

            // If the file exists and its updated date is newer than objGraphic.FileDateUTC, just return true, otherwise return false
            bool bDoesFileExist = objThumbFileInfo.Exists;
            // Thumbnails are judged by date only: a thumb written at or after the graphic's
            // metadata date counts as current, whatever its size.
            if (!bDoesFileExist || !CompareDateNewer(objGraphic, objThumbFileInfo))
            {
                return false;
            }

            // Only a thumb that passed the check is cached. A stale or missing one is checked
            // again on every call.
            lock(this._objAlreadyCheckedPreviewLocker)
            {
                this._lstAlreadyCheckedPreviewFiles.Add(sGraphicFileKey);
            }

            return true;
        }

		/// <summary>
		/// Sets the thumbnail image file for a given graphic.
		/// </summary>
		/// <param name="objGraphic">The graphic that contains the image to be set.</param>
		/// <param name="arrImage">Byte Array with the image itself.</param>
		/// <exception cref="ArgumentNullException">objGraphic</exception>
		/// <exception cref="System.NullReferenceException">Enviromment was not set.</exception>
		public void SetGraphicThumbnail(IPRODUCT_GRAPHIC objGraphic, byte[] arrImage)
		{
			string sThumbFullPath = this.GetGraphicThumbFullPath(objGraphic);

			using (var oImageMemoryStream = new MemoryStream(arrImage))
			{
				// The Bitmap is not disposed here. Any failure in creating the folder or saving is
				// swallowed by the empty catch, so callers get no signal that the thumb was not
				// written.
				var oImage = new Bitmap(oImageMemoryStream);
				try
                {
					string sFileName = ZlpPathHelper.GetFileNameFromFilePath(sThumbFullPath);

					// The file name is cut from the end of the full path to get its folder, which
					// is created before saving.
					ZlpIOHelper.CreateDirectory(sThumbFullPath.Remove(sThumbFullPath.Length - sFileName.Length));

					// Bitmap.Save with no format argument writes PNG data, whatever the bmp
					// extension says.
					oImage.Save(sThumbFullPath);
				}
                catch (Exception)
                {
                }
            }
		}

		#endregion

		#region Product Family Methods

		/// <summary>
		/// Gets the specific product family form its GUID.
		/// </summary>
		/// <param name="objLibrary">The library.</param>
		/// <param name="sFamilyGUID">The family GUID.</param>
		/// <exception cref="ArgumentNullException">sFamilyGUID or objLibrary</exception>
		/// <exception cref="NullReferenceException">Environment was not set.</exception>
		/// <exception cref="DataAccessException">The data could not be read.</exception>
		public IPRODUCT_FAMILY GetFamilyByGUID(ILIBRARY objLibrary, string sFamilyGUID)
		{
			return this._objLibraryDAO.GetFamilyByGUID(objLibrary, sFamilyGUID);
		}

		/// <summary>
		/// Gets the specific product from the library that contains the product.
		/// </summary>
		/// <param name="objLibrary">The library.</param>
		/// <param name="objProduct">The product.</param>
		/// <exception cref="ArgumentNullException">objProduct or objLibrary</exception>
		/// <exception cref="NullReferenceException">Environment was not set.</exception>
		/// <exception cref="DataAccessException">The data could not be read.</exception>
		public IPRODUCT_FAMILY GetFamilyByProdPartNumber(ILIBRARY objLibrary, IPRODUCT objProduct)
		{
			// Only the part number is passed down, so objProduct must not be null.
			return this._objLibraryDAO.GetFamilyByProdPartNumber(objLibrary, objProduct.PartNumber);
		}

		#endregion

		#region Tag Methods

		/// <summary>
		/// Loads the product tags.
		/// </summary>
		/// <param name="lstTags">The list to be loaded.</param>
		/// <param name="objProduct">The product.</param>
		/// <exception cref="ArgumentNullException">lstTags or objProduct</exception>
		/// <exception cref="NullReferenceException">Environment was not set.</exception>
		/// <exception cref="DataAccessException">The data could not be read.</exception>
		public void LoadProductTags(IList<IPRODUCT_TAG> lstTags, IPRODUCT objProduct)
		{
			GenericDualList<IEDITABLE_PRODUCT_TAG, IPRODUCT_TAG> lstDual = new GenericDualList<IEDITABLE_PRODUCT_TAG, IPRODUCT_TAG>(lstTags);
			// The library comes from the product itself, so a product with no library cannot be
			// used here.
			this._objLibraryDAO.LoadProductTags(lstDual, objProduct.Library, objProduct);
		}

		/// <summary>
		/// Gets the list with the common tags from a list of products
		/// </summary>
		/// <param name="lstTags">List with the tags</param>
		/// <param name="lstProducts">List of products</param>
		/// <exception cref="ArgumentNullException">Argument null.</exception>
		public void LoadCommonProductTags(IList<string> lstTags, IList<IPRODUCT> lstProducts)
		{
			// It's necessary to get the common tags by library and part number because the DAO implementation
			// uses the library and part number
			IPRODUCT objCurrentProduct = lstProducts[0];
			// The first product's tags start the running intersection. Each later product narrows
			// it, so the result keeps the first product's order and spelling.
			IList<IEDITABLE_PRODUCT_TAG> lstCommonTags = new List<IEDITABLE_PRODUCT_TAG>();
			this._objLibraryDAO.LoadProductTags(lstCommonTags, objCurrentProduct.Library, objCurrentProduct);
			// Each pass reloads one product's tags and keeps only names found in both lists.
			for(int i = 1; i < lstProducts.Count; i++)
			{
				IList<IEDITABLE_PRODUCT_TAG> lstTagsTemp = new List<IEDITABLE_PRODUCT_TAG>();
				IPRODUCT objTmpProduct = lstProducts[i];
				this._objLibraryDAO.LoadProductTags(lstTagsTemp, objTmpProduct.Library, objTmpProduct);
				lstCommonTags = this.GetCommonTags(lstCommonTags, lstTagsTemp);
			}
			// Duplicate names in the first product's tags survive the intersection and are added
			// more than once.
			foreach (IEDITABLE_PRODUCT_TAG objTag in lstCommonTags)
			{
				lstTags.Add(objTag.Name);
			}
		}

		/// <summary>
		/// Gets the common tags from two lists of tags
		/// </summary>
		/// <param name="lstTags1">List of tags</param>
		/// <param name="lstTags2">List of tags to be compared</param>
		/// <returns>A list with the common tags from the two lists</returns>
		private IList<IEDITABLE_PRODUCT_TAG> GetCommonTags(IList<IEDITABLE_PRODUCT_TAG> lstTags1, IList<IEDITABLE_PRODUCT_TAG> lstTags2)
		{
			IList<IEDITABLE_PRODUCT_TAG> lstCommonTags = new List<IEDITABLE_PRODUCT_TAG>();
			foreach (IEDITABLE_PRODUCT_TAG objTag in lstTags1)
			{
				// Names are matched ignoring case with the invariant culture, so "Oak" and "OAK"
				// count as the same tag.
				if (lstTags2.FirstOrDefault(objItem => objItem.Name.Equals(objTag.Name, StringComparison.InvariantCultureIgnoreCase)) != null)
				{
					lstCommonTags.Add(objTag);
				}
			}
			return lstCommonTags;
		}

		#endregion

		private void CheckWritePrivilegies(FileInfo objInfo)
		{
			// The probe file sits beside the target with a "lck" extension. Writing it and then
			// deleting it throws if the folder cannot be written to.
			string sTmpName = Path.ChangeExtension(objInfo.FullName, "lck");

			File.WriteAllText(sTmpName, "");
			File.Delete(sTmpName);
		}

		private static bool CompareDate(IPRODUCT_GRAPHIC objGraphic, FileInfo objInfo)
		{
			DateTime dtMetadata = objGraphic.FileDateUTC;
			DateTime dtFileInfoLastWrite = objInfo.LastWriteTimeUtc;
			// Equality is checked to the second, so sub-second differences between file-system
			// time and metadata time do not count.
			bool bIsEqual = dtFileInfoLastWrite.Year == dtMetadata.Year
				&& dtFileInfoLastWrite.Month == dtMetadata.Month
				&& dtFileInfoLastWrite.Day == dtMetadata.Day
				&& dtFileInfoLastWrite.Hour == dtMetadata.Hour
				&& dtFileInfoLastWrite.Minute == dtMetadata.Minute
				&& dtFileInfoLastWrite.Second == dtMetadata.Second;

			return bIsEqual;
		}

		private static bool CompareDateNewer(IPRODUCT_GRAPHIC objGraphic, FileInfo objInfo)
		{
			DateTime dtFileInfoLastWrite = objInfo.LastWriteTimeUtc;
			return CompareDateNewer(objGraphic, dtFileInfoLastWrite);
		}

		private static bool CompareDateNewer(IPRODUCT_GRAPHIC objGraphic, ZlpFileInfo objInfo)
		{
			// The ZlpFileInfo write time is converted to UTC here, so both overloads compare UTC
			// against FileDateUTC.
			DateTime dtFileInfoLastWrite = objInfo.LastWriteTime.ToUniversalTime();
			return CompareDateNewer(objGraphic, dtFileInfoLastWrite);
		}

		private static bool CompareDateNewer(IPRODUCT_GRAPHIC objGraphic, DateTime dtFileInfoLastWrite)
		{
			DateTime dtMetadata = objGraphic.FileDateUTC;
			// A file time equal to the metadata time counts as up to date, not only a strictly
			// newer one.
			return dtFileInfoLastWrite.CompareTo(dtMetadata) >= 0;
		}
	}
}
