/*
 * Collects a drawing's shapes and operations in the order they are added. Null is refused and
 * reported as false. Readers get array copies, so changing a returned array leaves the drawing as
 * it was.
 */
using System.Collections.Generic;
using PELRIMEX.IO.File.Data.Drawing.Operation;
using PELRIMEX.IO.File.Data.Drawing.Shape;

namespace PELRIMEX.IO.File.Data.Drawing
{
    /// <summary>
    /// A product's sketch: 2D shapes and the operations (extrusions) that make them 3D.
    /// </summary>
    public class PELRIMEXDrawing
    {
        /// <summary>
        /// Shapes and operations are kept in separate lists; nothing here ties an operation to
        /// particular shapes.
        /// </summary>
        private readonly List<IDSIShape> _lstShapes = new List<IDSIShape>();
        private readonly List<IDSIOperation> _lstOperations = new List<IDSIOperation>();

        public bool AddShape(IDSIShape objShape)
        {
            if (objShape == null) return false;
            _lstShapes.Add(objShape);
            return true;
        }

        public bool AddOperation(IDSIOperation objOperation)
        {
            if (objOperation == null) return false;
            _lstOperations.Add(objOperation);
            return true;
        }

        public IDSIShape[] GetShapes() { return _lstShapes.ToArray(); }
        public IDSIOperation[] GetOperations() { return _lstOperations.ToArray(); }
    }
}
