/*
 * Declares a public controller class that has no members of its own.
 */
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace PELRIMEX.PlugIn.Revit.Controllers
{
    public class BRAVAFENExtensibleStorageUtils
    {
    }
}
