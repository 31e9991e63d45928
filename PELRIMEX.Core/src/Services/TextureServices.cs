/*
 * Provides one location's texture operations. It decides which authors need texture metadata,
 * resolves texture image files in the local graphics folder and downloads them when needed, and
 * works out which textures a product's layers end up with. TextureApplier walks an option group
 * and its chain of selected sub-options, merging texture layers into a map keyed by layer number,
 * where deeper levels overwrite earlier ones. TextureApplyingResult gathers the merged layers both
 * overall and per position group. TextureAppliedLayer is the mutable record kept for each layer,
 * and its texture is replaced as deeper levels or later positions are read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SystemIO = System.IO;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Utils;
using System.Linq;
using PELRIMEX.Core.DAO;

namespace PELRIMEX.Core.Services
{
    public sealed class TextureServices
    {
        /// <summary>
        /// Key for the set of checked images, built from author number and file name, for example
        /// "A3_oak.jpg".
        /// </summary>
        const string CONST_S_TEXTURE_IMAGE_FILE_KEY_FORMAT = "{0}_{1}";

        ILOCATION _objLocation;
        IOptionDAO _objOptionDAO;
        ITextureDAO _objTextureDAO;
        ILibraryDAO _objLibraryDAO;
        /// <summary>
        /// Keys of image files already confirmed during this instance's lifetime. A hit skips the
        /// date comparison and the download as long as the file still exists. Entries are never
        /// removed.
        /// </summary>
        HashSet<string> _lstAlreadyCheckedImageFiles;

        internal TextureServices(ILOCATION objLocation, ILibraryDAO objLibraryDAO, IOptionDAO objOptionDAO, ITextureDAO objTextureDAO)
        {
            _objLocation = objLocation;
            _objOptionDAO = objOptionDAO;
            _objTextureDAO = objTextureDAO;
            _objLibraryDAO = objLibraryDAO;

            _lstAlreadyCheckedImageFiles = new HashSet<string>();
        }
 
        /// <summary>
        /// Returns the authors that contain textures and either have no textures info, have a
        /// metadata date different from the info's, or have fewer textures stored than the info
        /// lists. Read-only locations throw before any author is checked.
        /// </summary>
        public ICollection<IAUTHOR> GetAvailableTexturesMetadaUpdates()
        {
            if (_objLocation.Access == LocationAccess.Read)
                throw new UnauthorizedAccessException("Can't download to a read only Location");

            List<IEDITABLE_AUTHOR> lstAuthors = new List<IEDITABLE_AUTHOR>();
            _objLibraryDAO.LoadAuthors(lstAuthors);
            ICollection<IAUTHOR> lstResult = new List<IAUTHOR>();
            IAUTHOR_TEXTURES_INFO objTexturesInfo;
            foreach (IAUTHOR objAuthor in lstAuthors)
            {
                if (!objAuthor.ContainsTextures)
                    continue;
                else
                {
                    objTexturesInfo = _objTextureDAO.GetTexturesInfo(objAuthor);
                    if (objTexturesInfo != null)
                    {
                        // Example: info listing 120 textures while 100 are stored marks the author
                        // even when the dates match.
                        if (!DateTimeUtils.IsSameDateTime(objAuthor.TexturesMetadataDateUTC,
                            objTexturesInfo.MetadataDateUTC) ||
                            objTexturesInfo.TexturesCount > _objTextureDAO.GetTotalTextureCount(objAuthor))
                        {
                            lstResult.Add(objAuthor);
                        }
                    }
                    else
                        lstResult.Add(objAuthor);
                }
            }
            return lstResult;
        }

        public ITEXTURE GetTexture(IAUTHOR objAuthor, string sTextureNumber)
        {
            return _objTextureDAO.GetTexture(objAuthor, sTextureNumber);
        }

        /// <summary>
        /// Resolves the absolute local path of a texture image. The file is downloaded when it is
        /// missing or when its write time differs from the server date. Null is returned only when
        /// the file is absent and no download succeeded. A failed download over an existing file
        /// with a different date still returns that file's path.
        /// </summary>
        public string GetTextureImagePath(IImageData objTextureImageData, IDownloadTextureImage objDownloader)
        {
            string sFileName = objTextureImageData.FileName;
            string sPath = ServiceManager.GetCurrentLocationAuthorTexturesGraphicsPath(objTextureImageData.Texture.Author);
            string sFullFilePath = SystemIO.Path.Combine(sPath, sFileName);
            SystemIO.FileInfo objInfo = new SystemIO.FileInfo(sFullFilePath);
            sFullFilePath = objInfo.FullName;
            string sKey = string.Format(CONST_S_TEXTURE_IMAGE_FILE_KEY_FORMAT, objTextureImageData.Texture.Author.Number, sFileName);
            // A file checked earlier skips the date test, but it must still exist, so a deleted
            // file goes through the download path again.
            if (objInfo.Exists && _lstAlreadyCheckedImageFiles.Contains(sKey))
                return sFullFilePath;
            bool bLocalExists = objInfo.Exists;
            if (!bLocalExists || !IsDateTimeEqual(objTextureImageData, objInfo))
            {
                // The folder is created and write access is probed before the downloader is
                // called, so a folder that can't be written throws from here.
                SystemIO.Directory.CreateDirectory(objInfo.Directory.FullName);
                CheckWritePrivilegies(objInfo);
                // A null downloader behaves like a failed download.
                if (objDownloader == null ||
                    !objDownloader.DownloadFile(objTextureImageData, sFullFilePath))
                {
                    if (!bLocalExists)
                        return null;
                }
            }
            // Reached after a successful download and also when the file already existed. Either
            // way, later calls return this path without checking it again.
            _lstAlreadyCheckedImageFiles.Add(sKey);
            return sFullFilePath;
        }

        /// <summary>
        /// Probes write access by creating and deleting an empty sibling file with the .lck
        /// extension, so "oak.jpg" is probed as "oak.lck". Any IO or permission exception reaches
        /// the caller.
        /// </summary>
        private static void CheckWritePrivilegies(SystemIO.FileInfo objInfo)
        {
            string sPath = SystemIO.Path.ChangeExtension(objInfo.FullName, "lck");
            SystemIO.File.WriteAllText(sPath, "");
            SystemIO.File.Delete(sPath);
        }

        private static bool IsDateTimeEqual(IImageData objTextureImageData, SystemIO.FileInfo objInfo)
        {
            DateTime dtServer = objTextureImageData.FileDateUTC;
            DateTime dtLocal = objInfo.LastWriteTimeUtc;
            // Server date and local UTC write time count as equal only when
            // DateTimeUtils.CompareDate returns zero.
            return DateTimeUtils.CompareDate(dtServer, dtLocal) == 0;
        }
      
        /// <summary>
        /// Seeds a result with each layer's own texture. Layers that share a layer number collapse
        /// into one entry, which holds the texture of the last one added.
        /// </summary>
        public TextureApplyingResult GetDefaultTextures(IPRODUCT objProduct)
        {
            TextureApplyingResult objResult = new TextureApplyingResult();
            for (int i = 0, iCount = objProduct.Layers.Count; i < iCount; i++)
            {
                objResult.AddTexture(new TextureAppliedLayer(objProduct.Layers[i]));
            }
            return objResult;
        }

        /// <summary>
        /// Each position is read with a fresh map and a fresh layer stack, so pending layers don't
        /// carry between positions. The combined result still merges by layer number across
        /// positions, and later positions win.
        /// </summary>
        public TextureApplyingResult GetSelectedTextures(IList<IFinishedPosition> lstPositions)
        {
            TextureApplyingResult objResult = new TextureApplyingResult();
            Dictionary<string, TextureAppliedLayer> mapTextures;
            List<ITEXTURE_LAYER> lstLayersStack;
            foreach (IFinishedPosition objPosition in lstPositions)
            {
                mapTextures = new Dictionary<string, TextureAppliedLayer>(StringComparer.InvariantCultureIgnoreCase);
                lstLayersStack = new List<ITEXTURE_LAYER>();
                TextureApplier.ReadGroup(objPosition.Group, objPosition.StartSelection, mapTextures, lstLayersStack);
                foreach (TextureAppliedLayer objTexture in mapTextures.Values)
                {
                    objResult.AddTexture(objPosition.Group.Number, objTexture);
                }
            }
            return objResult;
        }

        /// <summary>
        /// Single-position form of the list overload. It merges the same way, using a throwaway
        /// layer stack.
        /// </summary>
        public TextureApplyingResult GetSelectedTextures(IFinishedPosition objPosition)
        {
            TextureApplyingResult objResult = new TextureApplyingResult();
            Dictionary<string, TextureAppliedLayer> mapTextures = new Dictionary<string, TextureAppliedLayer>(StringComparer.InvariantCultureIgnoreCase);
            TextureApplier.ReadGroup(objPosition.Group, objPosition.StartSelection, mapTextures, new List<ITEXTURE_LAYER>());
            foreach (TextureAppliedLayer objTexture in mapTextures.Values)
            {
                objResult.AddTexture(objPosition.Group.Number, objTexture);
            }
            return objResult;
        }

        public bool DownloadTexturesMetadata(string sAuthorNumber, IAuthorTexturesDownloader objDownloader)
        {
            if (_objLocation.Access == LocationAccess.Read)
                throw new UnauthorizedAccessException("Can't download to a read only Location");

            string sPath = ServiceManager.GetCurrentLocationAuthorTexturesPath(_objLocation, sAuthorNumber);

            return objDownloader.DownloadAuthorTexturesMetadata(_objLocation, sAuthorNumber, sPath);
        }
    }
    /// <summary>
    /// Holds no state of its own: all state lives in the map and the stack that the caller passes
    /// in.
    /// </summary>
    internal static class TextureApplier
    {
        /// <summary>
        /// Reads one level of the option tree and then recurses into the selected option's
        /// sub-group. Layers that carry their own texture are written straight into mapTextures.
        /// Lists with no textured layer wait in lstLayersStack until a selected option supplies a
        /// MainTexture, which is then applied to them. The stack is shared across recursion, so a
        /// parent's pending layers can take a deeper option's MainTexture when the levels in
        /// between add no layers.
        /// </summary>
        public static void ReadGroup(IOPTION_GROUP objGroup, ISelectedOption objSelectedOption,
            Dictionary<string, TextureAppliedLayer> mapTextures,
            List<ITEXTURE_LAYER> lstLayersStack)
        {
            IOPTION_GROUP objSubGroup = null;
            ISelectedOption objSelectedSubOption = null;

            IList<ITEXTURE_LAYER> lstGroupTextureLayers = objGroup.TextureLayers;

            IList<ITEXTURE_LAYER> lstSelectedOptionTextureLayers = new List<ITEXTURE_LAYER>();
            ITEXTURE objSelectedOptionMainTexture = null;

            if (objSelectedOption != null &&
                    objSelectedOption.Option != null)
            {
                lstSelectedOptionTextureLayers = objSelectedOption.Option.TextureLayers;
                objSelectedOptionMainTexture = objSelectedOption.Option.MainTexture;

                objSubGroup = objSelectedOption.GetSubGroup();
                objSelectedSubOption = objSelectedOption.SelectedSubOption;
            }

            if (lstGroupTextureLayers.Count > 0)
            {
                // Any non-empty level replaces whatever earlier levels left pending.
                lstLayersStack.Clear();
                // A list with at least one textured layer is written whole, so its untextured
                // layers enter the map with a null texture and replace any texture already stored
                // for those layer numbers.
                if (HasPairs(lstGroupTextureLayers))
                {
                    AddPairs(lstGroupTextureLayers, mapTextures);
                }
                else
                {
                    lstLayersStack.AddRange(lstGroupTextureLayers);
                }
            }

            if (lstSelectedOptionTextureLayers.Count > 0)
            {
                // The option's own layers replace the group's pending layers in the same way.
                lstLayersStack.Clear();
                if (HasPairs(lstSelectedOptionTextureLayers))
                {
                    AddPairs(lstSelectedOptionTextureLayers, mapTextures);
                }
                else
                {
                    lstLayersStack.AddRange(lstSelectedOptionTextureLayers);
                }
            }

            // The MainTexture goes to the pending layers only when the option brings no layers of
            // its own. Example: a group with two untextured layers and an option with MainTexture
            // T gives both layers T.
            if (lstSelectedOptionTextureLayers.Count == 0 &&
                    lstLayersStack.Count > 0 &&
                    objSelectedOptionMainTexture != null)
            {
                AddPairs(lstLayersStack, objSelectedOptionMainTexture, mapTextures);
                // Cleared so that a deeper option's MainTexture doesn't retexture the same layers.
                lstLayersStack.Clear();
            }
           
            // Recursion stops when no option is selected or when the selected option has no
            // sub-group.
            if (objSubGroup != null)
            {
                ReadGroup(objSubGroup, objSelectedSubOption, mapTextures, lstLayersStack);
            }
        }

        private static void AddPairs(IList<ITEXTURE_LAYER> lstLayers,
            Dictionary<string, TextureAppliedLayer> mapTextures)
        {
            for (int i = 0; i < lstLayers.Count; i++)
            {
                AddPair(lstLayers[i], mapTextures);
            }
        }

        private static void AddPairs(IList<ITEXTURE_LAYER> lstLayers,
            ITEXTURE objTexture,
            Dictionary<string, TextureAppliedLayer> mapTextures)
        {
            for (int i = 0; i < lstLayers.Count; i++)
            {
                AddPair(lstLayers[i], objTexture, mapTextures);
            }
        }

        private static void AddPair(ITEXTURE_LAYER objLayer,
            Dictionary<string, TextureAppliedLayer> mapTextures)
        {
            // An existing entry keeps its author, rotation and layer number and only swaps its
            // texture, which may become null.
            if (mapTextures.ContainsKey(objLayer.LayerNumber))
            {
                mapTextures[objLayer.LayerNumber].ChangeAppliedTexture(objLayer.Texture);
            }
            else
                mapTextures.Add(objLayer.LayerNumber, new TextureAppliedLayer(objLayer));
        }

        private static void AddPair(ITEXTURE_LAYER objLayer,
            ITEXTURE objTexture,
            Dictionary<string, TextureAppliedLayer> mapTextures)
        {
            // Same as the overload above, but the texture comes from the caller instead of from
            // the layer.
            if (mapTextures.ContainsKey(objLayer.LayerNumber))
            {
                mapTextures[objLayer.LayerNumber].ChangeAppliedTexture(objTexture);
            }
            else
                mapTextures.Add(objLayer.LayerNumber, new TextureAppliedLayer(objLayer, objTexture));
        }

        private static bool HasPairs(IList<ITEXTURE_LAYER> lstLayers)
        {
            foreach (ITEXTURE_LAYER objLayer in lstLayers)
            {
                if (objLayer.Texture != null)
                    return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Keeps two views: one record per layer number across all positions, and, for each position
    /// group, the list of records added for it.
    /// </summary>
    public class TextureApplyingResult
    {
        Dictionary<string, TextureAppliedLayer> _mapTexturesByLayer = new Dictionary<string, TextureAppliedLayer>(StringComparer.InvariantCultureIgnoreCase);
        Dictionary<string, IList<TextureAppliedLayer>> _mapPositionTextures = new Dictionary<string, IList<TextureAppliedLayer>>(StringComparer.InvariantCultureIgnoreCase);

        internal TextureApplyingResult() { }

        /// <summary>
        /// Layer numbers are compared without case. When the number is already present, only the
        /// stored record's texture changes, and the new record is not kept in this map.
        /// </summary>
        internal void AddTexture(TextureAppliedLayer objTextureItem)
        {
            if (!_mapTexturesByLayer.ContainsKey(objTextureItem.LayerNumber))
            {
                _mapTexturesByLayer[objTextureItem.LayerNumber] = objTextureItem;
            }
            else
            {
                TextureAppliedLayer objTexture = _mapTexturesByLayer[objTextureItem.LayerNumber];
                objTexture.ChangeAppliedTexture(objTextureItem.AppliedTexture);
            }
        }
        /// <summary>
        /// When this record is the first for its layer number, it is the one stored in the
        /// per-layer map. A later position that adds the same layer number then also changes the
        /// texture shown in this position's list.
        /// </summary>
        internal void AddTexture(string sPositionNumber, TextureAppliedLayer objTextureItem)
        {
            AddTexture(objTextureItem);
            if (!_mapPositionTextures.ContainsKey(sPositionNumber))
                _mapPositionTextures[sPositionNumber] = new List<TextureAppliedLayer>();
            _mapPositionTextures[sPositionNumber].Add(objTextureItem);
        }

        public ITEXTURE_APPLIED_LAYER[] GetTexturesByPosition(IFinishedPosition objPosition)
        {
            // Keyed by the position's group number, the same key that both GetSelectedTextures
            // overloads use. An unknown group gives an empty array.
            if (_mapPositionTextures.ContainsKey(objPosition.Group.Number))
            {
                return _mapPositionTextures[objPosition.Group.Number]
                    .Cast<ITEXTURE_APPLIED_LAYER>()
                    .ToArray<ITEXTURE_APPLIED_LAYER>();
            }
            else
                return new ITEXTURE_APPLIED_LAYER[] { };
        }
       
        public ITEXTURE_APPLIED_LAYER[] GetAllTextures()
        {
            return _mapTexturesByLayer.Values
                .Cast<ITEXTURE_APPLIED_LAYER>()
                .ToArray<ITEXTURE_APPLIED_LAYER>();
        }
    }

    /// <summary>
    /// Per-layer record: author, layer number and rotation are fixed at construction, while the
    /// applied texture and the map type can change.
    /// </summary>
    internal class TextureAppliedLayer : ITEXTURE_APPLIED_LAYER, IIDSEntity
    {
        IAUTHOR _objAuthor;
        /// <summary>
        /// Stays at the enum's default value until ChangeMapType is called.
        /// </summary>
        TextureMapType _objMapType;
   
        string _sLayerNumber;
        ITEXTURE _objTexture;
        double _dLayerRotation;

        internal TextureAppliedLayer(ITEXTURE_LAYER objLayer)
        {
            _objAuthor = objLayer.Author;
            _sLayerNumber = objLayer.LayerNumber;
            _dLayerRotation = objLayer.Rotation;
            _objTexture = objLayer.Texture;
        }

        /// <summary>
        /// Takes a texture in place of the layer's own, which ReadGroup uses when it applies a
        /// selected option's MainTexture.
        /// </summary>
        internal TextureAppliedLayer(ITEXTURE_LAYER objLayer, ITEXTURE objTexture)
        {
            _objAuthor = objLayer.Author;
            _sLayerNumber = objLayer.LayerNumber;
            _dLayerRotation = objLayer.Rotation;
            _objTexture = objTexture;
        }

        internal void ChangeAppliedTexture(ITEXTURE objTexture)
        {
            _objTexture = objTexture;
        }

        internal void ChangeMapType(TextureMapType objMapType)
        {
            _objMapType = objMapType;
        }

        #region ITEXTURE_APPLIED_LAYER Members

        public string LayerNumber
        {
            get { return _sLayerNumber; }
        }

        public double LayerRotation
        {
            get { return _dLayerRotation; }
        }

        public TextureMapType MapType
        {
            get { return _objMapType; }
        }

        #endregion

        #region ITEXTURE_LAYER Members

        public IAUTHOR Author
        {
            get { return _objAuthor; }
        }

        public ITEXTURE AppliedTexture
        {
            get { return _objTexture; }
        }

        #endregion
    }
}
