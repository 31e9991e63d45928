using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

using JaldeFen.Utilities;

namespace PELRIMEX.PlugIn.Revit.Factories
{
}
