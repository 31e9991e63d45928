/*
 * Stores each author's textures as one XML file per texture, named after the texture number, in
 * the author's textures directory resolved through ServiceManager. A textures_info.xml file in the
 * same directory keeps the author number, metadata date and texture count as root attributes.
 * DoGetTexture reads a texture, caches it under "author|number", loads it through XmlConverter
 * with a nested mapper that picks concrete data classes for interfaces, and links each image back
 * to its texture. Posting a texture deletes and rewrites its file, and removing one deletes the
 * file and evicts the cache entry. Most file operations catch exceptions and return null, false or
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Services;
using PELRIMEX.Core.Utils;

namespace PELRIMEX.Core.DAO.XmlDAO
{
	public class XmlDAOTexture : AXMLLocationAwareDAO, ITextureDAO, IIDSLocationAwareDAO
	{
		/// <summary>
		/// Texture files match "*.xml", and so does textures_info.xml; GetTotalTextureCount
		/// subtracts that file from its count.
		/// </summary>
		private const string CONST_S_TEXTURE_FILE_EXTENSION = "xml";
		private const string CONST_S_TEXTURES_INFO_FILENAME = "textures_info.xml";
		private const string CONST_S_TEXTURES_INFO_ROOT_TAG = "texturesinfo";
		private const string CONST_S_ATT_AUTHOR_NUMBER = "author";
		private const string CONST_S_ATT_METADATA_DATE = "metadate";
		private const string CONST_S_ATT_TEXTURES_COUNT = "count";

		/// <summary>
		/// Texture info keyed by author number.
		/// </summary>
		private CacheManager<string, XmlAuthorTexturesInfo> _mapTexturesInfoByKey = new CacheManager<string, XmlAuthorTexturesInfo>(50);
		/// <summary>
		/// Loaded textures keyed by author number + '|' + texture number; DoRemoveTexture builds
		/// the same key to evict an entry.
		/// </summary>
		private CacheManager<string, XmlTexture> _mapTextureByKey = new CacheManager<string, XmlTexture>(500);
		private XmlTextureMapper _objInterfaceMapper = new XmlTextureMapper();

		public XmlDAOTexture(ILOCATION objLocation) : base(objLocation)
		{
			
		}

		/// <summary>
		/// Resolves the author's path on every call; a null result means the file is missing or
		/// could not be read.
		/// </summary>
		IEDITABLE_TEXTURE ITextureDAO.GetTexture(IAUTHOR objAuthor, string sTextureNumber)
		{
			return this.DoGetTexture(sTextureNumber, objAuthor, ServiceManager.GetCurrentLocationAuthorTexturesPath(objAuthor));
		}

		/// <summary>
		/// Returns without adding anything when the path lookup throws or the directory is missing.
		/// Each file name without extension is taken as a texture number, and files that fail to
		/// load are skipped. The caller's collection is added to, never cleared.
		/// </summary>
		void ITextureDAO.LoadAllTextureList(ICollection<IEDITABLE_TEXTURE> lstTextures, IAUTHOR objAuthor)
		{
			string sAuthorPath = null;
			try
			{
				sAuthorPath = ServiceManager.GetCurrentLocationAuthorTexturesPath(objAuthor);
				if (!Directory.Exists(sAuthorPath))
					return;
			}
			catch (Exception) { return; }

			string[] arrFiles = Directory.GetFiles(sAuthorPath, "*." + XmlDAOTexture.CONST_S_TEXTURE_FILE_EXTENSION);

			foreach (string sFile in arrFiles)
			{
				IEDITABLE_TEXTURE objTexture = this.DoGetTexture(Path.GetFileNameWithoutExtension(sFile), objAuthor, sAuthorPath);
				if (objTexture != null)
				{
					lstTextures.Add(objTexture);
				}
			}
		}

		/// <summary>
		/// Reuses the cached or stored info object when there is one, so the cached instance is
		/// changed in place. It then recounts the files, takes the date from the author, writes the
		/// three root attributes to the info file and refreshes the cache. The count is taken
		/// before the write, so on a first run it is every .xml file, since no info file exists
		/// yet.
		/// </summary>
		IAUTHOR_TEXTURES_INFO ITextureDAO.UpdateTexturesInfo(IAUTHOR objAuthor)
		{
			XmlAuthorTexturesInfo objTexturesInfo = this.DoGetTexturesInfo(objAuthor);
			if (objTexturesInfo == null)
			{
				objTexturesInfo = new XmlAuthorTexturesInfo();
			}

			objTexturesInfo.Author = objAuthor;
			objTexturesInfo.TexturesCount = ((ITextureDAO)this).GetTotalTextureCount(objAuthor);
			objTexturesInfo.MetadataDateUTC = objAuthor.TexturesMetadataDateUTC;

			string sTexturesFilesDir = ServiceManager.GetCurrentLocationAuthorTexturesPath(objAuthor);
			string sInfoFile = Path.Combine(sTexturesFilesDir, CONST_S_TEXTURES_INFO_FILENAME);
			SingleTreeLevelXmlDB objDB = new SingleTreeLevelXmlDB(sInfoFile, CONST_S_TEXTURES_INFO_ROOT_TAG, new XmlTagType(CONST_S_TEXTURES_INFO_ROOT_TAG, CONST_S_ATT_AUTHOR_NUMBER));
			Dictionary<string, string> mapAttribs = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
			mapAttribs[CONST_S_ATT_AUTHOR_NUMBER] = objAuthor.Number;
			mapAttribs[CONST_S_ATT_METADATA_DATE] = AXmlDB.ConvertDateToString(objTexturesInfo.MetadataDateUTC);
			mapAttribs[CONST_S_ATT_TEXTURES_COUNT] = objTexturesInfo.TexturesCount.ToString();
			objDB.WriteRootAttributes(mapAttribs);

			this._mapTexturesInfoByKey.Update(objAuthor.Number, objTexturesInfo);
			return objTexturesInfo;
		}
		/// <summary>
		/// For each texture file, refreshes the size and UTC date of up to four images (main,
		/// transparency, bump, cutouts) from files in the graphics directory, then rewrites the
		/// texture XML with the new values.
		/// </summary>
		void ITextureDAO.UpdateImageFilesInfo(IAUTHOR objAuthor)
		{
			string sAuthorPath = null;
			string sAuthorGraphicsPath = null;
			try
			{
				sAuthorPath = ServiceManager.GetCurrentLocationAuthorTexturesPath(objAuthor);
				if (!Directory.Exists(sAuthorPath))
					return;

				sAuthorGraphicsPath = ServiceManager.GetCurrentLocationAuthorTexturesGraphicsPath(objAuthor);
				if (!Directory.Exists(sAuthorPath))
					return;
			}
			catch (Exception) { return; }
			
			string[] arrFiles = Directory.GetFiles(sAuthorPath, "*." + XmlDAOTexture.CONST_S_TEXTURE_FILE_EXTENSION);
			
			foreach (string sFile in arrFiles)
			{
				XmlTexture objTexture = this.DoGetTexture(Path.GetFileNameWithoutExtension(sFile), objAuthor, sAuthorPath);
				if (objTexture != null)
				{
					if (objTexture.Image != null)
					{
						this.DoUpdateImageDataFileInfo(sAuthorPath, sAuthorGraphicsPath, objTexture.Image);
					}
					if (objTexture.TransparencyInfo != null && objTexture.TransparencyInfo.Image != null)
					{
						this.DoUpdateImageDataFileInfo(sAuthorPath, sAuthorGraphicsPath, objTexture.TransparencyInfo.Image);
					} 
					if (objTexture.Bump != null && objTexture.Bump.Image != null)
					{
						this.DoUpdateImageDataFileInfo(sAuthorPath, sAuthorGraphicsPath, objTexture.Bump.Image);
					}
					if (objTexture.Cutouts != null && objTexture.Cutouts.Image != null)
					{
						this.DoUpdateImageDataFileInfo(sAuthorPath, sAuthorGraphicsPath, objTexture.Cutouts.Image);
					}

					this.DoPostTexture(objTexture, sAuthorPath);
				}
			}
		}
		IAUTHOR_TEXTURES_INFO ITextureDAO.GetTexturesInfo(IAUTHOR objAuthor)
		{
			return this.DoGetTexturesInfo(objAuthor);
		}
		/// <summary>
		/// Counts *.xml files and drops one when the info file exists; for example, five .xml files
		/// including textures_info.xml give 4. Unlike the other entry points, exceptions from the
		/// path lookup or GetFiles are not caught here.
		/// </summary>
		int ITextureDAO.GetTotalTextureCount(IAUTHOR objAuthor)
		{
			string sAuthorPath = ServiceManager.GetCurrentLocationAuthorTexturesPath(objAuthor);
			if (!Directory.Exists(sAuthorPath))
				return 0;

			string[] arrFiles = Directory.GetFiles(sAuthorPath, "*." + XmlDAOTexture.CONST_S_TEXTURE_FILE_EXTENSION);
			string sInfoFile = Path.Combine(sAuthorPath, CONST_S_TEXTURES_INFO_FILENAME);

			if (File.Exists(sInfoFile))
			{
				//Exclude the textures info file 
				return Math.Max(0, arrFiles.Length - 1);
			}
			else
			{
				return Math.Max(0, arrFiles.Length);
			}
		}

		/// <summary>
		/// Applies to both caches together.
		/// </summary>
		public override void DisableCaching()
		{
			this._mapTexturesInfoByKey.DisableCaching();
			this._mapTextureByKey.DisableCaching();
		}

		public override void EnableCaching()
		{
			this._mapTexturesInfoByKey.EnableCaching();
			this._mapTextureByKey.EnableCaching();
		}

		/// <summary>
		/// When GetRootNodeInfo returns null, the result is null and nothing is cached, so the next
		/// call reads the file again. A missing count attribute reads as 0.
		/// </summary>
		private XmlAuthorTexturesInfo DoGetTexturesInfo(IAUTHOR objAuthor)
		{
			if (this._mapTexturesInfoByKey.Contains(objAuthor.Number))
			{
				return this._mapTexturesInfoByKey.GetItem(objAuthor.Number);
			}

			string sTexturesFilesDir = ServiceManager.GetCurrentLocationAuthorTexturesPath(objAuthor);
			string sInfoFile = Path.Combine(sTexturesFilesDir, CONST_S_TEXTURES_INFO_FILENAME);
			SingleTreeLevelXmlDB objDB = new SingleTreeLevelXmlDB(sInfoFile, CONST_S_TEXTURES_INFO_ROOT_TAG, new XmlTagType(CONST_S_TEXTURES_INFO_ROOT_TAG, CONST_S_ATT_AUTHOR_NUMBER));
			XmlNode objInfoNode = objDB.GetRootNodeInfo();
			if (objInfoNode == null)
			{
				return null;
			}

			XmlAuthorTexturesInfo objTexturesInfo = new XmlAuthorTexturesInfo();
			objTexturesInfo.Author = objAuthor;
			objTexturesInfo.MetadataDateUTC = AXmlDB.GetDatetimeAttribute(objInfoNode, CONST_S_ATT_METADATA_DATE);
			objTexturesInfo.TexturesCount = AXmlDB.GetOptionalIntegerAttribute(objInfoNode, CONST_S_ATT_TEXTURES_COUNT, 0);

			this._mapTexturesInfoByKey.Update(objAuthor.Number, objTexturesInfo);
			return objTexturesInfo;
		}

		/// <summary>
		/// For author "A1" and texture "T7" the key is "A1|T7" and the file is "T7.xml".
		/// Path.ChangeExtension replaces any existing extension in the number, so "T.7" maps to
		/// "T.xml". A missing file, or any exception, yields null and caches nothing.
		/// </summary>
		private XmlTexture DoGetTexture(string sTextureNumber, IAUTHOR objAuthor, string sAuthorPath)
		{
			string sKey = objAuthor.Number + '|' + sTextureNumber;
			if (this._mapTextureByKey.Contains(sKey))
			{
				return this._mapTextureByKey.GetItem(sKey);
			}

			try
			{
				string sTextureFile = Path.Combine(sAuthorPath, Path.ChangeExtension(sTextureNumber,CONST_S_TEXTURE_FILE_EXTENSION));
				
				if (!File.Exists(sTextureFile))
					return null;

				XmlTexture objTexture = new XmlTexture(objAuthor, sTextureNumber);
				XmlDocument objTextureDoc = new XmlDocument();
				// With no resolver, loading does not fetch external resources such as DTDs
				// referenced by the file.
				objTextureDoc.XmlResolver = null;
				objTextureDoc.Load(sTextureFile);
				//Load the instance
				XmlConverter.LoadFromDocument(objTextureDoc, objTexture, this._objInterfaceMapper);
				//Cache the instance
				this._mapTextureByKey.Update(sKey, objTexture);

				//Assign the proper texture references
				if (objTexture.Image != null)
				{
					// Image back-references are set after the texture is cached, on the same
					// instance, so later cache hits see them as well.
					objTexture.Image.Texture = objTexture;
				}
				if (objTexture.TransparencyInfo != null && objTexture.TransparencyInfo.Image != null)
				{
					objTexture.TransparencyInfo.Image.Texture = objTexture;
				}
				if (objTexture.Bump != null && objTexture.Bump.Image != null)
				{
					objTexture.Bump.Image.Texture = objTexture;
				}
				if (objTexture.Cutouts != null && objTexture.Cutouts.Image != null)
				{
					objTexture.Cutouts.Image.Texture = objTexture;
				}

				return objTexture;
			}
			catch (Exception) 
			{ 
				return null; 
			}
		}
		
		/// <summary>
		/// Creates the author directory when needed, then writes the file; any exception becomes
		/// false.
		/// </summary>
		protected bool DoPostTexture(ITEXTURE objTextureToSave)
		{
			try
			{
				//Ensure the location directory
				string sTextureSupplierPath = ServiceManager.GetCurrentLocationAuthorTexturesPath(objTextureToSave.Author);
				if (!Directory.Exists(sTextureSupplierPath))
				{
					Directory.CreateDirectory(sTextureSupplierPath);
				}

				return this.DoPostTexture(objTextureToSave, sTextureSupplierPath);
			}
			catch (Exception) 
			{ 
				return false; 
			}
		}

		/// <summary>
		/// We assume here that we have ensured in the calling function that the directories exist
		/// </summary>
		private bool DoPostTexture(ITEXTURE objTextureToSave, string sTextureSupplierPath)
		{
			// Deletes the old file before converting, so if conversion or saving then fails, the
			// old file is already gone and false is returned. The texture cache is not touched
			// here.
			try
			{
				string sTextureFile = Path.Combine(sTextureSupplierPath, Path.ChangeExtension(objTextureToSave.Number, CONST_S_TEXTURE_FILE_EXTENSION));
				if (File.Exists(sTextureFile))
				{
					File.Delete(sTextureFile);
				}

				XmlDocument objTextureDoc = XmlConverter.ConvertToDocument(objTextureToSave);
				objTextureDoc.Save(sTextureFile);
				return true;
			}
			catch (Exception) 
			{ 
				return false; 
			}
		}

		/// <summary>
		/// A missing author directory counts as success, and in that case the cache entry is not
		/// evicted.
		/// </summary>
		protected bool DoRemoveTexture(ITEXTURE objTextureToSave)
		{
			try
			{
				string sTextureSupplierPath = ServiceManager.GetCurrentLocationAuthorTexturesPath(objTextureToSave.Author);
				if (!Directory.Exists(sTextureSupplierPath))
				{
					return true;
				}

				return this.DoRemoveTexture(objTextureToSave, sTextureSupplierPath);
			}
			catch (Exception) 
			{ 
				return false; 
			}
		}
		/// <summary>
		/// We assume here that we have ensured in the calling function that the directories exist
		/// </summary>
		protected bool DoRemoveTexture(ITEXTURE objTextureToSave, string sTextureSupplierPath)
		{
			// Returns true even when the file did not exist, after evicting the cache key.
			try
			{
				string sTextureFile = Path.Combine(sTextureSupplierPath, Path.ChangeExtension(objTextureToSave.Number, CONST_S_TEXTURE_FILE_EXTENSION));
				if (File.Exists(sTextureFile))
				{
					File.Delete(sTextureFile);
				}
				this._mapTextureByKey.Remove(objTextureToSave.Author.Number + '|' + objTextureToSave.Number);

				return true;
			}
			catch (Exception) 
			{ 
				return false; 
			}
		}

		/// <summary>
		/// Only FileNotFoundException is caught, leaving both fields unchanged; FileSize is set
		/// before FileDateUTC, and other exception types propagate to the caller.
		/// </summary>
		private void DoUpdateImageDataFileInfo(string sAuthorPath, string sAuthorGraphicsPath, IEditableImageData objImageData)
		{
			try
			{
				FileInfo objImageFile = new FileInfo(Path.Combine(sAuthorGraphicsPath, objImageData.FileName));
				objImageData.FileSize = objImageFile.Length;
				objImageData.FileDateUTC = objImageFile.LastWriteTimeUtc;
			}
			catch (FileNotFoundException)
			{
				//If file was not found, don't update anything
			}
		}

		/// <summary>
		/// Matches a type that is, or extends, one of the listed interfaces. Checks run in this
		/// order and the first match wins, so a type extending several listed interfaces gets the
		/// earliest. Unlisted types yield null.
		/// </summary>
		private class XmlTextureMapper : IXmlConverterInterfaceMapper
		{
			public Type GetConcreteType(Type objInterfaceType)
			{
				if (this.HasInterface(objInterfaceType, typeof(ITransparencyData)))
				{
					return typeof(TransparencyData);
				}
				else if (this.HasInterface(objInterfaceType, typeof(IBumpData)))
				{
					return typeof(BumpData);
				}
				else if (this.HasInterface(objInterfaceType, typeof(ICutoutsData)))
				{
					return typeof(CutoutsData);
				}
				else if (this.HasInterface(objInterfaceType, typeof(IColorData)))
				{
					return typeof(ColorData);
				}
				else if (this.HasInterface(objInterfaceType, typeof(IAngleValue)))
				{
					return typeof(AngleValue);
				}
				else if (this.HasInterface(objInterfaceType, typeof(IImageData)))
				{
					return typeof(ImageData);
				}
				else if (this.HasInterface(objInterfaceType, typeof(IRotationData)))
				{
					return typeof(RotationData);
				}
				else if (this.HasInterface(objInterfaceType, typeof(IOffsetData)))
				{
					return typeof(OffsetData);
				}
				else if (this.HasInterface(objInterfaceType, typeof(IRepeatData)))
				{
					return typeof(RepeatData);
				}
				else if (this.HasInterface(objInterfaceType, typeof(IScaleData)))
				{
					return typeof(ScaleData);
				}
				else
				{
					return null;
				}
			}

			/// <summary>
			/// GetInterfaces also returns inherited interfaces, so indirect implementation counts.
			/// </summary>
			private bool HasInterface(Type objBase, Type objInterface)
			{
				return objBase == objInterface || objBase.GetInterfaces().Contains(objInterface);
			}
		}
	}
}
