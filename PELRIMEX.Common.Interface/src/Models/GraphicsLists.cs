/*
 * Turns a group of catalogue items into lists of product graphics, one list per display type. A
 * subclass supplies the location and the items; GetProductAllGraphics wraps each product in a new
 * ModelProduct and hands products and all other items to ModelProduct.GetGraphics.
 */
using System.Collections.Generic;
using System.Linq;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Common.Interface.Models
{
    /// <summary>
    /// The graphic lists of a group of catalogue items (a shared folder, a classification), one per display type.
    /// </summary>
    public abstract class AModelGraphicsSource : AModelAncestor
    {
        protected abstract ModelLocation GraphicsLocation { get; }
        protected abstract IEnumerable<ILIBRARY_ITEM> LoadGraphicItems();

        public List<AModelProductGraphic> GetProductAllGraphics(DisplayGraphicType enumTypes)
        {
            // Materialized once because the items are enumerated twice below.
            var lstItems = LoadGraphicItems().ToList();
            var lstProducts = lstItems.OfType<IPRODUCT>().Select(objProduct => new ModelProduct(GraphicsLocation, objProduct));
            // Every item that is not a product goes as the second argument, separately from the
            // products.
            return ModelProduct.GetGraphics(lstProducts, lstItems.Where(objItem => !(objItem is IPRODUCT)), enumTypes);
        }

        /// <summary>
        /// Each of these getters reloads the items and builds new models on every read, so state
        /// such as IsSelected does not survive between two reads.
        /// </summary>
        public List<AModelProductGraphic> ProductEmptyGraphics { get { return GetProductAllGraphics(DisplayGraphicType.EmptyRFAFile); } }
        public List<AModelProductGraphic> ProductRFAGraphics { get { return GetProductAllGraphics(DisplayGraphicType.RFA); } }
        public List<AModelProductGraphic> ProductRVTGraphics { get { return GetProductAllGraphics(DisplayGraphicType.RvtFile); } }
        public List<AModelProductGraphic> ProductRevitGraphics { get { return GetProductAllGraphics(DisplayGraphicType.Revit); } }
        public List<AModelProductGraphic> ProductDWG2DGraphics { get { return GetProductAllGraphics(DisplayGraphicType.AutoCAD2D); } }
        public List<AModelProductGraphic> ProductDWG3DGraphics { get { return GetProductAllGraphics(DisplayGraphicType.AutoCAD3D); } }
        public List<AModelProductGraphic> ProductDWG2D3DGraphics { get { return GetProductAllGraphics(DisplayGraphicType.AutoCAD2D3D); } }
        public List<AModelProductGraphic> ProductTypicalGraphics { get { return GetProductAllGraphics(DisplayGraphicType.Typical); } }
    }
}
