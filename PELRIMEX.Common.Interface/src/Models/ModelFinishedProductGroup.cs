/*
 * Groups finished products that share a part number and finishes into one card, and cycles through
 * that card's render images. The constructor takes the first product, and that product stays the
 * main product. The key and the thumbnails are both derived from the main product.
 * SetFirstSelectedOption changes every product in the group, then recomputes the key from the main
 * product. Render reloads the images from ServiceCache and resets the current image to the first.
 * NextThumbnail and PreviousThumbnail move through that list with wrap-around.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELRIMEX.Common.Interface.Services;

namespace PELRIMEX.Common.Interface.Models
{
    /// <summary>
    /// Products of the same part number with the same finishes, shown as one card with its renders.
    /// </summary>
    public class ModelFinishedProductGroup : NotifyPropertyChangedBase
    {
        /// <summary>
        /// The constructor adds the first product and nothing in this class removes one, so index 0
        /// always exists for MainProduct.
        /// </summary>
        private readonly List<ModelFinishedProduct> _lstProducts = new List<ModelFinishedProduct>();
        /// <summary>
        /// Holds image bytes, not paths, so moving between thumbnails needs no further file reads.
        /// </summary>
        private List<byte[]> _lstThumbnails = new List<byte[]>();
        private int _iThumbnailIndex;
        private bool _bIsSelected;

        public ModelFinishedProductGroup(ModelFinishedProduct objProduct)
        {
            _lstProducts.Add(objProduct);
            Key = GetKey(objProduct);
            Render();
        }

        /// <summary>Part number and finishes, e.g. "PN-A|B".</summary>
        public static string GetKey(ModelFinishedProduct objProduct)
        {
            return objProduct.ToString(true, true);
        }

        public string Key { get; private set; }
        /// <summary>
        /// The first product added stays the main one; products added later never replace it.
        /// </summary>
        public ModelFinishedProduct MainProduct { get { return _lstProducts[0]; } }
        public IList<ModelFinishedProduct> Products { get { return _lstProducts; } }
        public bool IsAllFilled { get { return _lstProducts.All(objItem => objItem.IsAllFilled()); } }
        public bool HasMultipleThumbnails { get { return _lstThumbnails.Count > 1; } }
        /// <summary>
        /// An empty list yields null rather than an index error.
        /// </summary>
        public byte[] CurrentThumbnail { get { return _lstThumbnails.Count == 0 ? null : _lstThumbnails[_iThumbnailIndex]; } }

        public bool IsSelected
        {
            get { return _bIsSelected; }
            // The event is raised on every set, even when the value does not change.
            set { _bIsSelected = value; FirePropertyChanged("IsSelected"); }
        }

        public void AddProduct(ModelFinishedProduct objProduct)
        {
            // Only appends: Key, the thumbnails and any change notifications stay as they were.
            _lstProducts.Add(objProduct);
        }

        /// <summary>Sets the option on every product of the group; the key follows the main product.</summary>
        public void SetFirstSelectedOption(int iPositionIndex, ModelSelectedOption objSelectedOption)
        {
            _lstProducts.ForEach(objItem => objItem.SetFistSelectedOption(iPositionIndex, objSelectedOption));
            // The key is recomputed from the main product after the option is set, so it reflects
            // that product's new state.
            Key = GetKey(MainProduct);
            FirePropertyChanged("IsAllFilled");
        }

        /// <summary>
        /// Shows the renders cached for the main product's finishes, else its default thumbnail.
        /// </summary>
        public void Render()
        {
            var objProduct = MainProduct.Product;
            var lstPaths = ServiceCache.GetGraphicThumbnailCacheList(objProduct.Library.Number, objProduct.PartNumber, MainProduct.SelectedOptionsDisplayNumber);
            // Cached paths are sorted so the images come in a stable order. A null path list
            // counts as no renders.
            var lstThumbnails = lstPaths == null ? new List<byte[]>() : lstPaths.OrderBy(sPath => sPath).Select(File.ReadAllBytes).ToList();
            // The default thumbnail is used only when no cached render exists. If there is no
            // default either, the list stays empty, CurrentThumbnail is null and stepping does
            // nothing.
            if (lstThumbnails.Count == 0 && ServiceCache.HasDefaultThumbnail(objProduct))
            {
                lstThumbnails.Add(ServiceCache.GetDefaultThumbnail(objProduct));
            }

            _lstThumbnails = lstThumbnails;
            // A new list can be shorter than the old one, so the index goes back to 0 to stay in
            // range.
            _iThumbnailIndex = 0;
            FirePropertyChanged("HasMultipleThumbnails");
            FirePropertyChanged("CurrentThumbnail");
        }

        public void NextThumbnail()
        {
            MoveThumbnail(1);
        }

        public void PreviousThumbnail()
        {
            MoveThumbnail(-1);
        }

        private void MoveThumbnail(int iStep)
        {
            if (_lstThumbnails.Count == 0) return;
            // Adding Count before the modulo keeps the result non-negative when stepping back,
            // e.g. index 0, step -1, 3 images gives (0 - 1 + 3) % 3 = 2, the last image.
            _iThumbnailIndex = (_iThumbnailIndex + iStep + _lstThumbnails.Count) % _lstThumbnails.Count;
            FirePropertyChanged("CurrentThumbnail");
        }
    }
}
