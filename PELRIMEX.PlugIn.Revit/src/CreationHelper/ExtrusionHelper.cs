using System.Linq;
using DB = Autodesk.Revit.DB; // NOTICE: using alias for the sake of making code easier to read

namespace PELRIMEX.PlugIn.Revit.CreationHelper
{
    /// <summary>
    /// A class designed to aid in the creation of various extrusion shapes.
    /// </summary>
    public class ExtrusionHelper
    {

        /// <summary>
        /// Creates an extrustion box. Length/Width is relative to the origin of the current view in which you are creating this shape. Your View code must be within a transaction!!!
        /// </summary>
        /// <param name="dWidth">Width of the box</param>
        /// <param name="dLength">Length of the box</param>
        /// <param name="dHeight">Height of the box</param>
        /// <param name="oo">Origin at which point the extrusion should be started to define the shape.</param>
        /// <param name="normal">Normal of the sketch plane</param>
        public static DB.Extrusion CreateExtrusionBox(DB.Document m_doc, DB.View view, double dWidth,
            double dLength, double dHeight,DB.XYZ oo, DB.XYZ normal, bool bIsSolid, bool bByCenter)
        {
            // Only family documents accept FamilyCreate extrusions; any other document returns
            // null.
            if (!m_doc.IsFamilyDocument) return null;
            // The sketch plane passes through (0, 0, oo.Z), so only oo.Z is used and the box
            // is never offset in X or Y.
            DB.Plane p = m_doc.Application.Create.NewPlane(normal, new DB.XYZ(0, 0, oo.Z));
            DB.SketchPlane sp = DB.SketchPlane.Create(m_doc, p);

            // bottom face
            DB.XYZ ptOne = new DB.XYZ();
            DB.XYZ ptTwo = new DB.XYZ();
            DB.XYZ ptThree = new DB.XYZ();
            DB.XYZ ptFour = new DB.XYZ();

            // By center, the rectangle is centered on the plane's origin; otherwise its corner
            // sits there. For example, width 4 and length 2 span X from -2 to 2 and Y from -1 to
            // 1.
            if (bByCenter)
            {
                double dLocWidth = dWidth / 2;
                double dLocLength = dLength / 2;

                ptOne = new DB.XYZ(-dLocWidth, -dLocLength, oo.Z);
                ptTwo = new DB.XYZ(dLocWidth, -dLocLength, oo.Z);
                ptThree = new DB.XYZ(dLocWidth, dLocLength, oo.Z);
                ptFour = new DB.XYZ(-dLocWidth, dLocLength, oo.Z);

            }
            else
            {
                ptOne = new DB.XYZ(0, 0, oo.Z);
                ptTwo = new DB.XYZ(ptOne.X + dWidth, ptOne.Y, ptOne.Z);
                ptThree = new DB.XYZ(ptOne.X + dWidth, ptOne.Y + dLength, ptOne.Z);
                ptFour = new DB.XYZ(ptOne.X, ptOne.Y + dLength, ptOne.Z);

            }

            // Edges run corner to corner in order so the loop is closed, as NewExtrusion requires.
            DB.Line l1 = DB.Line.CreateBound(ptOne, ptTwo);
            DB.Line l2 = DB.Line.CreateBound(ptTwo, ptThree);
            DB.Line l3 = DB.Line.CreateBound(ptThree, ptFour);
            DB.Line l4 = DB.Line.CreateBound(ptFour, ptOne);

            DB.CurveArray curve_array = new DB.CurveArray();
            curve_array.Append(l1);
            curve_array.Append(l2);
            curve_array.Append(l3);
            curve_array.Append(l4);

            DB.CurveArrArray curve_arrarray = new DB.CurveArrArray();
            curve_arrarray.Append(curve_array);

            return m_doc.FamilyCreate.NewExtrusion(bIsSolid, curve_arrarray, sp, dHeight);
        }

        /// <summary>
        /// Creates an extrusion that you define from an array of points. THESE MUST BE ORDERED CORRECTLY FOR THIS TO WORK!
        /// </summary>
        public static DB.Extrusion CreateExtrusionPolygon(DB.Document m_doc, DB.View view, XYZArray arrPts, double dHeight, DB.XYZ oo, DB.XYZ normal, bool bIsSolid, bool bByCenter)
        {
            // Points must trace the outline in order without repeating the first point, because a
            // closing edge back to the first point is always added. Fewer than two points makes
            // that edge degenerate.
            if (!m_doc.IsFamilyDocument) return null;

            DB.Plane p = m_doc.Application.Create.NewPlane(normal, new DB.XYZ(0,0,oo.Z));
            DB.SketchPlane sp = DB.SketchPlane.Create(m_doc, p);

            DB.CurveArray ca = new DB.CurveArray();

            // Joins each point to the previous one, so N points give N-1 edges before the closing
            // edge.
            for (int i = 1; i < arrPts.Size; i++)
            {
                DB.Line l = DB.Line.CreateBound(arrPts.get_Item(i - 1), arrPts.get_Item(i));
                ca.Append(l);
            }

            // Closing bit
            DB.Line l1 = DB.Line.CreateBound(arrPts.get_Item(arrPts.Size - 1), arrPts.get_Item(0));
            ca.Append(l1);

            DB.CurveArrArray cs = new DB.CurveArrArray();
            cs.Append(ca);

            return m_doc.FamilyCreate.NewExtrusion(bIsSolid, cs, sp, dHeight);

        }

        /// <summary>
        /// Creates an Extrusion that is a Cylinder.  Your View code must be within a transaction!!!
        /// </summary>
        public static DB.Extrusion CreateExtrusionCylinder(DB.Document m_doc, DB.View view, double dRadius,
            double dHeight, DB.XYZ oo, DB.XYZ normal, bool bIsSolid)
        {
            // The sketch plane and circle share the origin oo, so the cylinder is centered there.
            if (!m_doc.IsFamilyDocument) return null;

            DB.Plane p = m_doc.Application.Create.NewPlane(normal, oo);
            DB.SketchPlane sp = DB.SketchPlane.Create(m_doc, p);

            // One full ellipse with equal radii spanning 0 to 2π forms a closed circular profile
            // in a single curve.
            DB.Ellipse e = DB.Ellipse.Create(oo, dRadius, dRadius, DB.XYZ.BasisX, DB.XYZ.BasisY, 0, 6.28318530717958);

            DB.CurveArray ca = new DB.CurveArray();
            ca.Append(e);

            DB.CurveArrArray cs = new DB.CurveArrArray();
            cs.Append(ca);

            return m_doc.FamilyCreate.NewExtrusion(bIsSolid, cs, sp, dHeight);

        }

    }
}
