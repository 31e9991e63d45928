/*
 * System is needed for the Flags attribute. Each named kind has its own bit, with values from 1 up
 * to 2048, so kinds can be combined and tested with bitwise operators and none overlap.
 * NONEGraphicType, 0, means no kind is kept.
 */
using System;

namespace PELRIMEX.Core.Entities.Search
{
    /// <summary>
    /// Graphic kinds a search keeps; combined as flags.
    /// </summary>
    [Flags]
    public enum SearchGraphicFilter
    {
        NONEGraphicType = 0,
        DWG2D = 1,
        DWG3D = 2,
        RFA = 4,
        RVT = 8,
        Typical = 16,
        ATXGraphicType = 32,
        DIMGraphicType = 64,
        EMF3DGraphicType = 128,
        HPGLGraphicType = 256,
        INTLGraphicType = 512,
        SKETCHGraphicType = 1024,
        SVGGraphicType = 2048,
        /// <summary>
        /// Drawing is only another name for GraphicDWG2D3D, which is 1 | 2 = 3.
        /// </summary>
        GraphicDWG2D3D = DWG2D | DWG3D,
        Drawing = GraphicDWG2D3D,
        /// <summary>
        /// The seven kinds from ATX to SVG add up to 4064; DWG, RFA, RVT and Typical are not part
        /// of it.
        /// </summary>
        AllValidGraphicTypes = ATXGraphicType | DIMGraphicType | EMF3DGraphicType | HPGLGraphicType | INTLGraphicType | SKETCHGraphicType | SVGGraphicType,
        /// <summary>
        /// Sets every bit from 1 to 2048, so ALL is 4095.
        /// </summary>
        ALL = DWG2D | DWG3D | RFA | RVT | Typical | AllValidGraphicTypes
    }
}
