/*
 * Declares an empty internal finishes factory class with no members.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using JaldeFen.Utilities;

namespace PELRIMEX.PlugIn.Revit.Factories
{
    class RALMETEC_FinishesFactory
    {
    }
}
