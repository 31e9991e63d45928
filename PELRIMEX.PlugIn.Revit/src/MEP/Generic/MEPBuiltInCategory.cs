/*
 * Exposes four Revit BuiltInCategory values as constants, each built by casting a raw negative
 * integer to the enum type.
 */
using Autodesk.Revit.DB;

namespace PELRIMEX.PlugIn.Revit.MEP.Generic
{
    internal static class MEPBuiltInCategory
    {
        public const BuiltInCategory MEPPipe = (BuiltInCategory) (-2008044);

        public const BuiltInCategory MEPFitting = (BuiltInCategory)(-2008049);

        public const BuiltInCategory MEPEquipment = (BuiltInCategory)(-2001160);

        public const BuiltInCategory MEPAccessory = (BuiltInCategory)(-2008055);
    }
}
